/*
 * On state entry, plays soundId unless the animator's IsAssembled flag is set or soundId is empty.
 */
using UnityEngine;

public class StateMachinePlayAssemblySoundOnEnter : StateMachineBehaviour
{
	public string soundId;
	
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (!animator.GetBool("IsAssembled") && soundId != string.Empty)
		{
			AudioController.Play(soundId);
		}
	}
}
