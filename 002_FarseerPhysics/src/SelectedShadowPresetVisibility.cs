/*
 * Calls SetVisible with whether the options profile's shadowPreset name is in visibleOn. This is
 * re-evaluated on every OnServiceChanged once awake has obtained that profile.
 */
using System.Collections;
using System.Collections.Generic;
using TordeRel;
using UnityEngine;

public class SelectedShadowPresetVisibility : Visibility
{
	[SerializeField]
	List<string> visibleOn = new List<string>();

	OptionsProfile options;
	
	protected override IEnumerable AwakeEx()
	{
		yield return WaitAll(base.AwakeEx(), GetService(ref options, null, false, true));
	}

	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();

		SetVisible(visibleOn.Contains(options.shadowPreset));
	}
}
