/*
 * A button that, when clicked, calls the resolved options manager to save the options.
 */
using TordeRel;

public class ApplyOptionsButton : CSButton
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
        optionsManager.SaveOptions();
    }
}
