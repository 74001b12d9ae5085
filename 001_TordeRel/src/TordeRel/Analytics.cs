using System;

namespace TordeRel
{
	// The event the analytic bindings listen on for a level being entered.
	public static class Analytics
	{
		public static event Action<string> OnLevelEntered;
	}
}
