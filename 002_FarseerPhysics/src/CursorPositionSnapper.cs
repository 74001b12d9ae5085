/*
 * Finds the bridge joint or link under the pointer and keeps a snapped world-space cursor
 * position. A screen point is cast as a ray onto the z = 0 plane. The nearest joint is accepted if
 * it lies within a pixel radius derived from centimetres and screen density; failing that, the
 * nearest link is accepted within 0.8 of that radius. UpdateElementNow does the full pick in build
 * state and only moves the position otherwise. LateUpdate clears the pick each frame outside build
 * state, or when the tutorial disables selection. Any change to either property calls SetChanged.
 */
using System.Collections;
using System;
using UnityEngine;
using TordeRel;
using TordeRel.CheatGui;

public class CursorPositionSnapper : SingletonInitializationBehaviour<CursorPositionSnapper> {
  const float BRIDGE_LINK_PICKUP_FACTOR = 0.8f;
  const float MINIMUM_DPI_PICK_RADIUS = 10f;

  private bool ignoreJoints;

  private BridgeConstructionElement _currentElement;

  private Vector3 _snappedCursorPosition_WS;

  private Ray ray;

  private BridgeController bridgeController;
  private BridgeBuilder bridgeBuilder;
  private CursorPosition cursorPosition;
  private LevelStateManager levelStateManager;
  private JointMover jointMover;
  private CameraPerspectiveEditor cameraPerspectiveEditor;

  private TutorialActionNotificator tutActionNotificator;


  //fixed z
  public float zOffset = -0.03f;
  Plane plane = new Plane();
  
  public float selectionRadiusCM = 0.7f;

  public float cursorSnapRadiusMultiplier = 1.1f;

  /// <summary>
  /// The radius is in screen pixels. For example, 0.7 cm at 40 dots per cm gives 28 px, or 30.8 px
  /// for a controller with the 1.1 multiplier. At 10 dots per cm the result would be 7 px, so the
  /// 10 px floor applies.
  /// </summary>
  float selectionRadiusSS {
    get {
      if (PointerTypeManager.instance.lastPointerType == PointerTypeManager.PointerType.CONTROLLER) {
        return Mathf.Max(selectionRadiusCM * cursorSnapRadiusMultiplier * ScreenDimension.GetDotsPerCentimeter(), MINIMUM_DPI_PICK_RADIUS);
      }
      return Mathf.Max(selectionRadiusCM * ScreenDimension.GetDotsPerCentimeter(), MINIMUM_DPI_PICK_RADIUS);
    }
  }

  [CheatGuiDisplayable(true, true)]
  public float DPI {
    get { return Screen.dpi; }
  }

  [CheatGuiDisplayable(true, true)]
  public float DPCM {
    get { return ScreenDimension.GetDotsPerCentimeter(); }
  }

  [CheatGuiDisplayable(true, true)]
  public String ScreenResolution {
    get {
      return Screen.currentResolution.ToString();
    }
  }

  public BridgeConstructionElement currentElement {
    get {
      return _currentElement;
    }
    // Assigning the same element does nothing. Otherwise both the old and the new element get
    // CallElementManipulated, so each can react to losing or gaining the pick.
    set {
      if (this._currentElement == value) {
        return;
      }

      BridgeConstructionElement oldElement = this._currentElement;

      this._currentElement = value;

      if (oldElement != null) {
        oldElement.CallElementManipulated();
      }

      if (_currentElement != null) {
        _currentElement.CallElementManipulated();
      }
      SetChanged();
    }
  }

  public Vector3 snappedCursorPosition_WS {
    get {
      return _snappedCursorPosition_WS;
    }
    private set {
      // zOffset is added before the comparison, so the stored value always carries it. For
      // example, an input of (1,2,0) is stored as (1,2,-0.03). An input that maps to the stored
      // value triggers no SetChanged.
      Vector3 newPos = value + new Vector3(0f, 0f, zOffset);
      if (_snappedCursorPosition_WS == newPos) {
        return;
      }

      _snappedCursorPosition_WS = newPos;

      SetChanged();
    }
  }

  public Vector2 snappedCursorPosition_SS {
    get {
      return cameraPerspectiveEditor.WorldToScreenPoint(_snappedCursorPosition_WS);
    }
  }

  protected override IEnumerable AwakeEx() {
    yield return InitializationBehaviour.WaitAll(
        base.AwakeEx(),
        GetService(ref bridgeController),
        GetService(ref bridgeBuilder),
        GetService(ref cursorPosition),
        GetService(ref levelStateManager),
        GetService(ref jointMover),
        GetService(ref cameraPerspectiveEditor),
        GetService(ref tutActionNotificator)
      );

    // A plane with normal Vector3.back through the origin is the z = 0 plane. All screen-to-world
    // sampling hits this plane.
    plane = new Plane(Vector3.back, Vector3.zero);
  }

  public void SetCurrentElementManipulated() {
    if (currentElement != null) {
      currentElement.CallElementManipulated();
    }
  }

