using System.Collections.Generic;
using System.Linq;
using FarseerPhysics.Dynamics;
using TMPro;
using TordeRel;
using TordeRel.CheatGui;
using TordeRel.InAppStore;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class DebugToolsTests : EngineTest
	{
		static void BootWithCheatGuiAllowed()
		{
			Play.Boot();
			Play.AllowCheatGui();
		}

		static void ClickGui(string text)
		{
			EngineHost.ClickGuiButton(text);
			EngineHost.RunFrame();
		}

		[Fact]
		public void TipsUnlockAsTheHighestSucceededLevelRisesAndTheButtonsPageThroughThem()
		{
			Play.Boot();
			TipsManager tips = TipsManager.instance;
			Assert.Equal("TipBuild", tips.selectedTip);
			Assert.Equal(1, tips.TipCount(true));
			Play.ClickMenu("NextTipButton");
			Assert.Equal("TipBuild", tips.selectedTip);

			StatisticsProfile.instance.UpdateHighesSucceededLevel(Play.Level("Level01"));
			EngineHost.RunFrame();
			Assert.True(tips.IsUnlocked("TipStress"));
			Assert.False(tips.IsUnlocked("TipPortals"));
			Play.ClickMenu("NextTipButton");
			Assert.Equal("TipStress", tips.selectedTip);
			Play.ClickMenu("PrevTipButton");
			Assert.Equal("TipBuild", tips.selectedTip);
			Assert.Equal(new[] { "TipBuild", "TipStress" }, Profile.instance.serializedProfile.serializedTips.unlockedTips);
		}

		[Fact]
		public void CheatGuiOpensOnlyWhereAllowedListsDisplayablesAndRunsInvokables()
		{
			Play.Boot();
			Assert.False(Play.MenuObject("CheatGuiButton").activeInHierarchy);
			Assert.False(CheatGui.Instance.enabled);

			Play.AllowCheatGui();
			Play.ClickMenu("CheatGuiButton");
			Assert.True(CheatGui.Instance.enabled);
			Assert.Contains("Cheat.allowGui = True", EngineHost.GuiTexts);
			Assert.Contains("StatisticsProfile.highestSucceededLevel = 0", EngineHost.GuiTexts);

			ClickGui("Cheat.ToggleGuiVisibility()");
			Assert.True(Cheat.instance.isGuiVisible);
			ClickGui("DisplayFPS.ToggleVisibility()");
			EngineHost.RunFrames(15);
			Assert.True(DisplayFPS.Instance.enabled);
			Assert.Contains("60.00 FPS", EngineHost.GuiTexts);
		}

		[Fact]
		public void CheatLevelEntriesUnlockLockAndCycleATarget()
		{
			BootWithCheatGuiAllowed();
			Play.ClickMenu("CheatGuiButton");
			LevelTargetInfo level01 = Play.Level("Level01"), level03 = Play.Level("Level03");
			Assert.Contains(LevelPackages.instance.levelPackages[0].name, EngineHost.GuiTexts);
			Assert.False(level03.IsTargetUnlocked());

			ClickGui("All Unlocked");
			Assert.True(LevelPackages.instance.levelPackages[0].targets.All(t => t.IsTargetDone(SerializedLevel.Mode.NORMAL)));
			Assert.True(level03.IsTargetUnlocked());
			Assert.Equal(Play.Level("Level02").id, StatisticsProfile.instance.highestSucceededLevel);

			ClickGui("All Locked");
			Assert.DoesNotContain(LevelPackages.instance.levelPackages[0].targets, t => t.IsTargetDone(SerializedLevel.Mode.NORMAL));
			Assert.False(level03.IsTargetUnlocked());

			ClickGui("Undone");
			Assert.True(level01.IsTargetDone(SerializedLevel.Mode.NORMAL));
			ClickGui("Done");
			Assert.True(level01.IsTargetDone(SerializedLevel.Mode.HARD));
			ClickGui("Expert");
			Assert.False(level01.IsTargetDone(SerializedLevel.Mode.NORMAL));

			ClickGui(">");
			EngineHost.RunFrame();
			Assert.Contains(LevelPackages.instance.levelPackages[1].name, EngineHost.GuiTexts);
		}

		[Fact]
		public void ACheatSavegameRestartsTheGameWithItsProfile()
		{
			BootWithCheatGuiAllowed();
			Play.ClickMenu("CheatGuiButton");
			Assert.False(Play.Level("Level02").IsTargetDone(SerializedLevel.Mode.NORMAL));
			Cheat oldCheat = Cheat.instance;

			ClickGui("TwoLevelsDone");
			Assert.True(oldCheat == null);
			Play.WaitFor("MainMenu", 60, 300);

			Assert.Null(Profile.profileToLoadOnRestart);
			Assert.True(Play.Level("Level02").IsTargetDone(SerializedLevel.Mode.NORMAL));
			Assert.True(Play.Target("Story01").IsTargetUnlocked());
			Assert.Equal(Play.Level("Level02").id, StatisticsProfile.instance.highestSucceededLevel);
		}

		[Fact]
		public void DisableCameraButtonsToggleTheCamerasOfTheScene()
		{
			Camera camera = new GameObject("OfficeCamera").AddComponent<Camera>();
			Object.DontDestroyOnLoad(camera.gameObject);
			BootWithCheatGuiAllowed();
			Play.ClickMenu("CheatGuiButton");

			ClickGui("OfficeCamera");
			Assert.False(camera.enabled);
			ClickGui("OfficeCamera");
			Assert.True(camera.enabled);
		}

		[Fact]
		public void ThePointerTypeDebugTextFollowsTheLastPointer()
		{
			BootWithCheatGuiAllowed();
			TextMeshProUGUI text = Play.MenuObject("LastPointerTypeDebugText").GetComponent<TextMeshProUGUI>();
			Assert.Equal("LastPointerType: MOUSE", text.text);

			UnityEngine.Input.SetTouches(new Touch { position = Vector2.one });
			EngineHost.RunFrames(2);
			Assert.Equal("LastPointerType: TOUCH", text.text);
		}

		[Fact]
		public void TheStoreTestScreenReachesTheStoreUnpaidAndTheErrorTestLogsItsError()
		{
			Play.Boot();
			new GameObject("InAppStoreTest").AddComponent<InAppStoreTest>();
			new GameObject("FlurryTestError").AddComponent<FlurryTestError>();
			List<string> failures = new List<string>();
			System.Action<InAppStoreProduct, string> onFailure = (product, reason) => failures.Add(reason);
			InAppStore.OnProductPurchase_Failure += onFailure;
			try
			{
				ClickGui("Init InAppStore");
				ClickGui("Purchase PremiumUpgrade");
				ClickGui("Purchase CoinPackage1");
				ClickGui("LogError");
			}
			finally { InAppStore.OnProductPurchase_Failure -= onFailure; }

			Assert.Equal(new[] { "Unknown product PremiumUpgrade", "Unknown product CoinPackage1" }, failures);
			Assert.DoesNotContain(logs, l => l.StartsWith("Purchased"));
			Assert.Contains("Flurry TestError", errors);
		}

		[Fact]
		public void AniSceneTestLoaderKeysSwitchTheMenuLayers()
		{
			GameObject camera = new GameObject("Camera") { tag = "MainCamera" };
			camera.AddComponent<Camera>();
			GameObject go = new GameObject("AniSceneTest");
			go.SetActive(false);
			BackgroundSceneAnimationController controller = go.AddComponent<BackgroundSceneAnimationController>();
			go.AddComponent<AniSceneTestLoader>().menuLayers = Enumerable.Range(0, 4)
				.Select(i => new BackgroundSceneAnimationConfiguration { name = "Layer" + i, aniScene = 10 + i, eligibleLoops = new[] { 0 } }).ToArray();
			go.SetActive(true);
			EngineHost.RunFrames(5);

			int[] scenes = { 10, 11, 12, 13, 10 };
			KeyCode[] keys = { KeyCode.Alpha1, KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha2, KeyCode.Alpha1 };
			for (int i = 0; i < keys.Length; i++)
			{
				UnityEngine.Input.SetKey(keys[i], true);
				EngineHost.RunFrames(2);
				UnityEngine.Input.SetKey(keys[i], false);
				EngineHost.RunFrames(2);
				Assert.Equal(scenes[i], controller.loadedScene);
			}
		}
		// A bare physics level as in PhysicsTests: world, states and synchronizer, and one ball above the ground.
		static FarseerRigidbody PhysicsLevel(out LevelStateManager states, out PhysicsSynchronizer sync)
		{
			GameObject level = new GameObject("Level");
			level.AddComponent<FarseerWorld>();
			level.AddComponent<LoadingManager>();
			states = level.AddComponent<LevelStateManager>();
			sync = level.AddComponent<PhysicsSynchronizer>();
			GameObject ball = new GameObject("Ball");
			ball.SetActive(false);
			ball.transform.position = new Vector3(0f, 10f, 0f);
			ball.AddComponent<FarseerRigidbody>().bodyType = BodyType.Dynamic;
			ball.AddComponent<FarseerCircleCollider>();
			ball.SetActive(true);
			EngineHost.RunFrames(2);
			return ball.GetComponent<FarseerRigidbody>();
		}

		[Fact]
		public void FarseerEditorResetSimulationPutsTheBodiesBackOnROrEscape()
		{
			LevelStateManager states;
			PhysicsSynchronizer sync;
			FarseerRigidbody ball = PhysicsLevel(out states, out sync);
			new GameObject("Reset").AddComponent<FarseerEditorResetSimulation>();
			states.SimulationMode(true);
			foreach (KeyCode key in new[] { KeyCode.R, KeyCode.Escape })
			{
				EngineHost.RunFrames(30);
				Assert.True(ball.transform.position.y < 9f);
				UnityEngine.Input.SetKey(key, true);
				EngineHost.RunFrame();
				UnityEngine.Input.SetKey(key, false);
				Assert.Equal(10f, ball.transform.position.y, 1);
				Assert.True(ball.velocity.y > -1f);
			}
		}

		[Fact]
		public void SphereSpawnerSpawnsOnItsStepsAndTheSimulationEndRemovesThem()
		{
			LevelStateManager states;
			PhysicsSynchronizer sync;
			PhysicsLevel(out states, out sync);
			GameObject spawner = sync.gameObject;
			spawner.SetActive(false);
			SphereSpawner spheres = spawner.AddComponent<SphereSpawner>();
			spheres.spherePrefab = EngineHost.CreatePrefab("Sphere");
			spheres.positions = new List<Transform> { new GameObject("A").transform, new GameObject("B").transform };
			spheres.positions[1].position = new Vector3(3f, 0f, 0f);
			spheres.spawnsteps = new List<int> { 5, 10 };
			spawner.SetActive(true);
			states.SimulationMode(true);
			EngineHost.RunFrames(20);

			List<GameObject> spawned = Object.FindObjectsOfType<GameObject>().Where(g => g.name.StartsWith("Sphere")).ToList();
			Assert.Equal(4, spawned.Count);
			Assert.Equal(2, spawned.Count(g => g.transform.position == new Vector3(3f, 0f, 0f)));
			states.BuildMode(true);
			EngineHost.RunFrames(2);
			Assert.DoesNotContain(Object.FindObjectsOfType<GameObject>(), g => g.name.StartsWith("Sphere"));
		}

		[Fact]
		public void ExampleWheelTurnsWithTheArrowKeysAndTilingFollowsTheParentScale()
		{
			GameObject wheel = new GameObject("Wheel");
			wheel.AddComponent<Rigidbody>();
			MeshRenderer motion = wheel.AddComponent<MeshRenderer>();
			motion.sharedMaterial = new Material((Shader)null);
			ExampleWheelController controller = wheel.AddComponent<ExampleWheelController>();
			controller.acceleration = 10f;
			controller.motionVectorRenderer = motion;
			UnityEngine.Input.SetKey(KeyCode.DownArrow, true);
			EngineHost.RunFrames(2);
			Assert.Equal(20f, wheel.GetComponent<Rigidbody>().angularVelocity.x, 3);
			Assert.Equal(-0.2f, motion.material.GetFloat("_MotionAmount"), 3);
			UnityEngine.Input.SetKey(KeyCode.DownArrow, false);
			UnityEngine.Input.SetKey(KeyCode.UpArrow, true);
			EngineHost.RunFrames(6);
			Assert.Equal(-40f, wheel.GetComponent<Rigidbody>().angularVelocity.x, 3);
			Assert.Equal(0.25f, motion.material.GetFloat("_MotionAmount"), 3);

			GameObject parent = new GameObject("Ground");
			parent.transform.localScale = new Vector3(4f, 2f, 1f);
			GameObject surface = new GameObject("Surface");
			surface.SetActive(false);
			surface.transform.SetParent(parent.transform);
			MeshRenderer renderer = surface.AddComponent<MeshRenderer>();
			renderer.sharedMaterial = new Material((Shader)null);
			UpdateMaterialTiling_Test tiling = surface.AddComponent<UpdateMaterialTiling_Test>();
			tiling.parent = parent.transform;
			tiling.factor = new Vector2(0.5f, 3f);
			surface.SetActive(true);
			EngineHost.RunFrames(2);
			Assert.True(renderer.material.mainTextureScale == new Vector2(2f, 6f));
		}
	}
}
