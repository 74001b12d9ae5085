/*
 * On state entry, plays soundId when it is not empty. With parentToObject, the sound is attached
 * to the animator's transform, and its delayed form also starts at that transform's position.
 * Otherwise it plays unattached. The delayed call is used only when delay is positive.
 */
using UnityEngine;

public class StateMachinePlaySoundOnEnter : StateMachineBehaviour
{
	public string soundId;
	public bool parentToObject;
	public float delay;
	
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (soundId != string.Empty)
		{
			if (parentToObject)
			{
				if (delay > 0)
				{
					AudioController.Play(soundId, animator.transform.position, animator.transform, 1, delay, 0);
				}
				else
				{
					AudioController.Play(soundId, animator.transform);
				}
			}
			else
			{
				if (delay > 0)
				{
					AudioController.Play(soundId, 1, delay, 0);
				}
				else
				{
					AudioController.Play(soundId);
				}
			}
		}
	}
}
