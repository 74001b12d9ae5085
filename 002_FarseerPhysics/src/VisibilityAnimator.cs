/*
 * Base for animator-driven visibility transitions that plug into the sync framework.
 * StartAnimation installs the controller and starts a sequential synchronization, whose Sync
 * coroutine waits until playing turns false. Subclasses fire their trigger after the base call.
 * OnAnimationFinished ends the wait and runs the one-shot OnNextAnimationEnded callback.
 */
using TordeRel;
using TordeRel.Coroutines.CustomCoroutines;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public abstract class VisibilityAnimator : SyncInitializationBehaviour {
    public float delay = 0;

    public RuntimeAnimatorController controller;
    protected Animator animator;

    private bool playing;
    public Action OnNextAnimationEnded;

    protected override IEnumerable AwakeEx() {
        yield return base.AwakeEx();

        animator = GetComponent<Animator>();
    }

    /// <summary>
    /// Without a controller, the component logs a warning and disables both itself and its
    /// Animator.
    /// </summary>
    protected override void OnEnableEx() {
        if (controller == null) {
            Debug.LogWarning("Found \"VisibilityAnimator\" Component without a controller set!", this);
            playing = false;
            animator.enabled = false;
            enabled = false;
        }

        InterruptAndResetSyncronization();
        base.OnEnableEx();
    }

    protected override void OnDisableEx() {
        playing = false;
        InterruptAndResetSyncronization();
        // Disabling counts as finishing, so a pending OnNextAnimationEnded callback still runs.
        OnAnimationFinished();
        base.OnDisableEx();
    }

    public virtual void StartAnimation() {
        if (controller == null) {
            return;
        }

        playing = true;
        if (animator.runtimeAnimatorController != controller) {
            animator.runtimeAnimatorController = controller;
        }

        StartSyncronization(SyncMode.Sequential);
    }

    public virtual void StopAnimation() {
        playing = false;
        InterruptAndResetSyncronization();

        if (animator != null) {
            animator.runtimeAnimatorController = null;
        }

        // Stopping drops the callback without calling it, unlike OnAnimationFinished.
        OnNextAnimationEnded = null;
    }

    public virtual void OnAnimationFinished() {
        playing = false;
        if (OnNextAnimationEnded != null) {
            OnNextAnimationEnded();
        }
        OnNextAnimationEnded = null;
    }

    /// <summary>
    /// Sync always yields at least one frame before checking playing, so even a finish within the
    /// same frame still takes one frame.
    /// </summary>
    protected override IEnumerable Sync(SyncMode mode) {
        yield return null;
        while (playing) {
            yield return null;
        }
    }
}
