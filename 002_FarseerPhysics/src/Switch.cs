/*
 * Base for level switches that drive a named switch in the shared switch system. After awake it
 * registers OnSwitched for its own name, which recomputes whether the switch may still change from
 * canBePressed, canBeReleased and invertOnOff and fires the optional animator triggers. A press
 * budget of switchCountTillBreak counts down each time OnCharacterSwitched is invoked and is
 * restored on level reset; a budget of zero means the switch never breaks.
 */
using TordeRel;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[SerializeWithLevel]
public abstract class Switch : LevelStateListeningInitializationBehaviour
{
	[SerializeFieldWithLevel(1)]
	public SwitchSystem.SwitchName switchName;
	[SerializeFieldWithLevel(2)]
	public bool canBePressed = true;
	[SerializeFieldWithLevel(3)]
	public bool canBeReleased = true;
	[SerializeFieldWithLevel(4)]
	public int switchCountTillBreak;
	[Tooltip("Only those types of entities can activate or deactivate the switch. All entities allowed when empty!")]
	[SerializeFieldWithLevel(5)]
    public List<Portal2DEntityParent.EntityType> switchableEntityTypes = new List<Portal2DEntityParent.EntityType>();
	[SerializeFieldWithLevel(6)]
	public bool invertOnOff;

	protected int pressCountLeft;
	protected SwitchSystem switchSystem;
	protected FarseerRigidbody farseerRigidbody;
	private bool maySwitch = true;

	public System.Action OnCharacterSwitched;

	public Animator triggerAnimatorOnSwitch;
	public string triggerNameOn;
	public string triggerNameOff;

	protected override void Awake()
	{
		farseerRigidbody = GetComponent<FarseerRigidbody>();
		base.Awake();
	}

	protected override IEnumerable AwakeEx()
	{
		pressCountLeft = switchCountTillBreak;

		yield return WaitAll(base.AwakeEx(), GetService(ref switchSystem));

		OnCharacterSwitched += () =>
		{
			if (pressCountLeft > 0) {
				pressCountLeft--;
            }
			SetChanged();
		};

		switchSystem.RegisterOnSwitch (switchName, OnSwitched);
	}

	protected override void OnLevelStateReset(LS lastState, LS state)
	{
		base.OnLevelStateReset(lastState, state);
		pressCountLeft = switchCountTillBreak;
		SetChanged();
	}

	protected void OnSwitched (bool on)
	{
		if (invertOnOff) {
			// Without inversion, a switch that is on with canBeReleased false may no longer
			// change, since its next change would be a release.
			maySwitch = (!on && canBeReleased) || (on && canBePressed);
		} else {
			maySwitch = (on && canBeReleased) || (!on && canBePressed);
		}

		if (triggerAnimatorOnSwitch != null) {
			if (on && !string.IsNullOrEmpty(triggerNameOn)) {
				triggerAnimatorOnSwitch.SetTrigger(triggerNameOn);
			} else if (!on && !string.IsNullOrEmpty(triggerNameOff)) {
				triggerAnimatorOnSwitch.SetTrigger(triggerNameOff);
			}
		}
		
		SetChanged ();
	}

	public bool IsSwitchBroken()
	{
		return switchCountTillBreak > 0 && pressCountLeft == 0;
	}

	public bool IsSwitchPressable(Portal2DEntityParent entityParent)
	{
        return IsSwitchPressable() && !entityParent.isDestroyed 
                        && (switchableEntityTypes.Count == 0 || switchableEntityTypes.Contains(entityParent.entityType));
	}   

    public bool IsSwitchPressable()
    {
        // Pressing is allowed only in the Drive or Simulate level states.
        return maySwitch && !IsSwitchBroken() && (levelStateManager.state == LS.Drive || levelStateManager.state == LS.Simulate);
    }

	protected void SetSwitch (bool pressed)
	{
		// The pressed state is XORed with invertOnOff, so pressing an inverted switch turns it
		// off.
		switchSystem.SetSwitchStateManually(switchName, pressed ^ invertOnOff);
	}
}
