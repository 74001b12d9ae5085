/*
 * Holds inspector settings for taking screenshots. These cover the cameras and canvas scalers,
 * output directory and file prefix, JPEG quality or PNG output, localization and pause flags, and
 * a list of target resolutions.
 */
using System;
using TordeRel;
using UnityEngine;
using UnityEngine.UI;

public class Screenshooter : MonoBehaviour
{
	CameraMover cameraMover;

	/// <summary>
	/// Each entry gives a pixel size and separate text and visual scale factors. It also says
	/// whether to save the shot with GUI, without GUI, or to skip it.
	/// </summary>
	[Serializable]
	public class Resolution
	{
		public int width;
		public int height;
		public float scaleFactorText;
		public float scaleFactorVisual;
		public bool disableShot;
		public bool saveWithGui = true;
		public bool saveWithoutGui = true;
	}

	[SerializeField]
	Camera[] cameras;
	[SerializeField]
	CanvasScaler[] canvasScalers;
	[SerializeField]
	int jpegQuality = 95;
	[SerializeField]
	string directory = "Screenshots";
	[SerializeField]
	string prefix = "Screenshot";
	[SerializeField]
	Resolution[] resolutions;
	[SerializeField]
	bool localizeShots;
	[SerializeField]
	bool usePNGs;
	[SerializeField]
	bool shoot;
	[SerializeField]
	bool pauseAfterShot;
	bool isShooting;
	ConfigurableLocalizer configurableLocalizer;
	SetCanvasScaler[] setCanvasScalers;
	DetectScreenBasedUIScale detectScreenBasedUIScale;
	SetUIElementScale[] setUIElementScales;
	ScaleTransformForScaledCanvas[] scaleTransformForScaledCanvases;
}
