/*
 * Computes one scale factor for UI text and one for other UI visuals, on awake and whenever
 * UpdateScale is called. A manual override wins. Otherwise some platforms get fixed presets, and
 * the rest interpolate by physical screen width between the small-device and large-device scales.
 * Both factors are then capped toward the 4:3 limits as the aspect ratio nears 4:3, and SetChanged
 * lets dependents reread GetScale.
 */
using System.Collections;
using TordeRel;
using UnityEngine;

public class DetectScreenBasedUIScale : InitializationBehaviour
{
	public bool useManualScale = false;

	public float manualScaleText = 1.0f;
	public float manualScaleVisual = 1.0f;

	public float scaleStandaloneText = 1.0f;
	public float scaleStandaloneVisuals = 1.0f;

	public float scaleTVConsolesText = 1.5f;
	public float scaleTVConsolesVisual = 1.5f;

	/// <summary>
	/// Fallback screen widths, used when the real width could not be measured.
	/// </summary>
	const float defaultMobileCM = 11.0f;
	const float iPhoneXCM = 13.5f;
	const float defaultSwitchHandheldCM = 13.7f;
	const float defaultVitaCM = 18.36f;
	const float defaultWebGLCM = 30.0f;

	public float largeDeviceCM = 20.0f;
	public float smallDeviceCM = 10.0f;

	public float largeDeviceScaleText = 1.0f;
	public float largeDeviceScaleVisual = 1.0f;

	/// <summary>
	/// Widths at or below smallDeviceCM get these scales, widths at or above largeDeviceCM get the
	/// large ones, and widths in between blend linearly.
	/// </summary>
	public float smallDeviceScaleText = 2.0f;
	public float smallDeviceScaleVisual = 2.0f;

	public float maxTextScaleFor_4_3 = 1.39f;
	public float maxVisualScaleFor_4_3 = 1.26f;

	[HideInInspector]
	public float ScaleFactorText { get; private set; }
	public float ScaleFactorVisual { get; private set; }

	public enum Mode
	{
		TextElements,
		VisualElements
	}

	public float GetScale(Mode mode)
	{
		if (mode == Mode.TextElements)
		{
			return ScaleFactorText;
		}
		else
		{
			return ScaleFactorVisual;
		}
	}

	protected override IEnumerable AwakeEx()
	{
		yield return base.AwakeEx();

		UpdateScale();
	}

	/// <summary>
	/// forceTVMode only matters on Switch, where it picks the TV console presets instead of
	/// handheld sizing.
	/// </summary>
	public void UpdateScale(bool forceTVMode = false)
	{
		if (useManualScale)
		{
			ScaleFactorText = manualScaleText;
			ScaleFactorVisual = manualScaleVisual;

			return;
		}

		// Zero means no platform preset was chosen; the check after the switch uses it to select
		// width-based scaling.
		ScaleFactorText = 0;
		ScaleFactorVisual = 0;

		var sizeCM = 0.0f;
		// A dpi outside 25 to 1000, or running in the editor, is treated as an unknown width of 0
		// cm.
		if (Screen.dpi < 25.0f || Screen.dpi > 1000.0f || Application.isEditor)
		{
			sizeCM = 0.0f;
		}
		else
		{
			sizeCM = ScreenDimension.GetScreenWidthInCm();
		}

		Debug.Log("Detected screen width (cm): " + sizeCM);;

		switch (PlatformHelper.GetPlatform())
		{
			case PlatformHelper.Platform.Android:
			{
				ScaleFactorText = 1.0f;
				ScaleFactorVisual = 1.0f;
				break;
			}
			case PlatformHelper.Platform.Windows:
			case PlatformHelper.Platform.Mac:
			{
				ScaleFactorText = scaleStandaloneText;
				ScaleFactorVisual = scaleStandaloneVisuals;
				break;
			}

			case PlatformHelper.Platform.PS4:
			case PlatformHelper.Platform.XBoxOne:
			{
				ScaleFactorText = scaleTVConsolesText;
				ScaleFactorVisual = scaleTVConsolesVisual;
				break;
			}

			case  PlatformHelper.Platform.Ios:
			case PlatformHelper.Platform.TVOS_AppleTV:
			case PlatformHelper.Platform.Amazon:
				{
					if (sizeCM == 0.0f)
					{
						sizeCM = defaultMobileCM;
					}
					// A 2436 by 1125 screen gets the fixed iPhone X width regardless of the
					// measured size.
					if (Screen.width == 2436 && Screen.height == 1125)
					{
						sizeCM = iPhoneXCM;
					}

					break;
				}
			case PlatformHelper.Platform.Switch:
			{
				if (forceTVMode)
				{
					ScaleFactorText = scaleTVConsolesText;
					ScaleFactorVisual = scaleTVConsolesVisual;
				}
				else if (sizeCM == 0.0f)
				{
					sizeCM = defaultSwitchHandheldCM;
				}
				break;
			}
			case PlatformHelper.Platform.Vita:
			{
				if (sizeCM == 0.0f)
				{
					sizeCM = defaultVitaCM;
				}
				break;
			}
			case PlatformHelper.Platform.WebGL:
			{
				if (sizeCM == 0.0f)
				{
					sizeCM = defaultWebGLCM;
				}
				break;
			}
		}

		// A platform not listed in the switch with width 0 clamps to smallDeviceCM. Example with
		// the field defaults: 15 cm gives InverseLerp(10, 20, 15) = 0.5, so text scale = Lerp(2,
		// 1, 0.5) = 1.5.
		if (ScaleFactorText == 0)
		{
			var sizeCMClamped = Mathf.Clamp(sizeCM, smallDeviceCM, largeDeviceCM);
			var lerpParam = Mathf.InverseLerp(smallDeviceCM, largeDeviceCM, sizeCMClamped);

			ScaleFactorText = Mathf.Lerp(smallDeviceScaleText, largeDeviceScaleText, lerpParam);
			ScaleFactorVisual = Mathf.Lerp(smallDeviceScaleVisual, largeDeviceScaleVisual, lerpParam);
		}

		var aspect = (float)Screen.width / (float)Screen.height;
		// At 16:9 or wider the parameter is 0 and the cap equals the current factor; at 4:3 or
		// narrower it is 1. Example: text scale 1.5 on a 4:3 screen becomes Min(1.5, 1.39) = 1.39.
		var lerpParam2 = Mathf.InverseLerp(1.7777778f, 1.3333334f, aspect);
		lerpParam2 = Mathf.Clamp01(lerpParam2);

		if (maxTextScaleFor_4_3 > 0)
		{
			var maxScale = Mathf.Lerp(ScaleFactorText, maxTextScaleFor_4_3, lerpParam2);
			ScaleFactorText = Mathf.Min(ScaleFactorText, maxScale);
		}
		if (maxVisualScaleFor_4_3 > 0)
		{
			var maxScale = Mathf.Lerp(ScaleFactorVisual, maxVisualScaleFor_4_3, lerpParam2);
			ScaleFactorVisual = Mathf.Min(ScaleFactorVisual, maxScale);
		}

		Debug.Log("Using UI Scale Factors text=" + ScaleFactorText + " visuals=" + ScaleFactorVisual);

		SetChanged();
	}
}
