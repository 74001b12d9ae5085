/*
 * Shows or hides a long-press indicator for the nearest parent BridgeConstructionElement. AwakeEx
 * resolves the input actions service and finds that element. While the component is enabled, each
 * manipulation of the element sets visibility from IngameInputActions.ShowLongPressIndicator.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TordeRel;

public class BridgeConstructionElementLongPressIndicatorVisibility : Visibility {

    private BridgeConstructionElement element;

    IngameInputActions ingameInputActions;

    protected override IEnumerable AwakeEx() {
        yield return TordeRel.InitializationBehaviour.WaitAll(
            base.AwakeEx(),
            GetService(ref ingameInputActions));

        // Needs a BridgeConstructionElement on this object or a parent, because OnEnableEx and
        // OnDisableEx use it without a null check.
        element = GetComponentInParent<BridgeConstructionElement>();
    }

    protected override void OnEnableEx() {
        base.OnEnableEx();
        element.elementManipulated += OnElementManipulated;
    }

    protected override void OnDisableEx() {
        base.OnDisableEx();
        element.elementManipulated -= OnElementManipulated;
    }

    void OnElementManipulated() {
        SetVisible(ingameInputActions.ShowLongPressIndicator());
    }

}
