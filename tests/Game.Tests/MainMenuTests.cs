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
		readonly List<string> loadedScenes = new List<string>();

		public MainMenuTests()
		{
			Player.Scenes.RegisterAll();
			EngineHost.LoadScene(0);
			for (int i = 0; i < 300 && SceneManager.GetActiveScene().name != "MainMenu"; i++)
				EngineHost.RunFrame();
			EngineHost.RunFrames(60);
			SceneManager.sceneLoaded += (scene, mode) => loadedScenes.Add(scene.name);
		}

		// Marks targets done, as played levels do, and comes back to the main menu.
		void Progress(params string[] done)
		{
			foreach (string name in done)
				TargetProfile.instance.SetTargetDone(Target(name), SerializedLevel.Mode.NORMAL);
			EngineHost.LoadScene("MainMenu");
			EngineHost.RunFrames(90);
			loadedScenes.Clear();
		}

		static TargetInfo Target(string name)
		{
			return LevelPackages.instance.levelPackages.SelectMany(p => p.targets).Single(t => t.name == name);
		}

		static Selectable Control(string name)
		{
			return Find(name).GetComponentInChildren<Selectable>(true);
		}

		static string Shown(string name)
		{
			return Find(name).GetComponentsInChildren<TMPro.TextMeshProUGUI>().Single().text;
		}

		static void Press(Selectable toggle)
		{
			((Toggle)toggle).OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { button = UnityEngine.EventSystems.PointerEventData.InputButton.Left });
			EngineHost.RunFrames(2);
		}

		static Animator Office()
		{
			return Find("Office").GetComponent<Animator>();
		}

		static GameObject Find(string name)
		{
			return LayerManager.instance.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).Single(g => g.name == name);
		}

		static void Click(string name)
		{
			Button button = Find(name).GetComponent<Button>();
			Assert.True(button.isActiveAndEnabled);
			button.onClick.Invoke();
			EngineHost.RunFrames(2);
		}

		[Fact]
		public void TheBootEndsInTheMainMenuWithTheStartScreenShown()
		{
			Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
			Assert.Equal(SyncState.Done, UnityEngine.Object.FindObjectOfType<PrefabsServicesProvider>().SyncState);
			Assert.Equal(SceneState.State.MainMenu, UnityEngine.Object.FindObjectOfType<SceneState>().state);
			Assert.Equal(LoadingManager.LoadingState.Loaded, UnityEngine.Object.FindObjectOfType<LoadingManager>().State);
			Assert.True(LayerManager.instance.IsSet("Screens", "Start"));
			Assert.True(Find("StartContent").activeInHierarchy);
			Assert.False(Find("OptionsContent").activeInHierarchy);
			Assert.Equal(new[] { "Steam Manager not initialized!" }, errors);
		}

		[Fact]
		public void LayerAndHierarchyButtonsOpenScreensAndTheBackButtonsReturn()
		{
			Click("OptionsButton");
			Assert.True(LayerManager.instance.IsSet("Screens", "Options"));
			Assert.Equal("Start", LayerManager.instance.TopOfStack("Screens"));
			Assert.True(Find("OptionsContent").activeInHierarchy);
			Assert.False(Find("StartContent").activeInHierarchy);

			Click("GraphicsButton");
			Assert.True(Find("GraphicsContent").activeInHierarchy);
			Click("GraphicsBackButton");
			Assert.False(Find("GraphicsContent").activeInHierarchy);

			Click("BackButton");
			Assert.True(LayerManager.instance.IsSet("Screens", "Start"));
			Assert.False(LayerManager.instance.HasSomethingOnStack("Screens"));
			Assert.True(Find("StartContent").activeInHierarchy);
			Assert.False(Find("OptionsContent").activeInHierarchy);
		}

		[Fact]
		public void TheExitButtonQuitsAndWritesTheProfile()
		{
			string profile = System.IO.Path.Combine(dataPath, ProfileStorage.serializedProfileFilename);
			File.Delete(profile);

			Click("ExitGameButton");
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
			LocalizedText label = Find("ContinueButton").GetComponentInChildren<LocalizedText>();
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
			Assert.Equal(Application.systemLanguage == SystemLanguage.German ? "German" : "English", localizer.currentLanguage);
			Assert.Equal(new[] { "Steam Manager not initialized!", "Unknown textID: 'LC_MENU_MISSING'" }, errors);
		}

		[Fact]
		public void TheLevelSelectionButtonOpensTheLevelSelection()
		{
			Click("LevelSelectionButton");
			Assert.True(LayerManager.instance.IsSet("Screens", "LevelSelection"));
			Assert.True(Find("LevelSelectionContent").activeInHierarchy);
			Assert.False(Find("StartContent").activeInHierarchy);
		}

		[Fact]
		public void PackageArrowsBrowseThePackagesUpToTheLastUnlockedOne()
		{
			Func<string> header = () => Find("Headers").GetComponentsInChildren<TMPro.TextMeshProUGUI>().Single().text;
			Click("LevelSelectionButton");
			Assert.Equal("Chapter 1", header());
			Assert.False(Control("PrevPackageButton").interactable);
			Assert.False(Control("NextPackageButton").interactable);

			Progress("Level01", "Level02", "Story01");
			Click("LevelSelectionButton");
			Assert.True(Control("NextPackageButton").interactable);
			Click("NextPackageButton");
			Assert.Equal("LC_PACKAGE_2", LevelPackages.instance.SelectedLevelPackage.name);
			Assert.Equal("Chapter 2", header());
			Assert.False(Control("NextPackageButton").interactable);
			Click("PrevPackageButton");
			Assert.Equal("Chapter 1", header());
		}

		[Fact]
		public void LevelTogglesSelectUnlockedLevelsOnly()
		{
			Click("LevelSelectionButton");
			Selectable first = Control("Level01"), second = Control("Level02");
			Assert.True(first.interactable);
			Assert.False(second.interactable);
			Press(second);
			Assert.Null(TargetManager.instance.SelectedTarget);
			Press(first);
			Assert.Equal("Level01", TargetManager.instance.SelectedTarget.name);
		}

		void EnterLevel01()
		{
			Click("LevelSelectionButton");
			Press(Control("Level01"));
			Click("EnterLevelButton");
			for (int i = 0; i < 600 && SceneManager.GetActiveScene().name != "Level"; i++)
				EngineHost.RunFrame();
			EngineHost.RunFrames(120);
		}

		[Fact]
		public void TheEnterButtonEntersTheSelectedUnlockedLevelAndRefusesALockedOne()
		{
			EnterLevel01();
			Assert.Equal(new[] { "QuickLoadingScene", "Level" }, loadedScenes);
			Assert.Equal("Level01", UnityEngine.Object.FindObjectOfType<SelectedLevelBinding>().Data.name);
			Assert.Equal(LS.Intro, LevelStateManager.instance.state);

			Progress();
			Click("LevelSelectionButton");
			TargetManager.instance.SetSelectedTarget(Target("Level02"));
			Click("EnterLevelButton");
			EngineHost.RunFrames(60);
			Assert.Empty(loadedScenes);
			Assert.Equal("Level is not Unlocked!", errors.Last());
		}

		[Fact]
		public void TheExitButtonLeavesTheLevelForTheMenuWithTheAutosaveWritten()
		{
			EnterLevel01();
			string profile = System.IO.Path.Combine(dataPath, ProfileStorage.serializedProfileFilename);
			File.Delete(profile);
			loadedScenes.Clear();
			Func<string, Button> button = name => Resources.FindObjectsOfTypeAll<Button>().Single(b => b.name == name);
			button("BuildButton").onClick.Invoke();
			EngineHost.RunFrames(2);
			Assert.True(button("ExitLevelButton").isActiveAndEnabled);
			button("ExitLevelButton").onClick.Invoke();
			EngineHost.RunFrames(120);

			Assert.Equal(new[] { "QuickLoadingScene", "MainMenu" }, loadedScenes);
			Assert.True(((LevelTargetInfo)Target("Level01")).HasBridgeSavegame());
			Assert.True(File.Exists(profile));
			Assert.Equal(new[] { "Steam Manager not initialized!" }, errors);
		}

		[Fact]
		public void ContinueEntersTheLastUnlockedLevel()
		{
			Progress("Level01");
			Click("ContinueButton");
			Assert.Equal("Level02", TargetManager.instance.SelectedTarget.name);
			EngineHost.RunFrames(60);
			Assert.Equal(new[] { "QuickLoadingScene", "Level" }, loadedScenes.Take(2));
		}

		[Fact]
		public void AStoryPlaysItsDialogAndAtItsEndIsDoneAndTheLevelSelectionFollows()
		{
			Progress("Level01", "Level02");
			Click("LevelSelectionButton");
			Assert.True(LayerManager.instance.IsSet("Screens", "Story"));
			EngineHost.RunFrames(10);
			Assert.True(Office().GetCurrentAnimatorStateInfo(0).IsName("Story01"));
			StoryDialog dialog = UnityEngine.Object.FindObjectOfType<StoryDialogRootBinding>().Data;
			Assert.True(dialog.active);
			Assert.Equal("LC_STORY_01_TEXT", dialog.lokaString);

			dialog.Answer(0);
			EngineHost.RunFrames(10);
			Assert.True(Target("Story01").IsTargetDone(SerializedLevel.Mode.NORMAL));
			Assert.True(LayerManager.instance.IsSet("Screens", "LevelSelection"));
			Assert.Equal("Level03", LevelPackages.instance.lastUnlockedTarget.name);
		}

		[Fact]
		public void TheAdjustedViewportIsSavedAndAppliedToTheMenuCameras()
		{
			Click("OptionsButton");
			Click("AdjustScreenButton");
			EngineHost.RunFrames(30);
			Assert.Equal("AdjustScreen", SceneManager.GetActiveScene().name);
			Input.SetAxis("SecHorizontal", -1f);
			EngineHost.RunFrames(5);
			Input.SetAxis("SecHorizontal", 0f);
			Input.SetButton("Submit", true);
			EngineHost.RunFrames(2);
			Input.SetButton("Submit", false);
			EngineHost.RunFrames(60);

			Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
			Rect saved = new Rect(PlayerPrefs.GetFloat("BC_VIEWPORT_SETTINGS_X"), PlayerPrefs.GetFloat("BC_VIEWPORT_SETTINGS_Y"), PlayerPrefs.GetFloat("BC_VIEWPORT_SETTINGS_W"), PlayerPrefs.GetFloat("BC_VIEWPORT_SETTINGS_H"));
			Assert.Equal(0.8f, saved.width, 3);
			Assert.True(saved.x > 0f);
			Assert.Equal(saved, Find("Main Camera").GetComponent<Camera>().rect);
		}

		[Fact]
		public void MoreGamesOpensThePublishersStorePage()
		{
			Click("MoreGamesButton");
			Assert.StartsWith("http://store.steampowered.com/search/?publisher=", Assert.Single(EngineHost.OpenedUrls));
		}

		[Fact]
		public void TheScreensSetTheOfficeBackgroundScene()
		{
			EngineHost.RunFrames(30);
			Assert.True(Office().GetCurrentAnimatorStateInfo(0).IsName("Scene00"));
			Click("LevelSelectionButton");
			EngineHost.RunFrames(30);
			Assert.True(Office().GetCurrentAnimatorStateInfo(0).IsName("Scene02"));
			Assert.Equal(1, Office().GetInteger("Loop"));
		}
	}
}
