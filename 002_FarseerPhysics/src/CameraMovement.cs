/*
 * Routes zoom and pan input, loading and level-state changes to one of two camera movers. AwakeEx
 * waits for its services, then subscribes to load completion and to scroll and pan-drag input.
 * When loading is complete, the handler computes the level's bounding region and gives it to both
 * movers. It then places the camera at CameraPosition index 0, or at the region centre if no such
 * position exists. Build, Simulate and Intro select buildCameraMover; Drive and Pause select
 * driveCameraMover. Manual zoom and pan requests are checked against tutorial and joint-mover
 * locks, and automatic ones skip those checks. Both kinds are then delegated to the active mover.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using TordeRel;

public class CameraMovement : LevelStateListeningInitializationBehaviour
{
	/// <summary>
	/// Exactly one of these is activeCameraMover at a time, chosen in OnLevelStateStart.
	/// </summary>
	public BuildCameraMover buildCameraMover;
	public DriveCameraMover driveCameraMover;

	BridgeController bridgeController;
	JointMover jointMover;
	ViewCamera viewCamera;
	FrameRate frameRate;
	Vehicles vehicles;
	Checkpoints checkpoints;
	LoadingManager loadingManager;
	IngameInputActions inputActions;
	TutorialActionNotificator tutActionNotificator;
	protected CameraProjection camProjection;

	/// <summary>
	/// Multiplies every zoom delta before it reaches the mover.
	/// </summary>
	public float constantZoomFactor = 1;
	/// <summary>
	/// Growth per second of the border-scroll velocity, which is capped at MaxScrollingSpeed.
	/// </summary>
	public float MouseBorderScrollingAcceleration = 1;
	public float MaxScrollingSpeed = 1;

	[HideInInspector]
	public bool cameraPanEnabled = true;

	private CameraMover _activeMover;
	public CameraMover activeCameraMover
	{
		get { return _activeMover; }
		private set { if (_activeMover == value) return; _activeMover = value; }
	}

	/// <summary>
	/// Border-scroll velocity accumulated in _UpdateMouseBorderScrolling.
	/// </summary>
	protected Vector2 _CurrentMouseBorderScrolling = new Vector2();

	SmoothCameraPan smoothCameraPan;

	public enum CameraMode
	{
		Manually,
		Auto
	}

	/// <summary>
	/// Records whether the last zoom or pan was a manual request or an automatic one.
	/// </summary>
	public CameraMode cameraMode
	{
		get;
		set;
	}

	protected override IEnumerable AwakeEx()
	{
		yield return InitializationBehaviour.WaitAll(
			base.AwakeEx(),
			GetService<BridgeController>(ref bridgeController),
			GetService<JointMover>(ref jointMover),
			GetService<TutorialActionNotificator>(ref tutActionNotificator),
			GetService<ViewCamera>(ref viewCamera),
			GetService<FrameRate>(ref frameRate),
			GetService<Vehicles>(ref vehicles),
			GetService<Checkpoints>(ref checkpoints),
			GetService<LoadingManager>(ref loadingManager),
			GetService<IngameInputActions>(ref inputActions),
			GetService<CameraProjection>(ref camProjection),
			GetService<SmoothCameraPan>(ref smoothCameraPan)
		);

		loadingManager.OnLoadComplete += LoadingManager_OnLoadComplete;
		// If loading finished before this subscription, the handler is called directly so the
		// movers still get their region.
		if (loadingManager.State == LoadingManager.LoadingState.Loaded)
		{
			LoadingManager_OnLoadComplete();
		}

		inputActions.OnScroll += InputActions_OnScroll;
		inputActions.OnPanDrag += InputActions_OnDragMove;
	}

	protected override void OnDestroyEx()
	{
		base.OnDestroyEx();

		// Unsubscribes the same three handlers added in AwakeEx.
		loadingManager.OnLoadComplete -= LoadingManager_OnLoadComplete;
		inputActions.OnScroll -= InputActions_OnScroll;
		inputActions.OnPanDrag -= InputActions_OnDragMove;
	}

	void LoadingManager_OnLoadComplete()
	{
		SetupCameraMover();
		// TransformPoint turns the region centre from the mover's local space into world space;
		// the camera is moved there before a start position is chosen.
		smoothCameraPan.MoveToPoint(activeCameraMover.transform.TransformPoint(activeCameraMover.predefinedCameraRegion.center), 0);
		PlaceCamToInitialPosition();
	}

	private void PlaceCamToInitialPosition()
	{
		// Uses the first CameraPosition with idx 0; without one, it falls back to the region
		// centre with orthographic size 40.
		var cameraPositions = FindObjectsOfType<CameraPosition>();
		for (int i = 0; i < cameraPositions.Length; i++)
		{
			if (cameraPositions[i].idx == 0)
			{
				PlaceCamToPosition(cameraPositions[i]);
				return;
			}
		}

		_PlaceCamToPosition(activeCameraMover.transform.TransformPoint(activeCameraMover.predefinedCameraRegion.center), 40);
	}
	
	/// <summary>
	/// Unlike the initial placement, this does not stop at the first match, so every CameraPosition
	/// with this idx triggers a placement, and none found does nothing.
	/// </summary>
	public void PlaceCamToPosition(int idx)
	{
		var cameraPositions = FindObjectsOfType<CameraPosition>();
		for (int i = 0; i < cameraPositions.Length; i++)
		{
			if (cameraPositions[i].idx == idx)
			{
				PlaceCamToPosition(cameraPositions[i]);
			}
		}
	}
	
	public void PlaceCamToPosition(CameraPosition pos)
	{
		// XY drops the z coordinate of the position marker.
		_PlaceCamToPosition(pos.transform.position.XY(), pos.adjustedOrthoSize);
	}
	
	private void _PlaceCamToPosition(Vector2 pos, float orthoSize)
	{
		smoothCameraPan.ZoomToOrthoSize(orthoSize, .5f);
		smoothCameraPan.MoveToPoint(pos, .5f);
	}
	
	protected override void OnLevelStateStart(LS lastState, LS state)
	{
		base.OnLevelStateStart(lastState, state);

		// Level states not listed here leave the active mover unchanged.
		switch (state)
		{
		case LS.Build:
		case LS.Simulate:
		case LS.Intro:
			activeCameraMover = buildCameraMover;
			break;
		case LS.Drive:
		case LS.Pause:
			activeCameraMover = driveCameraMover;
			break;
		}

		SetChanged();
	}

	void InputActions_OnScroll(float delta)
	{
		ZoomCamera(delta, CameraMode.Manually);
	}

	void InputActions_OnDragMove(Vector2 position, Vector2 deltaMove)
	{
		PanCamera(position, deltaMove, CameraMode.Manually);
	}

	public void ZoomCamera(float delta, CameraMode zoomMode = CameraMode.Manually)
	{
		if (zoomMode == CameraMode.Manually)
		{
			// Manual zoom is ignored while a touch user is placing an element, while the joint
			// mover has control, or while the tutorial has disabled zoom.
			if ((IngameInputActions.IsTouchInput() && bridgeController.isPlacingElement) || jointMover.isInControl || !tutActionNotificator.zoomEnabled)
				return;
		}

		cameraMode = zoomMode;
		frameRate.AdjustTargetFPS(FrameRate.FPSConfig.Default);

		if (zoomMode == CameraMode.Auto)
		{
			activeCameraMover.ZoomCenter(delta * constantZoomFactor);
		}
		else if (IngameInputActions.IsTouchInput())
		{
			// Touch zoom acts only with exactly two fingers, anchored at their midpoint: touches
			// at (100,200) and (300,400) zoom toward (200,300).
			if(Input.touchCount == 2)
			{
				var screenSpacePos = (Input.GetTouch(0).position + Input.GetTouch(1).position)/2;
				activeCameraMover.ZoomToSSPosition(delta * constantZoomFactor, screenSpacePos);
			}
		}
		else if(levelStateManager.state == LS.Build)
		{
			activeCameraMover.ZoomToSSPosition(delta * constantZoomFactor, CursorPositionSnapper.instance.snappedCursorPosition_SS);
		}
		else
		{
			activeCameraMover.ZoomCenter(delta * constantZoomFactor);
		}
		
		SetChanged();
	}

	public void PanCamera(Vector2 screenPosition, Vector2 deltaMove, CameraMode panMode = CameraMode.Manually)
	{
		if (panMode == CameraMode.Manually)
		{
			if (jointMover.isInControl || !cameraPanEnabled || !tutActionNotificator.panEnabled)
				return;
		}

		// worldDelta is the world-space distance between the pointer now and the pointer before
		// this drag step.
		var worldPos = viewCamera.ScreenToWorld(screenPosition);
		var newScreenPos = screenPosition - deltaMove;
		var newWorldPos = viewCamera.ScreenToWorld(newScreenPos);
		var worldDelta = (worldPos.XY() - newWorldPos.XY());
		cameraMode = panMode;
		frameRate.AdjustTargetFPS(FrameRate.FPSConfig.Default);

		Vector2 scrollDelta;
		// The mover may clamp the move to its region; scrollDelta is what it actually moved.
		activeCameraMover.PanCamera(-worldDelta, out scrollDelta);

		// Scales the screen delta by the fraction actually moved, so the cursor stays with the
		// world: worldDelta.x 2, scrollDelta.x -1, deltaMove.x 10 gives 5. A zero delta avoids
		// dividing by zero.
		deltaMove.x = worldDelta.x == 0 ? 0 : scrollDelta.x / -worldDelta.x * deltaMove.x;
		deltaMove.y = worldDelta.y == 0 ? 0 : scrollDelta.y / -worldDelta.y * deltaMove.y;
		CursorPosition.instance.UpdatePosition(CursorPosition.instance.cursorPositionScreenSpace + deltaMove);
		CursorPositionSnapper.instance.UpdateElementNow(1, false);
	}

	private void SetupCameraMover()
	{
		var cameraRegion = GetCameraRegion();
		buildCameraMover.predefinedCameraRegion = cameraRegion;
		driveCameraMover.predefinedCameraRegion = cameraRegion;
	}

	private Rect GetCameraRegion()
	{
		// The region is the axis-aligned box around level corners, checkpoints, grounded joints
		// and the vehicle start. The vehicle start is always added, so Min and Max never see an
		// empty list.
		var limitPoints = FindObjectsOfType<LevelCorner>().Select(x => x.transform.position).ToList();
		limitPoints.AddRange(checkpoints.GetCheckpoints().Select(x => x.transform.position));
		limitPoints.AddRange(FindObjectsOfType<BridgeJoint>().Where(j => j.Grounded).Select(j => j.transform.position));
		limitPoints.Add(vehicles.vehicleStartPosition.transform.position);

		var minX = limitPoints.Min(x => x.x);
		var maxX = limitPoints.Max(x => x.x);
		var minY = limitPoints.Min(x => x.y);
		var maxY = limitPoints.Max(x => x.y);

		var levelBottomLeft = new Vector3(minX, minY, 0);
		var levelTopRight = new Vector3(maxX, maxY, 0);

		// Each edge setter keeps the opposite edge, so assigning xMax before xMin still yields
		// exactly minX..maxX.
		return new Rect()
		{
			xMax = levelTopRight.x,
			xMin = levelBottomLeft.x,
			yMin = levelBottomLeft.y,
			yMax = levelTopRight.y
		};
	}

	private void _UpdateMouseBorderScrolling()
	{
		// The border is 1% of the smaller screen side (10.8 px at 1920x1080), and up to 8 px
		// beyond the screen edge still counts.
		float borderSizeMouseBorderScrolling = 0.01f;
		float borderForgivenessMouseBorderScrolling = 8;
		float borderSizeInPixels = Mathf.Min(
			Screen.width * borderSizeMouseBorderScrolling,
			Screen.height * borderSizeMouseBorderScrolling
			);
		
		var mouseBorderScrolling = Vector2.zero;
		
		if (Input.mousePosition.x < borderSizeInPixels)
		{
			if (Input.mousePosition.x > -borderForgivenessMouseBorderScrolling)
				mouseBorderScrolling.x = -1;
		}
		
		if (Input.mousePosition.y < borderSizeInPixels)
		{
			if (Input.mousePosition.y > -borderForgivenessMouseBorderScrolling)
				mouseBorderScrolling.y = -1;
		}
		
		if (Input.mousePosition.x >= Screen.width - borderSizeInPixels)
		{
			if (Input.mousePosition.x < Screen.width + borderForgivenessMouseBorderScrolling)
				mouseBorderScrolling.x = 1;
		}
		
		if (Input.mousePosition.y >= Screen.height - borderSizeInPixels)
		{
			if (Input.mousePosition.y < Screen.height + borderForgivenessMouseBorderScrolling)
				mouseBorderScrolling.y = 1;
		}
		
		// Velocity drops to zero as soon as the pointer leaves every border; otherwise it grows by
		// acceleration times frame time.
		if (mouseBorderScrolling.SqrMagnitude() == 0)
		{
			_CurrentMouseBorderScrolling = Vector2.zero;
		}
		else
		{
			_CurrentMouseBorderScrolling += mouseBorderScrolling * (Time.deltaTime * MouseBorderScrollingAcceleration);
		}
		
		if (_CurrentMouseBorderScrolling.magnitude > MaxScrollingSpeed)
		{
			// Rescales the velocity to the cap while keeping its direction.
			_CurrentMouseBorderScrolling *= MaxScrollingSpeed / _CurrentMouseBorderScrolling.magnitude;
		}
	}
}
