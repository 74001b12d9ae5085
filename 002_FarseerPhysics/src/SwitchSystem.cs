/*
 * Keeps the level's switch states as a list of RuntimeSwitch objects, each created the first time
 * its name is asked for. Every public call goes through GetSwitch, which registers the name if it
 * is missing and then looks it up. On level reset each switch returns to the state its name
 * implies, firing its listeners if that changes the value.
 */
using TordeRel;
using System;
using System.Collections.Generic;
using UnityEngine;

public class SwitchSystem : LevelStateListeningInitializationBehaviour
{
	public enum SwitchName
	{
		OFF1,
		OFF2,
		OFF3,
		OFF4,
		OFF5,
		OFF6,
		OFF7,
		OFF8,
		OFF9,
		OFF10,
		ON1,
		ON2,
		ON3,
		ON4,
		ON5,
		ON6,
		ON7,
		ON8,
		ON9,
		ON10,
		IOFF1,
		IOFF2,
		IOFF3,
		ION1,
		ION2,
		ION3,
		HIERARCHY
	}

	public List<RuntimeSwitch> switches = new List<RuntimeSwitch>();

	protected override void OnLevelStateReset(LS lastState, LS state)
	{
		base.OnLevelStateReset(lastState, state);
		for (int i = 0; i < switches.Count; i++)
		{
			switches[i].LevelReset();
		}
	}

	private void RegisterSwitch(SwitchName sw)
	{
		// HIERARCHY is never added, so after this error is logged GetSwitch returns null for it.
		if (sw == SwitchName.HIERARCHY)
		{
			Debug.LogError("You are trying to directly register the hierarchySwitch which is not allowed. this is only a placeholder to get overwritten by another switchName!");
		}
		else if (!switches.Exists((RuntimeSwitch x) => x.switchName == sw))
		{
			switches.Add(new RuntimeSwitch(sw));
		}
	}

	private RuntimeSwitch GetSwitch(SwitchName sw)
	{
		RegisterSwitch(sw);
		for (int i = 0; i < switches.Count; i++)
		{
			if (switches[i].switchName == sw)
			{
				return switches[i];
			}
		}
		return null;
	}

	public bool IsSwitchOn(SwitchName sw)
	{
		return GetSwitch(sw).State;
	}

	public void TriggerSwitch(SwitchName sw)
	{
		GetSwitch(sw).Trigger();
	}

	public void SetSwitchStateManually(SwitchName sw, bool state)
	{
		GetSwitch(sw).State = state;
	}

	public void RegisterOnSwitch(SwitchName sw, Action<bool> onSwitch)
	{
		GetSwitch(sw).RegisterOnSwitchTriggered(onSwitch);
	}

	public void UnRegisterOnSwitch(SwitchName sw, Action<bool> onSwitch)
	{
		GetSwitch(sw).UnRegisterOnSwitchTriggered(onSwitch);
	}
}
