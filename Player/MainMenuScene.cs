using System;
using System.Collections.Generic;
using System.Reflection;
using TordeRel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Player.Parts;

namespace Player
{
	// The main menu scene: its layers, loading manager and screens, each screen shown by its Screens layer state.
	public static class MainMenuScene
	{
		static readonly string[] StoryAnswers = { "LC_STORY_01_ANSWER" };

		public static void Build()
		{
			GameObject root = new GameObject("MainMenu");
			root.SetActive(false);
			root.AddComponent<SceneStateSetter>().state = SceneState.State.MainMenu;
			Services.Set(root.AddComponent<LayerManager>(), "layerDefinitions", Layers("Screens", "Start", "Windows", "", "LoadingScreen", "", "SceneFader", "", "OfficeFader", ""));
			root.AddComponent<LoadingManager>();
			LoadingLayers(root);
			root.AddComponent<EventSystem>();
			root.AddComponent<StoryDialogRootBinding>();
			root.AddComponent<StoryManager>();

			GameObject start = MenuScreen(root, "Start");
			GameObject exit = Child(start, "Exit");
			exit.AddComponent<TargetPlatformVisibility>().visibleOn.AddRange(OptionsView.Desktop);
			Button<ExitGameButton>(exit, "ExitGameButton");
			LayerButton options = Button<LayerButton>(start, "OptionsButton");
			Services.Set(options, "layer", "Screens");
			Services.Set(options, "state", "Options");
			options.addOldLayerToStack = true;

			GameObject optionsScreen = MenuScreen(root, "Options");
			LayerButton back = BackButton(optionsScreen, "BackButton");
			root.AddComponent<HierarchyUIElementBinding>();
			Button<HierarchyUIElement>(optionsScreen, "GraphicsButton");
			GameObject graphics = Child(optionsScreen, "Graphics");
			graphics.AddComponent<HierarchyUIElementSelectedVisibility>().visbleOnElement = "GraphicsButton";
			GameObject graphicsContent = Child(graphics, "GraphicsContent");
			Button<HierarchyElementBackButton>(graphicsContent, "GraphicsBackButton");
			Button<AdjustScreenButton>(optionsScreen, "AdjustScreenButton");
			back.inputActions = OptionsView.Build(optionsScreen);

			StoryButton(start, "ContinueButton", StoryManager.StoryEnterContext.VIACONTINUEBUTTON);
			Text<LocalizedText>(Child(Find(start, "ContinueButton"), "Label"), "key", "LC_MENU_CONTINUE");
			StoryButton(start, "LevelSelectionButton", StoryManager.StoryEnterContext.VIALEVELSELECTBUTTON);
			GameObject moreGames = Child(start, "MoreGames");
			moreGames.AddComponent<MoreGamesButtonVisibility>();
			Button<MoreGamesButton>(moreGames, "MoreGamesButton");
			Version(start);
			LevelSelection(root, MenuScreen(root, "LevelSelection"));
			Story(MenuScreen(root, "Story"));
			Office(root);
			OfficeDecoration(root);

			DebugObjects.AddToMainMenu(root);
			PlatformUi.Build(root);
			root.SetActive(true);
		}

		// The game's version, shown once its wrapper is initialized, its size following the canvas's reference height.
		static void Version(GameObject start)
		{
			GameObject version = Child(start, "Version");
			version.AddComponent<OnEnableVisibility>();
			GameObject text = Child(version, "VersionText");
			Text<VersionText>(text, null, null);
			text.AddComponent<ScaleTextForScaledCanvas>();
			text.SetActive(false);
		}

		// The screen adjustment scene: the adjust camera, the quad that previews the viewport, and the manager moving it with keys.
		public static void BuildAdjustScreen()
		{
			GameObject root = new GameObject("AdjustScreen");
			root.SetActive(false);
			GameObject camera = Child(root, "AdjustCamera");
			camera.tag = "ScreenAdjustCam";
			ScreenAdjustManager manager = root.AddComponent<ScreenAdjustManager>();
			manager.AdjustCam = camera.AddComponent<Camera>();
			manager.QuadScaler = Child(root, "Quad");
			manager.widthSpeedCurve = new AnimationCurve(new Keyframe(0f, 1f));
			manager.heightSpeedCurve = new AnimationCurve(new Keyframe(0f, 1f));
			root.SetActive(true);
		}

