/*
 * Fires a configured Animator trigger each time the level state resets. It does nothing if either
 * the animator or the trigger name is unset.
 */
using UnityEngine;

public class LevelStateAnimatorResetTrigger : LevelStateListeningInitializationBehaviour
{
	public Animator animator;
	public string resetTriggerName;

	protected override void OnLevelStateReset (LS lastState, LS state)
	{
		base.OnLevelStateReset (lastState, state);

		if (animator != null && !string.IsNullOrEmpty(resetTriggerName))
			animator.SetTrigger (resetTriggerName);
	}
}
