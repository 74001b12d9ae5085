/*
 * Lets the player place bridge links while the level is in the Build state. PrepareBuildingElement
 * records a start joint in buildMeta, and StartBuildingElement switches the state to Building.
 * UpdateElementEndPoint then moves the end position to a nearby joint or the 0.5 grid and redraws
 * a preview link through _UpdateBuildingElement. EndBuildingElement checks the link and commits
 * it, with optional struttings, between StartUndoGroup and EndUndoGroup. The _state field and
 * buildMeta are shared by all of these steps, and SetState copies "is Building" into
 * bridgeController.isPlacingElement. Level state changes cancel any element in progress and store
 * or restore the selected material, which is set to NONE during Drive and Simulate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TordeRel;
using TordeRel.Math;
using UnityEngine;
using Math = TordeRel.Math.NumberHelper;

public class BridgeBuilder : LevelStateListeningInitializationBehaviour, CalraFen.IKeyboardInputHandler
{
	/// <summary>
	/// Angle limits that AwakeEx passes on unchanged to bridgeController.autoTrackBuildConstraints;
	/// this class never reads them itself.
	/// </summary>
	[Serializable]
	public class AutoTrackBuildConstraints
	{
		public float maxAngleToXAxis = 45;
		public float maxAngleToExistingTrack = 20;
	}
	public enum State
	{
		ReadyToBuild,
		Building
	}
	
	/// <summary>
	/// Raised at the start of each PrepareBuildingElement call that passes its state checks.
	/// </summary>
	public Action UndoCountResetted;
	/// <summary>
	/// Raised by SetCurrentBuildType only when the type actually changes, including changes to and
	/// from NONE.
	/// </summary>
	public Action<BridgeLinkType> MaterialSelected;
	
	/// <summary>
	/// Raised after EndBuildingElement has added the link and its struttings and closed the undo
	/// group.
	/// </summary>
	public event Action BridgeLinkAdded;
	
	/// <summary>
	/// Value-type record of the element being placed. PrepareBuildingElement replaces it wholesale
	/// and the position setters change its fields in place. Before the first PrepareBuildingElement
	/// its joints and lists are null and both positions are zero.
	/// </summary>
	BuildingElementMeta buildMeta;
	ConstructionPlane constructionPlane;
	BridgeController bridgeController;
	TutorialActionNotificator tutActionNotificator;
	CameraPerspectiveEditor cameraPerspectiveEditor;
	
	/// <summary>
	/// Makes the null-joint warning in _GetDistanceFromLink appear at most once per component.
	/// </summary>
	bool loggedError1 = false;
	State _state;
	
	/// <summary>
	/// Serves both as the grid spacing for Round, Floor and Ceil and as the distance within which a
	/// joint may join the snap candidates.
	/// </summary>
	const float jointSnapRadius = .5f;
	BridgeLinkType currentBridgeLinkType;
	/// <summary>
	/// Material remembered while Drive or Simulate holds NONE, so that re-entering Build can bring
	/// it back.
	/// </summary>
	BridgeLinkType previousBridgeLinkType;

	public bool allowAutoBuildStruttings
	{
		get
		{
			return bridgeController.allowAutoBuildStruttings;
		}
	}

	public AutoTrackBuildConstraints autoTrackBuildConstraints;

	/// <summary>
	/// Returns null unless an element is being placed in the Build state, so callers never see
	/// joints left over from an earlier build.
	/// </summary>
	public BridgeJoint GetBuildingStartJoint()
	{
		return IsPlacingElementInBuildMode() ? buildMeta.startJoint : null;
	}

	public BridgeJoint GetBuildingEndJoint()
	{
		return IsPlacingElementInBuildMode() ? buildMeta.endJoint : null;
	}

	/// <summary>
	/// This getter and GetBuildingEndPosition skip the state check and return whatever buildMeta
	/// last held.
	/// </summary>
	public Vector2 GetBuildingStartPosition()
	{
		return buildMeta.buildingStartPosition_PC;
	}

	public Vector2 GetBuildingEndPosition()
	{
		return buildMeta.buildingEndPosition_PC;
	}

	/// <summary>
	/// True only while placing and only for joints in the strutting candidate list last computed
	/// for the current end joint.
	/// </summary>
	public bool isJointInBuildReach(BridgeJoint joint)
	{
		if (!IsPlacingElementInBuildMode())
			return false;

		return buildMeta.inRangeOfEndJoints != null
			&& buildMeta.inRangeOfEndJoints.Contains(joint);
	}

	protected override IEnumerable AwakeEx()
	{
		yield return WaitAll(
			base.AwakeEx(),
			GetService(ref bridgeController),
			GetService(ref constructionPlane),
			GetService(ref tutActionNotificator),
			GetService(ref cameraPerspectiveEditor)
		);

		// Needs bridgeController, so it must run after WaitAll has resolved the services.
		bridgeController.autoTrackBuildConstraints = autoTrackBuildConstraints;

		// Seeds the remembered material before anything can run StoreAndClearMaterialSelection, so
		// a later RestoreMaterialSelection has a real material to restore.
		previousBridgeLinkType = BridgeLinkType.Steel;
		SetCurrentBuildType(BridgeLinkType.Steel);

		// Lets bridgeController abort an element in progress; OnDestroyEx removes this handler
		// again.
		bridgeController.BuildCancelAction += CancelBuild;

		// clear out anything blocking all inputs
		CancelBuild();
	}

	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();
		// Any change of the tutorial notificator service aborts the element in progress.
		if (HasChanged(tutActionNotificator))
		{
			CancelBuild();
		}
	}

	protected override void OnDestroyEx()
	{
		base.OnDestroyEx();
		// bridgeController is only set once AwakeEx has resolved it, so it can still be null if
		// the object is destroyed earlier.
		if (bridgeController != null)
		{
			bridgeController.BuildCancelAction -= CancelBuild;
		}
	}

	protected override void OnLevelStateStart(LS lastState, LS state)
	{
		base.OnLevelStateStart(lastState, state);
		// Only entering Build restores the material; Drive and Simulate clear it to NONE in
		// OnLevelStateReset.
		if (state == LS.Build)
		{
			RestoreMaterialSelection();
		}
	}

	protected override void OnLevelStateReset(
		LS lastState,
		LS state)
	{
		base.OnLevelStateReset(lastState, state);
		
		// Every level state reset drops an element in progress, whichever state is being entered.
		CancelBuild();
		switch (state)
		{
		case LS.Drive:
		case LS.Simulate:
			StoreAndClearMaterialSelection();
			break;
		}
	}
	
	/// <summary>
	/// Returns null, after logging an error, when no object with that name exists.
	/// </summary>
	GameObject _GetGameObject(String name)
	{
		GameObject obj = GameObject.Find(name);
		
		if (obj == null) {
			Debug.LogError("Object does not exist: " + name);
		}
		
		return obj;
	}

	float Ceil(float f)
	{
		return RoundToMultiple(f, Math.Ceil);
	}

	float Floor(float f)
	{
		return RoundToMultiple(f, Math.Floor);
	}

	float Round(float f)
	{
		return RoundToMultiple(f, Math.Round);
	}

	/// <summary>
	/// Hands the value and the 0.5 grid interval to the given NumberHelper function.
	/// </summary>
	float RoundToMultiple(float f, Func<float, float, float> function)
	{
		var roundingInterval = GetRoundingInterval();
		return function(f, roundingInterval);
	}

	public float GetRoundingInterval()
	{
		return jointSnapRadius;
	}

	/// <summary>
	/// aligns dstPosition to one of the surrounding grid points or, if one is
	/// in snapping distance, to the nearest joint.
	/// 
	/// Only candidates not farther away from srcPosition than dstPosition are
	/// considered; the one whose direction from srcPosition deviates least from
	/// the direction to dstPosition is returned.
	/// </summary>
	Vector2 AlignToNearestGridPointOrJoint(Vector2 srcPosition, Vector2 dstPosition) {

		Vector2 alinedToJointPosition = Vector2.zero;

		// The four grid points around dstPosition; the capacity of 5 leaves room for one joint
		// candidate.
		List<Vector2> candidates = new List<Vector2>(5);
		candidates.AddRange(new[] {
			new Vector2(Floor(dstPosition.x), Ceil(dstPosition.y)),
			new Vector2(Ceil(dstPosition.x), Ceil(dstPosition.y)),
			new Vector2(Floor(dstPosition.x), Floor(dstPosition.y)),
			new Vector2(Ceil(dstPosition.x), Floor(dstPosition.y))
		});

		// A joint only becomes a candidate when it lies within 0.5 of dstPosition.
		if (bridgeController.GetNearestJointPositionPS(dstPosition, ref alinedToJointPosition) != null
			&& IsJointInsideSnapRadius(alinedToJointPosition, dstPosition))
		{
			candidates.Add(alinedToJointPosition);
		}

		Vector2 closestToPerpendicularPoint = new Vector2();		
		float smallestAngle = float.PositiveInfinity;
		// Candidates farther from srcPosition than dstPosition are dropped. For example, with src
		// (0,0) and dst (1.2,0), a point at (1.5,0) is 1.5 away and skipped, while (1,0) at
		// distance 1 is kept.
		float maxDistance = Vector2.Distance(dstPosition, srcPosition);

		foreach (var point in candidates)
		{
			// do not consider candidates too far away
			var dist = Vector2.Distance(point, srcPosition);
			// The small tolerance keeps a candidate at exactly dstPosition's distance despite
			// float error.
			if (dist > maxDistance + .005f) continue;

			// Angle at srcPosition between the candidate and dstPosition. The check is strict, so
			// on a tie the earlier candidate wins.
			var angle = Mathf.Abs(Vector2.Angle(srcPosition - point, srcPosition - dstPosition));
			if (angle < smallestAngle)
			{
				smallestAngle = angle;
				closestToPerpendicularPoint = point;
			}
		}
		// If every candidate fails the distance filter, this is still the zero vector it was
		// initialised to.
		return closestToPerpendicularPoint;
	}

	bool IsJointInsideSnapRadius(Vector2 joint, Vector2 sample)
	{
		return Vector2.Distance(joint, sample) <= jointSnapRadius;
	}

	/// <summary>
	/// Each axis is rounded on its own to the grid interval.
	/// </summary>
	public Vector2 AlignToGrid(Vector2 position) {
		Vector2 alignedPosition;
		
		alignedPosition.x = Round(position.x);
		alignedPosition.y = Round(position.y);
		
		return alignedPosition;
	}
	
	/// <summary>
	/// Toggles between Steel and Cable. It leaves the type unchanged when tutActionNotificator has
	/// the target material disabled.
	/// </summary>
	public void SwapCurrentBuildType()
	{
		// NONE is only set while simulating or driving, so swapping from it goes to Steel like
		// from cable.
		switch (currentBridgeLinkType)
		{
			case BridgeLinkType.NONE:
			case BridgeLinkType.Cable:
				if (tutActionNotificator.steelEnabled) {
					SetCurrentBuildType(BridgeLinkType.Steel);
				}
				break;
			case BridgeLinkType.Steel:
				if (tutActionNotificator.cableEnabled) {
					SetCurrentBuildType(BridgeLinkType.Cable);
				}
				break;
		}
	}
	
	public void SetCurrentBuildType(BridgeLinkType type)
	{
		// Any real change first returns the state to ReadyToBuild, so an element of the old
		// material in progress is dropped and its preview removed.
		if (currentBridgeLinkType != type)
		{
			SetState(State.ReadyToBuild);
			currentBridgeLinkType = type;
			
			SetChanged();
			
			if (MaterialSelected != null) {
				MaterialSelected(type);
			}
		}
	}
	
	public BridgeLinkType GetCurrentBuildType()
	{
		return currentBridgeLinkType;
	}

	void StoreAndClearMaterialSelection()
	{
		var bridgeLinkType = GetCurrentBuildType();

		// Keeping NONE here would make RestoreMaterialSelection restore NONE instead of a real
		// material.
		if (bridgeLinkType != BridgeLinkType.NONE) // don't set NONE, it would make no sense
		{
			previousBridgeLinkType = bridgeLinkType;
			SetCurrentBuildType(BridgeLinkType.NONE);
		}
	}
	
	void RestoreMaterialSelection()
	{
		// Restores whatever StoreAndClearMaterialSelection last saved, or Steel as set in AwakeEx.
		SetCurrentBuildType(previousBridgeLinkType);
	}

	bool IsInBuildMode()
	{
		return levelStateManager.state == LS.Build;
	}
	
	public void StartBuildingElement()
	{
		// There is no guard here. Entering Building passes the current start position to
		// _SetBuildingJointPos0, which sees no change, so nothing is drawn until the end point
		// moves.
		SetState(State.Building);
		SetChanged();
	}
	
	public void PrepareBuildingElement(BridgeJoint startJoint)
	{
		// Does nothing while an element is already being built or outside the Build level state.
		if (_state == State.ReadyToBuild
			&& IsInBuildMode())
		{
			if (UndoCountResetted != null) {
				UndoCountResetted();
			}
			
			Vector2 startPos = BridgeController.WorldToPlaneCoord(startJoint.transform.position);
			
			// The end starts at the start joint, so both candidate lists below are computed for
			// the same joint.
			buildMeta = new BuildingElementMeta {
				startJoint = startJoint,
				endJoint = startJoint,
				buildingStartPosition_PC = startPos,
				buildingEndPosition_PC = startPos,
				inRangeOfStartJoints = new List<BridgeJoint>(),
				inRangeOfEndJoints = new List<BridgeJoint>(),
			};

			FindJointsInBuildRangeOfJoint(
				buildMeta.startJoint,
				buildMeta.inRangeOfStartJoints,
				currentBridgeLinkType);
			
			// This list is recomputed for the real end joint once _UpdateBuildingElement adds a
			// preview link.
			FindJointsInBuildRangeOfJoint(
				buildMeta.startJoint,
				buildMeta.inRangeOfEndJoints,
				currentBridgeLinkType);
			
			SetChanged();
		}
	}
	
	/// <summary>
	/// Rebuilds the preview. Old preview UI is always removed first, and a new link is only drawn
	/// while Building with distinct start and end positions.
	/// </summary>
	void _UpdateBuildingElement() {
		// explicitly cancel snapping attempts
		if (CursorPositionSnapper.DoesSingletonInstanceExist())
		{
			CursorPositionSnapper.instance.currentElement = null;
		}
		
		_RemoveAllBuildingUIElements();
		bridgeController.FireBridgeChangedEvent(false);

		if (_state != State.Building) {
			return;
		}
		
		bool validBuildingPos;
		
		// With end equal to start there is nothing to preview, so the strutting candidates go back
		// to those of the start joint.
		if (buildMeta.buildingStartPosition_PC.Approximates(buildMeta.buildingEndPosition_PC)) {
			FindJointsInBuildRangeOfJoint(
				buildMeta.startJoint,
				buildMeta.inRangeOfEndJoints,
				currentBridgeLinkType);
		} else {
			// do not build joint on background accidentally
			if (!bridgeController.IsJointAtPos(buildMeta.buildingStartPosition_PC)) {
				bridgeController.AddJoint(buildMeta.buildingStartPosition_PC, true);
			}
			
			var direction = buildMeta.buildingEndPosition_PC - buildMeta.buildingStartPosition_PC;
			var linkType = GetCurrentBuildType();
			// An end point that is too far away is pulled back along the same direction to the
			// maximum length and snapped.
			if (!bridgeController.IsValidLinkBuildLength(linkType, direction.magnitude)) {
				float maxLength = bridgeController.GetMaxLength(linkType);
				buildMeta.buildingEndPosition_PC = GetSnappedPosition(buildMeta.buildingEndPosition_PC, maxLength);
			}

			validBuildingPos = _IsValidBuildingPos();

			BuildTrackMode buildTrackMode = BuildTrackMode.auto;

			// add building bridge
			using (Initializer.Lock())
			{
				BridgeLink addedLink = bridgeController.AddLink(
					linkType,
					buildMeta.buildingStartPosition_PC,
					buildMeta.buildingEndPosition_PC,
					buildTrackMode,
					true,
					false, // do not throw any notification now
					false,
					!validBuildingPos);

				// The end joint is whichever of the preview link's two joints is not the start
				// joint, and its strutting candidates replace the list.
				if (addedLink != null) {
					buildMeta.endJoint = addedLink.GetJoint(0);
					if (buildMeta.endJoint == buildMeta.startJoint) {
						buildMeta.endJoint = addedLink.GetJoint(1);
					}

					// search also strutting joints
					FindJointsInBuildRangeOfJoint(
						buildMeta.endJoint,
						buildMeta.inRangeOfEndJoints,
						currentBridgeLinkType);
				}
			}

			bridgeController.FireBridgeChangedEvent(false);
		}
		SetChanged();
	}
	
	public BridgeJoint EndBuildingElement(
		Vector2 pointerPositionSS,
		Action<BridgeJoint, BridgeJoint, BuildingResult> OnBuildNotPossible,
		bool alsoBuildStruttings)
	{
		BridgeLink addedLink = null;
		// A joint within 0.49 plane units of the pointer captures the end point. This is just
		// under the 0.5 grid spacing.
		var nearestJoint = GetNearestJointOnScreenPosition(pointerPositionSS, 0.49f); 

		if (_state == State.Building
			&& IsInBuildMode())
		{
			// Moving the end point here may redraw the preview before the final check.
			UpdateElementEndPoint(pointerPositionSS, nearestJoint);

			var validBuildingPos = true;
			// The check runs before anything is added, and its result also decides whether the
			// failure callback fires.
			var buildingResult = bridgeController.CanAddLink(
				currentBridgeLinkType,
				buildMeta.buildingStartPosition_PC,
				buildMeta.buildingEndPosition_PC,
				null,
				false);

			if (validBuildingPos || Application.isEditor)
			{
				if (buildingResult == BuildingResult.Ok)
				{
					// finish building link
					BuildTrackMode buildTrackMode = BuildTrackMode.auto;

					// The main link and all struttings are added between StartUndoGroup and
					// EndUndoGroup.
					bridgeController.StartUndoGroup();

					// build the new link
					addedLink = bridgeController.AddLink(
						currentBridgeLinkType,
						buildMeta.buildingStartPosition_PC,
						buildMeta.buildingEndPosition_PC,
						buildTrackMode,
						false,
						true,
						false,
						false);
					
					AudioController.Play("BuildLink");
					
					// build all struttings
					if (bridgeController.allowAutoBuildStruttings && alsoBuildStruttings) {
						// Candidates come from the list computed for the end joint during the
						// preview. Each one is checked again because the main link now exists.
						for (var i = 0; i < buildMeta.inRangeOfEndJoints.Count; i++) {
							var joint = buildMeta.inRangeOfEndJoints[i];
							var struttingResult = bridgeController.CanAddLink(
								currentBridgeLinkType,
								joint.GetCurrentPos(),
								buildMeta.buildingEndPosition_PC,
								null,
								false);
							
							// Skips a strutting that cannot be built; struttings later
							// in the list are still tried.
							if (struttingResult != BuildingResult.Ok)
								continue;
							
							bridgeController.AddLink(
								currentBridgeLinkType,
								buildMeta.buildingEndPosition_PC,
								joint.GetCurrentPos(),
								BuildTrackMode.auto,
								false,
								true,
								false,
								false);
						}
					}
					
					bridgeController.FireBridgeChangedEvent(false);
					
					bridgeController.EndUndoGroup();
					
					_RemoveAllBuildingUIElements();
					// Leaving Building removes the preview UI and clears
					// bridgeController.isPlacingElement.
					SetState(State.ReadyToBuild);
					
					if (BridgeLinkAdded != null)
						BridgeLinkAdded();
				}

			}

			// cannot build, feedback
			if (buildingResult != BuildingResult.Ok) {
				if (OnBuildNotPossible != null) {
					OnBuildNotPossible(buildMeta.startJoint, nearestJoint, buildingResult);
				}
			}
			
			bridgeController.FireBridgeChangedEvent(false);

			// Set to infinity, which no real position equals.
			bridgeController.previousEndJointPosition = new Vector2(float.PositiveInfinity, float.PositiveInfinity);
			
			SetChanged();
		}

		// Null also covers calls made while not Building or outside the Build state.
		if (addedLink == null) {
			return null;
		}
		
		BridgeJoint joint1 = addedLink.GetJoint(0);
		if (joint1 == buildMeta.startJoint) {
			return addedLink.GetJoint(1);
		}
		
		return joint1;
	}

	public BridgeJoint GetNearestJointOnScreenPosition(Vector2 pointerPositionSS, float maxDistancePS = -1)
	{
		var pointerPositionPS = Vector2.zero;

		// Returns null when the pointer ray misses the construction plane.
		return ScreenToPlanePosition(pointerPositionSS, out pointerPositionPS)
			? GetNearestJointOnPlanePosition(pointerPositionPS, maxDistancePS)
			: null;
	}

	public BridgeJoint GetNearestJointOnPlanePosition(Vector2 pointerPositionPS, float maxDistancePS = -1)
	{
		Vector2 nearestJointPositionPS = Vector2.zero;
		BridgeConstructionElement element = bridgeController.GetNearestJointPositionPS(pointerPositionPS, ref nearestJointPositionPS, maxDistancePS);

		// The cast yields null when the nearest element is not a BridgeJoint.
		return element as BridgeJoint;
	}

	public void UpdateElementEndPoint(Vector2 pointerPositionSS, BridgeJoint nearestJoint)
	{
		Vector2 pointerPositionPS;
		
		// fallback to plane coordinates
		if (nearestJoint == null)
		{
			// If the ray misses the plane, the out value is the zero vector and that is used as
			// the end position.
			GetGridAlignedPlanePosition(pointerPositionSS, out pointerPositionPS);
		}
		// inside joint snapping range:
		else
		{
			pointerPositionPS = nearestJoint.GetOriginalPos();
		}
		
		_SetBuildingJointPos1(pointerPositionPS);
	}

	/// <summary>
	/// determines if the player is building a bridge
	/// </summary>
	internal bool IsPlacingElementInBuildMode()
	{
		return _state == State.Building
			&& IsInBuildMode();
	}

	public void FindJointsInBuildRangeOfJoint(
		BridgeJoint startJoint,
		List<BridgeJoint> joints,
		BridgeLinkType linkType)
	{
		// The list is cleared before anything else, and only Steel gets candidates. For example, a
		// start joint linked to A and B excludes itself, A and B, and keeps every other joint that
		// a steel link could reach.
		if (joints == null)
		{
			Debug.LogError("list is null", this);
			return;
		}
		joints.Clear();
		if (linkType != BridgeLinkType.Steel)
		{
			return;
		}
		
		var allJoint = bridgeController._GetJointList(false);
		var linkedJoints = new List<BridgeJoint>();
		linkedJoints.Add(startJoint);
		var links = startJoint.GetLinks();
		for (var i = 0; i < links.Count; ++i)
		{
			var link = links[i];
			var joint = link.GetJoint(1);
			
			// take the joint at the other end of the link
			if (joint == startJoint) {
				linkedJoints.Add(link.GetJoint(0));
			} else {
				linkedJoints.Add(joint);
			}
		}
		
		for (var i = 0; i < allJoint.Count; ++i)
		{
			var joint = allJoint[i];
			
			// skip if the joint is already linked to the starting point
			// because there is no need to build another strutting
			if (linkedJoints.Contains(joint)) {
				continue;
			}
			
			var pos1 = startJoint.GetOriginalPos();
			var pos2 = joint.GetOriginalPos();
			
			// possible optimization: do not use joint list, but grid
			if (bridgeController.CanAddLink(BridgeLinkType.Steel, pos1, pos2, null, true) != BuildingResult.Ok)
			{
				continue;
			}
			
			joints.Add(joint);
		}
	}
	
	public void RemoveElement(
		BridgeConstructionElement removableElement,
		Vector2? screenPosition)
	{
		// Only acts in the Build state and on an active element. It cancels an element in progress
		// before removing.
		if (IsInBuildMode()
			&& removableElement.isActiveAndEnabled)
		{
			if (_state == State.Building)
				CancelBuild();
			if (removableElement != null)
			{
				if (screenPosition != null) {
					bridgeController.RemoveElementWithChangeNotification(removableElement, screenPosition);
				} else {
					bridgeController.RemoveElementWithChangeNotification(removableElement, null);
				}
				AudioController.Play("BuildRemove");
			}
		}
	}

	// Validates the end position and the link between start and end position.
	bool _IsValidBuildingPos() {
		// The end position must first accept a joint, then the link between start and end must be
		// allowed.
		var endJointResult = bridgeController
			.CanAddLinkAtPosition(buildMeta.buildingEndPosition_PC, false, null);
		
		if (endJointResult != BuildingResult.Ok) {
			return false;
		}
		
		if (bridgeController.CanAddLink(
			currentBridgeLinkType,
			buildMeta.buildingStartPosition_PC,
			buildMeta.buildingEndPosition_PC,
			null,
			false) != BuildingResult.Ok) {
			return false;
		}
		
		return true;
	}

	void _RemoveAllBuildingUIElements() {
		bridgeController.DestroyAllBuildingUIElements();
	}

	float _GetDistanceFromLink(Vector2 gridPosition, BridgeLink link) {
		// A link missing a joint returns float.MaxValue, so it ranks last in any distance
		// comparison.
		if (link.GetJoint(0) == null
			|| link.GetJoint(1) == null)
		{
			if (!loggedError1) {
				Debug.LogWarning("_GetDistanceFromLink: A link became null!");
				loggedError1 = true;
			}
			return float.MaxValue;
		}
		
		return Vector2Helper.DistanceFromLineSegment(
			link.GetJointPosition(0),
			link.GetJointPosition(1),
			gridPosition);
	}

	public void CancelBuild()
	{
		// When not Building this only raises SetChanged, which AwakeEx uses to refresh listeners.
		if (_state == State.Building) {
			SetState(State.ReadyToBuild);
		}
		
		SetChanged();
	}

	public State GetState() {
		return _state;
	}

	public void SetState(State state) {
		var oldState = _state;
		// Setting the current state again does nothing. Otherwise the exit handler sees the old
		// state before the switch, and the enter handler runs after it.
		if (oldState == state) {
			return;
		}

		_OnExitState(oldState, state);
		_state = state;
		_OnEnterState(oldState, state);

		bridgeController.isPlacingElement = _state == State.Building;
	}

	void _OnExitState(State oldState, State newState) {
		switch (oldState) {
		case State.Building:
			// Leaving Building always removes the preview UI.
			_RemoveAllBuildingUIElements();
			break;
		}
	}
	
	void _OnEnterState(State oldState, State newState) {
		switch (newState) {
		case State.Building:
			_SetBuildingJointPos0(buildMeta.buildingStartPosition_PC);
			break;
		}
	}
	
	Vector2 GetSnappedPosition(Vector2 planePos, float maxLength)
	{
		// Example: start (0,0), end (0,7), maximum length 4. The direction (0,1) gives (0,4),
		// which is then snapped to a grid point or joint no farther away than that.
		var normDir = (planePos - buildMeta.buildingStartPosition_PC).normalized;
		var posLength = buildMeta.buildingStartPosition_PC + normDir * maxLength;
		
		var aligedPosition = AlignToNearestGridPointOrJoint(
			buildMeta.buildingStartPosition_PC, posLength);
		return aligedPosition;
	}

	void _SetBuildingJointPos0(Vector2 pos)
	{
		// A new start position also resets the end to it, which removes the previous preview on
		// redraw.
		if (buildMeta.buildingStartPosition_PC != pos)
		{
			buildMeta.buildingStartPosition_PC = pos;
			buildMeta.buildingEndPosition_PC = pos;
			_UpdateBuildingElement();
		}
	}

	void _SetBuildingJointPos1(Vector2 pos)
	{
		// The preview is redrawn only when the end position actually changes.
		if (buildMeta.buildingEndPosition_PC != pos)
		{
			buildMeta.buildingEndPosition_PC = pos;
			_UpdateBuildingElement();
		}
	}
	
	public bool GetGridAlignedPlanePosition(Vector2 screenPosition, out Vector2 gridAlignedPlanePosition)
	{
		gridAlignedPlanePosition = Vector2.zero;
		
		// current pointer position
		Vector2 pointerPositionPS = Vector2.zero;
		// Returns false with a zero vector when the ray misses the plane.
		if (!ScreenToPlanePosition(screenPosition, out pointerPositionPS))
		{
			return false;
		}
		
		gridAlignedPlanePosition = AlignToGrid(pointerPositionPS);
		return true;
	}
	
	public bool ScreenToPlanePosition(Vector3 samplePosition, out Vector2 pos)
	{
		var ray = cameraPerspectiveEditor.ScreenPointToRay(samplePosition);
		var distance = -1f;
		// distance is measured along the ray to the hit, which is then converted to plane
		// coordinates.
		if (constructionPlane.plane.Raycast(ray, out distance))
		{
			pos = BridgeController.WorldToPlaneCoord(ray.origin + ray.direction * distance);
			return true;
		}
		
		pos = Vector2.zero;
		return false;
	}

	public void OnKeyboardAxisInputAsAxis (string key, float value)
	{}

	public void OnKeyboardAxisInputAsButton (string key, CalraFen.ButtonPressState state)
	{
		// Undo runs on release of the "Undo" key and only while no simulation is running.
		if (state == CalraFen.ButtonPressState.Released 
		&& !bridgeController.isSimulationRunning 
		&& key.Equals("Undo"))
			bridgeController.UndoLastConstructionStep();
	}

	/// <summary>
	/// A struct, so assignments through buildMeta's fields change the stored copy directly.
	/// </summary>
	struct BuildingElementMeta
	{
		public BridgeJoint startJoint;
		public BridgeJoint endJoint;

		public Vector2 buildingStartPosition_PC;
		public Vector2 buildingEndPosition_PC; 
		
		public List<BridgeJoint> inRangeOfStartJoints;
		public List<BridgeJoint> inRangeOfEndJoints;
	}
}
