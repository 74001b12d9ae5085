/*
 * Acts on every AnimationTimer that registered with it, forwarding start, stop, reverse and reset
 * calls to all of them. On each physics step in Drive or Simulate, it compares the first
 * registered timer's time with resetTime. That value is computed once in AwakeEx from the longest
 * clamped animation curve. When the end is reached, the timers are either reset or stopped,
 * depending on controlType. A resetTime of -1 disables this end check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class ExternalAnimationTimerController : LevelStateListeningInitializationBehaviour, IExternalAnimationTimerController {
    /// <summary>
    /// Only OnceAndResetOnEndOfAnim resets at the end here; the other values stop the timers, and
    /// the AsLongAsOn values are acted on further by StartAnimationTimerOnSwitch when its switches
    /// turn off.
    /// </summary>
    public enum RunType {
        OnceAndResetOnEndOfAnim = 0,
        OnceAndClampOnEndOfAnim,
        AsLongAsOnResetOnEnd,
        AsLongAsOnLeaveOnEnd,
        AsLongAsOnReverseOnEnd
    }
    [SerializeFieldWithLevel(0)]
    public RunType controlType = RunType.OnceAndClampOnEndOfAnim;

    private List<AnimationTimer> timers = new List<AnimationTimer>();
    private float resetTime = 0f;

    protected override void Awake() {
        base.Awake();

        // register on the PhysicsSynchronizer, which provides the central fixed update
        PhysicsSynchronizer.instance.HandleFixedUpdate += Instance_HandleFixedUpdate;
    }
    protected override void OnDestroyEx() {
        base.OnDestroyEx();

        // only if the synchronizer still exists
        if (PhysicsSynchronizer.DoesSingletonInstanceExist())
            PhysicsSynchronizer.instance.HandleFixedUpdate -= Instance_HandleFixedUpdate;
    }

    protected override System.Collections.IEnumerable AwakeEx() {

        yield return base.AwakeEx();

        // Only timers registered by this point are counted.
        resetTime = GetLongestTimerCurveTime();
    }

    private void Instance_HandleFixedUpdate() {

        // only in sim/drive
        if (levelStateManager.state == LS.Drive || levelStateManager.state == LS.Simulate) {
            // only if resetTime has a positive value and the animation reached its end
            if (resetTime > -1f && GetTimerTime() >= resetTime) {
                // With no timers, GetTimerTime gives -1, which never reaches a resetTime of 0 or
                // more, so nothing happens.
                switch (controlType) {
                    case RunType.OnceAndResetOnEndOfAnim:
                        this.ResetAnimations();
                        break;
                    case RunType.OnceAndClampOnEndOfAnim:
                    case RunType.AsLongAsOnResetOnEnd:
                    case RunType.AsLongAsOnLeaveOnEnd:
                    case RunType.AsLongAsOnReverseOnEnd:
                        this.StopAnimations();
                        break;
                }
            }
        }
    }

    public void RegisterAnimationTimer(AnimationTimer timer) {
        // Duplicates are ignored, so a timer is driven only once per call.
        if (!this.timers.Contains(timer))
            this.timers.Add(timer);
    }

    public virtual void StartAnimations() {
        this.timers.ForEach(x => x.StartAnim());
    }
    protected virtual void ResetAnimations() {
        this.timers.ForEach(x => x.ResetAnim());
    }
    protected virtual void ReverseAnimations() {
        this.timers.ForEach(x => x.ReverseAnim());
    }
    protected virtual void StopAnimations() {
        this.timers.ForEach(x => x.StopAnim());
    }

    protected float GetTimerTime() {
        // Only the first registered timer's time is read.
        return (this.timers == null || this.timers.Count == 0 ? -1f : this.timers[0].curTime);
    }

    /// <summary>
    /// Returns the latest end time over the timers' ITimedAnimation curves, in timer seconds: the
    /// last key's time divided by the speed factor, minus the start offset. For example, a last key
    /// at 4, speed 2 and offset 0.5 give 1.5. Any curve whose post wrap mode is neither Clamp nor
    /// ClampForever makes the result -1, because its end is never held.
    /// </summary>
    protected float GetLongestTimerCurveTime() {
        var anims = this.timers.Select(x => x.GetComponent<ITimedAnimation>()).Where(x => x != null).ToList();
       
        float longestTime = 0f;
        for (int i = 0; i < anims.Count; i++) {
            var curve = anims[i].getAnimationCurve();
            if (curve == null)
                continue;

            // we need to be sure that the end of the animation is reached in order to be able to deploy the bridge
            if (curve.postWrapMode != WrapMode.ClampForever && curve.postWrapMode != WrapMode.Clamp) {
                return -1f;
            }

            // workaround to get the end value
            var time = curve.keys[curve.keys.Length - 1].time / anims[i].getAnimationSpeedFactor() - anims[i].getStartTimeOffset();
            longestTime = (time > longestTime ? time : longestTime);
        }

        return longestTime;
    }
}
