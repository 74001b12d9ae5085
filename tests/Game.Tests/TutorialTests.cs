using System.Linq;
using TordeRel;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class TutorialTests : EngineTest
	{
		public TutorialTests()
		{
			Player.Scenes.RegisterAll();
			EngineHost.LoadScene(0);
			WaitFor("MainMenu");
		}

		static void WaitFor(string scene)
		{
			for (int i = 0; i < 600 && SceneManager.GetActiveScene().name != scene; i++)
				EngineHost.RunFrame();
			EngineHost.RunFrames(scene == "Level" ? 120 : 60);
		}

		static void Enter(string level)
		{
			TargetManager.instance.SetSelectedTarget(LevelPackages.instance.levelPackages.SelectMany(p => p.targets).Single(t => t.name == level));
			SceneFader.instance.LoadScene("QuickLoadingScene", true);
			WaitFor("Level");
		}

		static void Click(string name)
		{
			Button button = Resources.FindObjectsOfTypeAll<Button>().Single(b => b.name == name);
			Assert.True(button.isActiveAndEnabled);
			button.onClick.Invoke();
			EngineHost.RunFrames(2);
		}

		// Moves the mouse to the point of the construction plane and clicks there, then waits longer than a double click takes.
		static void ClickAt(Vector2 planePosition)
		{
			Input.SetMousePosition(Object.FindObjectOfType<CameraPerspectiveEditor>().WorldToScreenPoint(BridgeController.PlaneToWorldCoord(planePosition)));
			EngineHost.RunFrames(2);
			Input.SetMouseButton(0, true);
			EngineHost.RunFrames(2);
			Input.SetMouseButton(0, false);
			EngineHost.RunFrames(20);
		}

		static void PressB()
		{
			Input.SetKey(KeyCode.B, true);
			EngineHost.RunFrame();
			Input.SetKey(KeyCode.B, false);
			EngineHost.RunFrame();
		}

		static int Links()
		{
			return BridgeController.instance._brLinks.Count;
		}

		[Fact]
		public void TheTutorialLevelRunsItsStepsOnceAndAWonLevelStoresItAsFinished()
		{
			Enter("Level01");
			Tutorial tutorial = Object.FindObjectOfType<Tutorial>();
			TutorialActionNotificator inputs = Object.FindObjectOfType<TutorialActionNotificator>();
			UITextTypeWriter text = Resources.FindObjectsOfTypeAll<UITextTypeWriter>().Single();
			Assert.Equal(Tutorial.TutorialState.Running, tutorial.tutorialState);
			Assert.True(LayerManager.instance.IsSet("Windows", "TutorialOkWindow"));
			Assert.Equal("Build a bridge from joint to joint, then drive the car across.", text.text);

			Click("TutorialOkButton");
			TutorialHighlight highlight = Object.FindObjectOfType<TutorialHighlight>();
			Assert.True(LayerManager.instance.IsSet("Windows", "") && !highlight.isHighlightEnabled);
			Click("BuildButton");
			Assert.True(LayerManager.instance.IsSet("Windows", "TutorialOkWindow") && highlight.isHighlightEnabled);
			Assert.False(inputs.buildEnabled || inputs.deleteEnabled || inputs.trackToggleEnabled);
			ClickAt(new Vector2(-4f, 0f));
			ClickAt(new Vector2(-3f, 1f));
			Assert.Equal(4, Links());

			Click("TutorialOkButton");
			Assert.True(inputs.buildEnabled && highlight.isHighlightEnabled);
			Assert.False(inputs.deleteEnabled || inputs.trackToggleEnabled);
			ClickAt(new Vector2(-4f, 0f));
			ClickAt(new Vector2(-3f, 1f));
			Assert.Equal(5, Links());
			Assert.False(highlight.isHighlightEnabled);
			Assert.True(LayerManager.instance.IsSet("Windows", "TutorialSubtitleWindow"));
			Click("ExpediteTextTypeWriterButton");
			Assert.True(LayerManager.instance.IsSet("Windows", "TutorialOverlayWindow"));
			Assert.Equal(UITextTypeWriter.State.Running, text.state);
			Click("ExpediteTextTypeWriterButton");
			Assert.Equal(UITextTypeWriter.State.Complete, text.state);
			Assert.Equal("Drive the car across when you are ready.<color=#ffffff00></color>", text.GetComponent<TMPro.TextMeshProUGUI>().text);

			Click("TutorialEventButton");
			Assert.Equal(Tutorial.TutorialState.Ended, tutorial.tutorialState);
			Assert.True(LayerManager.instance.IsSet("Windows", ""));
			Assert.True(inputs.deleteEnabled && inputs.trackToggleEnabled);
			Assert.False(TutorialProfile.instance.IsTutorialFinished("Level01"));
			LevelStateManager.instance.FinishReached();
			Assert.True(TutorialProfile.instance.IsTutorialFinished("Level01"));

			EngineHost.LoadScene("MainMenu");
			WaitFor("MainMenu");
			Enter("Level01");
			Assert.Equal(Tutorial.TutorialState.Ended, Object.FindObjectOfType<Tutorial>().tutorialState);
			Assert.True(LayerManager.instance.IsSet("Windows", ""));
			Assert.Equal(new[] { "Steam Manager not initialized!" }, errors);
		}

		[Fact]
		public void WithTutorialsSwitchedOffInTheOptionsTheTutorialLevelStartsWithoutIt()
		{
			OptionsProfile.instance.tutorialsEnabled = false;
			Enter("Level01");
			Assert.Equal(Tutorial.TutorialState.Ended, Object.FindObjectOfType<Tutorial>().tutorialState);
			Assert.True(LayerManager.instance.IsSet("Windows", ""));
			Assert.True(Object.FindObjectOfType<TutorialActionNotificator>().buildEnabled);
		}

		[Fact]
		public void TheCheatGuiLoadsTheLevelsStoredBridgesAndBCyclesThemInBuildMode()
		{
			Player.Services.Set(Cheat.instance, "_allowGui", true);
			EngineHost.LoadScene("MainMenu");
			WaitFor("MainMenu");
			Click("CheatGuiButton");
			Enter("Level01");
			EngineHost.RunFrame();
			Assert.Contains("Not in Build Mode!", EngineHost.GuiTexts);

			Click("BuildButton");
			Assert.Equal(4, Links());
			EngineHost.ClickGuiButton("Steel Span");
			EngineHost.RunFrame();
			Assert.Equal(8, Links());
			PressB();
			Assert.Equal(4, Links());
			PressB();
			Assert.Equal(8, Links());
			PressB();
			Assert.Equal(4, Links());
		}
	}
}
