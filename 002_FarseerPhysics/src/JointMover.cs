/*
 * Lets the player long-press a non-grounded joint in the Build state, drag it to a grid-aligned
 * position, and release to commit or undo the move. OnLongPress calls SelectJoint, which creates
 * the shared jointMovement. OnDragMoved calls PerformMove, which first calls TryToStartMove and
 * then UpdateMove once the drag passes the threshold. OnFingerUp ends in FinalizeMove or
 * AbortMove, and both clear jointMovement through Deselect. A non-null jointMovement is exactly
 * isInControl. Listeners learn of progress through the JointSelected, JointMoved and
 * JointDeselected events and SetChanged. pointerPositionWithOffset must be set before any drag,
 * because it is invoked without a null check.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class JointMover : LevelStateListeningInitializationBehaviour {

    /// <summary>
    /// When true, releasing a moving joint also finalizes an invalid move if the tutorial allows
    /// deletion, and links still invalid at that point are removed instead of rebuilt.
    /// </summary>
    public bool destroyInvalidLinksOnFinalize = false;

    private BridgeController bridgeController;
    private BridgeBuilder bridgeBuilder;
    private FingerGesturesInputMask inputMask;
    private TutorialActionNotificator tutActionNotificator;
    private IngameInputActions inputActions;
    /// <summary>
    /// Keeps a history of pointer positions during a move, so a touch release can use a position
    /// picked from that history.
    /// </summary>
    private FingerTouchUpFixer touchFixer = new FingerTouchUpFixer();
    [Tooltip("The minimal distance in centimeters you have to drag in order to initially move the joint.")]
    [SerializeField]
    private float minimumDragDistanceInCentimeters;

    /// <summary>
    /// Null whenever no joint is held. Most members below dereference it without a check, so
    /// callers must test isInControl first.
    /// </summary>
    private JointMovement jointMovement;
    public event Action<JointMovement> JointSelected;
    public event Action<JointMovement> JointMoved;
    public event Action<JointMovement> JointDeselected;

    /// <summary>
    /// Maps a raw screen pointer position to the position actually used for the joint.
    /// </summary>
    [NonSerialized]
    public Func<Vector2, Vector2> pointerPositionWithOffset;

    /// <summary>
    /// Each flag limits its matching warning to a single log for this component.
    /// </summary>
    private bool loggedError1 = false;
    private bool loggedError2 = false;
    private bool loggedError3 = false;

    private Vector2 dragStartPosition;
    private Vector2 curDragPosition;
    /// <summary>
    /// Starts at infinity so the first update always counts as a change of position. FinalizeMove
    /// sets it back to infinity.
    /// </summary>
    private Vector2 previousJointPosition = new Vector2(float.PositiveInfinity, float.PositiveInfinity);

    public bool isInControl { get { return jointMovement != null; } }
    public bool isValidMovement { get { return jointMovement != null && jointMovement.isValid; } }

    /// <summary>
    /// Valid only while isInControl. FinalizeMove clears selectedJoint before deselecting.
    /// </summary>
    public BridgeJoint GetCurrentJoint() {
        return jointMovement.selectedJoint;
    }

    /// <summary>
    /// Returns false when no joint is held, so callers need no null check.
    /// </summary>
    public bool CurrentMovementContainsLink(BridgeLink link) {
        return isInControl && jointMovement.links.Contains(link);
    }

    //initialization

    protected override IEnumerable AwakeEx() {
        // All services must resolve before OnEnableEx subscribes to inputActions.
        yield return WaitAll(
            base.AwakeEx(),
            GetService(ref bridgeController),
            GetService(ref inputMask),
            GetService(ref bridgeBuilder),
            GetService(ref tutActionNotificator),
            GetService(ref inputActions));
    }

    protected override void OnEnableEx() {
        inputActions.OnLongPress += OnLongPress;
        inputActions.OnBuildDrag += OnDragMoved;
        inputActions.OnPointerUp += OnFingerUp;
    }
    protected override void OnDisableEx() {
        inputActions.OnLongPress -= OnLongPress;
        inputActions.OnBuildDrag -= OnDragMoved;
        inputActions.OnPointerUp -= OnFingerUp;
    }

    /// <summary>
    /// A level-state reset while a joint is held puts the joint back in its original position.
    /// </summary>
    protected override void OnLevelStateReset(LS lastState, LS state) {
        base.OnLevelStateReset(lastState, state);
        if (isInControl) {
            AbortMove();
        }
    }

    /// <summary>
    /// Positions that cannot be mapped onto the grid plane are skipped, so the history holds only
    /// resolvable points.
    /// </summary>
    private void AddTouchPositionToHistory(Vector2 offsettedPosition) {
        Vector2 pos;
        if (!bridgeBuilder.GetGridAlignedPlanePosition(offsettedPosition, out pos)) {
            return;
        }
        touchFixer.AddToHistoryWithTimeCheck(offsettedPosition, pos);
    }

    /// <summary>
    /// A long press with index 4 may select the joint under the cursor for moving.
    /// </summary>
    private void OnLongPress(Vector2 position, int index) {
        // Fast bridge element switch
        if (bridgeBuilder.IsPlacingElementInBuildMode()) {
            // While placing an element, a long press on a joint cancels placement and makes that
            // joint current, so the checks below can go on to select it with the same press.
            BridgeConstructionElement aimedElement = CursorPositionSnapper.instance.GetNearestBridgeConstructionElementOnScreenPosition(position);
            if (aimedElement != null && aimedElement is BridgeJoint) {
                bridgeBuilder.CancelBuild();
                CursorPositionSnapper.instance.currentElement = aimedElement;
            }
        }

        //this has to be the same condition that IngameInputActions uses to check whether to show the long press indicator.
        BridgeConstructionElement ele = CursorPositionSnapper.instance.currentElement;
        // Selection needs all of the following: no joint held, index 4, the Build state, and a
        // current element that is a non-grounded joint.
        if (isInControl || index != 4 || levelStateManager.state != LS.Build || ele == null ||
            ele.elementType != BridgeConstructionElement.ConstructionElementType.Joint || (ele as BridgeJoint).Grounded) {
            return;
        }
            
        // Presses over GUI elements never select a joint.
        if(inputMask != null && inputMask.IsPointerBlockedByGui(position)) {
            return;
        }

        // This press point is the reference for the drag threshold in IsDraggedFarEnough.
        dragStartPosition = position;
        SelectJoint();
    }

    public void OnDragMoved(Vector2 startPosition, Vector2 position, Vector2 deltaMove) {
        // Drags are ignored when no joint is held or the tutorial has movement turned off.
        if (!isInControl) {
            return;
        }

        if (!tutActionNotificator.moveJointEnabled) {
            return;
        }

        // The raw position, not the offset one, is stored, so the threshold measures actual finger
        // travel from the press point.
        curDragPosition = position;
        var dragOffsetPosition = pointerPositionWithOffset(position);
        PerformMove(dragOffsetPosition);
    }

    /// <summary>
    /// Offset positions that cannot be grid-aligned are dropped without changing anything.
    /// </summary>
    void PerformMove(Vector2 offsetPosition) {
        Vector2 gridAlignedPlanePosition;
        if (!bridgeBuilder.GetGridAlignedPlanePosition(offsetPosition, out gridAlignedPlanePosition)) {
            return;
        }    

        // Before the threshold is passed, the touch history restarts on every drag, so it only
        // ever holds positions from the actual move.
        if(!jointMovement.isMoving) {
            touchFixer.RestartHistory();
            TryToStartMove(gridAlignedPlanePosition);
        } else {
            AddTouchPositionToHistory(offsetPosition);
            UpdateMove(gridAlignedPlanePosition);
        }                    
    }

    /// <summary>
    /// Only pointer index 4 ends a move. Releases with no held joint are ignored.
    /// </summary>
    public void OnFingerUp(Vector2 position, int index) {
        if(index != 4) {
            return;
        }
        if (!isInControl) {
            return;
        }

        // Only finalize if the mover started to move the joint, otherwise abort the move
        if (jointMovement.isMoving && (jointMovement.isValid || destroyInvalidLinksOnFinalize && tutActionNotificator.deleteEnabled)) {
            //only finalize when the joint is valid, or if it can destroy invalid links anyway
            var dragOffsetPosition = pointerPositionWithOffset(position);
            // The release position goes into the history before the history is read below.
            AddTouchPositionToHistory(dragOffsetPosition);

            //touch offset test: perform move on where we lifted the finger from the screen + offset
            if(PointerTypeManager.instance.lastPointerType == PointerTypeManager.PointerType.TOUCH) {
                // On touch, the final move uses a position picked from the history instead of the
                // exact lift position.
                Vector2 pos = touchFixer.GetFingerUpPositionFromHistory(dragOffsetPosition);
                PerformMove(pos);
            }
            FinalizeMove();
        } else {
            // Covers both cases: the drag never passed the threshold, or the move is invalid and
            // cannot be destroyed away.
            AbortMove();
        }

        // SelectJoint cleared the snapper's current element, so it is refreshed here for the
        // position under the pointer.
        CursorPositionSnapper.instance.UpdateElementNow();
        curDragPosition = Vector2.zero;
        dragStartPosition = Vector2.zero;
    }

    /// <summary>
    /// Ends control of the joint. jointMovement is cleared before the links are notified, so their
    /// handlers already see isInControl as false. JointDeselected therefore receives null.
    /// </summary>
    void Deselect() {
        List<BridgeLink> links = jointMovement.links;
        jointMovement = null;
        for (int i = 0; i < links.Count; i++) {
            links[i].CallElementManipulated();
        }

        if (JointDeselected != null) {
            JointDeselected(jointMovement);
        }

        SetChanged();
    }

    /// <summary>
    /// Builds the JointMovement for the snapper's current joint. It returns early when the tutorial
    /// turns off movement, when an element is being placed, or when nothing is current.
    /// </summary>
    void SelectJoint() {
        //JOINT MANIPULATION CODE
        BridgeConstructionElement constructionElement = CursorPositionSnapper.instance.currentElement;

        // just tap to move a joint while building --> do nothing
        if (!tutActionNotificator.moveJointEnabled || bridgeBuilder.IsPlacingElementInBuildMode() || constructionElement == null) {
            return;
        }

        // OnLongPress has already ensured the element is a Joint, so this cast is expected to
        // succeed.
        BridgeJoint j = constructionElement as BridgeJoint;
        List<BridgeLink> links = j.GetLinks();

        // Cache original links
        List<JointMovement.Link> originalLinks = new List<JointMovement.Link>(links.Count);
        // The pre-move endpoints of every link are stored so AddUndo can recreate the original
        // links.
        for (int i = 0; i < links.Count; i++) {
            var l = links[i];
            originalLinks.Add(new JointMovement.Link(l.IsTrack, l.LinkType, l.GetJoint(0).GetOriginalPos(), l.GetJoint(1).GetOriginalPos()));
        }

        jointMovement = new JointMovement() {
            originalPosition = j.GetOriginalPos(),
            originalLinks = originalLinks,
            selectedJoint = j,
            links = links,
            isMoving = false,
        };

        // Each attached link is notified so its manipulation listeners re-evaluate now that a
        // joint is held.
        for (int i = 0; i < links.Count; i++) {
            links[i].CallElementManipulated();
        }
        //joints in range
        bridgeBuilder.FindJointsInBuildRangeOfJoint(j, jointMovement.inRangeJoints, BridgeLinkType.Steel);

        // Clearing the snapper's selection stops it from tracking other elements during the move.
        // OnFingerUp refreshes it afterwards.
        if (CursorPositionSnapper.DoesSingletonInstanceExist()) {
            CursorPositionSnapper.instance.currentElement = null;
        }

        if (JointSelected != null) {
            JointSelected(jointMovement);
        }

        SetChanged();

        AudioController.Play("MoveJointStart");
    }

    /// <summary>
    /// Building UI elements are destroyed on every attempt, even when the drag is still below the
    /// threshold.
    /// </summary>
    public void TryToStartMove(Vector2 gridAlignedPlanePosition) {
        bridgeController.DestroyAllBuildingUIElements();
        bool startMove = IsDraggedFarEnough();
        if (!startMove) {
            return;
        }

        // Once set, later drags in PerformMove go straight to UpdateMove.
        jointMovement.isMoving = true;
        UpdateMove(gridAlignedPlanePosition);
    }

    /// <summary>
    /// The joint is moved first, so the validity and range checks run against the new positions.
    /// </summary>
    public void UpdateMove(Vector2 gridAlignedPlanePosition) {

        //joint position
        MoveTo(gridAlignedPlanePosition);

        //joints in range
        CheckLinkValidity(gridAlignedPlanePosition);
        // The in-range joints are recomputed from the joint's new position, using the Steel link
        // type.
        bridgeBuilder.FindJointsInBuildRangeOfJoint(jointMovement.selectedJoint, jointMovement.inRangeJoints, BridgeLinkType.Steel);

        // The snap effect plays when a joint is reported at the target position and that position
        // differs from the previous update. Holding still on a joint therefore does not replay it.
        if(bridgeController.IsJointAtPos(gridAlignedPlanePosition, jointMovement.selectedJoint) && previousJointPosition != gridAlignedPlanePosition) {
            bridgeController.InstantiateJointSnapEffect(gridAlignedPlanePosition);
        }

        previousJointPosition = gridAlignedPlanePosition;
        bridgeController.FireBridgeChangedEvent(false);

        if (JointMoved != null) {
            JointMoved(jointMovement);
        }

        SetChanged();
    }

    /// <summary>
    /// The joint is moved by rewriting its original position, which the link and undo code read
    /// back.
    /// </summary>
    void MoveTo(Vector2 gridAlignedPlanePosition) {
        jointMovement.selectedJoint.SetOriginalPosition(gridAlignedPlanePosition);
    }

    /// <summary>
    /// Checks for a special case where this link may be <see cref="jointMovement.isValid"/> == true 
    /// but at the same time has an invalid length of 0 
    /// because the link connects the same joint at its ends.
    /// </summary>
    /// <returns></returns>
    bool HasAnyLinkBecomeDegenerate() {
        // Returns at the first link whose two ends share a position. With no links, it returns
        // false.
        List<BridgeLink> links = jointMovement.links;
        for (int i = 0; i < links.Count; i++) {
            BridgeLink link = links[i];
            if (BridgeController.AreJointPositionsTheSame(link.GetJoint(0).GetOriginalPos(), link.GetJoint(1).GetOriginalPos())) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Sets each link's isValid from whether the controller would accept that link at its current
    /// joint positions.
    /// </summary>
    void CheckLinkValidity(Vector2 gridAlignedPlanePosition) {
        for (int i = 0; i < jointMovement.links.Count; i++) {
            BridgeLink link = jointMovement.links[i];

            // On a null link or a null joint, a warning is logged once and the remaining links are
            // not checked, so they keep their previous validity.
            if (link == null) {
                if (!loggedError1) {
                    Debug.LogWarning("CanAttachLinksTo: A link became null!");
                    loggedError1 = true;
                }
                return;
            }
            if (link.GetJoint(0) == null || link.GetJoint(1) == null) {
                if (!loggedError2) {
                    Debug.LogWarning("CanAttachLinksTo: A joint of a BridgeLink became null!");
                    loggedError2 = true;
                }
                return;
            }

            link.isValid = bridgeController.CanAddLink(link.LinkType, link.GetJointPosition(0), link.GetJointPosition(1), link, false) == BuildingResult.Ok;
        }
    }

    /// <summary>
    /// Compares the raw drag distance in pixels with the configured minimum converted from
    /// centimeters.
    /// </summary>
    private bool IsDraggedFarEnough() {
        float dragDistance = Vector2.Distance(dragStartPosition, curDragPosition);
        // For example, with 0.5 cm on a device reporting 320 dpi: 320 / 2.54 ≈ 126 dots per cm, so
        // the drag must reach about 63 pixels.
        float minimumDragDistanceInDots = (this.minimumDragDistanceInCentimeters) * ScreenDimension.GetDotsPerCentimeter();
        return dragDistance >= minimumDragDistanceInDots;
    }

    /// <summary>
    /// Requires a held joint. It restores the joint's position and reports the move as valid before
    /// deselecting.
    /// </summary>
    public void AbortMove() {
        MoveTo(jointMovement.originalPosition);
        jointMovement.isValid = true;

        if (JointMoved != null) {
            JointMoved(jointMovement);
        }

        // Deselect must come after JointMoved, because it clears jointMovement.
        Deselect();
        bridgeController.FireBridgeChangedEvent(false); // update controller so any changes to the mover become visible
    }

    /// <summary>
    /// Commits the move in this order: remove invalid links if configured, rebuild links at the
    /// final positions, record undo, notify listeners, then deselect.
    /// </summary>
    private void FinalizeMove() {
        // Cleared first, so the selected joint is no longer referenced during the rebuild and in
        // the events.
        jointMovement.selectedJoint = null;

        //test code: remove all newly invalid bridge links. this can be a potential point to add cool effects.
        if (destroyInvalidLinksOnFinalize) {
            for (int i = 0; i < jointMovement.links.Count; i++) {
                BridgeLink link = jointMovement.links[i];
                if (!link.isValid) {
                    bridgeController.RemoveElement(link, false, false);
                    // The slot is set to null instead of removed, so the indices stay stable.
                    // MergeJoints skips null entries.
                    jointMovement.links[i] = null;
                }
            }
        }

        MergeJoints();

        // Has to run after MergeJoints, because its removal steps read the rebuilt links.
        AddUndo();

        if (JointMoved != null) {
            JointMoved(jointMovement);
        }
        // Reset so the first update of the next move always counts as a change.
        previousJointPosition = new Vector2(float.PositiveInfinity, float.PositiveInfinity);
        Deselect();
        bridgeController.FireBridgeChangedEvent(false); // update controller so any changes to the mover become visible

        AudioController.Play("MoveJointFinished");
    }

    /// <summary>
    /// Reused across calls and cleared at the start of each MergeJoints.
    /// </summary>
    List<JointMovement.Link> linksToAddCache = new List<JointMovement.Link>();
    /// <summary>
    /// Replaces each remaining link with a new one at the same final endpoint positions. All
    /// endpoints are recorded and each old link is removed. Then track links are re-added, followed
    /// by non-track links.
    /// </summary>
    private void MergeJoints() {
        linksToAddCache.Clear();

        // Null slots come from the removal in FinalizeMove. Links with a null joint are logged
        // once and left in place.
        for (int i = 0; i < jointMovement.links.Count; i++) {
            BridgeLink link = jointMovement.links[i];
            if (link == null) {
                continue;
            }
            BridgeJoint j1 = link.GetJoint(0);
            BridgeJoint j2 = link.GetJoint(1);
            if (j1 == null || j2 == null) {
                if (!loggedError3) {
                    Debug.LogWarning("MergeJoints: A joint of a BridgeLink became null!");
                    loggedError3 = true;
                }
                continue;
            }

            //the grid aligned plane positions never change during a joint mover.
            Vector2 p1 = j1.GetOriginalPos();
            Vector2 p2 = j2.GetOriginalPos();

            linksToAddCache.Add(new JointMovement.Link(link.IsTrack, link.LinkType, p1, p2));
            bridgeController.RemoveLink(link, false);
        }

        // The list now holds only the links returned by AddLink, and AddUndo reads those.
        jointMovement.links.Clear();
        // Track links are added before non-track links, using BuildTrackMode.yes and
        // BuildTrackMode.no respectively.
        foreach (var l in linksToAddCache.Where(x => x.isTrack)) {
            BridgeLink link = bridgeController.AddLink(l.bridgeLinkType, l.from, l.to, BuildTrackMode.yes, false, false, false);
            jointMovement.links.Add(link);
        }
        foreach (var l in linksToAddCache.Where(x => !x.isTrack)) {
            BridgeLink link = bridgeController.AddLink(l.bridgeLinkType, l.from, l.to, BuildTrackMode.no, false, false, false);
            jointMovement.links.Add(link);
        }
    }

    /// <summary>
    /// Groups the whole move into one undo step. Undoing it re-adds each original link at its
    /// pre-move endpoints and removes each rebuilt link at its new endpoints.
    /// </summary>
    private void AddUndo() {
        bridgeController.StartUndoGroup();
        for (int i = 0; i < jointMovement.originalLinks.Count; i++) {
            var l = jointMovement.originalLinks[i];
            bridgeController.AddAddLinkUndoStep(l.from, l.to, l.bridgeLinkType, l.isTrack);
        }
        for (int i = 0; i < jointMovement.links.Count; i++) {
            BridgeLink revertLink = jointMovement.links[i];
            bridgeController.AddRemoveLinkUndoStep(revertLink.GetJoint(0).GetOriginalPos(), revertLink.GetJoint(1).GetOriginalPos(), revertLink.IsTrack);
        }
        bridgeController.EndUndoGroup();
    }

    /// <summary>
    /// True only while a joint is held and the given joint was in its build range at the last
    /// update.
    /// </summary>
    public bool isJointInBuildReach(BridgeJoint bridgeJoint) {
        return isInControl && jointMovement.inRangeJoints.Contains(bridgeJoint);
    }

}
