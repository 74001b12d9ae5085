using UnityEngine;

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

		// Registers the build's scenes and loads the entry scene, or the debug tools' test scene when started with its name.
		public static void Start(string[] args)
		{
			Scenes.RegisterAll();
			if (args.Length == 1 && args[0] == Scenes.TestScene)
				EngineHost.LoadScene(Scenes.TestScene);
			else
				EngineHost.LoadScene(0);
		}
	}
}