		// The start screen's buttons that go on with the last unlocked target, showing its story first if it has one.
		static void StoryButton(GameObject parent, string name, StoryManager.StoryEnterContext context)
		{
			StoryContextButton button = Button<StoryContextButton>(parent, name);
			button.contextToSet = context;
			Services.Set(button, "layer", "Screens");
			Services.Set(button, "state", "LevelSelection");
			button.addOldLayerToStack = true;
		}

		// The level selection: the package arrows, the button entering the selected level, the back button, the pad's navigation over the level toggles, and one page and header
		// per level package, built by the LevelButtonsCreator under an object that stays active (the creator looks for the page's toggle group among active objects), each shown
		// while its package is selected. The pages' scroll is held within the packages' range, and each page's level list has the pad's scroller.
		static void LevelSelection(GameObject root, GameObject content)
		{
			LevelButtonsCreator creator = root.AddComponent<LevelButtonsCreator>();
			GameObject pages = Child(root, "LevelPages");
			creator.levelPackageParent = Child(pages, "Packages").transform;
			pages.AddComponent<ScrollRect>();
			Services.Set(pages.AddComponent<ScrollPositionSnapper>(), "contentTransform", creator.levelPackageParent);
			creator.levelPackageHeaderParent = Child(pages, "Headers").transform;

			creator.levelPackagePrefab = EngineHost.CreatePrefab("LevelPackage");
			creator.levelPackagePrefab.AddComponent<LevelPackageRootBinding>();
			creator.levelPackagePrefab.AddComponent<IsLevelPackageSelectedVisibility>();
			creator.levelPackagePrefab.AddComponent<ToggleGroup>();
			GameObject list = Child(creator.levelPackagePrefab, "LevelList");
			CSScrollRect scroll = list.AddComponent<CSScrollRect>();
			scroll.viewport = Child(list, "Viewport").AddComponent<RectTransform>();
			scroll.content = Child(scroll.viewport.gameObject, "Content").AddComponent<RectTransform>();
			list.AddComponent<ControllerMoveScrollRectHorizontal>();

			creator.levelPackageHeaderPrefab = EngineHost.CreatePrefab("LevelPackageHeader");
			creator.levelPackageHeaderPrefab.AddComponent<LevelPackageRootBinding>();
			creator.levelPackageHeaderPrefab.AddComponent<IsLevelPackageSelectedVisibility>();
			Text<PackageInfoSetter>(Child(creator.levelPackageHeaderPrefab, "Title"), null, null);

			GameObject level = EngineHost.CreatePrefab("LevelNode");
			level.AddComponent<RectTransform>();
			level.AddComponent<LevelRootBinding>();
			level.AddComponent<TargetRootBinding>();
			GameObject toggle = Child(level, "Toggle");
			toggle.AddComponent<RectTransform>();
			toggle.AddComponent<Toggle>();
			toggle.AddComponent<SelectTargetButton>();
			Services.Set(creator, "targetNodePrefabs", new System.Collections.Generic.List<LevelButtonsCreator.LevelNodePrefab>
			{
				new LevelButtonsCreator.LevelNodePrefab { targetType = TargetInfo.TargetType.LEVEL, prefab = level }
			});
			LevelInfo(level, content);
			Animated(content);

			// The package arrows, each shown while there is a package that way to go to.
			foreach (CycleLevelPackageButton.NextPrev direction in new[] { CycleLevelPackageButton.NextPrev.Prev, CycleLevelPackageButton.NextPrev.Next })
			{
				GameObject arrow = Child(content, direction + "Package");
				arrow.AddComponent<LevelPackageAvailableAndUnlockedVisibility>().direction = (LevelPackageAvailableAndUnlockedVisibility.NextPrev)direction;
				Button<CycleLevelPackageButton>(arrow, direction + "PackageButton").direction = direction;
			}
			Button<CanvasEnterLevelButton>(content, "EnterLevelButton");
			BackButton(content, "LevelSelectionBackButton").inputActions = ListInput(content, creator.levelPackageParent);
		}

		// A level node's number and title, its lock while locked, its mark once done and its frame while selected; over the
		// levels, the line of the progress up to the selected one.
		static void LevelInfo(GameObject level, GameObject content)
		{
			Text<LevelInfoSetter>(Child(level, "Number"), "toSet", LevelInfoSetter.TargetInfoToSet.ID);
			Text<LevelInfoSetter>(Child(level, "Title"), "toSet", LevelInfoSetter.TargetInfoToSet.NAME);
			Marker<IsTargetUnlockedVisibility>(level, "Lock").invert = true;
			Marker<IsTargetDoneVisibility>(level, "DoneMark");
			Marker<IsTargetSelectedVisibility>(level, "SelectedFrame");
			GameObject line = Child(content, "LevelProgressLine");
			line.AddComponent<Image>();
			line.AddComponent<LevelProgressLine>().levelCount = 4;
		}

