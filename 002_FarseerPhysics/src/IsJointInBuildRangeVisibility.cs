/*
 * Shows its object while this BridgeJoint is within build reach of either the bridge builder or
 * the joint mover. Enabling and both services' change events route into OnServiceChanged, which
 * re-evaluates the combined check.
 */
using TordeRel;
using System.Collections;
using UnityEngine;

public class IsJointInBuildRangeVisibility : Visibility
{
    private BridgeBuilder bridgeBuilder;
    private JointMover jointMover;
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
            // Services are looked up only on the first enable and reused after re-enabling.
            GetService(out bridgeBuilder);
        }

        if (jointMover == null)
        {
            GetService(out jointMover);
        }

        bridgeBuilder.Changed += BridgeBuilder_Changed;
        jointMover.Changed += BridgeBuilder_Changed;
        // Evaluated on enable so the state is correct before either service raises a change.
        OnServiceChanged();
    }

    protected override void OnDisableEx()
    {
        base.OnDisableEx();
        bridgeBuilder.Changed -= BridgeBuilder_Changed;
        jointMover.Changed -= BridgeBuilder_Changed;
    }

    void BridgeBuilder_Changed(IDependencyObject obj)
    {
        OnServiceChanged();
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();
        SetVisible(bridgeBuilder.isJointInBuildReach(bridgeJoint) || jointMover.isJointInBuildReach(bridgeJoint));
    }
}
