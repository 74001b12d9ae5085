/*
 * A button that fires the fixed "TutorialOk" event on the tutorial service resolved in AwakeEx
 * when clicked.
 */
using UnityEngine;
using System.Collections;
using TordeRel;

public class TutorialOkButton : CSButton
{
	private Tutorial tutorial;

	protected override IEnumerable AwakeEx()
	{
		return WaitAll(
			base.AwakeEx(),
			GetService(out tutorial));
	}		

	protected override void OnClicked()
	{
		tutorial.FireTutorialEvent("TutorialOk");
	}
}
