using System;

namespace TordeRel.UnlockCode
{
	// Settings of the unlock-code system, set once at start from the entry scene, and the event
	// raised when a code unlocks every level up to a given one.
	public static class ServiceCodeHandling
	{
		public static string productLine;
		public static int appID;
		public static int codeVersion;
		public static int codeVersionSecret;
		public static int appVersionMajor;
		public static int appVersionMinor;

		// Carries the package and the number of levels to unlock.
		public static event Action<int, int> AllLevelsUpToGivenLevelUnlocked;
	}
}
