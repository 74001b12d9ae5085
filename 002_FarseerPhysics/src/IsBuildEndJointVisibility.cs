/*
 * Shows its object only while the bridge builder is placing an element in build mode and that
 * element's end joint is this object's BridgeJoint, re-evaluating on each builder change.
 */
using TordeRel;
using System.Collections;
using UnityEngine;

public class IsBuildEndJointVisibility : Visibility
{
    private BridgeBuilder bridgeBuilder;
    private BridgeJoint bridgeJoint;
    
    protected override IEnumerable AwakeEx()
    {
        yield return InitializationBehaviour.WaitAll(base.AwakeEx(), GetService(out bridgeJoint));
    }

    protected override void OnEnableEx()
    {
        base.OnEnableEx();

        if (bridgeBuilder == null)
        {
            GetService(out bridgeBuilder);
        }

        bridgeBuilder.Changed += BridgeBuilder_Changed;

        // Called once on enable so visibility is correct before the first change event.
        BridgeBuilder_Changed(null);
    }

    protected override void OnDisableEx()
    {
        base.OnDisableEx();

        bridgeBuilder.Changed -= BridgeBuilder_Changed;
    }

    void BridgeBuilder_Changed(IDependencyObject obj)
    {
        SetVisible(bridgeBuilder.IsPlacingElementInBuildMode() && bridgeBuilder.GetBuildingEndJoint() == bridgeJoint);
    }
}
