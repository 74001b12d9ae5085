using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
	public static class Program
	{
		// Frames a start may run before the host gives up; the game ends itself through Application.Quit.
		public const int MaxFrames = 1000000;

		public static int Main(string[] args)
		{
			Start(args);
			EngineHost.RunUntilQuit(MaxFrames);
			return EngineHost.QuitRequested ? 0 : 1;
		}

		// Registers the build's scenes and loads the entry scene. Started with the test scene's name, the entry scene
		// hands on to the debug tools' test scene in place of the main menu.
		public static void Start(string[] args)
		{
			Scenes.RegisterAll();
			if (args.Length == 1 && args[0] == Scenes.TestScene)
				SceneManager.sceneLoaded += OpenTestScene;
			EngineHost.LoadScene(0);
		}

		static void OpenTestScene(Scene scene, LoadSceneMode mode)
		{
			if (scene.name != "MainMenu")
				return;
			SceneManager.sceneLoaded -= OpenTestScene;
			SceneManager.LoadScene(Scenes.TestScene);
		}
	}
}
