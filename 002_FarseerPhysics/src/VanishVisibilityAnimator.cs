/*
 * Fires the animator's "vanish" trigger after the base class starts playback, resetting it first;
 * VanishAnimationFinished ends the wait.
 */
using UnityEngine;

public class VanishVisibilityAnimator : VisibilityAnimator {
    public override void StartAnimation() {
        base.StartAnimation();
        if (controller == null) {
            return;
        }

        animator.ResetTrigger("vanish");
        animator.SetTrigger("vanish");
    }

    public void VanishAnimationFinished() {
        OnAnimationFinished();
    }
}
