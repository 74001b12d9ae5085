/*
 * Shows its object when the selected target has the same consecutiveNumber as the bound target.
 * Matching is by number, not by reference, and no selection hides it.
 */
using System.Collections;
using TordeRel;

public class IsTargetSelectedVisibility : Visibility
{
	private IBinding<TargetInfo> targetRootBinding;
	private SelectedTargetBinding selectedTargetBinding;


	protected override IEnumerable AwakeEx ()
	{
		yield return InitializationBehaviour.WaitAll (
			base.AwakeEx (),
			GetService (out targetRootBinding),
			GetService (out selectedTargetBinding)
		);
	}

	protected override void OnServiceChanged ()
	{
		base.OnServiceChanged ();

		SetVisible (selectedTargetBinding.Data != null && selectedTargetBinding.Data.consecutiveNumber == targetRootBinding.Data.consecutiveNumber);
	}
}
