using System.Collections;
using UnityEngine;

namespace TordeRel
{
	// Switches the target frame rate between presets, e.g. Min while the simulation runs. The default is the frame rate
	// of the preset selected in the options, where there is one.
	public class FrameRate : InitializationBehaviour
	{
		public enum FPSConfig
		{
			Default,
			Min
		}

		public int defaultFrameRate = 60;
		public int minFrameRate = 30;

		private FPSOptionsManager fpsOptions;

		protected override IEnumerable AwakeEx()
		{
			return WaitAll(base.AwakeEx(), TryGetService(ref fpsOptions));
		}

		protected override void OnServiceChanged()
		{
			base.OnServiceChanged();
			if (fpsOptions != null && fpsOptions.selectedFPSPreset != null)
				defaultFrameRate = fpsOptions.selectedFPSPreset.value;
		}

		public void AdjustTargetFPS(FPSConfig config)
		{
			Application.targetFrameRate = config == FPSConfig.Min ? minFrameRate : defaultFrameRate;
		}
	}
}
