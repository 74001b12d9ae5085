/*
 * Shows its object when the bound target reports IsTargetUnlocked, recomputed only when that
 * target binding itself changes.
 */
using System.Collections;
using TordeRel;

public class IsTargetUnlockedVisibility : Visibility
{
    private IBinding<TargetInfo> binding;

	protected override IEnumerable AwakeEx()
    {
        yield return InitializationBehaviour.WaitAll(
            base.AwakeEx(),
            GetService(out binding)
        );
    }

    protected override void OnServiceChanged()
    {
        if( HasChanged(binding) ) {
            SetVisible(binding.Data.IsTargetUnlocked());
        }
    }
}
