/*
 * Keeps the localized text's key equal to the tutorial's current localization key, checking on
 * each service change and setting it only when it differs.
 */
using System.Collections;
using TordeRel;

public class TutorialLocaStringSetter : InitializationBehaviour
{
	private Tutorial tutorial;
	private LocalizedText localizedText;

	protected override IEnumerable AwakeEx()
	{
		yield return WaitAll(
			base.AwakeEx(),
			GetService(out localizedText),
			GetService(out tutorial)
		);
	}

	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();

		if (tutorial.currentTutorialLocalizationKey == localizedText.GetKey())
		{
			return;
		}

		localizedText.SetNewKey(tutorial.currentTutorialLocalizationKey);
	}
}
