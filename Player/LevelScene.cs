using System.Collections.Generic;
using OldFingerGestures;
using TordeRel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Player.Parts;
using uibt = TutorialButtonInteractible.uibt;

namespace Player
{
	// The Level scene: its state, loading and level data, physics, camera, bridge building, input, tutorial,
	// vehicles and checkpoints, and the buttons of its screens. The level's own objects come from its level file.
	public static class LevelScene
	{
		// The shipped level files by name, each with the hash of its file as shipped.
		static readonly KeyValuePair<string, int>[] ShippedLevels =
		{
			new KeyValuePair<string, int>("Level01", -1841791788),
			new KeyValuePair<string, int>("Level02", 820567450),
			new KeyValuePair<string, int>("Level03", 1292664628),
			new KeyValuePair<string, int>("Level04", -1201038760),
		};

		// The kinds of level object the levels' signs show, and the kinds each shipped level holds, whose signs are lit.
		static readonly string[] SignKinds = { "Portal", "Cube", "Turret" };
		static readonly KeyValuePair<string, string[]>[] LitSigns =
		{
			new KeyValuePair<string, string[]>("Level01", new string[0]),
			new KeyValuePair<string, string[]>("Level02", new string[0]),
			new KeyValuePair<string, string[]>("Level03", new[] { "Portal", "Cube", "Turret" }),
			new KeyValuePair<string, string[]>("Level04", new[] { "Portal" }),
		};

		public static void Build()
		{
			GameObject root = new GameObject("Level");
			root.SetActive(false);
			root.AddComponent<HierarchyServicesProvider>();
			root.AddComponent<SceneStateSetter>().state = SceneState.State.Level;
			Services.Set(root.AddComponent<LayerManager>(), "layerDefinitions", MainMenuScene.Layers("Screens", "", "Windows", "", "LoadingScreen", "", "SceneFader", ""));
			root.AddComponent<LoadingManager>();
			LoadingLayers(root);
			// Holds the loading until the level's objects are placed, then batches the static geometry.
			root.AddComponent<LevelGeometryBatcher>();
			root.AddComponent<LevelStateManager>();
			root.AddComponent<LevelDataSerialization>().levelHashes = Hashes();
			root.AddComponent<EventSystem>();
			root.AddComponent<FrameRate>();
			root.AddComponent<LevelController>();
			root.AddComponent<Rating>();

			GameObject physics = Child(root, "Physics");
			physics.AddComponent<FarseerWorld>();
			physics.AddComponent<PhysicsSynchronizer>();
			physics.AddComponent<GlobalEntityInstantiator>();

			Camera(root);
			// The tutorial's objects come first: the builder waits for them, and once ready before the screens it restores
			// its material on entering Build ahead of the material toggles that pick the level's first material.
			Play(root);
			Bridge(root);
			Input(root);
			Screens(root);
			LevelObjects.Build(root);
			SavegameUi.Build(root);
			TutorialUi.Build(root);

			root.SetActive(true);
		}

		static LevelHashes Hashes()
		{
			LevelHashes hashes = ScriptableObject.CreateInstance<LevelHashes>();
			foreach (KeyValuePair<string, int> level in ShippedLevels)
				hashes.levelHashes.Add(new LevelHashes.LevelHashesContainer { levelName = level.Key, hash = level.Value });
			return hashes;
		}

		static void Camera(GameObject root)
		{
			GameObject view = Child(root, "Main Camera");
			view.tag = "MainCamera";
			view.transform.position = new Vector3(0f, 0f, -40f);
			view.AddComponent<UnityEngine.Camera>();
			view.AddComponent<CameraPerspectiveEditor>();
			view.AddComponent<CameraProjection>();
			view.AddComponent<LevelCameraConfiguration>();
			view.AddComponent<ViewCamera>();
			view.AddComponent<PostFxManagerPostProcessingBehaviour>().mappingName = "Level";

			GameObject movement = Child(root, "CameraMovement");
			CameraMovement cameraMovement = movement.AddComponent<CameraMovement>();
			movement.AddComponent<SmoothCameraPan>();
			cameraMovement.buildCameraMover = movement.AddComponent<BuildCameraMover>();
			cameraMovement.driveCameraMover = movement.AddComponent<DriveCameraMover>();
			// On touch screens the view moves up while a joint is held, so that the finger leaves it in sight.
			movement.AddComponent<FingerOffsetCamera>();
		}

