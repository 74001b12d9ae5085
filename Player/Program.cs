using UnityEngine;

namespace Player
{
	public static class Program
	{
		// Frames a start may run before the host gives up; the game ends itself through Application.Quit.
		public const int MaxFrames = 1000000;

		public static int Main(string[] args)
		{
			Scenes.RegisterAll();
			EngineHost.LoadScene(0);
			EngineHost.RunUntilQuit(MaxFrames);
			return EngineHost.QuitRequested ? 0 : 1;
		}
	}
}
