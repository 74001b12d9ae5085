/*
 * Holds one named on/off switch whose starting value comes from its name: names containing "ON",
 * such as ON3 or ION1, start on. Listeners fire only when the value actually changes.
 */
using System;
using UnityEngine;

[Serializable]
public class RuntimeSwitch
{
	public SwitchSystem.SwitchName switchName;

	[SerializeField]
	private bool _state;

	private event Action<bool> OnTrigger;

	[SerializeField]
	public bool State
	{
		get
		{
			return _state;
		}
		set
		{
			if (_state != value)
			{
				_state = value;
				if (this.OnTrigger != null)
				{
					this.OnTrigger(_state);
				}
			}
		}
	}

	public RuntimeSwitch(SwitchSystem.SwitchName switchName)
	{
		this.switchName = switchName;
		State = switchName.ToString().Contains("ON");
	}

	public void Trigger()
	{
		State = !State;
	}

	/// <summary>
	/// Calls the new handler at once with the current state, so a listener starts in sync without
	/// waiting for a change.
	/// </summary>
	public void RegisterOnSwitchTriggered(Action<bool> OnTriggered)
	{
		OnTrigger += OnTriggered;
		OnTriggered(State);
	}

	public void UnRegisterOnSwitchTriggered(Action<bool> OnTriggered)
	{
		OnTrigger -= OnTriggered;
	}

	public void LevelReset()
	{
		State = switchName.ToString().Contains("ON");
	}
}
