/*
 * Drives the booted game and its test scene through the Play and EngineHost helpers to check the
 * debug tools: tip paging as levels are succeeded, the cheat GUI with its level, savegame and
 * camera entries, the pointer-type text, and the test scene's store, animation-loader,
 * physics-reset, sphere-spawner and wheel examples. Each test starts from the reset engine and
 * private data folder that EngineTest sets up, and several read the logs and errors lists it
 * fills. The helpers click a GUI button or hold a key and then advance frames, so assertions see
 * the state after the game has handled the input.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using TordeRel;
using TordeRel.CheatGui;
using TordeRel.InAppStore;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class DebugToolsTests : EngineTest
	{
		/// <summary>
		/// A plain boot leaves the cheat GUI button hidden, so tests that open the GUI allow it
		/// right after booting.
		/// </summary>
		static void BootWithCheatGuiAllowed()
		{
			Play.Boot();
			Play.AllowCheatGui();
		}

		/// <summary>
		/// The single frame after the click lets the clicked action run before the caller asserts
		/// on its effects.
		/// </summary>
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
			// With a fresh profile only TipBuild is unlocked, so the next button has nothing to
			// page to and stays hidden.
			Assert.False(Play.MenuObject("NextTipButton").activeInHierarchy);

			// Recording Level01 as the highest succeeded level unlocks TipStress on the next
			// frame, while TipPortals stays locked.
			StatisticsProfile.instance.UpdateHighesSucceededLevel(Play.Level("Level01"));
			EngineHost.RunFrame();
			Assert.True(tips.IsUnlocked("TipStress"));
			Assert.False(tips.IsUnlocked("TipPortals"));
			// The menu shown next offers the tip unlocked since.
			EngineHost.LoadScene("MainMenu");
			EngineHost.RunFrames(150);
			tips = TipsManager.instance;
			Play.ClickMenu("NextTipButton");
			Assert.Equal("TipStress", tips.selectedTip);
			Play.ClickMenu("PrevTipButton");
			Assert.Equal("TipBuild", tips.selectedTip);
			// The unlocked tips are also stored in the profile, in the order they were unlocked.
			Assert.Equal(new[] { "TipBuild", "TipStress" }, Profile.instance.serializedProfile.serializedTips.unlockedTips);
		}

		[Fact]
		public void CheatGuiOpensOnlyWhereAllowedListsDisplayablesAndRunsInvokables()
		{
			Play.Boot();
			// Without the allow step the button stays hidden and the GUI component stays disabled.
			Assert.False(Play.MenuObject("CheatGuiButton").activeInHierarchy);
			Assert.False(CheatGui.Instance.enabled);

			Play.AllowCheatGui();
			Play.ClickMenu("CheatGuiButton");
			Assert.True(CheatGui.Instance.enabled);
			Assert.Contains("Cheat.allowGui = True", EngineHost.GuiTexts);
			Assert.Contains("StatisticsProfile.highestSucceededLevel = 0", EngineHost.GuiTexts);

			// Invokable methods appear as buttons labelled with the call, so clicking that label
			// runs the method.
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

			// All Unlocked marks every target of the first package done in NORMAL, which unlocks
			// Level03 and sets the highest succeeded level to Level02's id.
			ClickGui("All Unlocked");
			Assert.True(LevelPackages.instance.levelPackages[0].targets.All(t => t.IsTargetDone(SerializedLevel.Mode.NORMAL)));
			Assert.True(level03.IsTargetUnlocked());
			Assert.Equal(Play.Level("Level02").id, StatisticsProfile.instance.highestSucceededLevel);

			ClickGui("All Locked");
			Assert.DoesNotContain(LevelPackages.instance.levelPackages[0].targets, t => t.IsTargetDone(SerializedLevel.Mode.NORMAL));
			Assert.False(level03.IsTargetUnlocked());

			// Level01's entry is clicked by its shown label: Undone makes it done in NORMAL, Done
			// makes it done in HARD, and Expert clears NORMAL again.
			ClickGui("Undone");
			Assert.True(level01.IsTargetDone(SerializedLevel.Mode.NORMAL));
			ClickGui("Done");
			Assert.True(level01.IsTargetDone(SerializedLevel.Mode.HARD));
			ClickGui("Expert");
			Assert.False(level01.IsTargetDone(SerializedLevel.Mode.NORMAL));

			// The > entry pages to the next package, and the extra frame lets the GUI show that
			// package's name.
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
			// Unity's == counts a destroyed object as null, which Assert.Null's plain reference
			// check would not, so this shows the restart destroyed the old Cheat.
			Assert.True(oldCheat == null);
			Play.WaitFor("MainMenu", 60, 300);

			// Once the menu is back, the pending restart profile has been used and cleared, and
			// its progress is in effect: Level02 done and Story01 unlocked.
			Assert.Null(Profile.profileToLoadOnRestart);
			Assert.True(Play.Level("Level02").IsTargetDone(SerializedLevel.Mode.NORMAL));
			Assert.True(Play.Target("Story01").IsTargetUnlocked());
			Assert.Equal(Play.Level("Level02").id, StatisticsProfile.instance.highestSucceededLevel);
		}

		[Fact]
		public void DisableCameraButtonsToggleTheCamerasOfTheScene()
		{
			// The camera is made before boot and kept with DontDestroyOnLoad so it survives the
			// boot's scene loads; the cheat GUI lists it by its object name, and each click flips
			// its enabled flag.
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

			// A touch replaces the mouse as the last pointer, and the text follows within two
			// frames.
			UnityEngine.Input.SetTouches(new Touch { position = Vector2.one });
			EngineHost.RunFrames(2);
			Assert.Equal("LastPointerType: TOUCH", text.text);
		}

		// Starts the Player with the test scene's name as its argument and steps past the Steam check until the test scene
		// is active, then runs a few frames.
		static void LoadTestScene()
		{
			Player.Program.Start(new[] { Player.Scenes.TestScene });
			Play.WaitFor(Player.Scenes.TestScene, 5, 300);
		}

		/// <summary>
		/// Holds a key down for the given number of frames and releases it without running a frame,
		/// so the release is seen on the caller's next frame.
		/// </summary>
		static void Press(KeyCode key, int frames = 1)
		{
			UnityEngine.Input.SetKey(key, true);
			EngineHost.RunFrames(frames);
			UnityEngine.Input.SetKey(key, false);
		}

		[Fact]
		public void TheTestSceneFollowsTheEntrySceneWhenStartedByItsNameAndItsStartStopsAtTheSteamCheckToo()
		{
			// Started by the test scene's name, Main returns 0 but stops at StartScene, and the
			// only error logged is the Steam check's.
			Assert.Equal(0, Player.Program.Main(new[] { Player.Scenes.TestScene }));
			Assert.Equal("StartScene", SceneManager.GetActiveScene().name);
			Assert.Equal(new[] { "Steam Manager not initialized!" }, errors);

			EngineHost.Reset();
			EngineHost.PersistentDataPath = dataPath;
			LoadTestScene();
			Assert.Equal(Player.Scenes.TestScene, SceneManager.GetActiveScene().name);
			Assert.Equal(new[] { "Scene00", "Scene01", "Scene02", "Scene03" }, Object.FindObjectOfType<OfficeAnimationPlayer>().aniStates);
		}

		[Fact]
		public void TheStoreTestScreensPurchasesFailUnpaidAndTheErrorTestLogsItsError()
		{
			LoadTestScene();
			List<string> failures = new List<string>();
			// The handler goes on a static event, so the finally removes it even when a click
			// throws, keeping it out of later tests.
			System.Action<InAppStoreProduct, string> onFailure = (product, reason) => failures.Add(product.productID);
			InAppStore.OnProductPurchase_Failure += onFailure;
			try
			{
				ClickGui("Init InAppStore");
				ClickGui("Purchase PremiumUpgrade");
				ClickGui("Purchase CoinPackage1");
				EngineHost.RunFrames(70);
				ClickGui("LogError");
			}
			finally { InAppStore.OnProductPurchase_Failure -= onFailure; }

			Assert.Equal(new[] { "PremiumUpgrade", "CoinPackage1" }, failures);
			Assert.Contains("Purchase: PremiumUpgrade", logs);
			Assert.DoesNotContain(logs, l => l.StartsWith("Purchased"));
			Assert.Contains("Flurry TestError", errors);
		}

		[Fact]
		public void AniSceneTestLoaderKeysSwitchTheMenuLayers()
		{
			LoadTestScene();
			BackgroundSceneAnimationController controller = Object.FindObjectOfType<BackgroundSceneAnimationController>();
			// Expected loadedScene after each press, paired by index: Alpha1 gives 0 then 1,
			// Alpha2 gives 2 then 3, and Alpha1 again gives 0.
			int[] scenes = { 0, 1, 2, 3, 0 };
			KeyCode[] keys = { KeyCode.Alpha1, KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha2, KeyCode.Alpha1 };
			for (int i = 0; i < keys.Length; i++)
			{
				Press(keys[i], 2);
				EngineHost.RunFrames(5);
				Assert.Equal(scenes[i], controller.loadedScene);
			}
		}

		[Fact]
		public void FarseerEditorResetSimulationPutsTheBallBackOnROrEscape()
		{
			LoadTestScene();
			Transform ball = GameObject.Find("Ball").transform;
			Play.Click("SimulateButton");
			foreach (KeyCode key in new[] { KeyCode.R, KeyCode.Escape })
			{
				EngineHost.RunFrames(60);
				Assert.True(ball.position.y < 9.5f);
				Press(key);
				// The key puts the ball back at a height of 10 (to one decimal place) and brings
				// its downward speed back under 1.
				Assert.Equal(10f, ball.position.y, 1);
				Assert.True(ball.GetComponent<FarseerRigidbody>().velocity.y > -1f);
			}
		}

		[Fact]
		public void SphereSpawnerSpawnsOnItsStepsAndBackToBuildRemovesThem()
		{
			LoadTestScene();
			Play.Click("SimulateButton", false, 20);
			// Four objects named with the "Sphere(" prefix exist after the simulate click, and
			// going back to build removes all of them.
			Assert.Equal(4, Object.FindObjectsOfType<GameObject>().Count(g => g.name.StartsWith("Sphere(")));
			Play.Click("BuildButton");
			Assert.DoesNotContain(Object.FindObjectsOfType<GameObject>(), g => g.name.StartsWith("Sphere("));
		}

		[Fact]
		public void ExampleWheelTurnsWithTheArrowKeysAndTilingFollowsTheParentScale()
		{
			LoadTestScene();
			Rigidbody wheel = Object.FindObjectOfType<ExampleWheelController>().GetComponent<Rigidbody>();
			Material motion = wheel.GetComponent<MeshRenderer>().material;
			// Two frames of DownArrow give an angular velocity x of 20 and a motion amount of
			// -0.2; six frames of UpArrow after that give -40 and 0.25.
			Press(KeyCode.DownArrow, 2);
			Assert.Equal(20f, wheel.angularVelocity.x, 3);
			Assert.Equal(-0.2f, motion.GetFloat("_MotionAmount"), 3);
			Press(KeyCode.UpArrow, 6);
			Assert.Equal(-40f, wheel.angularVelocity.x, 3);
			Assert.Equal(0.25f, motion.GetFloat("_MotionAmount"), 3);

			// Unity's Vector2 == compares approximately, so the tiling check tolerates float
			// rounding.
			Assert.True(GameObject.Find("Surface").GetComponent<MeshRenderer>().material.mainTextureScale == new Vector2(2f, 6f));
		}
	}
}
