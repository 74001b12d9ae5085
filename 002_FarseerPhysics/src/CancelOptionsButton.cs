/*
 * A button that, when clicked, calls the resolved options manager to cancel the options.
 */
using TordeRel;

public class CancelOptionsButton : CSButton
{
    private OptionsManager optionsManager;

    protected override System.Collections.IEnumerable AwakeEx()
    {
        yield return InitializationBehaviour.WaitAll(
            base.AwakeEx(),
            GetService(ref this.optionsManager));
    }

    protected override void OnClicked()
    {
        optionsManager.CancelOptions();
    }
}
