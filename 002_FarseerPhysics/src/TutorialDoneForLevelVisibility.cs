/*
 * Shows its object only when a level is selected, a tutorial exists for that level's name, and the
 * profile marks that tutorial as finished. The check runs again on every service change, so it
 * follows both level selection and tutorial progress.
 */
using System.Collections;
using TordeRel;

public class TutorialDoneForLevelVisibility : Visibility
{
	private Tutorial tutorial;
	private TutorialProfile tutProfile;
	private IBinding<LevelTargetInfo> selectedLevelBinding;

	protected override IEnumerable AwakeEx()
	{
		yield return WaitAll(
			base.AwakeEx(),
			GetService(out tutorial),
			GetService(out tutProfile),
			GetService(out selectedLevelBinding));
	}

	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();

		// The null check comes first, so the name lookups are skipped when no level is selected.
		SetVisible(selectedLevelBinding.Data != null && 
		tutorial.TutorialExistsForLevel(selectedLevelBinding.Data.name) && 
		tutProfile.IsTutorialFinished(selectedLevelBinding.Data.name));
	}
}
