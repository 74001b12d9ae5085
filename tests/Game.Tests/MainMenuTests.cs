/*
 * Boots the game into the main menu and checks its screens, language, level selection, story
 * screen, options, viewport adjustment and the office scene behind them. It drives them with menu
 * clicks, toggle clicks, keys, pad buttons and axes. The constructor records in loadedScenes the
 * name of every scene loaded after booting. Progress marks targets done, reloads the menu, waits
 * and then clears that list, so assertions on loadedScenes see only the loads a test causes
 * afterwards. AnswerStory holds the story-screen checks shared by several tests, and the remaining
 * helpers find controls and texts by object name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TordeRel;
using TordeRel.Coroutines.CustomCoroutines;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class MainMenuTests : EngineTest
	{
		/// <summary>
		/// Scene names in load order, appended by the sceneLoaded handler the constructor adds.
		/// </summary>
		readonly List<string> loadedScenes = new List<string>();

		public MainMenuTests()
		{
			Play.Boot();
			SceneManager.sceneLoaded += (scene, mode) => loadedScenes.Add(scene.name);
		}

		// Marks targets done, as played levels do, and comes back to the main menu, waiting while the office is built behind the fader.
		void Progress(params string[] done)
		{
			foreach (string name in done)
				TargetProfile.instance.SetTargetDone(Play.Target(name), SerializedLevel.Mode.NORMAL);
			EngineHost.LoadScene("MainMenu");
			EngineHost.RunFrames(150);
			// Cleared so that the menu's own reload is not counted in the scene lists the tests
			// check.
			loadedScenes.Clear();
		}

		static Selectable Control(string name)
		{
			// Searches inactive children too, so a hidden control can still be found and checked.
			return Play.MenuObject(name).GetComponentInChildren<Selectable>(true);
		}

		static string Shown(string name)
		{
			// Single fails unless the object holds exactly one text.
			return Play.MenuObject(name).GetComponentsInChildren<TMPro.TextMeshProUGUI>().Single().text;
		}

		static void Press(Selectable toggle)
		{
			((Toggle)toggle).OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { button = UnityEngine.EventSystems.PointerEventData.InputButton.Left });
			EngineHost.RunFrames(2);
		}

		static Animator Office()
		{
			return Play.MenuObject("Office").GetComponent<Animator>();
		}

		[Fact]
		public void TheBootEndsInTheMainMenuWithTheStartScreenShown()
		{
			Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
			Assert.Equal(SyncState.Done, UnityEngine.Object.FindObjectOfType<PrefabsServicesProvider>().SyncState);
			Assert.Equal(SceneState.State.MainMenu, UnityEngine.Object.FindObjectOfType<SceneState>().state);
			Assert.Equal(LoadingManager.LoadingState.Loaded, UnityEngine.Object.FindObjectOfType<LoadingManager>().State);
			Assert.True(LayerManager.instance.IsSet("Screens", "Start"));
			Assert.True(Play.MenuObject("StartContent").activeInHierarchy);
			Assert.False(Play.MenuObject("OptionsContent").activeInHierarchy);
			// The only error logged during boot is the Steam manager message.
			Assert.Equal(new[] { "Steam Manager not initialized!" }, errors);
		}

		[Fact]
		public void LayerAndHierarchyButtonsOpenScreensAndTheBackButtonsReturn()
		{
			Play.ClickMenu("OptionsButton");
			Assert.True(LayerManager.instance.IsSet("Screens", "Options"));
			// Opening Options pushes Start onto the Screens stack; Back pops it again, leaving the
			// stack empty.
			Assert.Equal("Start", LayerManager.instance.TopOfStack("Screens"));
			Assert.True(Play.MenuObject("OptionsContent").activeInHierarchy);
			Assert.False(Play.MenuObject("StartContent").activeInHierarchy);

			Play.ClickMenu("GraphicsButton");
			Assert.True(Play.MenuObject("GraphicsContent").activeInHierarchy);
			Play.ClickMenu("GraphicsBackButton");
			Assert.False(Play.MenuObject("GraphicsContent").activeInHierarchy);

			Play.ClickMenu("BackButton");
			Assert.True(LayerManager.instance.IsSet("Screens", "Start"));
			Assert.False(LayerManager.instance.HasSomethingOnStack("Screens"));
			Assert.True(Play.MenuObject("StartContent").activeInHierarchy);
			Assert.False(Play.MenuObject("OptionsContent").activeInHierarchy);
		}

		[Fact]
		public void TheExitButtonQuitsAndWritesTheProfile()
		{
			string profile = System.IO.Path.Combine(dataPath, ProfileStorage.serializedProfileFilename);
			// The profile file is deleted first, so its presence afterwards shows the quit wrote
			// it.
			File.Delete(profile);

			Play.ClickMenu("ExitGameButton");
			Assert.True(EngineHost.QuitRequested);
			EngineHost.RunUntilQuit(1);

			Assert.True(File.Exists(profile));
			Assert.Equal(new[] { "Steam Manager not initialized!" }, errors);
		}

		[Fact]
		public void TheStartLanguageIsTheProfilesElseTheSystemsAndTextsShowTheTable()
		{
			ConfigurableLocalizer localizer = UnityEngine.Object.FindObjectOfType<ConfigurableLocalizer>();
			Assert.Equal("English", localizer.currentLanguage);
			Assert.Equal("Continue", Shown("ContinueButton"));
			LocalizedText label = Play.MenuObject("ContinueButton").GetComponentInChildren<LocalizedText>();
			// An unknown key is shown as ERR: followed by the key and logs an unknown-textID
			// error; the key is put back afterwards so the button shows normal text again.
			label.SetNewKey("LC_MENU_MISSING");
			Assert.Equal("ERR:LC_MENU_MISSING", Shown("ContinueButton"));
			label.SetNewKey("LC_MENU_CONTINUE");

			LanguageSelector selector = UnityEngine.Object.FindObjectOfType<LanguageSelector>();
			OptionsProfile.instance.selectedLanguage = "German";
			selector.SetLanguage();
			Assert.Equal("German", localizer.currentLanguage);
			Assert.Equal("Weiter", Shown("ContinueButton"));

			OptionsProfile.instance.selectedLanguage = "auto";
			selector.SetLanguage();
			// With the language set to auto, the localizer follows the system: German when the
			// system language is German, otherwise English.
			Assert.Equal(Application.systemLanguage == SystemLanguage.German ? "German" : "English", localizer.currentLanguage);
			Assert.Equal(new[] { "Steam Manager not initialized!", "Unknown textID: 'LC_MENU_MISSING'" }, errors);
		}

		[Fact]
		public void TheLevelSelectionButtonOpensTheLevelSelection()
		{
			Play.ClickMenu("LevelSelectionButton");
			Assert.True(LayerManager.instance.IsSet("Screens", "LevelSelection"));
			Assert.True(Play.MenuObject("LevelSelectionContent").activeInHierarchy);
			Assert.False(Play.MenuObject("StartContent").activeInHierarchy);
		}

		[Fact]
		public void PackageArrowsBrowseThePackagesUpToTheLastUnlockedOne()
		{
			Func<string> header = () => Play.MenuObject("Headers").GetComponentsInChildren<TMPro.TextMeshProUGUI>().Single().text;
			Play.ClickMenu("LevelSelectionButton");
			Assert.Equal("Chapter 1", header());
			// With only the first package open, neither arrow is shown.
			Assert.False(Play.MenuObject("PrevPackageButton").activeInHierarchy);
			Assert.False(Play.MenuObject("NextPackageButton").activeInHierarchy);

			// Finishing Level01, Level02 and Story01 unlocks the second package.
			Progress("Level01", "Level02", "Story01");
			Play.ClickMenu("LevelSelectionButton");
			Assert.True(Control("NextPackageButton").interactable);
			Play.ClickMenu("NextPackageButton");
			Assert.Equal("LC_PACKAGE_2", LevelPackages.instance.SelectedLevelPackage.name);
			Assert.Equal("Chapter 2", header());
			// Chapter 2 is the last unlocked package, so its next arrow is hidden.
			Assert.False(Play.MenuObject("NextPackageButton").activeInHierarchy);
			Play.ClickMenu("PrevPackageButton");
			Assert.Equal("Chapter 1", header());
		}

		[Fact]
		public void LevelTogglesSelectUnlockedLevelsOnly()
		{
			Play.ClickMenu("LevelSelectionButton");
			Selectable first = Control("Level01"), second = Control("Level02");
			Assert.True(first.interactable);
			Assert.False(second.interactable);
			// Level02 is still locked, so clicking its toggle selects no target.
			Press(second);
			Assert.Null(TargetManager.instance.SelectedTarget);
			Press(first);
			Assert.Equal("Level01", TargetManager.instance.SelectedTarget.name);
		}

		[Fact]
		public void TheLevelSelectionShowsTheLockOfLockedLevelsAndTheMarkOfDoneOnes()
		{
			// Looks up each marker as Marker/MarkerContent below the level's object, for example
			// Lock/LockContent.
			Func<string, string, bool> shown = (level, marker) => Play.MenuObject(level).transform.Find(marker + "/" + marker + "Content").gameObject.activeInHierarchy;
			Play.ClickMenu("LevelSelectionButton");
			Assert.False(shown("Level01", "Lock"));
			Assert.True(shown("Level02", "Lock"));
			Assert.False(shown("Level01", "DoneMark"));

			Progress("Level01");
			Play.ClickMenu("LevelSelectionButton");
			Assert.True(shown("Level01", "DoneMark"));
			Assert.False(shown("Level02", "Lock"));
			Assert.False(shown("Level02", "DoneMark"));
			// After coming back, the done Level01 is shown as the selected level.
			Assert.True(shown("Level01", "SelectedFrame"));
			Assert.Equal(new[] { "Steam Manager not initialized!" }, errors);
		}

		void EnterLevel01()
		{
			// Selects Level01 by its toggle and enters it, then waits for the Level scene with a
			// limit of 120.
			Play.ClickMenu("LevelSelectionButton");
			Press(Control("Level01"));
			Play.ClickMenu("EnterLevelButton");
			Play.WaitFor("Level", 120);
		}

		[Fact]
		public void TheEnterButtonEntersTheSelectedUnlockedLevelAndRefusesALockedOne()
		{
			EnterLevel01();
			// Only the quick loading scene and then the level are loaded.
			Assert.Equal(new[] { "QuickLoadingScene", "Level" }, loadedScenes);
			Assert.Equal("Level01", UnityEngine.Object.FindObjectOfType<SelectedLevelBinding>().Data.name);
			Assert.Equal(LS.Intro, LevelStateManager.instance.state);

			Progress();
			Play.ClickMenu("LevelSelectionButton");
			// Selecting Level02 directly gets round its locked toggle, so the enter button itself
			// must refuse it without loading anything.
			TargetManager.instance.SetSelectedTarget(Play.Target("Level02"));
			Play.ClickMenu("EnterLevelButton");
			EngineHost.RunFrames(60);
			Assert.Empty(loadedScenes);
			Assert.Equal("Level is not Unlocked!", errors.Last());
		}

		[Fact]
		public void TheExitButtonLeavesTheLevelForTheMenuWithTheAutosaveWritten()
		{
			EnterLevel01();
			string profile = System.IO.Path.Combine(dataPath, ProfileStorage.serializedProfileFilename);
			// Deleting the profile and clearing the list after entering makes only the exit's file
			// writes and scene loads count.
			File.Delete(profile);
			loadedScenes.Clear();
			// The exit button is checked only after building starts, when it is shown.
			Play.Button("BuildButton").onClick.Invoke();
			EngineHost.RunFrames(2);
			Assert.True(Play.Button("ExitLevelButton").isActiveAndEnabled);
			Play.Button("ExitLevelButton").onClick.Invoke();
			EngineHost.RunFrames(120);

			Assert.Equal(new[] { "QuickLoadingScene", "MainMenu" }, loadedScenes);
			// Leaving the level stores the bridge as Level01's savegame.
			Assert.True(Play.Level("Level01").HasBridgeSavegame());
			Assert.True(File.Exists(profile));
			Assert.Equal(new[] { "Steam Manager not initialized!" }, errors);
		}

		[Fact]
		public void ContinueEntersTheLastUnlockedLevel()
		{
			Progress("Level01");
			Play.ClickMenu("ContinueButton");
			// With Level01 done, Continue selects Level02, the last unlocked level.
			Assert.Equal("Level02", TargetManager.instance.SelectedTarget.name);
			EngineHost.RunFrames(60);
			// Only the first two scene loads are compared.
			Assert.Equal(new[] { "QuickLoadingScene", "Level" }, loadedScenes.Take(2));
		}

		// Reads the story screen's dialog and answers it, with its button unless given otherwise, which ends the story.
		void AnswerStory(Action answer = null)
		{
			Assert.True(LayerManager.instance.IsSet("Screens", "Story"));
			EngineHost.RunFrames(10);
			Assert.True(Office().GetCurrentAnimatorStateInfo(0).IsName("Story01"));
			Assert.Equal("The first bridges are built. The office wants more.", Shown("StoryText"));
			Assert.Equal("On to the next chapter", Shown("StoryAnswerButton0"));
			Assert.Equal("MonitorStory", Play.MenuObject("Monitor").GetComponent<Renderer>().sharedMaterial.name);

			(answer ?? (() => Play.ClickMenu("StoryAnswerButton0")))();
			Assert.False(Office().GetCurrentAnimatorStateInfo(0).IsName("Story01"));
			EngineHost.RunFrames(10);
			// The story target counts as done in normal mode only after ten more frames.
			Assert.True(Play.Target("Story01").IsTargetDone(SerializedLevel.Mode.NORMAL));
		}

		[Fact]
		public void AStoryAnsweredWithItsButtonIsDoneAndTheLevelSelectionFollows()
		{
			// With Level01 and Level02 done, opening the level selection first shows Story01.
			Progress("Level01", "Level02");
			Play.ClickMenu("LevelSelectionButton");
			AnswerStory();
			Assert.True(LayerManager.instance.IsSet("Screens", "LevelSelection"));
			// Answering the story makes Level03 the last unlocked target.
			Assert.Equal("Level03", LevelPackages.instance.lastUnlockedTarget.name);
	Assert.Equal(new[] { "Steam Manager not initialized!" }, errors);
		}

		[Fact]
		public void AStoryContinuedToAndAnsweredLoadsTheNextLevel()
		{
			Progress("Level01", "Level02");
			// Continue leads to the same story, and answering it loads Level03.
			Play.ClickMenu("ContinueButton");
			AnswerStory();
			Play.WaitFor("Level");
			Assert.Equal(new[] { "QuickLoadingScene", "Level" }, loadedScenes);
			Assert.Equal("Level03", TargetManager.instance.SelectedTarget.name);
		}

		// Level02, entered by Continue, is won with its vehicle placed through the checkpoints, then retried and left by Exit.
		[Fact]
		public void AWonLevelLeftByExitOpensTheStoryWhoseAnswerLoadsTheNextLevel()
		{
			Progress("Level01");
			Play.ClickMenu("ContinueButton");
			Play.WaitFor("Level", 120);
			Play.Click("BuildButton", true);
			Play.Click("DriveButton", true);
			// Half a simulated second into the run, the single spawned vehicle is taken.
			SimulationTests.RunUntil(0.5f);
			Vehicle vehicle = Assert.Single(SimulationTests.Spawned());
			// Ordering by isFinal puts false before true, so the vehicle reaches every other
			// checkpoint before the final one.
			foreach (Checkpoint checkpoint in UnityEngine.Object.FindObjectsOfType<Checkpoint>().OrderBy(c => c.isFinal))
				SimulationTests.Place(vehicle, checkpoint.transform.position);
			Assert.Equal(LS.Win, LevelStateManager.instance.state);
			// Retrying after the win and then exiting leads back to the menu.
			Play.Click("RetryButton", true);
			Play.Click("ExitLevelButton", true);
			Play.WaitFor("MainMenu");
			loadedScenes.Clear();
			// Allows up to 300 frames for the story screen to open once the menu is loaded.
			for (int i = 0; i < 300 && !LayerManager.instance.IsSet("Screens", "Story"); i++)
				EngineHost.RunFrame();

			AnswerStory();
			Play.WaitFor("Level");
			Assert.Equal(new[] { "QuickLoadingScene", "Level" }, loadedScenes);
			Assert.Equal("Level03", TargetManager.instance.SelectedTarget.name);
		}

		// Holds a key or pad button down for a frame and lets it go.
		static void Press(Action<bool> button)
		{
			// Two frames down and two frames up, so the game sees one press and one release.
			button(true);
			EngineHost.RunFrames(2);
			button(false);
			EngineHost.RunFrames(2);
		}

		[Fact]
		public void ThePadsAAnswersTheStory()
		{
			Progress("Level01", "Level02");
			Play.ClickMenu("ContinueButton");
			// JoystickButton0 answers the story in place of the answer button.
			AnswerStory(() => Press(down => Input.SetKey(KeyCode.JoystickButton0, down)));
			Play.WaitFor("Level");
			Assert.Equal("Level03", TargetManager.instance.SelectedTarget.name);
		}

		[Fact]
		public void TheBackButtonCancelAndThePadsBReturnFromTheLevelSelectionToTheStart()
		{
			// Makes the same round trip from Start with the back button, the Cancel input and
			// JoystickButton1, in turn.
			foreach (Action back in new Action[] { () => Play.ClickMenu("LevelSelectionBackButton"), () => Press(down => Input.SetButton("Cancel", down)), () => Press(down => Input.SetKey(KeyCode.JoystickButton1, down)) })
			{
				Play.ClickMenu("LevelSelectionButton");
				Assert.True(LayerManager.instance.IsSet("Screens", "LevelSelection"));
				back();
				Assert.True(LayerManager.instance.IsSet("Screens", "Start"));
				Assert.False(LayerManager.instance.HasSomethingOnStack("Screens"));
				Assert.True(Play.MenuObject("StartContent").activeInHierarchy);
			}
		}

		[Fact]
		public void ThePadWalksTheOptionsListAndItsACyclesTheSelectedDropdown()
		{
			Play.ClickMenu("OptionsButton");
			EngineHost.RunFrames(5);
			TMPro.TMP_Dropdown frameRate = UnityEngine.Object.FindObjectOfType<FPSOptionEntry>().selectable;
			int value = frameRate.value;
			// Taking up the pad selects the list's first entry; down moves on to the frame rate.
			Press(down => Input.SetAxis("DPadY", down ? -1f : 0f));
			Press(down => Input.SetKey(KeyCode.JoystickButton0, down));
			// The modulo covers wrapping from the last option to the first: with 4 options and
			// value 3, the expected value is 0.
			Assert.Equal((value + 1) % frameRate.options.Count, frameRate.value);
			// Changing the option shows the apply button.
			Assert.True(Play.MenuObject("ApplyButton").activeInHierarchy);
		}

		[Fact]
		public void TheAdjustedViewportIsSavedAndAppliedToTheMenuCameras()
		{
			Play.ClickMenu("OptionsButton");
			Play.ClickMenu("AdjustScreenButton");
			EngineHost.RunFrames(30);
			Assert.Equal("AdjustScreen", SceneManager.GetActiveScene().name);
			// SecHorizontal held at -1 for five frames leaves the viewport 0.8 wide and shifted
			// off the left edge.
			Input.SetAxis("SecHorizontal", -1f);
			EngineHost.RunFrames(5);
			Input.SetAxis("SecHorizontal", 0f);
			Input.SetButton("Submit", true);
			EngineHost.RunFrames(2);
			Input.SetButton("Submit", false);
			// Submit stores the rectangle in PlayerPrefs under four keys, and the game returns to
			// the menu.
			EngineHost.RunFrames(60);

			Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
			Rect saved = new Rect(PlayerPrefs.GetFloat("BC_VIEWPORT_SETTINGS_X"), PlayerPrefs.GetFloat("BC_VIEWPORT_SETTINGS_Y"), PlayerPrefs.GetFloat("BC_VIEWPORT_SETTINGS_W"), PlayerPrefs.GetFloat("BC_VIEWPORT_SETTINGS_H"));
			Assert.Equal(0.8f, saved.width, 3);
			Assert.True(saved.x > 0f);
			// The menu camera's rect must equal the saved rectangle exactly.
			Assert.Equal(saved, Play.MenuObject("Main Camera").GetComponent<Camera>().rect);
		}

		[Fact]
		public void MoreGamesOpensThePublishersStorePage()
		{
			Play.ClickMenu("MoreGamesButton");
			// Exactly one URL is opened, a store search filtered by publisher.
			Assert.StartsWith("http://store.steampowered.com/search/?publisher=", Assert.Single(EngineHost.OpenedUrls));
		}

		[Fact]
		public void TheOfficeIsBuiltBehindTheFaderAndTheScreensSetItsBackgroundScene()
		{
			// Right after booting, the office fader is still fading.
			Assert.True(LayerManager.instance.IsSet("OfficeFader", "Fading"));
			Transform plant = Play.MenuObject("Plant-Left-1").transform;
			// The plant stays at the origin until the building moves it; the loop waits up to 60
			// frames for that.
			for (int i = 0; i < 60 && plant.position == Vector3.zero; i++)
				EngineHost.RunFrame();
			Assert.NotEqual(Vector3.zero, plant.position);
			EngineHost.RunFrames(60);
			// Sixty frames later the plant is back at the origin and every assembler reports it is
			// done.
			Assert.Equal(Vector3.zero, plant.position);
			Assert.True(Office().GetCurrentAnimatorStateInfo(0).IsName("Scene00"));
			Assert.All(UnityEngine.Object.FindObjectsOfType<OfficeAssembler>(), assembler => Assert.True(assembler.isAssembled));
			Assert.True(Play.MenuObject("DeskModel").GetComponent<Renderer>().enabled);
			Assert.Equal("MonitorDefault", Play.MenuObject("Monitor").GetComponent<Renderer>().sharedMaterial.name);
			Play.ClickMenu("LevelSelectionButton");
			EngineHost.RunFrames(30);
			// Opening the level selection switches the office animation to Scene02 with Loop set
			// to 1.
			Assert.True(Office().GetCurrentAnimatorStateInfo(0).IsName("Scene02"));
			Assert.Equal(1, Office().GetInteger("Loop"));
		}

		// A screen change while the office is still being built stops the building; the screen changes after it keep the office shown.
		[Fact]
		public void AfterTheOfficesBuildingIsCutShortLaterScreenChangesKeepTheOfficeShown()
		{
			Transform plant = Play.MenuObject("Plant-Left-1").transform;
			for (int i = 0; i < 60 && plant.position == Vector3.zero; i++)
				EngineHost.RunFrame();
			// The level selection opens as soon as the plant moves, cutting the building short.
			Play.ClickMenu("LevelSelectionButton");
			EngineHost.RunFrames(60);
			Assert.True(Office().GetCurrentAnimatorStateInfo(0).IsName("Scene02"));
			Renderer desk = Play.MenuObject("DeskModel").GetComponent<Renderer>();
			Play.ClickMenu("LevelSelectionBackButton");
			// The desk renderer must stay enabled in each of the 30 frames after going back, not
			// only once the frames have run.
			for (int i = 0; i < 30; i++)
			{
				Assert.True(desk.enabled);
				EngineHost.RunFrame();
			}
			Assert.True(Office().GetCurrentAnimatorStateInfo(0).IsName("Scene00"));
		}
	}
}
