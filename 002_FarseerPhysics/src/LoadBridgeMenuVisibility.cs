/*
 * Shows the load-bridge menu only when a level is selected and it has at least one bridge save,
 * rechecked on every service change.
 */
using System.Collections;
using TordeRel;

public class LoadBridgeMenuVisibility : Visibility
{
	private IBinding<LevelTargetInfo> selectedLevelBinding;

	protected override IEnumerable AwakeEx()
	{
		yield return WaitAll(base.AwakeEx(), GetService(out selectedLevelBinding));
	}

	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();
		SetVisible(selectedLevelBinding.Data != null && selectedLevelBinding.Data.HasAnyBridgeSavegame());
	}
}
