using System;

namespace TordeRel
{
	// Game-side analytics hub: tells the analytic bindings when a level is entered.
	public static class Analytics
	{
		public static event Action<string> OnLevelEntered;
	}
}
