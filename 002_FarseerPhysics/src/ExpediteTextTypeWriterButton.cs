/*
 * When clicked, skips the linked typewriter to its end and, if a tutorial service was found and
 * expediteTutorial is set, also shortens the tutorial's current wait.
 */
using TordeRel;
using System.Collections;
using UnityEngine;

public class ExpediteTextTypeWriterButton : CSButton
{
	[SerializeField]
	private UITextTypeWriter uiTextTypeWriter;

	private Tutorial tutorial;

	public bool expediteTutorial = true;

	protected override IEnumerable AwakeEx()
	{
		yield return WaitAll(base.AwakeEx(), TryGetService(out tutorial));
	}

	override protected void OnClicked()
	{
		uiTextTypeWriter.Expedite();
		if (tutorial != null && expediteTutorial)
		{
			tutorial.ExpediteCurrentWait();
		}
	}
}