		static void Bridge(GameObject root)
		{
			// The plane's collider is what the portal mover's rays hit.
			GameObject plane = Child(root, "ConstructionPlane");
			plane.layer = LayerMask.NameToLayer("Construction Plane");
			plane.AddComponent<ConstructionPlane>();
			plane.AddComponent<BoxCollider>().size = new Vector3(1000f, 1000f, 0f);
			// The plane's material takes the level's lightmap and is dithered while the plane is less than fully visible.
			plane.AddComponent<MeshRenderer>().sharedMaterial = Blank();
			plane.AddComponent<ConstructionPlaneLightmap>();
			plane.AddComponent<EnableConstructionPlaneDithering>().visibility = 1f;
			// A grid shown while the camera is fully orthographic, and a backdrop shown while it is not.
			Visible<CameraProjectionOrthoVisibility>(plane, "Grid");
			CameraProjectionVisibility backdrop;
			Visible(plane, "Backdrop", out backdrop);
			backdrop.visibleOnOrtho = false;

			GameObject bridge = Child(root, "Bridge");
			BridgeController controller = bridge.AddComponent<BridgeController>();
			controller.BridgeJointPrefab = LevelPrefabs.Joint();
			// The batched (LQ) and the detailed links share one placeholder per kind.
			controller.BridgeLinkPrefab_Wood = controller.BridgeLinkPrefab_LQ_Wood = LevelPrefabs.Link("Wood");
			controller.BridgeLinkPrefab_Wood_noStrutting = controller.BridgeLinkPrefab_LQ_Wood_noStrutting = LevelPrefabs.Link("Wood_noStrutting");
			controller.BridgeLinkPrefab_Wood_Track = controller.BridgeLinkPrefab_LQ_Wood_Track = LevelPrefabs.Link("Wood_Track");
			controller.BridgeLinkPrefab_Steel = controller.BridgeLinkPrefab_LQ_Steel = LevelPrefabs.Link("Steel");
			controller.BridgeLinkPrefab_Steel_noStrutting = controller.BridgeLinkPrefab_LQ_Steel_noStrutting = LevelPrefabs.Link("Steel_noStrutting");
			controller.BridgeLinkPrefab_Steel_Track = controller.BridgeLinkPrefab_LQ_Steel_Track = LevelPrefabs.Link("Steel_Track");
			controller.BridgeLinkPrefab_Cable = controller.BridgeLinkPrefab_LQ_Cable = LevelPrefabs.Link("Cable");
			// The effect where a link snaps to a joint goes after a second of simulated time or when the level's state changes.
			controller.jointSnapEffect = EngineHost.CreatePrefab("JointSnapEffect");
			controller.jointSnapEffect.AddComponent<TordeRel.FarseerDestroyInSeconds>().seconds = 1f;
			bridge.AddComponent<BridgeBuilder>().autoTrackBuildConstraints = new BridgeBuilder.AutoTrackBuildConstraints();
			bridge.AddComponent<JointMover>();
			// A joint selected for moving shows an effect there until the level's state changes; its links follow the drag.
			GameObject selection = EngineHost.CreatePrefab("JointSelectionEffect");
			selection.AddComponent<DestroyEffect>();
			Services.Set(bridge.AddComponent<JointMovementVisualizer>(), "selectionEffect", selection);
			bridge.AddComponent<PortalMover>();
			bridge.AddComponent<BridgeLinkToggler>();
			bridge.AddComponent<CursorPosition>();
			bridge.AddComponent<CursorPositionSnapper>();
			bridge.AddComponent<AutomaticBridgeSavegameLoader>();
			bridge.AddComponent<AutomaticBridgeSavegameSaver>();

			// The cursor's marker follows the snapped cursor, its visual hidden on touch, with the guide line to it from the
			// joint a link is built from or from the moved joint.
			GameObject cursor = Child(bridge, "Cursor");
			cursor.AddComponent<CursorMover>();
			Visible<CursorEnabledVisibility>(cursor, "CursorVisual");
			Line(cursor, "GhostLine").gameObject.AddComponent<PrecedingBridgeLinkGhostLinePositions>();
		}

