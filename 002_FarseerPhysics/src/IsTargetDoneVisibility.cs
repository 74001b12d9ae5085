/*
 * Shows its object when the bound target reports IsTargetDone for minDoneMode. The mode is NORMAL
 * unless changed in the inspector, and an unbound target hides it.
 */
using System.Collections;
using TordeRel;

public class IsTargetDoneVisibility : Visibility
{
    private IBinding<TargetInfo> binding;
    public SerializedLevel.Mode minDoneMode = SerializedLevel.Mode.NORMAL;

	protected override IEnumerable AwakeEx()
    {
        yield return InitializationBehaviour.WaitAll(
            base.AwakeEx(),
            GetService(out binding)
        );
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();

        SetVisible(binding.Data != null && binding.Data.IsTargetDone( minDoneMode ));
    }
}
