/*
 * Fires the animator's "emerge" trigger after the base class starts playback, resetting it first;
 * EmergeAnimationFinished ends the wait.
 */
using UnityEngine;

public class EmergeVisibilityAnimator : VisibilityAnimator {
    public override void StartAnimation() {
        base.StartAnimation();
        if (controller == null) {
            return;
        }

        animator.ResetTrigger("emerge");
        animator.SetTrigger("emerge");
    }

    public virtual void EmergeAnimationFinished() {
        OnAnimationFinished();
    }
}
