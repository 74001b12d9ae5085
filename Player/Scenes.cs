using TordeRel;
using UnityEngine;

namespace Player
{
	// The build's scenes in their order, each with the code that creates its objects.
	public static class Scenes
	{
		// The debug tools' test scene, loaded only when the Player is started with this name.
		public const string TestScene = "TestScene";

		public static void RegisterAll()
		{
			EngineHost.RegisterScene("StartScene", StartScene);
			EngineHost.RegisterScene("MainMenu", MainMenu);
			EngineHost.RegisterScene("QuickLoadingScene", QuickLoadingScene);
			EngineHost.RegisterScene("Level", Level);
			EngineHost.RegisterScene("AdjustScreen", AdjustScreen);
			EngineHost.RegisterScene(TestScene, DebugObjects.BuildTestScene);
			LevelPrefabs.RegisterBundles();
		}

		// The entry scene: the global services, kept across scene loads, the loader of the main menu, and the ad of the game's start.
		public static void StartScene()
		{
			GameObject root = new GameObject("Services");
			root.SetActive(false);
			Object.DontDestroyOnLoad(root);
			root.AddComponent<PrefabsServicesProvider>().providerItems = Services.CreateProviderItems();
			root.AddComponent<EntryScene>();
			root.AddComponent<MainMenuLoader>().fixedDelay = 0.5f;
			root.SetActive(true);

			// The fullscreen ad asked for at the game's start, also kept across scene loads; when the entry scene loads again, its second copy goes at once.
			GameObject ad = new GameObject("FullScreenAdAtStart");
			ad.SetActive(false);
			Object.DontDestroyOnLoad(ad);
			ad.AddComponent<SingleGameObjectWithName>();
			ad.AddComponent<ShowFullScreenAdAtStart>().location = TordeRel.AdProvider.AdLocation.GameStart;
			ad.SetActive(true);
		}

		public static void MainMenu()
		{
			MainMenuScene.Build();
		}

		public static void QuickLoadingScene()
		{
			new GameObject("QuickLoadingScene").AddComponent<global::QuickLoadingScene>();
		}

		public static void Level()
		{
			LevelScene.Build();
		}

		public static void AdjustScreen()
		{
			MainMenuScene.BuildAdjustScreen();
		}
	}
}
