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
		public MainMenuTests()
		{
			Player.Scenes.RegisterAll();
			EngineHost.LoadScene(0);
			for (int i = 0; i < 300 && SceneManager.GetActiveScene().name != "MainMenu"; i++)
				EngineHost.RunFrame();
			EngineHost.RunFrames(60);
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
			Assert.Equal(LoadingManager.LoadingState.Ready, UnityEngine.Object.FindObjectOfType<LoadingManager>().State);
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
	}
}