		// A screen's content that emerges and vanishes with its animator; the screen waits for the vanishing before it hides the content.
		static void Animated(GameObject content)
		{
			content.AddComponent<Animator>();
			RuntimeAnimatorController controller = new RuntimeAnimatorController();
			content.AddComponent<EmergeVisibilityAnimator>().controller = controller;
			VanishVisibilityAnimator vanish = content.AddComponent<VanishVisibilityAnimator>();
			vanish.controller = controller;
			content.transform.parent.GetComponent<LayerVisibility>().servicesToWaitForBeforeVanishing.Add(new Visibility.SyncIniResetSruct { behaviour = vanish, resetAndStart = true });
		}

		// A button going back to the screen on top of the Screens stack, also on the B of its input layer.
		static LayerButton BackButton(GameObject parent, string name)
		{
			LayerButton back = PadButton<LayerButton>(parent, name, PortalInputActions.ButtonEvent.B);
			Services.Set(back, "layer", "Screens");
			back.getLayerFromStack = true;
			PlatformUi.PadShortcut(back);
			return back;
		}

		// A screen's input layer walking the selectables under the parent with the pad; the keyboard's Cancel counts as the pad's B.
		internal static ListViewInputActions ListInput(GameObject screen, Transform selectables)
		{
			ListViewInputActions input = screen.AddComponent<ListViewInputActions>();
			input.selectablesParent = selectables;
			input.autoToggleOnSelectToggle = false;
			Services.Set(input, "keyboardButtonEventMapping", new List<PortalInputActions.KeyBoardButtonEventMapping>
			{
				new PortalInputActions.KeyBoardButtonEventMapping { key = "Cancel", value = PortalInputActions.ButtonEvent.B }
			});
			return input;
		}

		// The story screen: the text of the dialog the StoryManager binds and one button per answer of the office's story, answering the dialog with its number; its input
		// layer lets the pad's A, or Submit, give the first answer.
		static void Story(GameObject content)
		{
			Text<StoryDialogText>(Child(content, "StoryText"), null, null);
			ButtonInput(content);
			for (int i = 0; i < StoryAnswers.Length; i++)
			{
				string name = "StoryAnswerButton" + i;
				StoryDialogAnswerButton button = i == 0 ? PadButton<StoryDialogAnswerButton>(content, name, PortalInputActions.ButtonEvent.A) : Button<StoryDialogAnswerButton>(content, name);
				button.answer = i;
				Text<StoryDialogText>(Child(button.gameObject, "Label"), "answer", i);
			}
		}

