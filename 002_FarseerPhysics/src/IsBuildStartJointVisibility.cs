/*
 * Marks this object's BridgeJoint as the start of the current action and tints a renderer's
 * material to tell build mode from move mode. Changes from the bridge builder, the joint mover and
 * the tutorial notifier all run the same check in OnServiceChanged. Build mode takes precedence
 * over move mode, and either case stays hidden unless the tutorial has building enabled.
 */
using TordeRel;
using System.Collections;
using UnityEngine;

public class IsBuildStartJointVisibility : TordeRel.Visibility
{
    private BridgeBuilder bridgeBuilder;
    private BridgeJoint bridgeJoint;
    private JointMover jointMover;

    public Renderer rend;
    Material mat;
    public Color buildModeColor;
    public Color moveModeColor;

    private TutorialActionNotificator tutActionNotificator;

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

        if (jointMover == null)
        {
            GetService(out jointMover);
        }

        if (tutActionNotificator == null)
        {
            GetService(out tutActionNotificator);
        }

        if (rend != null)
        {
            // The shared material is tinted, so the colour change shows on every renderer that
            // uses it; with no renderer assigned, colouring is skipped.
            mat = rend.sharedMaterial;
        }
        bridgeBuilder.Changed += BridgeBuilder_Changed;
        jointMover.Changed += BridgeBuilder_Changed;
        tutActionNotificator.Changed += BridgeBuilder_Changed;
        BridgeBuilder_Changed(null);
    }

    protected override void OnDisableEx()
    {
        base.OnDisableEx();
        bridgeBuilder.Changed -= BridgeBuilder_Changed;
        jointMover.Changed -= BridgeBuilder_Changed;
        tutActionNotificator.Changed -= BridgeBuilder_Changed;
    }

    void BridgeBuilder_Changed(TordeRel.IDependencyObject obj)
    {
	    OnServiceChanged();
    }

	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();

		// Steel placement falls through to the move-mode check and, if the mover is not in
		// control, hides the object.
		if (bridgeBuilder.IsPlacingElementInBuildMode() && bridgeBuilder.GetCurrentBuildType() != BridgeLinkType.Steel)
        {
           
			SetVisible(bridgeBuilder.GetBuildingStartJoint() == bridgeJoint && tutActionNotificator.buildEnabled);
            SetMaterialColor(buildModeColor);
			return;
        }

        if (jointMover.isInControl)
        {
            SetVisible(jointMover.GetCurrentJoint() == bridgeJoint && tutActionNotificator.buildEnabled);
            SetMaterialColor(moveModeColor);
            return;
        }

        SetVisible(false);
	}

    void SetMaterialColor(Color col)
    {
        if (mat != null)
        {
            mat.color = col;
        }
    }
}
