/*
 * Re-raises Unity's joint-break message for this object as the Broke event, passing the break
 * force.
 */
using UnityEngine;

public class Axle : MonoBehaviour
{
	public delegate void OnBroke(float breakForce);

	public event OnBroke Broke;

	private void OnJointBreak(float breakForce)
	{
		if (Broke != null) {
			Broke(breakForce);
		}
	}
}
