/*
 * On state entry, sets the animator float "AniSpeed" to a random value from minSpeed to maxSpeed;
 * the defaults give 1.
 */
using UnityEngine;

public class StateMachineSetRandomSpeedOnEnter : StateMachineBehaviour
{
	public float minSpeed = 1.0f;
	public float maxSpeed = 1.0f;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.SetFloat("AniSpeed", Random.Range(minSpeed, maxSpeed));
	}
}
