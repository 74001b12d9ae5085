using System.Diagnostics;

namespace TordeRel.Math
{
	public static class SystemTime
	{
		private static readonly Stopwatch sinceLaunch = Stopwatch.StartNew();

		// Wall-clock seconds since the first use, independent of frame rate and time scale.
		public static double timeSinceLaunch
		{
			get
			{
				return sinceLaunch.Elapsed.TotalSeconds;
			}
		}
	}
}
