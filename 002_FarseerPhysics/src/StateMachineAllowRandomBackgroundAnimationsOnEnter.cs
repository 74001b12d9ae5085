/*
 * On state entry, passes allowAnimations to the background-scene controller to permit or block
 * random background animations.
 */
using UnityEngine;

public class StateMachineAllowRandomBackgroundAnimationsOnEnter : StateMachineBehaviour 
{
    public bool allowAnimations;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        TordeRel.SingletonInitializationBehaviour<BackgroundSceneAnimationController>.instance.SetRandomBackgroundAnimationAllowed(allowAnimations);
    }
}