		static void Input(GameObject root)
		{
			GameObject input = Child(root, "Input");
			IngameInputActions actions = input.AddComponent<IngameInputActions>();
			// Cursor and pan speed in pixels per frame on a 1920 pixel wide screen, rising the longer the stick is held.
			actions.controllerMoveSpeedFactor = actions.controllerPanSpeedFactor = new AnimationCurve(new Keyframe(0f, 8f), new Keyframe(1f, 24f));
			Services.Set(actions, "keyboardButtonEventMapping", new List<PortalInputActions.KeyBoardButtonEventMapping>
			{
				// Left out of the automatic mapping: the input actions fire Submit and Cancel by the level's state, Undo only
				// with AutoStrutting held, and PauseDrive only while driving or paused, each once on release.
				Key("Submit", PortalInputActions.ButtonEvent.A, true),
				Key("Cancel", PortalInputActions.ButtonEvent.B, true),
				Key("Undo", PortalInputActions.ButtonEvent.Y, true),
				Key("PauseDrive", PortalInputActions.ButtonEvent.START, true),
			});
			actions.cursorImpl = input.AddComponent<IngameInputHandlerCursor>();
			actions.touchImpl = input.AddComponent<IngameInputHandlerTouch>();
			input.AddComponent<FingerGesturesInputMask>();
			input.AddComponent<BuildLimitMessageLayerSetter>();
			input.AddComponent<TouchScreenGesturesWithNativeInput>();
			// The gestures' move tolerance and long-press duration come from the input settings.
			InputSettings settings = input.AddComponent<InputSettings>();
			Services.Set(settings, "_moveTolerance", new InputSettings.MoveTolerance());
			Services.Set(settings, "_longPressDuration", new InputSettings.LongPressDuration());
			GameObject drag = Child(input, "GestureRecognizer");
			drag.AddComponent<DragGestureRecognizer>();
			drag.AddComponent<SetDragGestureInputSettings>();
			GameObject twoFingerDrag = Child(input, "AdditionalTwoFingerDragGestureRecognizer");
			twoFingerDrag.AddComponent<DragGestureRecognizer>().RequiredFingerCount = 2;
			twoFingerDrag.AddComponent<SetDragGestureInputSettings>();
			GameObject longPress = Child(input, "LongPressGestureRecognizer");
			longPress.AddComponent<LongPressGestureRecognizer>();
			longPress.AddComponent<SetLongPressGestureInputSettings>();
			Text<CurrentInputHandlerDebugText>(Child(input, "CurrentInputHandlerDebugText"));
		}

		static PortalInputActions.KeyBoardButtonEventMapping Key(string key, PortalInputActions.ButtonEvent value, bool dontHandleAutomatically = false)
		{
			return new PortalInputActions.KeyBoardButtonEventMapping { key = key, value = value, dontHandleAutomatically = dontHandleAutomatically };
		}

		static void Play(GameObject root)
		{
			GameObject tutorial = Child(root, "Tutorial");
			tutorial.AddComponent<TutorialActionNotificator>();
			tutorial.AddComponent<TutorialHighlight>();
			tutorial.AddComponent<Tutorial>();

			GameObject play = Child(root, "Play");
			play.AddComponent<Vehicles>();
			play.AddComponent<Checkpoints>();
			play.AddComponent<TimeAnalyticRootBinding>();
			play.AddComponent<TravelAnalyticRootBinding>();
			play.AddComponent<ScoreAnalyticRootBinding>();
			play.AddComponent<PortalAnalyticRootBinding>();
			play.AddComponent<BounceAnalyticRootBinding>();
			play.AddComponent<LevelAnalytic>();
		}

