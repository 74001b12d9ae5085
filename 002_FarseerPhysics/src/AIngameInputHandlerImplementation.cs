/*
 * Gives in-game input handlers the bridge-building steps they share. Awake resolves the bridge
 * builder, the joint mover and the tutorial notificator. RegisterHandler cancels any build in
 * progress and installs this handler's pointer-offset function in the joint mover. Subclasses call
 * the protected helpers from their input callbacks. Those helpers act on the element currently
 * picked by the CursorPositionSnapper singleton.
 */
using System.Collections;
using System;
using UnityEngine;
using TordeRel;

public abstract class AIngameInputHandlerImplementation : InitializationBehaviour, IIngameInputHandlerImplementation {
  private const float POINTER_Y_OFFSET_CM = 0.7f;

  protected BridgeBuilder bridgeBuilder;
  protected JointMover jointMover;
  protected TutorialActionNotificator tutActionNotificator;

  public event Action OnBuildLimitExceeded;

  public abstract bool useFingerOffset { get; }

  public abstract string GetDebugText();

  protected bool isBuildingPossible = false;

  protected override IEnumerable AwakeEx() {
    yield return WaitAll(
      base.AwakeEx(),
      GetService(ref bridgeBuilder),
      GetService(ref jointMover),
      GetService(ref tutActionNotificator)
    );
  }

  public virtual void RegisterHandler(IngameInputActions inputActions) {
    bridgeBuilder.CancelBuild();

    jointMover.pointerPositionWithOffset = PointerPositionWithOffset;
  }

  /// <summary>
  /// With useFingerOffset set, the point moves up by 0.7 cm converted to screen dots. For example,
  /// at 40 dots per cm, y grows by 28.
  /// </summary>
  public Vector2 PointerPositionWithOffset(Vector2 screenPosition) {
    if (!useFingerOffset) {
      return screenPosition;
    }
    screenPosition.y += ScreenDimension.GetDotsPerCentimeter() * POINTER_Y_OFFSET_CM;
    return screenPosition;
  }

  public virtual void UnRegisterHandler(IngameInputActions inputActions) {
  }

  protected void PrepareBuildingElement() {
    // An early return leaves isBuildingPossible at its previous value.
    if (jointMover.isInControl || !tutActionNotificator.buildEnabled) {
      return;
    }
    BridgeConstructionElement element = CursorPositionSnapper.instance.currentElement;
    // Only a joint can start an element. A link or no pick clears the flag, which subclasses check
    // before building.
    isBuildingPossible = element != null && element.elementType == BridgeConstructionElement.ConstructionElementType.Joint;

    if (isBuildingPossible) {
      bridgeBuilder.PrepareBuildingElement(element as BridgeJoint);
    }
  }

  protected void RemoveElement(Vector2 screenPos) {
    BridgeConstructionElement element = CursorPositionSnapper.instance.currentElement;
    if (!tutActionNotificator.deleteEnabled || element == null) {
      return;
    }
    bridgeBuilder.RemoveElement(element, screenPos);
  }

  protected void BuildLimitExceeded() {
    if (OnBuildLimitExceeded != null) {
      OnBuildLimitExceeded();
    }
  }
}
