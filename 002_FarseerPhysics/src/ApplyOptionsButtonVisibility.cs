using System.Collections;
using TordeRel;
using CustomCoroutines = TordeRel.Coroutines.CustomCoroutines;

/// <summary>
/// Shows the apply button only while some option entry holds an unapplied change.
/// </summary>
public class ApplyOptionsButtonVisibility : Visibility
{
    private OptionsViewCreator optionsViewCreator;
    private CustomCoroutines.CoroutineEx coroutine;

    protected override System.Collections.IEnumerable AwakeEx()
    {
        yield return InitializationBehaviour.WaitAll(
            base.AwakeEx(),
            GetService(ref optionsViewCreator));
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();

        // At most one check runs at a time; service changes within the same frame share it. A check
        // stopped by the deactivation of this object no longer counts as running.
        if (coroutine == null || coroutine.State != CustomCoroutines.YieldState.Yielding)
            coroutine = StartCoroutine(SetVisibleCheck());
    }

    IEnumerable SetVisibleCheck()
    {
        // The check is delayed so all option entries exist before being asked.
        yield return null; // wait one frame to be sure to have everything created!
        SetVisible(optionsViewCreator.SomethingToApply());
        // Cleared after the check so the next service change can start a new one.
        coroutine = null;
    }
}