		// The office behind the menu: a camera with the post effects of the selected preset, the fader and its layer, and one animator whose controller goes to the ani scene the
		// layer states pick (state "SceneNN" tagged "AssemblyPoseNN") and plays the first story's dialog in scene 1 once assembled. Its parts, blank placeholders, are a desk and shelves the
		// assemblers move in when the office is built at the start, the monitor whose screen changes with the ani scene and which is outlined during the story, Bendy with
		// his arms, a bird at the window, and a window whose material and effects follow the post effects preset.
		static void Office(GameObject root)
		{
			GameObject camera = Child(root, "Main Camera");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			camera.AddComponent<PostFxManagerPostProcessingBehaviour>().mappingName = "Office";
			GameObject fader = Child(root, "OfficeFader");
			fader.AddComponent<CanvasGroup>();
			fader.AddComponent<OfficeFader>();
			fader.AddComponent<OfficeFaderLayerSetter>();

			GameObject office = Child(root, "Office");
			Animator animator = office.AddComponent<Animator>();
			animator.AddTransition(null, "PickAniScene", "AniSceneLoaded");
			for (int id = 0; id < 3; id++)
			{
				animator.SetStateTag("Scene0" + id, "AssemblyPose0" + id);
				animator.AddTransition("PickAniScene", "Scene0" + id, "AssemblyPose", id);
			}
			// The story plays once the office stands assembled in scene 1; an answer leaves it for a state of scene 1 that does not play it again.
			animator.SetStateTag("Story01", "AssemblyPose01");
			animator.SetStateTag("Story01Answered", "AssemblyPose01");
			animator.AddTransition("Scene01", "Story01", "IsAssembled");
			animator.AddTransition("Story01", "Story01Answered", "PlayerInput");
			StateMachineShowStoryTextOnEnter text = ScriptableObject.CreateInstance<StateMachineShowStoryTextOnEnter>();
			text.lokaId = "LC_STORY_01_TEXT";
			text.answers = StoryAnswers;
			text.formatType = StoryDialog.StoryDialofFormatType.SHORT1BUTTON;
			animator.AddStateBehaviour("Story01", text);
			animator.AddStateBehaviour("Story01", ScriptableObject.CreateInstance<StateMachineEndStoryOnExit>());
			OfficeStates(animator);
			office.AddComponent<OfficeAnimator>().fxConfigurations = new FxConfiguration[0];
			OfficeSoundEvents sounds = ScriptableObject.CreateInstance<OfficeSoundEvents>();
			sounds.animations = new OfficeSoundAnimation[0];
			office.AddComponent<MenuBackgroundSoundPlayer>().soundEvents = sounds;

			SingleObjectOfficeAssembler desk = Assembler<SingleObjectOfficeAssembler>(Child(office, "Desk"));
			desk.assemblyRoot = Art(desk.gameObject, "DeskModel").transform;
			desk.assemblyAxis = Vector3.up;
			GameObject shelves = Child(office, "Shelves");
			Art(shelves, "Shelf-Up-0");
			Art(shelves, "Plant-Left-1");
			Assembler<MultiObjectOfficeAssembler>(shelves).layerToLayerDelay = 0.1f;

			MonitorMaterialChanger monitor = office.AddComponent<MonitorMaterialChanger>();
			GameObject screen = Art(office, "Monitor");
			monitor.screenRenderer = screen.GetComponent<Renderer>();
			screen.AddComponent<HighlighterConstant>().enabled = false;
			screen.AddComponent<HighlightingSystem.Highlighter>().enabled = false;
			monitor.defaultMaterial = Blank("MonitorDefault");
			monitor.aniSceneConfigurations = new[] { new AniSceneMaterialConfiguration { aniScene = 1, startMaterial = Blank("MonitorStory") } };
			monitor.monitorMaterials = new MonitorMaterial[0];

			GameObject bendy = Child(office, "Bendy");
			Art(bendy, "RArmMesh");
			Art(bendy, "LArmMesh");
			// The receivers of the office clips' animation events: background animations to play, Bendy's arms and cables to hide or show.
			office.AddComponent<OfficeBackgroundAnimator>();
			office.AddComponent<AnimationHider>();
			Bird(office);

			FxSettingsMaterialReplacer window = Art(office, "Window").AddComponent<FxSettingsMaterialReplacer>();
			window.fallback = Blank("WindowLow");
			window.mapping = new List<FxSettingsMaterialReplacer.MaterialMapping> { new FxSettingsMaterialReplacer.MaterialMapping { preset = "Medium", material = Blank("WindowMedium") } };
			GameObject effects = Child(office, "WindowEffects");
			effects.AddComponent<FXSettingsVisibility>();
			Art(effects, "Dust");

			office.AddComponent<BackgroundSceneAnimationController>();
			// The office's animator knows the screen shown, in its own parameter beside the ani scene and loop the controller sets.
			LayerStateAnimatorIntSetter screens = office.AddComponent<LayerStateAnimatorIntSetter>();
			screens.animatorConfigs.Add(new LayerStateAnimatorIntSetter.LayerStateAnimatorConfig { animator = animator, configs = new List<LayerStateAnimatorIntSetter.LayerStateAnimatorConfigEntry>() });
			string[] shown = { "Start", "Options", "LevelSelection", "Story" };
			for (int i = 0; i < shown.Length; i++)
				screens.animatorConfigs[0].configs.Add(new LayerStateAnimatorIntSetter.LayerStateAnimatorConfigEntry { layerState = new LayerState("Screens", shown[i]), key = "MenuScreen", value = i });
			BackgroundSceneAnimationConfiguration build = MenuState("Start", 0);
			build.fromScreenState = string.Empty;
			build.assemble = true;
			office.AddComponent<LayerStateBackgroundSceneSetter>().menuConfigurations = new[]
			{
				build, MenuState("Start", 0), MenuState("LevelSelection", 2), MenuState("Story", 1)
			};
		}

