/*
 * Drives a time value forward or backward on each physics step of the central synchronizer and
 * hands it to OnTick listeners, such as components that pose bodies from curves. Time only
 * advances while running is set and the level is in Drive or Simulate; it never goes below zero,
 * and a reversal that reaches zero stops itself. Level state resets rewind the time to zero, and
 * in Drive or Simulate also restart the timer when AutoStart is set. During AwakeEx the timer
 * offers itself to the external controllers found below it, which then call its start, stop,
 * reverse and reset methods.
 */
using System;
using System.Linq;
using TordeRel;
using UnityEngine;

[ExecuteInEditMode]
[SerializeWithLevel]
public class AnimationTimer : ASerializeWithLevelBase {
    public Action<float> OnTick;
    public float curTime;

    private bool running;
    private bool reverseTime;

    [SerializeField]
    private string startSound;
    [SerializeField]
    private string reverseStartSound;

    private PoolableReference<AudioObject> startSoundObject;
    private PoolableReference<AudioObject> reverseStartSoundObject;

    [SerializeFieldWithLevel(0)]
    public bool AutoStart = true;

    protected override void Awake() {
        base.Awake();

        // Subscribes only in play mode, since the component also runs in the editor.
        if (Application.isPlaying)
            PhysicsSynchronizer.instance.HandleFixedUpdate += Instance_HandleFixedUpdate;
    }

    protected override void OnDestroyEx() {
        base.OnDestroyEx();

        if (PhysicsSynchronizer.DoesSingletonInstanceExist())
            PhysicsSynchronizer.instance.HandleFixedUpdate -= Instance_HandleFixedUpdate;
    }

    protected override System.Collections.IEnumerable AwakeEx() {

        yield return base.AwakeEx();

        RegisterOnIExternalAnimationTimerControllers(this.transform);
    }

    /// <summary>
    /// Walks the hierarchy depth first; a child that has its own AnimationTimer is skipped together
    /// with its whole subtree, so controllers there register with that nearer timer instead.
    /// </summary>
    private void RegisterOnIExternalAnimationTimerControllers(Transform curTransform) {
        for (int i = 0; i < curTransform.childCount; i++) {
            var child = curTransform.GetChild(i);
            if (child.GetComponent<AnimationTimer>() != null)
                continue;

            var controllers = child.GetComponents<IExternalAnimationTimerController>();
            if (controllers != null && controllers.Length != 0)
                controllers.ToList().ForEach(x => x.RegisterAnimationTimer(this));

            RegisterOnIExternalAnimationTimerControllers(child);
        }
    }

    private void Instance_HandleFixedUpdate() {

        // only in sim/drive
        if (LevelStateManager.instance.state == LS.Drive || LevelStateManager.instance.state == LS.Simulate) {
            // While reversing, the step is negated, e.g. a deltaTime of 0.02 changes curTime by
            // -0.02.
            if (running)
                MakeTick(PhysicsSynchronizer.instance.deltaTime * (reverseTime ? -1 : 1));
        }
    }

    private void MakeTick(float delta) {
        curTime += delta;
        // Clamps at zero so that a reversal overshooting the start, e.g. 0.01 - 0.02, lands on
        // exactly 0 and triggers the check below.
        curTime = Mathf.Max(curTime, 0f);

        // reversing has reached the start
        if (curTime == 0f && reverseTime) {
            reverseTime = false;
            StopAnim();
        }

        // Listeners are called even on the tick that stops the timer, so they see the final value.
        if (this.OnTick != null)
            this.OnTick(curTime);
    }

    public void ResumeAnim() {
        running = true;
    }

    public void StartAnim() {
        if (!string.IsNullOrEmpty(startSound)) {
            if (startSoundObject == null)
                startSoundObject = new PoolableReference<AudioObject>();

            startSoundObject.Set(AudioController.Play(startSound));
        }

        // Starting cancels any reversal but keeps curTime, so the animation continues forward from
        // where it is.
        if (reverseTime)
            reverseTime = false;

        running = true;
    }

    public void StopAnim() {
        // In Drive or Simulate, a reversal still above zero ignores the stop entirely, sounds
        // included, so it can only end by reaching zero in MakeTick.
        if (running) {
            if (levelStateManager.state == LS.Drive || levelStateManager.state == LS.Simulate) {
                if (reverseTime && curTime > 0f)
                    return;
            }

            running = false;
        }

        if (startSoundObject != null && startSoundObject.Get() != null)
            startSoundObject.Get().Stop();

        if (reverseStartSoundObject != null && reverseStartSoundObject.Get() != null)
            reverseStartSoundObject.Get().Stop();
    }

    public void ResetAnim() {
        running = false;
        curTime = 0f;
        // Pushes time 0 to the listeners so the bodies are posed at the start; if reverseTime was
        // set, MakeTick's zero check clears it.
        MakeTick(0f);
    }

    public void ReverseAnim() {
        // With curTime at zero there is nothing to rewind, so the call does nothing.
        if (curTime > 0f) {
            reverseTime = true;
            running = true;

            if (!string.IsNullOrEmpty(reverseStartSound)) {
                if (reverseStartSoundObject == null)
                    reverseStartSoundObject = new PoolableReference<AudioObject>();

                reverseStartSoundObject.Set(AudioController.Play(reverseStartSound));
            }
        }
    }

    protected override void OnLevelStateReset(LS lastState, LS state) {
        base.OnLevelStateReset(lastState, state);

        // Other states leave the timer as it is.
        switch (state) {
            case LS.Simulate:
            case LS.Drive:
                ResetAnim();
                if (AutoStart)
                    running = true;
                break;
            case LS.Build:
                ResetAnim();
                break;
        }
    }

    protected override void OnLevelFailed() {
        base.OnLevelFailed();
        StopAnim();
    }

    protected override void OnLevelFinished() {
        base.OnLevelFinished();
        StopAnim();
    }
}
