using System.Collections.Generic;
using TordeRel.InAppStore;
using UnityEngine;
using UnityEngine.UI;
using static Player.Parts;

namespace Player
{
	// The cheat and debug tools: the global ones beside the cheat services, with the cheat savegame to restart with, some
	// with the tips in the main menu, and the test tools, whose keys act only in their own test scene.
	public static class DebugObjects
	{
		static readonly string[] Tips = { "TipBuild", "TipStress", "TipPortals" };

		public static void AddGlobal(GameObject cheats)
		{
			cheats.AddComponent<DisplayFPS>();
			cheats.AddComponent<disablecamera>();
			Services.Set(cheats.AddComponent<CheatSavegames>(), "savegames", new List<TextAsset> { Services.Data("Savegames/TwoLevelsDone.bytes") });
		}

		public static void AddToMainMenu(GameObject root)
		{
			GameObject cheat = Child(root, "CheatGuiAllowed");
			cheat.AddComponent<IsCheatGuiAllowedVisibility>();
			// The button opening the cheat GUI, shown while the GUI is closed.
			GameObject closed = Child(cheat, "CheatGuiClosed");
			closed.AddComponent<IsCheatGuiActiveVisibility>().invert = true;
			Button<CheatGuiButton>(closed, "CheatGuiButton");
			Text<LastPointerTypeDebugText>(Child(cheat, "LastPointerTypeDebugText"));

			GameObject tips = Child(root, "Tips");
			TipsManager manager = tips.AddComponent<TipsManager>();
			TipsUnlocker unlocker = tips.AddComponent<TipsUnlocker>();
			for (int i = 0; i < Tips.Length; i++)
			{
				manager.tipsPrefabs.Add(EngineHost.CreatePrefab(Tips[i]));
				unlocker.tipUnlockThresholds.Add(new TipsUnlocker.TipUnlockLevel { level = i, tipname = Tips[i] });
				// The tip's page, shown while it is the selected tip.
				Marker<SelectedTipVisibility>(tips, Tips[i]);
			}
			Services.Set(manager, "initiallyUnlockedTips", new List<GameObject> { manager.tipsPrefabs[0] });
			// The arrows, each shown while there is an unlocked tip that way, and the selected tip's number among the unlocked ones.
			foreach (bool prev in new[] { true, false })
			{
				GameObject arrow = Child(tips, prev ? "PrevTip" : "NextTip");
				arrow.AddComponent<HasNextOrPrevTipVisibility>().prev = prev;
				Button<SelectNextOrPrevTipButton>(arrow, arrow.name + "Button").prev = prev;
			}
			Text<TipNumberText>(Child(tips, "TipNumber"));
		}

