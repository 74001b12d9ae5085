/*
 * Drives an on/off activation state for an object activated by multiple switches. When the
 * switches change, or at Simulate/Drive start if there are no switches, it waits startOffset
 * seconds, copies the base `active` flag into isActive (optionally inverted) and then runs the
 * subclass's ActivatorExt coroutine. Only one activation coroutine is pending at a time, tracked
 * by activationCoroutine. A level reset aborts that coroutine and resyncs isActive at once.
 */
using System.Collections;
using System.Collections.Generic;
using TordeRel;
using FarseerPhysics;
using FarseerPhysics.Factories;
using UnityEngine;

[SerializeWithLevel]
public abstract class AObjectActivator : AMultiSwitchActivationBase
{
    private bool _isActive;
    public bool isActive
    {
        get
        {
            return _isActive;
        }
        private set
        {
            // The stored value is the assigned value XOR invertOnOff, so with invertOnOff set,
            // assigning true stores false; SetChanged fires only when the stored value really
            // changes.
            bool newValue = value ^ invertOnOff;
            if (_isActive == newValue)
                return;
            _isActive = newValue;

            SetChanged();
        }
    }

    [SerializeFieldWithLevel(230)]
    public float startOffset;
    [SerializeFieldWithLevel(231)]
    public bool invertOnOff;

    protected SwitchSystem switchSystem;

    private FarseerCoroutine activationCoroutine;

    protected override IEnumerable AwakeEx()
    {
        // The switch handler is attached only after both the base awake and the SwitchSystem
        // lookup have finished.
        yield return WaitAll(base.AwakeEx(), GetService(out switchSystem));

        onMultiSwitchStateChanged += SetActiveState;
    }

    protected override void OnDestroyEx()
    {
        base.OnDestroyEx();

        onMultiSwitchStateChanged -= SetActiveState;
    }

    protected override void OnLevelStateReset(LS lastState, LS state)
    {
        base.OnLevelStateReset(lastState, state);
        // A level reset drops any pending delayed activation and applies the base active state
        // immediately, without startOffset.
        ResetActivation();
    }

    protected override void OnLevelStateStart(LS lastState, LS state)
    {
        base.OnLevelStateStart(lastState, state);

        if (state == LS.Simulate || state == LS.Drive)
        {
            InitActivation();
        }
    }

    private void Deactivate(bool on)
    {
        if (!on)
            return;

        ResetActivation();
    }

    protected void ResetActivation()
    {
        if (activationCoroutine != null && activationCoroutine.Active())
        {
            activationCoroutine.Abort();
            activationCoroutine = null;
        }

        isActive = active;
    }

    protected void InitActivation()
    {
        // With no switches, nothing raises onMultiSwitchStateChanged, so activation is started
        // once by hand.
        if (switches.Count == 0)
        {
            SetActiveState(true);
        }
    }

    protected void SetActiveState(bool obj)
    {
        // The switch value is not examined: any change starts a launch if none is pending, and
        // changes arriving during the delay or ActivatorExt are dropped.
        if (activationCoroutine == null)
        {
            activationCoroutine = this.StartFarseerCoroutine(LaunchCoroutine());
        }
    }

    private IEnumerator LaunchCoroutine()
    {
        yield return new FarseerWaitForSeconds(startOffset);

        // active is read after the delay, so the state at that moment counts, not the state when
        // the switch changed.
        isActive = active;

        yield return this.StartFarseerCoroutine(ActivatorExt());

        // Cleared only after ActivatorExt completes, which lets SetActiveState start a new launch.
        activationCoroutine = null;
    }

    protected abstract IEnumerator ActivatorExt();

}
