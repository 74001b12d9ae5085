/*
 * Reports whether UI elements under a screen point should block gesture input. It raycasts through
 * the current EventSystem and reuses one pointer event and one result list across calls.
 */
using TordeRel;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class FingerGesturesInputMask : InitializationBehaviour {
    private PointerEventData pointerEventData;
    private List<RaycastResult> raycastResults;

    /// <summary>
    /// Returns true if more than one element under the pointer is not tagged DoNotMaskInput.
    /// </summary>
    public bool IsPointerBlockedByGui(Vector2 screenPixelPos) {
        // The pointer event is created on first use and only reset afterward, so no state carries
        // over from the previous query.
        if (pointerEventData == null) {
            pointerEventData = new PointerEventData(EventSystem.current);
        } else {
            pointerEventData.Reset();
        }

        if (raycastResults == null) {
            raycastResults = new List<RaycastResult>();
        }

        pointerEventData.position = screenPixelPos;
        EventSystem.current.RaycastAll(pointerEventData, raycastResults);

        // A single hit never blocks, even if it is untagged. It takes two or more untagged hits to
        // block.
        if (raycastResults.Count > 1) {
            var counter = raycastResults.Where(x => x.gameObject.tag != "DoNotMaskInput").Count();
            if (counter > 1) {
                return true;
            }
        }

        return false;
    }
}
