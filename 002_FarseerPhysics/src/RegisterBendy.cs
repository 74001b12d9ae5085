/*
 * On entering its animator state, finds the IngameBendyEscapeAnimator above the animator and calls
 * Register on it.
 */
using UnityEngine;

public class RegisterBendy : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        IngameBendyEscapeAnimator escapeAnimator = animator.GetComponentInParent<IngameBendyEscapeAnimator>();
        escapeAnimator.Register();
    }
}
