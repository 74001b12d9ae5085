/*
 * Plays the first level's tutorial with clicks, cursor positions and key presses on a booted game,
 * and checks windows, highlights, button and input states at each step. PressB and Links are
 * helpers shared by the tests. One test walks the whole tutorial, wins the level and re-enters it.
 * Another switches tutorials off in the options. A third uses the cheat GUI to load stored bridges
 * and switch between them with B.
 */
using System.Linq;
using TordeRel;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class TutorialTests : EngineTest
	{
		/// <summary>
		/// xUnit creates a new instance for each test, so Boot runs before every test.
		/// </summary>
		public TutorialTests()
		{
			Play.Boot();
		}

		/// <summary>
		/// Sets B down for one frame and up for the next, giving one full press and release.
		/// </summary>
		static void PressB()
		{
			Input.SetKey(KeyCode.B, true);
			EngineHost.RunFrame();
			Input.SetKey(KeyCode.B, false);
			EngineHost.RunFrame();
		}

		/// <summary>
		/// Counts the links the BridgeController holds, so tests can see whether clicks or a loaded
		/// bridge changed the bridge.
		/// </summary>
		static int Links()
		{
			return BridgeController.instance._brLinks.Count;
		}

		[Fact]
		public void TheTutorialLevelRunsItsStepsOnceAndAWonLevelStoresItAsFinished()
		{
			Play.Enter("Level01");
			Tutorial tutorial = Object.FindObjectOfType<Tutorial>();
			TutorialActionNotificator inputs = Object.FindObjectOfType<TutorialActionNotificator>();
			UITextTypeWriter text = Resources.FindObjectsOfTypeAll<UITextTypeWriter>().Single();
			Assert.Equal(Tutorial.TutorialState.Running, tutorial.tutorialState);
			Assert.True(LayerManager.instance.IsSet("Windows", "TutorialOkWindow"));
			Assert.Equal("Build a bridge from joint to joint, then drive the car across.", text.text);
			// Each step turns on the buttons its stage needs; the others stay greyed out until the tutorial ends.
			Assert.False(Play.Button("BuildButton").interactable);

			Play.Click("TutorialOkButton");
			TutorialHighlight highlight = Object.FindObjectOfType<TutorialHighlight>();
			Assert.True(LayerManager.instance.IsSet("Windows", "") && !highlight.isHighlightEnabled);
			Play.Click("BuildButton", true);
			Assert.True(LayerManager.instance.IsSet("Windows", "TutorialOkWindow") && highlight.isHighlightEnabled);
			Assert.False(Play.Button("SimulateButton").interactable || Play.Button("SelectWoodButton").interactable);
			Assert.False(inputs.buildEnabled || inputs.deleteEnabled || inputs.trackToggleEnabled);
			Play.ClickAt(new Vector2(-4f, 0f));
			Play.ClickAt(new Vector2(-3f, 1f));
			// Build input is still off at this step, so the two clicks add nothing. Four is the
			// count the level starts with, which the cheat test also sees after BuildButton.
			Assert.Equal(4, Links());

			Play.Click("TutorialOkButton");
			Assert.True(inputs.buildEnabled && highlight.isHighlightEnabled && Play.Button("SelectWoodButton").interactable);
			Assert.False(inputs.deleteEnabled || inputs.trackToggleEnabled || Play.Button("SimulateButton").interactable);
			Play.ClickAt(new Vector2(-4f, 0f));
			Play.ClickAt(new Vector2(-3f, 1f));
			// With buildEnabled on, the same two clicks add one link, raising the count from 4 to
			// 5.
			Assert.Equal(5, Links());
			Assert.False(highlight.isHighlightEnabled);
			Assert.True(LayerManager.instance.IsSet("Windows", "TutorialSubtitleWindow"));
			Assert.True(Play.Button("SimulateButton").interactable);
			Assert.False(Play.Button("DriveButton").interactable);
			// The first expedite press moves on to the overlay window and enables DriveButton, but
			// the typewriter keeps running. A second press is needed to complete it.
			Play.Click("ExpediteTextTypeWriterButton");
			Assert.True(LayerManager.instance.IsSet("Windows", "TutorialOverlayWindow") && Play.Button("DriveButton").interactable);
			Assert.False(Play.Button("ExitLevelButton").interactable || Play.Button("UndoButton").interactable);
			Assert.Equal(UITextTypeWriter.State.Running, text.state);
			Play.Click("ExpediteTextTypeWriterButton");
			Assert.Equal(UITextTypeWriter.State.Complete, text.state);
			// The completed text keeps a trailing empty colour tag after the sentence.
			Assert.Equal("Drive the car across when you are ready.<color=#ffffff00></color>", text.GetComponent<TMPro.TextMeshProUGUI>().text);

			Play.Click("TutorialEventButton");
			Assert.Equal(Tutorial.TutorialState.Ended, tutorial.tutorialState);
			Assert.True(LayerManager.instance.IsSet("Windows", ""));
			Assert.True(inputs.deleteEnabled && inputs.trackToggleEnabled);
			Assert.True(Play.Button("ExitLevelButton").interactable && Play.Button("UndoButton").interactable);
			// Ending the tutorial does not mark it finished. Only FinishReached, which wins the
			// level, stores it.
			Assert.False(TutorialProfile.instance.IsTutorialFinished("Level01"));
			LevelStateManager.instance.FinishReached();
			Assert.True(TutorialProfile.instance.IsTutorialFinished("Level01"));

			// Leaving through the main menu and entering again shows that the stored state holds:
			// the tutorial starts Ended and no window is open.
			EngineHost.LoadScene("MainMenu");
			Play.WaitFor("MainMenu", 60);
			Play.Enter("Level01");
			Assert.Equal(Tutorial.TutorialState.Ended, Object.FindObjectOfType<Tutorial>().tutorialState);
			Assert.True(LayerManager.instance.IsSet("Windows", ""));
			Assert.Equal(new[] { "Steam Manager not initialized!" }, errors);
		}

		[Fact]
		public void WithTutorialsSwitchedOffInTheOptionsTheTutorialLevelStartsWithoutIt()
		{
			// The option is set before the level is entered, so the tutorial is already Ended when
			// the level starts and build input is on.
			OptionsProfile.instance.tutorialsEnabled = false;
			Play.Enter("Level01");
			Assert.Equal(Tutorial.TutorialState.Ended, Object.FindObjectOfType<Tutorial>().tutorialState);
			Assert.True(LayerManager.instance.IsSet("Windows", ""));
			Assert.True(Object.FindObjectOfType<TutorialActionNotificator>().buildEnabled);
		}

		[Fact]
		public void TheCheatGuiLoadsTheLevelsStoredBridgesAndBCyclesThemInBuildMode()
		{
			Play.AllowCheatGui();
			Play.Click("CheatGuiButton");
			Play.Enter("Level01");
			EngineHost.RunFrame();
			// The cheat GUI reports that it is not in build mode until BuildButton is clicked.
			Assert.Contains("Not in Build Mode!", EngineHost.GuiTexts);

			Play.Click("BuildButton");
			Assert.Equal(4, Links());
			// Loading the stored "Steel Span" bridge raises the count from 4 to 8. Each B press
			// then switches between the two bridges: 8, 4, 8, 4.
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
