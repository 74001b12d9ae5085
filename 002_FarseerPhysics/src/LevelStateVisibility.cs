/*
 * Shows this object only while the level state is one of visibleOn; an empty array keeps it
 * hidden.
 */
using UnityEngine;
using TordeRel;

public class LevelStateVisibility : Visibility
{
	public LS[] visibleOn = new LS[0];
	private LevelStateManager levelStateManager;
	
	protected override void OnEnableEx()
	{
		base.OnEnableEx();

		if (levelStateManager == null)
		{
			// Fetched synchronously so the manager is usable on the next lines on the first
			// enable.
			GetService(ref levelStateManager, synchron : true);
		}

		levelStateManager.AddStartAction(LevelStateStart);
		levelStateManager.AddResumeAction(LevelStateStart);
		// Applies the current state at once; the handler reads only its second argument, so the
		// LS.Unloaded value is never used.
		LevelStateStart(LS.Unloaded, levelStateManager.state);
	}
	protected override void OnDisableEx()
	{
		base.OnDisableEx();

		levelStateManager.RemoveStartAction(LevelStateStart);
		levelStateManager.RemoveResumeAction(LevelStateStart);
	}

	protected void LevelStateStart(LS arg1, LS arg2)
	{
		var visible = false;
		for (var i = 0; i < visibleOn.Length; i++)
		{
			if (visibleOn[i] == arg2)
			{
				visible = true;
				break;
			}
		}
		SetVisible(visible);
	}
}
