/*
 * Handles pointer-style input for bridge building, with no finger offset. Pointer index 0 going up
 * either starts an element from the picked joint or toggles the link under the pointer. A later
 * release while placing ends the element and chains a new one from the resulting joint. Dragging
 * moves the element's end toward nearby joints. A click with index 1 cancels the build, and a
 * double click with index 0 deletes the picked element.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TordeRel;

public class IngameInputHandlerCursor : AIngameInputHandlerImplementation {
  /// <summary>
  /// This index marks a pointer the system released. It can finish an element being placed, but it
  /// never starts one.
  /// </summary>
  private const int FINGER_RELEASED_BY_SYSTEM_INDEX = 99;

  protected BridgeLinkToggler toggler;

  GarbageFreeStringBuilder sb = new GarbageFreeStringBuilder(128);

  public override bool useFingerOffset {
    get {
      return false;
    }
  }

  protected override IEnumerable AwakeEx() {
    yield return WaitAll(
      base.AwakeEx(),
      GetService(ref toggler)
    );
  }

  public override void RegisterHandler(IngameInputActions inputActions) {
    base.RegisterHandler(inputActions);
    inputActions.OnPointerUp += InputActions_OnPointerUp;

    inputActions.OnBuildDrag += InputActions_OnBuildDrag;

    inputActions.OnDoubleClick += InputActions_OnDoubleClick1;

    inputActions.OnClick += InputActions_OnClick1;
  }

  public override void UnRegisterHandler(IngameInputActions inputActions) {
    base.UnRegisterHandler(inputActions);
    inputActions.OnPointerUp -= InputActions_OnPointerUp;

    inputActions.OnBuildDrag -= InputActions_OnBuildDrag;

    inputActions.OnDoubleClick -= InputActions_OnDoubleClick1;

    inputActions.OnClick -= InputActions_OnClick1;
  }

  private void InputActions_OnClick1(Vector2 downPosition, Vector2 upPosition, int index) {
    // A click with index 1 aborts the element being placed.
    if (index == 1) {
      bridgeBuilder.CancelBuild();
      return;
    }
  }

  private void InputActions_OnBuildDrag(Vector2 startPosition, Vector2 position, Vector2 deltaMove) {
    // A drag only moves the end point while an element is being placed from a valid joint, with
    // building enabled and no joint being moved.
    if (jointMover.isInControl || !isBuildingPossible || !bridgeBuilder.IsPlacingElementInBuildMode() || !tutActionNotificator.buildEnabled) {
      return;
    }
    Vector2 endPointWithOffset = PointerPositionWithOffset(position);
    BridgeJoint nearestElement = bridgeBuilder.GetNearestJointOnScreenPosition(endPointWithOffset, 0.49f);
    bridgeBuilder.UpdateElementEndPoint(endPointWithOffset, nearestElement);
  }

  private void InputActions_OnPointerUp(Vector2 position, int index) {
    if (index == 0 || index == FINGER_RELEASED_BY_SYSTEM_INDEX) {
      if (jointMover.isInControl) {
        return;
      }
      // When nothing is being placed, the pick decides the action: a joint starts a build, and
      // anything else is handed to the link toggler at the release point.
      if (index == 0 && !bridgeBuilder.IsPlacingElementInBuildMode()) {
        PrepareBuildingElement();
        if (isBuildingPossible && tutActionNotificator.buildEnabled) {
          bridgeBuilder.StartBuildingElement();
          AudioController.Play("BuildStart");
        }
        else {
          toggler.Toggle(position);
        }
      }
      else if (bridgeBuilder.IsPlacingElementInBuildMode() && tutActionNotificator.buildEnabled) {
        Vector2 endPointWithOffset = PointerPositionWithOffset(position);
        // The flag tells the builder whether the system released the pointer. Failures are
        // reported through OnBuildNotPossible.
        BridgeJoint newJointPosition = bridgeBuilder.EndBuildingElement(endPointWithOffset, 
          OnBuildNotPossible, index == FINGER_RELEASED_BY_SYSTEM_INDEX);
        // On success, a new element starts at the joint just built and its end is set to the
        // pointer at once, so building continues without another press. The snapper is then
        // refreshed.
        if (newJointPosition != null) {
          bridgeBuilder.PrepareBuildingElement(newJointPosition);
          bridgeBuilder.StartBuildingElement();
          bridgeBuilder.UpdateElementEndPoint(endPointWithOffset, 
            bridgeBuilder.GetNearestJointOnScreenPosition(endPointWithOffset, 0.49f));
          CursorPositionSnapper.instance.UpdateElementNow();
        }
      }
    }
  }

  /// <summary>
  /// The build is cancelled first. Exceeding the limit plays an error sound and raises the limit
  /// event. For any other failure, building restarts from the end joint if it differs from the
  /// start; otherwise an error sound plays.
  /// </summary>
  private void OnBuildNotPossible(BridgeJoint start, BridgeJoint end, BuildingResult result) {
    bridgeBuilder.CancelBuild();

    switch (result) {
      case BuildingResult.MaxLimitExceeded:
        AudioController.Play("BuildError");
        BuildLimitExceeded();
        break;
      default:
        if (end != null && end != start) {
          bridgeBuilder.PrepareBuildingElement(end);
          bridgeBuilder.StartBuildingElement();
        }
        else {
          AudioController.Play("BuildError");
        }
        break;
    }
  }

  private void InputActions_OnDoubleClick1(Vector2 downPosition, Vector2 upPosition, int index) {
    if (index == 0) {
      // The snapper is refreshed right after removal, so the pick no longer points at the deleted
      // element.
      RemoveElement(downPosition);
      CursorPositionSnapper.instance.UpdateElementNow();
    }
  }

  public override string GetDebugText() {
    // Resetting the length reuses the 128-character buffer instead of allocating a new one.
    sb.Length = 0;
    sb.Append("Cursor Handler");
    return sb.ToString();
  }
}