		// What the office's states do on entering: picking an ani scene puts the camera and the office back where they stood and stops the
		// background's random animations; each scene sounds its assembly while the office is being built, lets the background animate and
		// picks one of two idles at normal speed. The story sounds the dialog's arrival, stops the background, moves the camera towards the
		// outlined monitor, hides Bendy's right arm and clears the last answer; the answer shows the arm again, takes the outline off and
		// fades the office over to scene 2, the level selection's, where the answer leads on.
		static void OfficeStates(Animator animator)
		{
			OnEnter<StateMachineAllowRandomBackgroundAnimationsOnEnter>(animator, "PickAniScene");
			OnEnter<StateMachineOffsetBackgroundSceneOnEnter>(animator, "PickAniScene");
			for (int id = 0; id < 3; id++)
			{
				string scene = "Scene0" + id;
				OnEnter<StateMachinePlayAssemblySoundOnEnter>(animator, scene).soundId = "Office_assembly";
				OnEnter<StateMachineAllowRandomBackgroundAnimationsOnEnter>(animator, scene).allowAnimations = true;
				StateMachineRandomAnimationSetter idle = OnEnter<StateMachineRandomAnimationSetter>(animator, scene);
				idle.intParameterName = "Idle";
				idle.count = 2;
				idle.probabilities = new List<double>();
				OnEnter<StateMachineIntervalRandomizer>(animator, scene).intervals = new[] { new AnimationInterval { startNormalizedTime = 0.2f, endNormalizedTime = 0.6f, minSpeed = 0.8f, maxSpeed = 1.2f } };
			}

			OnEnter<AnimatorPlaySound>(animator, "Story01");
			OnEnter<StateMachineAllowRandomBackgroundAnimationsOnEnter>(animator, "Story01");
			OnEnter<StateMachineOffsetBackgroundSceneOnEnter>(animator, "Story01").cameraOffset = new Vector3(0f, 0f, 1f);
			Outline(animator, "Story01", true);
			BendyArm(animator, "Story01", StateMachineHideOrShowOnEnter.VisibilityFunctions.Hide);
			StateMachineIntParameterSetter answer = OnEnter<StateMachineIntParameterSetter>(animator, "Story01");
			answer.parameterName = "PlayerInputType";
			answer.value = -1;

			BendyArm(animator, "Story01Answered", StateMachineHideOrShowOnEnter.VisibilityFunctions.Show);
			Outline(animator, "Story01Answered", false);
			OnEnter<StateMachineFadeOnEnter>(animator, "Story01Answered").waitDuration = 0.5f;
			OnEnter<StateMachineLoadAniSceneOnEnter>(animator, "Story01Answered").aniScene = 2;
		}

		// A bird at the window, a background object of the office: hidden until the office's scene allows its random animation, then it
		// shows and flies at a random speed and height, its wings sounding at it.
		static void Bird(GameObject office)
		{
			GameObject bird = Art(office, "Bird");
			bird.GetComponent<Renderer>().enabled = false;
			Animator animator = bird.AddComponent<Animator>();
			animator.AddTransition(null, "BirdFly", "RandomAnimationAllowed");
			OnEnter<StateMachineEnableMeshRendererOnEnter>(animator, "BirdFly");
			OnEnter<StateMachineSetRandomSpeedOnEnter>(animator, "BirdFly").minSpeed = 0.8f;
			StateMachineRandomFloatSetter height = OnEnter<StateMachineRandomFloatSetter>(animator, "BirdFly");
			height.parameterName = "FlightHeight";
			height.max = 1f;
			StateMachinePlaySoundOnEnter sound = OnEnter<StateMachinePlaySoundOnEnter>(animator, "BirdFly");
			sound.soundId = "Bird_flap";
			sound.parentToObject = true;
			sound.delay = 0.2f;
			bird.AddComponent<OfficeBackgroundObject>().playableAniStates = new[] { "BirdFly" };
		}

		static void Outline(Animator animator, string state, bool visible)
		{
			StateMachineSetOutlineOnEnter outline = OnEnter<StateMachineSetOutlineOnEnter>(animator, state);
			outline.target = "Monitor";
			outline.outlineVisible = visible;
		}

		static void BendyArm(Animator animator, string state, StateMachineHideOrShowOnEnter.VisibilityFunctions function)
		{
			StateMachineHideOrShowOnEnter arm = OnEnter<StateMachineHideOrShowOnEnter>(animator, state);
			arm.function = function;
			arm.objects = new[] { "RBendyArm" };
		}

