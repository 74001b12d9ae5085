using UnityEngine;

public static class ScreenDimension
{

	/*
	 * Dot2Centimeter is only used in JointMover! Check needed when to change this, maybe we need a touch version here...
	 */

	const float centimetersPerInch = 2.54f;

	// if the driver/platform does not give us any dpi (WebGL, Windows, ... ) use this value
	const float defaultDPiAssumption_Standalone = 132f;

	const float defaultDPiAssumption_TV = 175f;

	// ipad/iphone app is 132dpi, ipad/iphone is >300dpi
	const float defaultDPiAssumption_TOUCH = 320f;

	// get the dots per centimeter for the current device or the assumption
	public static float GetDotsPerCentimeter() {
		// Only mobile platforms read Screen.dpi; a reported 0 falls back to an assumed value.
		float dpi = 0f;
		switch (TordeRel.PlatformHelper.GetPlatform())
		{
			case TordeRel.PlatformHelper.Platform.Ios:
			case TordeRel.PlatformHelper.Platform.Android:
			case TordeRel.PlatformHelper.Platform.WP8:
				dpi = Screen.dpi;
				break;
		}
		if (dpi == 0f) {
			dpi = GetDefaultDPI();
		}
		// Example: 320 dpi / 2.54 ≈ 126 dots per centimeter.
		return dpi / centimetersPerInch;
	}

	public static float GetScreenWidthInCm() {
		return Screen.width / GetDotsPerCentimeter();
	}

	private static float GetDefaultDPI()
	{
		switch (TordeRel.PlatformHelper.GetPlatform())
		{
			case TordeRel.PlatformHelper.Platform.Android:
			case TordeRel.PlatformHelper.Platform.Ios:
				return ScreenDimension.defaultDPiAssumption_TOUCH;
			
			case TordeRel.PlatformHelper.Platform.Mac:
			case TordeRel.PlatformHelper.Platform.Windows:
			case TordeRel.PlatformHelper.Platform.WebGL:
				// Scales with width: 1920 × 0.06875 = 132 dpi, 1280 gives 88.
				return 0.06875f * (float)Screen.width; //1920x1080 gets a dpi of 132
			
			case TordeRel.PlatformHelper.Platform.TVOS_AppleWatch:
			case TordeRel.PlatformHelper.Platform.TVOS_AppleTV:
				// 1920 × 0.091145836 ≈ 175 dpi.
				return 0.091145836f * (float)Screen.width; //1920x1080 gets 175 DPI
			default:
				return ScreenDimension.defaultDPiAssumption_TOUCH;
		}
	}

}
