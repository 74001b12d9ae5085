/*
 * At Start, finds the object with the given tag and gives its SplineComputer to this object's
 * SplineFollower.
 */
using Dreamteck.Splines;
using UnityEngine;

public class SetSplineFollowerComputer : MonoBehaviour
{
	public string tagName;

	private SplineFollower follower;

	private void Start()
	{
		follower = GetComponent<SplineFollower>();
		GameObject gameObject = GameObject.FindGameObjectWithTag(tagName);
		follower.computer = gameObject.GetComponent<SplineComputer>();
	}
}
