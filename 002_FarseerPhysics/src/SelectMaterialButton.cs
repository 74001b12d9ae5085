/*
 * On click, sets the resolved BridgeBuilder's current build type to the bound material, making
 * that material the one used for building.
 */
using System.Collections;
using TordeRel;

public class SelectMaterialButton : CSButton
{
    [Injected] private IBinding<BridgeLinkType> material;
    [Injected] private BridgeBuilder gameInputController;

    protected override IEnumerable AwakeEx()
    {
        yield return InitializationBehaviour.WaitAll(
            base.AwakeEx(),
            this.GetService(out this.material),
            this.GetService(out this.gameInputController));
    }

    protected override void OnClicked()
    {
        // An unbound material binding makes the click do nothing.
        if (this.material.IsBound)
        {
            this.gameInputController.SetCurrentBuildType(this.material.Data);
        }
    }
}
