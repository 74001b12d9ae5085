using UnityEngine;

namespace TordeRel
{
	// Switches the target frame rate between presets, e.g. Min while the simulation runs.
	public class FrameRate : InitializationBehaviour
	{
		public enum FPSConfig
		{
			Default,
			Min
		}

		public int defaultFrameRate = 60;
		public int minFrameRate = 30;

		public void AdjustTargetFPS(FPSConfig config)
		{
			Application.targetFrameRate = config == FPSConfig.Min ? minFrameRate : defaultFrameRate;
		}
	}
}
