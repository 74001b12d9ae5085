/*
 * Starts the registered timers when the listed switches of the SwitchSystem are on, in ANY or ALL
 * mode, and applies the controlType when they turn off. Every registered switch change recomputes
 * the combined state. Only a change of that state raises onMultiSwitchStateChanged, which leads to
 * OnSwitchTriggered.
 */
using TordeRel;
using Game;
using System;
using System.Collections.Generic;
using UnityEngine;

[SerializeWithLevel]
public class StartAnimationTimerOnSwitch : ExternalAnimationTimerController {

    public enum ActivationType {
        ANY = 0,
        ALL = 1,
    }

    public Action<bool> onMultiSwitchStateChanged;

    [SerializeFieldWithLevel(243)]
    public ActivationType activateOn;

    protected bool multiSwitchState = false;

    private SwitchSystem switchSystem;

    [SerializeFieldWithLevel(244)]
    public List<SwitchSystem.SwitchName> switches = new List<SwitchSystem.SwitchName>(new SwitchSystem.SwitchName[] { SwitchSystem.SwitchName.OFF1 });

    private bool CheckAnySwitch() {
        for (int i = 0; i < switches.Count; i++) {
            if (this.switchSystem.IsSwitchOn(switches[i])) {
                return true;
            }
        }

        return false;
    }

    private bool CheckAllSwitches() {
        for (int i = 0; i < switches.Count; i++) {
            if (!this.switchSystem.IsSwitchOn(switches[i])) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// With no switches listed, this is always true; no switch is registered then, so Switched
    /// never runs.
    /// </summary>
    protected bool mayLaunch {

        get {
            if (this.switches.Count > 0)
                switch (this.activateOn) {
                    case ActivationType.ANY:
                        return this.CheckAnySwitch();
                    case ActivationType.ALL:
                        return this.CheckAllSwitches();
                }

            return true;
        }
    }

    protected override System.Collections.IEnumerable AwakeEx() {

        yield return WaitAll(base.AwakeEx(), GetService(ref switchSystem));

        // register switches
        this.onMultiSwitchStateChanged += this.OnSwitchTriggered;
        for (int i = 0; i < switches.Count; i++) {
            this.switchSystem.RegisterOnSwitch(switches[i], Switched);
        }
    }

    protected override void OnDestroyEx() {
        base.OnDestroyEx();
        this.onMultiSwitchStateChanged -= this.OnSwitchTriggered;
    }

    /// <summary>
    /// The passed switch value is not used; the state is recomputed from all listed switches. For
    /// example, in ALL mode with two switches, turning on only the first leaves the state false and
    /// raises nothing.
    /// </summary>
    private void Switched(bool obj) {
        // current state
        if (mayLaunch != multiSwitchState) {
            multiSwitchState = mayLaunch;

            if (this.onMultiSwitchStateChanged != null) {
                this.onMultiSwitchStateChanged(multiSwitchState);
            }
        }
    }

    private void OnSwitchTriggered(bool on) {
        if (on) {
            this.StartAnimations();
        } else {
            // The Once values do nothing when the switches turn off; they are handled by the end
            // check in the base class.
            switch (this.controlType) {
                case RunType.AsLongAsOnResetOnEnd:
                    this.ResetAnimations();
                    break;
                case RunType.AsLongAsOnLeaveOnEnd:
                    this.StopAnimations();
                    break;
                case RunType.AsLongAsOnReverseOnEnd:
                    this.ReverseAnimations();
                    break;
            }
        }
    }

    /// <summary>
    /// At the end of a run, the base fixed update calls this for OnceAndResetOnEndOfAnim, so while
    /// the switches stay on, the timers restart from 0 and loop.
    /// </summary>
    protected override void ResetAnimations() {
        base.ResetAnimations();

        // if the timer has only one run and the switches are still on, we rerun the timer here
        if (controlType == RunType.OnceAndResetOnEndOfAnim && multiSwitchState)
            StartAnimations();
    }
}
