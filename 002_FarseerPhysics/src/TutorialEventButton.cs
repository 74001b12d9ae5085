/*
 * A button that, when clicked, fires the event name set in the inspector on the tutorial service
 * resolved in AwakeEx.
 */
using UnityEngine;
using System.Collections;
using TordeRel;

public class TutorialEventButton : CSButton
{
	[SerializeField]
	private string eventName;

	private Tutorial tutorial;

	protected override IEnumerable AwakeEx()
	{
		return WaitAll(
			base.AwakeEx(),
			GetService(out tutorial));
	}

	protected override void OnClicked()
	{
		tutorial.FireTutorialEvent(eventName);
	}
}
