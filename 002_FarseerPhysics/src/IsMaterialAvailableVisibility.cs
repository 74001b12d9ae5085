/*
 * Shows its object when the bound level lists this binding's material among its available link
 * materials, or lists NONE, which here admits every material.
 */
using System.Collections;
using TordeRel;

public class IsMaterialAvailableVisibility : Visibility
{
    [Injected] private IBinding<BridgeLinkType> material;
    [Injected] private IBinding<LevelTargetInfo> level;

    protected override IEnumerable AwakeEx()
    {
        return InitializationBehaviour.WaitAll(
            base.AwakeEx(),
            this.GetService(out material),
            this.GetService(out level));
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();

        // No bound level means hidden.
        this.SetVisible(this.level.Data != null && (this.level.Data.availableBridgeLinkMaterials.Contains(BridgeLinkType.NONE) || this.level.Data.availableBridgeLinkMaterials.Contains(material.Data)));
    }
}
