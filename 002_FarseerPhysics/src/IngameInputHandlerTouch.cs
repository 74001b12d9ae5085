/*
 * Turns touch input into bridge building. A primary-finger press prepares an element and restarts
 * a position history, dragging first starts the element and then moves its end point with a finger
 * offset, and lifting finishes it at a position corrected from that history. Double taps remove
 * the element under the press, and failed builds are cancelled with an error sound. The register
 * and unregister overrides attach and detach the same four handlers.
 */
using UnityEngine;

public class IngameInputHandlerTouch : AIngameInputHandlerImplementation
{
    private FingerTouchUpFixer touchFixer = new FingerTouchUpFixer ();
    private GarbageFreeStringBuilder sb = new GarbageFreeStringBuilder (128);

    public override bool useFingerOffset { get { return !DeviceInput.IsUsingPen (); } }

    public override void RegisterHandler (IngameInputActions inputActions)
    {
        base.RegisterHandler (inputActions);
        inputActions.OnPointerDown += InputActions_OnPointerDown;
        inputActions.OnBuildDrag += InputActions_OnDragMove;
        inputActions.OnPointerUp += InputActions_OnPointerUp;
        inputActions.OnDoubleClick += InputActions_OnDoubleClick1;
    }

    public override void UnRegisterHandler (IngameInputActions inputActions)
    {
        base.UnRegisterHandler (inputActions);
        inputActions.OnPointerDown -= InputActions_OnPointerDown;
        inputActions.OnBuildDrag -= InputActions_OnDragMove;
        inputActions.OnPointerUp -= InputActions_OnPointerUp;
        inputActions.OnDoubleClick -= InputActions_OnDoubleClick1;
    }

    void InputActions_OnPointerDown (Vector2 position, int index)
    {
        // Only the first pointer (index 0) drives building; other fingers are ignored here.
        if (index == 0) {
            PrepareBuildingElement ();
            touchFixer.RestartHistory ();
        }
    }

    private void InputActions_OnDragMove (Vector2 startPosition, Vector2 position, Vector2 deltaMove)
    {
        // Nothing happens while a joint is being moved or while building is not possible.
        if (jointMover.isInControl || !isBuildingPossible) {
            return;
        }

        // The first qualifying drag event only opens an element and plays the start sound; later
        // drag events take the other branch and move its end point.
        if (!bridgeBuilder.IsPlacingElementInBuildMode () && isBuildingPossible && tutActionNotificator.buildEnabled) {
            bridgeBuilder.StartBuildingElement ();
            AudioController.Play ("BuildStart");
        } else if (bridgeBuilder.IsPlacingElementInBuildMode () && tutActionNotificator.buildEnabled) {
            Vector2 pointerModified = PointerPositionWithOffset (position);

            bridgeBuilder.UpdateElementEndPoint (pointerModified, bridgeBuilder.GetNearestJointOnScreenPosition(pointerModified, 0.49f));
            AddTouchPositionToHistory (pointerModified);
        }
    }

    private void AddTouchPositionToHistory (Vector2 offsetPosition)
    {
        Vector2 stepAdaptedPosition;
        // A position is recorded only when it maps onto the grid-aligned plane, and it is stored
        // together with its aligned counterpart.
        if (bridgeBuilder.GetGridAlignedPlanePosition (offsetPosition, out stepAdaptedPosition))
        {
            touchFixer.AddToHistoryWithTimeCheck (offsetPosition, stepAdaptedPosition);
        }
    }

    private void InputActions_OnPointerUp (Vector2 position, int index)
    {
        if (jointMover.isInControl || !tutActionNotificator.buildEnabled) {
            return;
        }

        if (index == 0) {
            Vector2 pointerModified = PointerPositionWithOffset (position);
            // The release position is added first, so the history holds the final sample before
            // the corrected finger-up position is read from it.
            AddTouchPositionToHistory (pointerModified);
            Vector2 fixedPosition = touchFixer.GetFingerUpPositionFromHistory (pointerModified);
            bridgeBuilder.EndBuildingElement (fixedPosition, OnBuildNotPossible, false);
        }
    }

    private void OnBuildNotPossible (BridgeJoint start, BridgeJoint end, BuildingResult result)
    {
        bridgeBuilder.CancelBuild ();
        AudioController.Play ("BuildError");
        // Only the max-limit failure gets extra handling beyond the cancel and the sound.
        if (result == BuildingResult.MaxLimitExceeded) {
            BuildLimitExceeded();
        }
    }

    private void InputActions_OnDoubleClick1 (Vector2 downPosition, Vector2 upPosition, int index)
    {
        if (index == 0) {
            RemoveElement (downPosition);
        }
    }

    public override string GetDebugText ()
    {
        // Resetting Length reuses the one builder instead of allocating a new one per call.
        sb.Length = 0;
        sb.Append ("Touch Handler: ");
        sb.Append (Input.touchCount);
        sb.Append (" touches, multitouch enabled: ");
        sb.Append (Input.multiTouchEnabled);
        return sb.ToString ();
    }
}