		// The debug tools' test scene, started by its name. A bare physics level with the bridge controller the bodies'
		// snapshot listens on: a ball that the simulate and build buttons set going and stop, which R or Esc puts back where
		// it started, spheres spawned on two physics steps, the physics logger, checksum and screenshooter. The office with its animation player, and four menu layers that keys 1 and 2
		// load. The store test screen with two products its store answers unpaid, and the error test screen. A wheel the
		// arrow keys turn and a surface tiled after its parent's scale.
		public static void BuildTestScene()
		{
			GameObject root = new GameObject("TestScene");
			root.SetActive(false);
			root.AddComponent<FarseerWorld>();
			root.AddComponent<LoadingManager>();
			root.AddComponent<LevelStateManager>();
			root.AddComponent<PhysicsSynchronizer>();
			root.AddComponent<TordeRel.FrameRate>();
			root.AddComponent<ConstructionPlane>();
			root.AddComponent<BridgeController>();
			root.AddComponent<PhysicsLogger>();
			root.AddComponent<PhysicsChecksum>();
			root.AddComponent<Screenshooter>();
			Body(Child(root, "Ball")).transform.position = new Vector3(0f, 10f, 0f);
			Child(root, "Reset").AddComponent<FarseerEditorResetSimulation>();
			Button<SimulateButton>(root, "SimulateButton");
			Button<BuildButton>(root, "BuildButton");
			SphereSpawner spheres = root.AddComponent<SphereSpawner>();
			spheres.spherePrefab = Body(EngineHost.CreatePrefab("Sphere"));
			spheres.positions = new List<Transform> { Child(root, "SpheresLeft").transform, Child(root, "SpheresRight").transform };
			spheres.positions[0].position = new Vector3(-3f, 5f, 0f);
			spheres.positions[1].position = new Vector3(3f, 5f, 0f);
			spheres.spawnsteps = new List<int> { 5, 10 };

			GameObject camera = Child(root, "Main Camera");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			camera.AddComponent<CameraPerspectiveEditor>();
			GameObject office = Child(root, "Office");
			Animator animator = office.AddComponent<Animator>();
			animator.runtimeAnimatorController = new RuntimeAnimatorController();
			animator.AddTransition(null, "PickAniScene", "AniSceneLoaded");
			BackgroundSceneAnimationConfiguration[] layers = new BackgroundSceneAnimationConfiguration[4];
			AnimationClip[] clips = new AnimationClip[4];
			for (int id = 0; id < 4; id++)
			{
				clips[id] = new AnimationClip { name = "Scene0" + id };
				animator.SetStateTag(clips[id].name, "AssemblyPose0" + id);
				animator.AddTransition("PickAniScene", clips[id].name, "AssemblyPose", id);
				layers[id] = new BackgroundSceneAnimationConfiguration { name = "Layer" + id, aniScene = id, eligibleLoops = new[] { 1 } };
			}
			animator.runtimeAnimatorController.animationClips = clips;
			office.AddComponent<OfficeAnimator>().fxConfigurations = new FxConfiguration[0];
			office.AddComponent<BackgroundSceneAnimationController>();
			office.AddComponent<AniSceneTestLoader>().menuLayers = layers;
			office.AddComponent<OfficeAnimationPlayer>();

			GameObject store = Child(root, "InAppStore");
			CsvDebugInAppStoreImplementation debugStore = store.AddComponent<CsvDebugInAppStoreImplementation>();
			Services.Set(debugStore, "csvProductFiles", new TextAsset[0]);
			debugStore.alwaysFailOnPurchase = true;
			store.AddComponent<InAppStore>().products = new[]
			{
				new InAppStoreProduct { productID = "PremiumUpgrade", consumable = false },
				new InAppStoreProduct { productID = "CoinPackage1", consumable = true }
			};
			store.AddComponent<InAppStoreTest>();
			store.AddComponent<FlurryTestError>();

			GameObject wheel = Child(root, "Wheel");
			wheel.AddComponent<Rigidbody>();
			ExampleWheelController controller = wheel.AddComponent<ExampleWheelController>();
			controller.acceleration = 10f;
			controller.motionVectorRenderer = Renderer(wheel);
			GameObject ground = Child(root, "Ground");
			ground.transform.localScale = new Vector3(4f, 2f, 1f);
			GameObject surface = Child(ground, "Surface");
			Renderer(surface);
			UpdateMaterialTiling_Test tiling = surface.AddComponent<UpdateMaterialTiling_Test>();
			tiling.parent = ground.transform;
			tiling.factor = new Vector2(0.5f, 3f);
			root.SetActive(true);
		}

		static GameObject Body(GameObject go)
		{
			go.AddComponent<FarseerRigidbody>().bodyType = FarseerPhysics.Dynamics.BodyType.Dynamic;
			go.AddComponent<FarseerCircleCollider>();
			return go;
		}

		static MeshRenderer Renderer(GameObject go)
		{
			MeshRenderer renderer = go.AddComponent<MeshRenderer>();
			renderer.sharedMaterial = new Material((Shader)null);
			return renderer;
		}
	}
}