		// The level's signs: one image per kind of level object, lit where the level holds that kind.
		static void Signs(GameObject parent)
		{
			GameObject panel = Child(parent, "LevelSigns");
			PortalSigns signs = panel.AddComponent<PortalSigns>();
			Sprite blank = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), Vector2.zero);
			for (int i = 0; i < SignKinds.Length; i++)
			{
				PortalSign sign = ScriptableObject.CreateInstance<PortalSign>();
				sign.name = SignKinds[i];
				sign.sprite = blank;
				signs.signs.Add(sign);
				GameObject image = Child(panel, SignKinds[i] + "Sign");
				image.AddComponent<Image>();
				image.AddComponent<LevelSign>().id = i;
			}
			foreach (KeyValuePair<string, string[]> level in LitSigns)
			{
				PortalSigns.LevelSign[] lit = new PortalSigns.LevelSign[SignKinds.Length];
				for (int i = 0; i < lit.Length; i++)
					lit[i] = new PortalSigns.LevelSign { sign = signs.signs[i], on = System.Array.IndexOf(level.Value, SignKinds[i]) >= 0 };
				signs.levelSigns.Add(new PortalSigns.LevelSigns { name = level.Key, signs = lit });
			}
			panel.AddComponent<PortalLevelSigns>();
		}

		// The screen content shown in each level state, with its buttons.
		static void Screens(GameObject root)
		{
			GameObject intro = Screen(root, "Intro", LS.Intro);
			BuildButton build = Button<BuildButton>(intro, "BuildButton", uibt.BuildMode);
			build.listenOnButtonEvent = true;
			build.buttonEvent = PortalInputActions.ButtonEvent.A;
			Signs(intro);

			GameObject building = Screen(root, "Build", LS.Build);
			Button<SimulateButton>(building, "SimulateButton", uibt.SimulateMode);
			UndoButton undo = Button<UndoButton>(building, "UndoButton", uibt.Undo);
			undo.listenOnButtonEvent = true;
			undo.buttonEvent = PortalInputActions.ButtonEvent.Y;
			Button<ClearConstructionButton>(building, "ClearConstructionButton", uibt.Clear);
			Button<ExitLevelButton>(building, "ExitLevelButton", uibt.ExitButton);
			// The bridge's cost, and hints shown while a link is placed and while a joint is moved.
			Text<BridgeValueLabel>(Child(building, "BridgeValue"));
			Visible<BridgeElementBuildingVisibility>(building, "BuildingHint");
			Visible<BridgeElementMovingVisibility>(building, "MovingHint");
			// One button per material, shown only where the level allows that material, with a toggle of one group
			// that the pad's UP and DOWN turn on in turn; a toggle turned on clicks its button.
			ToggleGroup group = building.AddComponent<ToggleGroup>();
			List<Toggle> toggles = new List<Toggle>();
			foreach (BridgeLinkType type in new[] { BridgeLinkType.Wood, BridgeLinkType.Steel, BridgeLinkType.Cable })
			{
				GameObject material = Child(building, type + "Material");
				material.AddComponent<MaterialBinding>().material = type;
				material.AddComponent<IsMaterialAvailableVisibility>();
				Visible<IsMaterialSelectedVisibility>(material, "Selected");
				// The tutorial switches each material's button by the material's name.
				Button button = Button<SelectMaterialButton>(material, "Select" + type + "Button", (uibt)System.Enum.Parse(typeof(uibt), type.ToString())).GetComponent<Button>();
				Toggle toggle = button.gameObject.AddComponent<Toggle>();
				toggle.group = group;
				toggle.onValueChanged.AddListener(on => { if (on) button.onClick.Invoke(); });
				toggles.Add(toggle);
			}
			// After the materials, so that their toggles are enabled in the group before it turns the first one on.
			Services.Set(Child(building, "ToggleFirstMaterialButton").AddComponent<ToggleFirstMaterialButton>(), "toggles", toggles);

			GameObject simulation = Screen(root, "Simulate", LS.Simulate);
			Button<BuildButton>(simulation, "BackToBuildButton", uibt.BuildMode);
		}
	}
}
