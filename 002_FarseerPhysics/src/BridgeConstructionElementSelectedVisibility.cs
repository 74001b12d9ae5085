/*
 * Shows this object only while the cursor snapper's current element is the parent
 * BridgeConstructionElement. Both references are looked up lazily on the first enable. Visibility
 * is re-evaluated on each manipulation event of that element, and once right away on enable.
 */
using UnityEngine;
using TordeRel;

public class BridgeConstructionElementSelectedVisibility : Visibility
{
    private BridgeConstructionElement bridgeConstructionElement;
    private CursorPositionSnapper snapper;

    protected override void OnEnableEx()
    {
        base.OnEnableEx();
        if (snapper == null)
        {
            snapper = CursorPositionSnapper.instance;
        }
        if (bridgeConstructionElement == null)
        {
            this.bridgeConstructionElement = this.GetComponentInParent<BridgeConstructionElement>();
        }
        this.bridgeConstructionElement.elementManipulated += this.BridgeConstructionElement_elementManipulated;
        // The immediate call matches visibility to the current selection without waiting for the
        // next manipulation event.
        BridgeConstructionElement_elementManipulated();
    }

    protected override void OnDisableEx()
    {
        base.OnDisableEx();
        this.bridgeConstructionElement.elementManipulated -= this.BridgeConstructionElement_elementManipulated;
    }

    private void BridgeConstructionElement_elementManipulated()
    {
        // Hidden when there is no snapper or nothing is selected. Otherwise the instance IDs are
        // compared, so only this exact element counts.
        this.SetVisible(snapper != null && snapper.currentElement != null && snapper.currentElement.GetInstanceID() == this.bridgeConstructionElement.GetInstanceID());
    }
}
