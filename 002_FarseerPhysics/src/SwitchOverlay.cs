/*
 * A pressure plate: the switch turns on when a pressable entity enters the trigger and goes off
 * once no recorded pressable fixture remains. enteredFixtures holds those fixtures without
 * duplicates and is cleared on level reset, so contacts from an earlier run don't keep the plate
 * down.
 */
using System;
using System.Collections.Generic;
using FarseerPhysics.Dynamics;
using UnityEngine;

[SerializeWithLevel]
public class SwitchOverlay : Switch
{
	private List<Fixture> enteredFixtures = new List<Fixture>();

	protected override void Awake()
	{
		base.Awake();
		farseerRigidbody.TriggerEntered += FarseerRigidbody_TriggerEntered;
		farseerRigidbody.TriggerExited += FarseerRigidbody_TriggerExited;
	}

	protected override void OnDestroyEx()
	{
		base.OnDestroyEx();
		if (farseerRigidbody != null)
		{
			farseerRigidbody.TriggerEntered -= FarseerRigidbody_TriggerEntered;
			farseerRigidbody.TriggerExited -= FarseerRigidbody_TriggerExited;
		}
	}

	protected override void OnLevelStateReset(LS lastState, LS state)
	{
		base.OnLevelStateReset(lastState, state);
		enteredFixtures.Clear();
	}

	private void FarseerRigidbody_TriggerEntered(Fixture connected, Fixture other, FarseerPhysics.Dynamics.Contacts.Contact contact)
	{
		Portal2DEntityParent componentInParent = (other.UserData as FarseerCollider).gameObject.GetComponentInParent<Portal2DEntityParent>();
		if (componentInParent != null && IsSwitchPressable(componentInParent))
		{
			// With invertOnOff false this fires only while the switch is off; setting invertOnOff
			// flips the test.
			if (!switchSystem.IsSwitchOn(switchName) ^ invertOnOff)
			{
				SetSwitch(true);
				AudioController.Play("CollisionButtonPress", base.transform);
			}
			if (!enteredFixtures.Contains(other))
			{
				enteredFixtures.Add(other);
			}
		}
	}

	private void FarseerRigidbody_TriggerExited(Fixture connected, Fixture other)
	{
		Portal2DEntityParent componentInParent = (other.UserData as FarseerCollider).gameObject.GetComponentInParent<Portal2DEntityParent>();
		if (componentInParent != null && IsSwitchPressable(componentInParent))
		{
			if (enteredFixtures.Contains(other))
			{
				enteredFixtures.Remove(other);
			}
			// This check runs after any pressable exit, even for a fixture that was never
			// recorded, so an empty list switches off and plays the release sound.
			if (enteredFixtures.Count == 0)
			{
				SetSwitch(false);
				AudioController.Play("CollisionButtonBack", base.transform);
			}
		}
	}
}
