/*
 * Shows this object only while the delete button's count of correct pattern presses equals
 * onState, and rechecks this on each service change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TordeRel;

public class DeleteSavegamePatternStateVisibility : Visibility
{
	public int onState;

	DeleteSavegameButton deleteSavegameButton;

	protected override IEnumerable AwakeEx()
	{
		yield return WaitAll(base.AwakeEx(), GetService(ref deleteSavegameButton));
	}

	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();

		SetVisible(deleteSavegameButton.controllerPatternOkCount == onState);
	}
}
