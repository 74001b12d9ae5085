/*
 * On state entry, asks the office fader singleton to fade, passing waitDuration.
 */
using UnityEngine;

public class StateMachineFadeOnEnter : StateMachineBehaviour
{
	public float waitDuration;
	
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
        TordeRel.SingletonInitializationBehaviour<OfficeFader>.instance.Fade(waitDuration);
	}
}
