/*
 * Shows its object while the bridge builder's current build type equals this binding's material.
 */
using System.Collections;
using TordeRel;

public class IsMaterialSelectedVisibility : Visibility
{
    [Injected] private IBinding<BridgeLinkType> material;
    [Injected] private BridgeBuilder bridgeBuilder;

    protected override IEnumerable AwakeEx()
    {
        return InitializationBehaviour.WaitAll(
            base.AwakeEx(),
            this.GetService(out material),
            this.GetService(out bridgeBuilder));
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();

        // Visibility is recomputed only when the builder has changed or the material binding is
        // changing, so other notifications leave it as it was.
        if (HasChanged(this.bridgeBuilder) || IsChanging(this.material))
        {
            this.SetVisible(this.bridgeBuilder.GetCurrentBuildType() == this.material.Data);
        }
    }
}
