/*
 * Base for option entries: it resolves the options manager and localizer, then subscribes the
 * subclass's ApplyOption and CancelOption to the manager's apply and cancel events, so one manager
 * call reaches every live entry; it unsubscribes on destroy.
 */
using TordeRel;
using TMPro;
using UnityEngine.UI;

public abstract class AOptionEntry : InitializationBehaviour
{
    public string fieldNameLokaString;

    protected OptionsManager optionsManager;
    protected ConfigurableLocalizer localizer;

    protected override System.Collections.IEnumerable AwakeEx()
    {
        yield return InitializationBehaviour.WaitAll(
            base.AwakeEx(),
            GetService(ref optionsManager),
            GetService(ref localizer));

        optionsManager.OnCancelOptions += CancelOption;
        optionsManager.OnApplyOptions += ApplyOption;
    }

    protected override void OnDestroyEx()
    {
        base.OnDestroyEx();

        optionsManager.OnCancelOptions -= CancelOption;
        optionsManager.OnApplyOptions -= ApplyOption;
    }

    protected override void OnEnableEx()
    {
        base.OnEnableEx();

        // Each time the entry is enabled, it reloads its shown value from the stored settings.
        SetValueFromProfile();
    }

    protected abstract void ApplyOption();

    protected abstract void SetValueFromProfile();

    protected abstract void CancelOption();

    public abstract bool SomethingToApply();
}
