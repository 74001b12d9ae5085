using System.Collections;
using TordeRel;
using UnityEngine;

/// <summary>
/// Places a line renderer's two ends at the bound bridge link's endpoints.
/// </summary>
public class SetGhostLinePositions : InitializationBehaviour {
    public Transform leftJoint;
    public Transform rightJoint;
    private LineRenderer lineRenderer;
    private IBinding<BridgeLinkSaveData> bridgeLinkBinding;

    protected override IEnumerable AwakeEx() {
        yield return WaitAll(base.AwakeEx(), GetService(out bridgeLinkBinding));
        // The renderer is fetched only after the services are awaited.
        this.lineRenderer = GetComponent<LineRenderer>();
    }

    protected override void OnServiceChanged() {
        base.OnServiceChanged();
        // With no link data, the line keeps its current positions.
        if (bridgeLinkBinding.Data != null) {
            var link = bridgeLinkBinding.Data;
            // Link positions are plane coordinates and are converted to world space for index 0
            // (from) and index 1 (to).
            this.lineRenderer.SetPosition(0,
                                           BridgeController.PlaneToWorldCoord(link.posFrom));
            this.lineRenderer.SetPosition(1,
                                           BridgeController.PlaneToWorldCoord(link.posTo));
        }
    }

}
