/*
 * Drives the booted game through its levels with simulated mouse, pad, key and touch input, then
 * checks how building works. It covers entering a level and starting to build, loading a stored
 * bridge and refusing a changed level file. It also covers placing, snapping, limiting, refusing,
 * deleting, moving and undoing links, choosing materials, and moving portals and the camera. Each
 * test enters a level through Play.Enter or Play.StartBuilding, feeds input through Input or the
 * helpers below, then advances the engine with EngineHost.RunFrames. The frames let the game's
 * per-frame code react before the assertions read BridgeController, BridgeBuilder,
 * LevelStateManager and other scene objects.
 */
using System.Collections.Generic;
using System.Linq;
using TordeRel;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class LevelBuildTests : EngineTest
	{
		/// <summary>
		/// Boots the game before every test, so each test starts from the state Play.Boot leaves
		/// rather than from whatever an earlier test did.
		/// </summary>
		public LevelBuildTests()
		{
			Play.Boot();
		}

		[Fact]
		public void EnteringALevelLoadsItIntoTheIntroAndTheBuildButtonStartsBuilding()
		{
			Play.Enter("Level01");
			Assert.Equal("Level", SceneManager.GetActiveScene().name);
			// Entering logs exactly one error, the Steam manager message; any further error makes
			// this equality fail.
			Assert.Equal(new[] { "Steam Manager not initialized!" }, errors);
			Assert.Equal(LoadingManager.LoadingState.Loaded, Object.FindObjectOfType<LoadingManager>().State);
			Assert.Equal(LS.Intro, LevelStateManager.instance.state);
			// Level01 already holds four links when entered; the same count is checked after the
			// switch to Build to show that starting to build keeps them.
			Assert.Equal(4, BridgeController.instance._brLinks.Count);
			// Level01 holds none of the objects its signs stand for, so the intro shows each sign dimmed.
			LevelSign[] signs = Object.FindObjectsOfType<LevelSign>();
			Assert.Equal(3, signs.Length);
			Assert.All(signs, sign => Assert.Equal(new Color(200f / 255f, 206f / 255f, 207f / 255f, 80f / 255f), sign.GetComponent<Image>().color));

			Button build = Play.Button("BuildButton");
			Assert.True(build.isActiveAndEnabled);
			build.onClick.Invoke();
			// Two frames give the click's state change time to reach LevelStateManager and to hide
			// the build button.
			EngineHost.RunFrames(2);
			Assert.Equal(LS.Build, LevelStateManager.instance.state);
			Assert.Equal(BridgeLinkType.Wood, Object.FindObjectOfType<BridgeBuilder>().GetCurrentBuildType());
			Assert.Equal(4, BridgeController.instance._brLinks.Count);
			Assert.False(build.isActiveAndEnabled);
		}

		[Fact]
		public void SubmitStartsBuildingWithTheStoredBridgeOfTheLevelInsteadOfItsDefault()
		{
			LevelTargetInfo level = Play.Level("Level01");
			BridgeSaveData stored = new BridgeSaveData();
			// The stored bridge is a single steel link from (-4, 0) to (-2, 1), so the single-link
			// check below tells it apart from the level's four default links.
			stored.links.Add(new BridgeLinkSaveData(BridgeLinkType.Steel, new Vector2(-4f, 0f), new Vector2(-2f, 1f), BuildTrackMode.no));
			level.SaveBridge(stored);
			TutorialProfile.instance.SetTutorialState("Level01", true);

			Play.Enter("Level01");
			// Submit is held for two frames and released for two more, so the intro sees a
			// complete press and release.
			Input.SetButton("Submit", true);
			EngineHost.RunFrames(2);
			Input.SetButton("Submit", false);
			EngineHost.RunFrames(2);

			Assert.Equal(LS.Build, LevelStateManager.instance.state);
			BridgeLink link = BridgeController.instance._brLinks.Single();
			// Compared with == instead of Assert.Equal, so Vector2's own approximate equality
			// decides.
			Assert.True(link.GetJoint(1).GetOriginalPos() == new Vector2(-2f, 1f));
		}

		[Fact]
		public void AChangedLevelFileIsRefusedAndTheGameReturnsToTheMenu()
		{
			// The level file is rewritten in place, so the finally block restores the shipped
			// bytes even when an assertion fails and later tests read the original data.
			string file = System.IO.Path.Combine(Application.streamingAssetsPath, "Project", "LevelsSerialized", "Level02.ldat");
			byte[] shipped = System.IO.File.ReadAllBytes(file);
			try
			{
				SerializedLevelData data;
				Assert.True(LevelDataSerializer.Deserialize(shipped, out data));
				// Dropping every object whose prefab is Finish and serializing again gives a file
				// that still deserializes, but the game refuses it on entering.
				data.levelObjects.RemoveAll(o => o.prefabName == "Finish");
				byte[] changed; int hash;
				Assert.True(LevelDataSerializer.Serialize(data, out changed, out hash));
				System.IO.File.WriteAllBytes(file, changed);

				Play.Enter("Level02");
				Play.WaitFor("MainMenu");

				Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
				Assert.Contains("Level hash does not match or is not defined!", errors);
				// The level objects' root object is absent, so nothing from the changed file was
				// built.
				Assert.Null(GameObject.Find(LevelDataSerialization.levelObjectsRootName));
			}
			finally
			{
				System.IO.File.WriteAllBytes(file, shipped);
			}
		}

		[Fact]
		public void ClickingTheAnchorAndThenAPointBuildsALinkToAJointSnappedToTheGrid()
		{
			Play.StartBuilding("Level02");
			Assert.Empty(BridgeController.instance._brLinks);

			// The first click, on the anchor at (-5, 0), starts placing a link without ending one.
			Play.ClickAt(new Vector2(-5f, 0f));
			Assert.True(BridgeController.instance.isPlacingElement);
			// The raw click at (-3.1, 0.2) must give a joint at (-3, 0), so the end snaps to a
			// grid point rather than taking the pointer's position.
			Play.ClickAt(new Vector2(-3.1f, 0.2f));

			BridgeLink link = BridgeController.instance._brLinks.Single();
			Assert.Equal(Object.FindObjectOfType<BridgeBuilder>().GetCurrentBuildType(), link.LinkType);
			Assert.True(link.GetJoint(0).GetOriginalPos() == new Vector2(-5f, 0f));
			Assert.True(link.GetJoint(1).GetOriginalPos() == new Vector2(-3f, 0f));
			Assert.False(link.GetJoint(1).Grounded);
		}

		[Fact]
		public void ALinkEndsAtTheMaterialsMaximumLengthAndNoneIsBuiltPastTheLinkLimit()
		{
			Play.StartBuilding("Level02");

			Play.ClickAt(new Vector2(-5f, 0f));
			// The click at (0, 0) is five units from the anchor; the end lands at -5 plus the
			// material's maximum length, short of the click whenever that length is under five.
			Play.ClickAt(new Vector2(0f, 0f));
			BridgeLink link = BridgeController.instance._brLinks.Single();
			Assert.True(link.GetJoint(1).GetOriginalPos() == new Vector2(-5f + BridgeController.instance.GetMaxLength(link.LinkType), 0f));

			// Lowering the limit to the one link already built makes the next click fail to add a
			// link, and instead set the limit message on the Windows layer.
			BridgeController.instance.MaximumAllowedLinks = 1;
			Assert.False(LayerManager.instance.IsSet("Windows", "BuildLimitMessage"));
			Play.ClickAt(new Vector2(1f, 0f));
			Assert.Single(BridgeController.instance._brLinks);
			Assert.True(LayerManager.instance.IsSet("Windows", "BuildLimitMessage"));
		}

		// Turns the wheel to zoom in as far as the camera goes.
		static void ZoomIn()
		{
			// The pointer sits in the screen's middle while scrolling; the camera test below
			// checks that thirty frames of this reach the minimum orthographic size.
			Input.SetMousePosition(new Vector2(Screen.width / 2f, Screen.height / 2f));
			Input.SetMouseScrollDelta(new Vector2(0f, 1f));
			EngineHost.RunFrames(30);
		}

		static Vector2 ScreenOf(Vector3 world)
		{
			// Converts a world point to screen pixels, which the simulated pointer positions need.
			return Object.FindObjectOfType<CameraPerspectiveEditor>().WorldToScreenPoint(world);
		}

		static void MoveMouse(Vector2 planePosition)
		{
			// Plane coordinates go to world coordinates first, then to screen pixels; two frames
			// let the game pick up the new pointer position.
			Input.SetMousePosition(ScreenOf(BridgeController.PlaneToWorldCoord(planePosition)));
			EngineHost.RunFrames(2);
		}

		static void Mouse(int button, bool down, int frames)
		{
			// Buttons follow Unity's mouse numbering: 0 left, 1 right, 2 middle. The frame count
			// passes before the caller's next input.
			Input.SetMouseButton(button, down);
			EngineHost.RunFrames(frames);
		}

		// Clicks the points in turn, then a right click ends the chain of links the builder keeps offering after each one.
		static void BuildChain(params Vector2[] points)
		{
			foreach (Vector2 point in points)
				Play.ClickAt(point);
			// Right button down and up, with twenty frames after the release before the caller
			// goes on.
			Mouse(1, true, 2);
			Mouse(1, false, 20);
		}

		static void DoubleClickAt(Vector2 planePosition)
		{
			MoveMouse(planePosition);
			// Two down-up pairs, two frames apart, make the double click; twenty frames follow
			// before the caller checks the result.
			Mouse(0, true, 2);
			Mouse(0, false, 2);
			Mouse(0, true, 2);
			Mouse(0, false, 20);
		}

		// A long press on the joint, then the pointer moves to the target and lets go.
		static void MoveJoint(Vector2 from, Vector2 to)
		{
			MoveMouse(from);
			// Thirty frames held make the press long; passing through the midpoint gives the drag
			// an intermediate pointer step instead of a single jump.
			Mouse(0, true, 30);
			MoveMouse((from + to) / 2f);
			MoveMouse(to);
			Mouse(0, false, 20);
		}

		// Holds the pad's left stick towards the point of the plane until the cursor is on it, then lets go.
		static void StickTo(Vector2 planePosition)
		{
			Vector2 target = ScreenOf(BridgeController.PlaneToWorldCoord(planePosition));
			// Runs at most 300 frames and stops once the cursor is within half a pixel of the
			// target. Each frame the stick gets the remaining pixel offset divided by 40, clamped
			// to length 1, so it slows near the target: 20 pixels away gives a deflection of 0.5.
			for (int i = 0; i < 300 && (target - CursorPosition.instance.cursorPositionScreenSpace).magnitude > 0.5f; i++)
			{
				Vector2 stick = Vector2.ClampMagnitude((target - CursorPosition.instance.cursorPositionScreenSpace) / 40f, 1f);
				Input.SetAxis("LeftStickX", stick.x);
				Input.SetAxis("LeftStickY", stick.y);
				EngineHost.RunFrame();
			}
			// Both axes go back to zero so the cursor stays put before the caller presses a
			// button.
			Input.SetAxis("LeftStickX", 0f);
			Input.SetAxis("LeftStickY", 0f);
			EngineHost.RunFrames(2);
		}

		static void Pad(KeyCode button, bool down, int frames)
		{
			Input.SetKey(button, down);
			EngineHost.RunFrames(frames);
		}

		static BridgeLink LinkBetween(float x0, float y0, float x1, float y1)
		{
			return BridgeController.instance.GetLinkAtPos(new Vector2(x0, y0), new Vector2(x1, y1));
		}

		/// <summary>
		/// Plane point from which the bridges built in these tests start.
		/// </summary>
		static readonly Vector2 Anchor = new Vector2(-5f, 0f);

		/// <summary>
		/// Float comparer with a 0.01 tolerance, for positions that land near but not exactly on
		/// their expected values.
		/// </summary>
		static readonly System.Func<float, float, bool> Near = (x, y) => System.Math.Abs(x - y) < 0.01f;

		[Fact]
		public void ThePadsStickAndAButtonBuildALinkFromTheAnchor()
		{
			Play.StartBuilding("Level02");
			StickTo(Anchor);
			// JoystickButton0 is pressed and released on the anchor to start the link, then again
			// on (-3, 0) to end it.
			Pad(KeyCode.JoystickButton0, true, 2);
			Pad(KeyCode.JoystickButton0, false, 2);
			Assert.True(BridgeController.instance.isPlacingElement);
			StickTo(new Vector2(-3f, 0f));
			Pad(KeyCode.JoystickButton0, true, 2);
			Pad(KeyCode.JoystickButton0, false, 2);

			Assert.NotNull(LinkBetween(-5f, 0f, -3f, 0f));
			Assert.Single(BridgeController.instance._brLinks);
		}

		[Fact]
		public void ALinkOverlappingAnotherIsRefused()
		{
			Play.StartBuilding("Level02");
			Play.ClickAt(Anchor);
			Play.ClickAt(new Vector2(-3f, 0f));
			// After the second click the builder keeps offering a link from (-3, 0). Ending it at
			// (-4, 0) would lie along the first link, so it is refused and placing stops.
			Play.ClickAt(new Vector2(-4f, 0f));

			Assert.NotNull(LinkBetween(-5f, 0f, -3f, 0f));
			Assert.Single(BridgeController.instance._brLinks);
			Assert.False(BridgeController.instance.isPlacingElement);
		}

		[Fact]
		public void AMiddleClickEndsASteelLinkWithItsStrutsAndLeavesOutOnlyAnOverlappingOne()
		{
			Play.StartBuilding("Level04");
			// The three chains leave links (-5,0)-(-3,0), (-5,0)-(-3,1) and (-3,0)-(-1,1), with
			// joints at (-3, 0), (-3, 1) and (-1, 1).
			BuildChain(Anchor, new Vector2(-3f, 0f));
			BuildChain(Anchor, new Vector2(-3f, 1f));
			BuildChain(new Vector2(-3f, 0f), new Vector2(-1f, 1f));

			// The strut to (-3, 1) would lie along the one to (-3, 0); the one to (-1, 1) is built all the same.
			Play.ClickAt(Anchor);
			MoveMouse(new Vector2(-3f, 2f));
			// The middle button ends the steel link at (-3, 2) together with its struts to the
			// nearby joints.
			Mouse(2, true, 2);
			Mouse(2, false, 20);

			Assert.NotNull(LinkBetween(-5f, 0f, -3f, 2f));
			Assert.NotNull(LinkBetween(-3f, 0f, -3f, 2f));
			Assert.Null(LinkBetween(-3f, 1f, -3f, 2f));
			Assert.NotNull(LinkBetween(-3f, 2f, -1f, 1f));
			// Three earlier links, the new one and its two struts to (-3, 0) and (-1, 1) make six.
			Assert.Equal(6, BridgeController.instance._brLinks.Count);
		}

		[Fact]
		public void OnlyTheLevelsMaterialsAreOfferedAndTheSwapKeyChangesBetweenThem()
		{
			Play.StartBuilding("Level04");
			BridgeBuilder builder = Object.FindObjectOfType<BridgeBuilder>();
			Assert.Equal(BridgeLinkType.Steel, builder.GetCurrentBuildType());
			// Level04 starts on steel and hides the wood button, so only the level's own materials
			// can be chosen.
			Assert.False(Play.Button("SelectWoodButton").isActiveAndEnabled);
			Assert.True(Play.Button("SelectSteelButton").isActiveAndEnabled);

			Play.Button("SelectCableButton").onClick.Invoke();
			Assert.Equal(BridgeLinkType.Cable, builder.GetCurrentBuildType());
			Play.ClickAt(Anchor);
			Play.ClickAt(new Vector2(-3f, 0f));
			Assert.Equal(BridgeLinkType.Cable, BridgeController.instance._brLinks.Single().LinkType);

			Input.SetButton("SwapMaterial", true);
			EngineHost.RunFrames(2);
			Input.SetButton("SwapMaterial", false);
			EngineHost.RunFrames(2);
			Assert.Equal(BridgeLinkType.Steel, builder.GetCurrentBuildType());

			// D-pad down selects cable, and up selects steel again.
			DPad(-1f);
			Assert.Equal(BridgeLinkType.Cable, builder.GetCurrentBuildType());
			DPad(1f);
			Assert.Equal(BridgeLinkType.Steel, builder.GetCurrentBuildType());
		}

		static void DPad(float y)
		{
			// A full deflection for two frames, then two frames at rest, makes the game see one
			// step.
			Input.SetAxis("DPadY", y);
			EngineHost.RunFrames(2);
			Input.SetAxis("DPadY", 0f);
			EngineHost.RunFrames(2);
		}

		[Fact]
		public void ClickingALinkTogglesItsRoad()
		{
			Play.StartBuilding("Level02");
			ZoomIn();
			BuildChain(Anchor, new Vector2(-1f, 0f));
			bool track = BridgeController.instance._brLinks.Single().IsTrack;

			// (-3, 0) is the middle of the (-5, 0) to (-1, 0) link; one click flips its road and a
			// second click flips it back.
			Play.ClickAt(new Vector2(-3f, 0f));
			Assert.Equal(!track, BridgeController.instance._brLinks.Single().IsTrack);
			Play.ClickAt(new Vector2(-3f, 0f));
			Assert.Equal(track, BridgeController.instance._brLinks.Single().IsTrack);
		}

		[Fact]
		public void DoubleClickingALinkRemovesItAndItsOrphanedJoint()
		{
			Play.StartBuilding("Level02");
			ZoomIn();
			// Builds (-5,0)-(-1,0) and (-1,0)-(3,0). The double click at (1, 0) hits the second
			// link, and its end joint at (3, 0) must go with it, since no other link holds that
			// joint.
			BuildChain(Anchor, new Vector2(-1f, 0f), new Vector2(3f, 0f));

			DoubleClickAt(new Vector2(1f, 0f));
			Assert.NotNull(LinkBetween(-5f, 0f, -1f, 0f));
			Assert.Single(BridgeController.instance._brLinks);
			Assert.False(BridgeController.instance.IsJointAtPos(new Vector2(3f, 0f)));
		}

		[Fact]
		public void ALongPressAndDragMovesAJointWithItsLinks()
		{
			Play.StartBuilding("Level02");
			ZoomIn();
			BuildChain(Anchor, new Vector2(-1f, 0f), new Vector2(2f, 0f));

			// The joint at (-1, 0) moves to (-1.5, 0.5) and both of its links must now end there.
			MoveJoint(new Vector2(-1f, 0f), new Vector2(-1.5f, 0.5f));
			Assert.False(BridgeController.instance.IsJointAtPos(new Vector2(-1f, 0f)));
			Assert.NotNull(LinkBetween(-5f, 0f, -1.5f, 0.5f));
			Assert.NotNull(LinkBetween(-1.5f, 0.5f, 2f, 0f));
		}

		[Fact]
		public void ThePadsXButtonAndStickMoveAJoint()
		{
			Play.StartBuilding("Level02");
			ZoomIn();
			BuildChain(Anchor, new Vector2(-1f, 0f));

			StickTo(new Vector2(-1f, 0f));
			// JoystickButton2 is held while the stick carries the cursor from the joint to the
			// target; releasing it drops the joint there.
			Pad(KeyCode.JoystickButton2, true, 2);
			StickTo(new Vector2(-1.5f, 0.5f));
			Pad(KeyCode.JoystickButton2, false, 20);
			Assert.NotNull(LinkBetween(-5f, 0f, -1.5f, 0.5f));
		}

		[Fact]
		public void UndoTakesBackEachBuildMoveAndDeleteStepInTurn()
		{
			Play.StartBuilding("Level02");
			ZoomIn();
			BuildChain(Anchor, new Vector2(-1f, 0f), new Vector2(2f, 0f));
			MoveJoint(new Vector2(-1f, 0f), new Vector2(-1.5f, 0.5f));
			// (0.25, 0.25) is the middle of the moved second link, from (-1.5, 0.5) to (2, 0), so
			// the double click deletes it and leaves one link.
			DoubleClickAt(new Vector2(0.25f, 0.25f));
			Assert.Single(BridgeController.instance._brLinks);

			// Undo with AutoStrutting held takes back one step, as the button does.
			Input.SetButton("AutoStrutting", true);
			EngineHost.RunFrames(2);
			Input.SetButton("Undo", true);
			EngineHost.RunFrames(2);
			Input.SetButton("Undo", false);
			EngineHost.RunFrames(2);
			Input.SetButton("AutoStrutting", false);
			EngineHost.RunFrames(2);
			// The key undo restores the deleted link. Each button undo then takes back the move,
			// the second link and the first link, in that order.
			Assert.NotNull(LinkBetween(-1.5f, 0.5f, 2f, 0f));
			Button undo = Play.Button("UndoButton");
			undo.onClick.Invoke();
			Assert.NotNull(LinkBetween(-1f, 0f, 2f, 0f));
			undo.onClick.Invoke();
			Assert.NotNull(LinkBetween(-5f, 0f, -1f, 0f));
			Assert.Single(BridgeController.instance._brLinks);
			undo.onClick.Invoke();
			Assert.Empty(BridgeController.instance._brLinks);
		}

		[Fact]
		public void TheClearButtonRemovesTheWholeBridgeInOneUndoableStep()
		{
			Play.StartBuilding("Level02");
			BuildChain(Anchor, new Vector2(-1f, 0f), new Vector2(3f, 0f));

			Play.Button("ClearConstructionButton").onClick.Invoke();
			Assert.Empty(BridgeController.instance._brLinks);
			Play.Button("UndoButton").onClick.Invoke();
			// One undo brings back both links, so the clear counts as a single step.
			Assert.Equal(2, BridgeController.instance._brLinks.Count);
		}

		[Fact]
		public void InBuildModeAPortalIsDraggedWithinItsAreaAndRotatedInSteps()
		{
			Play.StartBuilding("Level04");
			Transform a = GameObject.Find("PortalA").transform, b = GameObject.Find("PortalB").transform;

			// Pressing at (-5, 6) and moving to (-4, 6.5) drags PortalA along; carrying the
			// pointer on to (5, 6) leaves the portal at (-3, 6), as far as its area allows.
			Input.SetMousePosition(ScreenOf(new Vector3(-5f, 6f, 0f)));
			Mouse(0, true, 2);
			Input.SetMousePosition(ScreenOf(new Vector3(-4f, 6.5f, 0f)));
			EngineHost.RunFrames(2);
			Assert.Equal(new[] { -4f, 6.5f }, new[] { a.position.x, a.position.y }, Near);
			Input.SetMousePosition(ScreenOf(new Vector3(5f, 6f, 0f)));
			EngineHost.RunFrames(2);
			Mouse(0, false, 2);
			Assert.Equal(new[] { -3f, 6f }, new[] { a.position.x, a.position.y }, Near);

			Input.SetMousePosition(ScreenOf(new Vector3(5f, 6f, 0f)));
			Mouse(1, true, 2);
			// A right-button drag upward by a fortieth of the screen height turns PortalB by one
			// step, to 15 degrees.
			Input.SetMousePosition(ScreenOf(new Vector3(5f, 6f, 0f)) + new Vector2(0f, Screen.height / 40f));
			EngineHost.RunFrames(1);
			Mouse(1, false, 2);
			Assert.Equal(15f, b.eulerAngles.z, 3);
		}

		[Fact]
		public void TheWheelZoomsADragPansAndAPinchZoomsTheCameraWithinItsLimits()
		{
			Play.StartBuilding("Level04");
			CameraProjection projection = Object.FindObjectOfType<CameraProjection>();
			ViewCamera view = Object.FindObjectOfType<ViewCamera>();
			ZoomIn();
			Assert.Equal(projection.minOrthographicSize, projection.orthographicSize, 2);

			Vector2 focus = view.GetFocusPoint();
			// The Horizontal axis held for ten frames pans the focus to the right.
			Input.SetAxis("Horizontal", 1f);
			EngineHost.RunFrames(10);
			Input.SetAxis("Horizontal", 0f);
			EngineHost.RunFrames(10);
			Assert.True(view.GetFocusPoint().x > focus.x);

			Vector2 center = new Vector2(Screen.width / 2f, Screen.height / 2f);
			focus = view.GetFocusPoint();
			Mouse(0, true, 2);
			// Dragging the pointer 100 pixels right moves the focus left.
			Input.SetMousePosition(center + new Vector2(100f, 0f));
			EngineHost.RunFrames(2);
			Assert.True(view.GetFocusPoint().x < focus.x);
			// A 5000-pixel drag pushes past the bound, so the focus must rest exactly at the
			// limit.
			Input.SetMousePosition(center + new Vector2(5000f, 0f));
			EngineHost.RunFrames(2);
			Mouse(0, false, 2);
			// The level's corners span 120 world units; the view may go as far as its own width allows.
			float limit = -(120f - 2f * projection.orthographicSize * view._camera.aspect) / 2f;
			Assert.Equal(limit, view.GetFocusPoint().x, 2);

			// Two fingers 400 pixels apart that move to 40 apart pinch the view out to the largest
			// orthographic size.
			Input.SetTouches(Finger(0, center - new Vector2(200f, 0f)), Finger(1, center + new Vector2(200f, 0f)));
			EngineHost.RunFrames(2);
			Input.SetTouches(Finger(0, center - new Vector2(20f, 0f)), Finger(1, center + new Vector2(20f, 0f)));
			EngineHost.RunFrames(2);
			Input.SetTouches();
			EngineHost.RunFrames(2);
			Assert.Equal(projection.maxOrthographicSize, projection.orthographicSize, 2);
		}

		static Touch Finger(int id, Vector2 position)
		{
			// The phase is Moved in every simulated frame, including a finger's first one.
			return new Touch { fingerId = id, position = position, phase = TouchPhase.Moved };
		}

		[Fact]
		public void AFingerDragOnTheTouchScreenReachesTheInputActionsAsADragAndTheDebugTextShowsTheTouchHandler()
		{
			Play.StartBuilding("Level02");
			TMPro.TextMeshProUGUI handler = GameObject.Find("CurrentInputHandlerDebugText").GetComponent<TMPro.TextMeshProUGUI>();
			Assert.Equal("Cursor Handler", handler.text);
			List<Vector2> drag = new List<Vector2>();
			// Each drag event appends its start, position and delta, so the list holds three
			// entries per event.
			Object.FindObjectOfType<IngameInputActions>().OnBuildDrag += (start, position, delta) => drag.AddRange(new[] { start, position, delta });

			Vector2 down = new Vector2(600f, 300f);
			Input.SetTouches(Finger(0, down));
			EngineHost.RunFrames(2);
			Assert.StartsWith("Touch Handler: 1 touches", handler.text);
			Input.SetTouches(Finger(0, down + new Vector2(40f, 0f)));
			EngineHost.RunFrames(2);
			Input.SetTouches();
			EngineHost.RunFrames(2);

			// Exactly one drag event was raised: it starts at (600, 300), ends 40 pixels right,
			// and carries that 40-pixel delta.
			Assert.Equal(new[] { down, down + new Vector2(40f, 0f), new Vector2(40f, 0f) }, drag);
		}
	}
}
