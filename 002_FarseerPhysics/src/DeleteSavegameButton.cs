/*
 * Deletes the save game either on click or when a controller user presses a sequence of prompted
 * buttons. Each correct press raises the count and picks a new prompted button, and a wrong press
 * resets the count. Reaching controllerPatternLength resets the profile and reloads the start
 * scene.
 */
using System.Collections;
using UnityEngine;
using TordeRel;
using System.Collections.Generic;

public class DeleteSavegameButton : CSButton
{
	PortalInputActions.ButtonEvent _selectedButtonEvent;
	/// <summary>
	/// Both property setters call SetChanged, so observers are signalled whenever the prompted
	/// button or the count changes.
	/// </summary>
	public PortalInputActions.ButtonEvent selectedButtonEvent
	{
		get
		{
			return _selectedButtonEvent;
		}
		private set
		{
			_selectedButtonEvent = value;
			SetChanged();
		}
	}

	int _controllerPatternOkCount = 0;
	public int controllerPatternOkCount
	{
		get
		{
			return _controllerPatternOkCount;
		}
		private set
		{
			_controllerPatternOkCount = value;
			SetChanged();
		}
	}

	List<PortalInputActions.ButtonEvent> allowedButtonEventsForDeletePattern = new List<PortalInputActions.ButtonEvent>() {
		PortalInputActions.ButtonEvent.A,
		PortalInputActions.ButtonEvent.LB,
		PortalInputActions.ButtonEvent.RB,
		PortalInputActions.ButtonEvent.START,
		PortalInputActions.ButtonEvent.X,
		PortalInputActions.ButtonEvent.Y
	};
	
	public int controllerPatternLength = 3;

	protected override IEnumerable AwakeEx()
	{
		yield return base.AwakeEx();

		inputActions.OnButtonEvent += InputActions_OnButtonEvent;

		SetNextButtonEvent();
	}
	protected override void OnDestroyEx()
	{
		base.OnDestroyEx();
		inputActions.OnButtonEvent -= InputActions_OnButtonEvent;
	}

	void SetNextButtonEvent()
	{
		selectedButtonEvent = allowedButtonEventsForDeletePattern.TakeRandom();
	}

	void InputActions_OnButtonEvent(int gamePadId, PortalInputActions.ButtonEvent button, CalraFen.ButtonPressState state)
	{
		// Only Pressed events count; other press states of any button are ignored, so they neither
		// advance nor break the pattern.
		if (state != CalraFen.ButtonPressState.Pressed)
		{
			return;
		}

		if (button == _selectedButtonEvent)
		{
			++controllerPatternOkCount;
			// With the default length of 3, three correct presses in a row trigger deletion, and
			// one wrong press in between starts the count over at 0.
			if (controllerPatternOkCount >= controllerPatternLength)
			{
				DeleteSavegame();
			}
			SetNextButtonEvent();
		}
		else
		{
			controllerPatternOkCount = 0;
		}
	}

	protected override void OnClicked()
	{
		DeleteSavegame();
	}

	/// <summary>
	/// The target and level package singletons may be absent, so each is touched only when it
	/// exists.
	/// </summary>
	void DeleteSavegame()
	{
		Profile.instance.CreateNewProfile();

		if (TargetManager.DoesSingletonInstanceExist())
		{
			TargetManager.instance.SetSelectedTarget(null, 0.0f);
		}

		if (LevelPackages.DoesSingletonInstanceExist())
		{
			LevelPackages.instance.SelectLastUnlockedLevelPackage();
		}

		SceneFader.instance.LoadScene("StartScene", false, -1.0f);
	}
}