  /// <summary>
  /// The multiplier scales selectionRadiusCM for this one pick, then the radius is restored. For
  /// example, 1.5 turns 0.7 cm into 1.05 cm. ignoreJoints is stored in a field because
  /// UpdateElement reads it from there.
  /// </summary>
  public void UpdateElementNow(float selectionRadiusMultiplier = 1.0f, bool ignoreJoints = false) {
    this.ignoreJoints = ignoreJoints;
    if (levelStateManager.state == LS.Build) {
      if (selectionRadiusMultiplier != 1.0f) {
        var oldSelectionRadius = selectionRadiusCM;
        selectionRadiusCM *= selectionRadiusMultiplier;
        UpdateElement();
        selectionRadiusCM = oldSelectionRadius;
      }
      else {
        UpdateElement();
      }
    }
    else {
      OnlyUpdatePosition();
    }
  }

  private void OnlyUpdatePosition() {
    ray = cameraPerspectiveEditor.ScreenPointToRay(cursorPosition.cursorPositionScreenSpace);
    float d = 0;
    plane.Raycast(ray, out d);
    snappedCursorPosition_WS = ray.origin + ray.direction * d;
  }

  /// <summary>
  /// This runs late in the frame, so the pick is dropped after other updates that frame have run.
  /// </summary>
  void LateUpdate() {
    if (levelStateManager.state != LS.Build || !tutActionNotificator.elementSelectionEnabled) {
      currentElement = null;
    }
  }

  private void UpdateElement() {
    Vector2 samplepos = Vector2.zero, elementGridPos = Vector2.zero;
    BridgeConstructionElement rV = GetNearestBridgeConstructionElementOnScreenPosition(
      cursorPosition.cursorPositionScreenSpace, out samplepos, out elementGridPos, ignoreJoints);
    // An element is accepted only when no drag is in progress (start and end joints are equal) and
    // no joint is being moved. Otherwise the cursor follows the raw plane hit and the pick is
    // cleared.
    if (rV == null || bridgeBuilder.GetBuildingStartJoint() != bridgeBuilder.GetBuildingEndJoint() || jointMover.isInControl) {
      snappedCursorPosition_WS = samplepos;
      currentElement = null;
    }
    else {
      snappedCursorPosition_WS = elementGridPos;
      currentElement = rV;
    }
  }

  public BridgeConstructionElement GetNearestBridgeConstructionElementOnScreenPosition(Vector2 screenPos) {
    Vector2 samplePlanPosition, nearestElementPosition;
    return GetNearestBridgeConstructionElementOnScreenPosition(screenPos, out samplePlanPosition, out nearestElementPosition, false);
  }

  /// <summary>
  /// The plane hit is stored as a Vector2, so its z value is dropped.
  /// </summary>
  private BridgeConstructionElement GetNearestBridgeConstructionElementOnScreenPosition(Vector2 screenPos, out Vector2 samplePlanePosition, out Vector2 elementWorldPosition, bool ignoreJoints) {
    ray = cameraPerspectiveEditor.ScreenPointToRay(screenPos);
    float d = 0;
    plane.Raycast(ray, out d);
    samplePlanePosition = ray.origin + ray.direction * d;
    return GetNearestBridgeConstructionElementByPlanePosition(samplePlanePosition, out elementWorldPosition, ignoreJoints);
  }

  private BridgeConstructionElement GetNearestBridgeConstructionElementByPlanePosition(
    Vector2 cursorPlanePosition, out Vector2 nearestElementPosition, bool ignoreJoints) {
    // Distances are compared in screen pixels, so the pick radius does not depend on camera
    // distance.
    Vector2 cursorScreenPosition = ScreenSpacePosition(cursorPlanePosition);
    Vector2 nearestElementWorldPosition = Vector2.zero;

    BridgeConstructionElement nearestElement = null;

    // Joints are tested first and win when in range, so a joint at a link's end takes precedence
    // over that link.
    if (!ignoreJoints) {
      nearestElement = bridgeController.GetNearestJointPositionPS(
        BridgeController.WorldToPlaneCoord(cursorPlanePosition), ref nearestElementWorldPosition, -1f
      );
    }
    if (nearestElement != null) {
      Vector3 nearestElementPosition3 = BridgeController.PlaneToWorldCoord(nearestElementWorldPosition);

      Vector2 nearestElementScreenPosition = ScreenSpacePosition(nearestElementPosition3);

      if ((nearestElementScreenPosition - cursorScreenPosition).magnitude <= selectionRadiusSS) {
        nearestElementPosition = nearestElementPosition3;
        return nearestElement;
      }
    }

    // The reset keeps the joint search's position from leaking into the link search.
    nearestElementWorldPosition = Vector2.zero;
    nearestElement = bridgeController.GetNearestLinkPositionPS(
      BridgeController.WorldToPlaneCoord(cursorPlanePosition), ref nearestElementWorldPosition, -1f
    );

    if (nearestElement != null) {
      Vector3 nearestElementPosition3 = BridgeController.PlaneToWorldCoord(nearestElementWorldPosition);

      Vector2 nearestElementScreenPosition = ScreenSpacePosition(nearestElementPosition3);

      // Links need a closer pointer: 0.8 of the radius, so 28 px becomes 22.4 px.
      if ((nearestElementScreenPosition - cursorScreenPosition).magnitude <= selectionRadiusSS * BRIDGE_LINK_PICKUP_FACTOR) {
        nearestElementPosition = nearestElementPosition3;
        return nearestElement;
      }
    }

    // When nothing is in range, the output is zero and the result is null.
    nearestElementPosition = Vector2.zero;
    return null;
  }

  private Vector2 ScreenSpacePosition(Vector3 worldSpace) {
    return cameraPerspectiveEditor.WorldToScreenPoint(worldSpace);
  }
}
