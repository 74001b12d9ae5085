/*
 * Shows this object only while the BridgeBuilder service reports that an element is being placed
 * in build mode. Visibility is refreshed on every builder change and once on enable.
 */
using UnityEngine;
using TordeRel;

public class BridgeElementBuildingVisibility : Visibility
{
    private BridgeBuilder bridgeBuilder;

    protected override void OnEnableEx()
    {
        base.OnEnableEx();
        if (bridgeBuilder == null)
        {
            this.GetService<BridgeBuilder>(ref this.bridgeBuilder);
        }
        bridgeBuilder.Changed += this.BridgeBuilder_Changed;
        // Applies the current state right away. The handler ignores its argument, so passing null
        // is fine.
        BridgeBuilder_Changed(null);
    }

    protected override void OnDisableEx()
    {
        base.OnDisableEx();
        bridgeBuilder.Changed -= this.BridgeBuilder_Changed;
    }

    private void BridgeBuilder_Changed(TordeRel.IDependencyObject obj)
    {
        this.SetVisible(bridgeBuilder.IsPlacingElementInBuildMode());
    }
}
