/*
 * Draws a two-point ghost line from the position being built or moved to this object's position,
 * using a LineRenderer on the same GameObject. Builder and mover changes both refresh it; build
 * placement wins over joint moving, and with neither active the line is hidden.
 */
using TordeRel;
using UnityEngine;

public class PrecedingBridgeLinkGhostLinePositions : InitializationBehaviour
{
    private BridgeBuilder builder;
    private JointMover jointMover;

    private LineRenderer lineRenderer;
   
    protected override void OnEnableEx()
    {
        base.OnEnableEx();
        if (builder == null)
        {
            GetService(out builder);
        }

        if (jointMover == null)
        {
            GetService(out jointMover);
        }

        if (lineRenderer == null)
        {
            lineRenderer = GetComponent<LineRenderer>();
        }

        // Hidden until the first refresh decides otherwise, so no stale line shows.
        lineRenderer.enabled = false;

        builder.Changed += Builder_Changed;
        jointMover.Changed += Builder_Changed;

        Builder_Changed(null);
    }

    protected override void OnDisableEx()
    {
        base.OnDisableEx();

        builder.Changed -= Builder_Changed;
        jointMover.Changed -= Builder_Changed;
    }

    void Builder_Changed(IDependencyObject obj)
    {
        OnServiceChanged();
        if (builder.IsPlacingElementInBuildMode())
        {
            // The first point comes from plane coordinates and is converted to world space; the
            // second is this object's own world position.
            lineRenderer.SetPosition(0, BridgeController.PlaneToWorldCoord(builder.GetBuildingEndPosition()));

            lineRenderer.SetPosition(1, transform.position);
            lineRenderer.enabled = true;
            return;
        }

        if (jointMover.isInControl)
        {
            lineRenderer.SetPosition(0, BridgeController.PlaneToWorldCoord(jointMover.GetCurrentJoint().GetCurrentPos()));

            lineRenderer.SetPosition(1, transform.position);
            lineRenderer.enabled = true;
            return;
        }

        lineRenderer.enabled = false;
    }
}