		// A state machine behaviour of the state, as the controller asset holds one per state.
		static T OnEnter<T>(Animator animator, string state) where T : StateMachineBehaviour
		{
			T behaviour = ScriptableObject.CreateInstance<T>();
			animator.AddStateBehaviour(state, behaviour);
			return behaviour;
		}

		// The office's decoration: a rug's shadow shown with the medium shadow preset, a plant left out at the two lowest quality
		// levels, a lamp whose shared material's glow is set each frame, a ceiling fan spinning at a random speed, and a trophy
		// that drops in from above once a target is selected, standing there from the first chapter's story on (targets 3 to 5).
		static void OfficeDecoration(GameObject root)
		{
			GameObject decoration = Child(root, "OfficeDecoration");
			GameObject shadow = Child(decoration, "RugShadow");
			Services.Set(shadow.AddComponent<SelectedShadowPresetVisibility>(), "visibleOn", new List<string> { "Medium" });
			Art(shadow, "RugShadowModel");
			Art(decoration, "Plant-Right").AddComponent<DisableGameObjectForQualityLevel>().disableForQualityLevels = new[] { "Fastest", "Fast" };
			GameObject lamp = Art(decoration, "Lamp");
			SharedMaterialFloatPropertySetter glow = lamp.AddComponent<SharedMaterialFloatPropertySetter>();
			glow.propertyName = "_Glow";
			glow.value = 1f;
			glow._renderer = lamp.GetComponent<Renderer>();
			GameObject fan = Art(decoration, "Fan");
			fan.AddComponent<Animation>().AddClip(new AnimationClip { name = "Spin" }, "Spin");
			fan.AddComponent<AnimationRandomizer>().speedRange = new Vector2(0.5f, 1.5f);

			GameObject trophy = Child(decoration, "Trophy");
			DecorationAssembler assembler = trophy.AddComponent<DecorationAssembler>();
			assembler.assemblyRoot = Art(trophy, "TrophyModel").transform;
			assembler.assemblyAxis = Vector3.up;
			assembler.assemblySpeed = 4f;
			assembler.verticalDisplacementDistance = 10f;
			assembler.verticalAssemblyCurve = Linear();
			assembler.minProgress = 3;
			assembler.maxProgress = 5;
		}

		// An assembler of office parts, moving them in over a quarter second.
		static T Assembler<T>(GameObject go) where T : OfficeAssembler
		{
			T assembler = go.AddComponent<T>();
			assembler.assemblySpeed = 4f;
			assembler.verticalDisplacementDistance = assembler.horizontalDisplacementDistance = 10f;
			assembler.verticalAssemblyCurve = assembler.horizontalAssemblyCurve = Linear();
			assembler.specialAssemblyConfigurations = new List<AniSceneAssemblyConfiguration>();
			return assembler;
		}

		static AnimationCurve Linear()
		{
			return new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		}

		// A placeholder part of the office: a renderer with a blank material.
		static GameObject Art(GameObject parent, string name)
		{
			GameObject go = Child(parent, name);
			go.AddComponent<MeshRenderer>().sharedMaterial = Blank(name);
			return go;
		}

		static BackgroundSceneAnimationConfiguration MenuState(string screen, int aniScene)
		{
			return new BackgroundSceneAnimationConfiguration { name = screen, fromScreenState = "Any", toScreenState = screen, aniScene = aniScene, eligibleLoops = new[] { 1 }, loopProbabilities = new[] { 1f } };
		}

		static GameObject Find(GameObject parent, string name)
		{
			return parent.transform.Find(name).gameObject;
		}

		// A screen object under the root, its content visible while the Screens layer is in the screen's state.
		static GameObject MenuScreen(GameObject root, string state)
		{
			GameObject screen = Child(root, state);
			Services.Set(screen.AddComponent<LayerVisibility>(), "layersOR", new List<LayerState> { new LayerState("Screens", state) });
			return Child(screen, state + "Content");
		}

		// The layer definitions of the LayerManager, as name and start state pairs.
		internal static Array Layers(params string[] nameAndStartState)
		{
			Type type = typeof(LayerManager).GetNestedType("LayerDefinition", BindingFlags.NonPublic);
			Array layers = Array.CreateInstance(type, nameAndStartState.Length / 2);
			for (int i = 0; i < layers.Length; i++)
			{
				object layer = Activator.CreateInstance(type, true);
				type.GetField("name").SetValue(layer, nameAndStartState[2 * i]);
				type.GetField("buildStartState").SetValue(layer, nameAndStartState[2 * i + 1]);
				layers.SetValue(layer, i);
			}
			return layers;
		}
	}
}
