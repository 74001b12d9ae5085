/*
 * Holds one enable flag per tutorial-controlled input and switches the tutorial window layer, both
 * driven by text commands passed to Notify. Each command sets flags or changes the "Windows" layer
 * through the LayerManager, which AwakeEx must resolve before any window command runs. Every
 * Notify marks sometingChanged, and LateUpdate turns that into a single SetChanged per frame.
 * Observers such as TutorialButtonInteractible then re-read the flags in their OnServiceChanged.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using TordeRel;

public class TutorialActionNotificator : InitializationBehaviour 
{
	public bool retryEnabled { get; set; }

	public bool buildModeEnabled { get; set; }

	public bool driveModeEnabled { get; set; }

	public bool simulateModeEnabled { get; set; }

	public bool undoEnabled { get; set; }

	public bool clearEnabled { get; set; }

	public bool mainMenuEnabled { get; set; }

	public bool loadConstructionEnabled { get; set; }

	public bool saveConstructionEnabled { get; set; }

	public bool exitEnabled { get; set; }

	public bool woodEnabled { get; set; }

	public bool steelEnabled { get; set; }

	public bool cableEnabled { get; set; }

	public bool zoomEnabled { get; set; }

	public bool panEnabled { get; set; }

	public bool cursorEnabled { get; set; }

	public bool buildEnabled { get; set; }

	public bool deleteEnabled { get; set; }

	public bool trackToggleEnabled { get; set; }

	public bool moveJointEnabled { get; set; }

	public bool pauseEnabled { get; set; }

	/// <summary>
	/// Derived rather than stored: true when any of the four element tools is enabled. For example,
	/// only deleteEnabled true gives true.
	/// </summary>
	public bool elementSelectionEnabled { get { return buildEnabled || deleteEnabled || trackToggleEnabled || moveJointEnabled; }}

	private LayerManager layerManager;

	/// <summary>
	/// Set by every Notify call, including no-op and unknown actions, and cleared by LateUpdate
	/// after it calls SetChanged.
	/// </summary>
	public bool sometingChanged;

	protected override IEnumerable AwakeEx()
	{
		yield return WaitAll(
			base.AwakeEx(),
			GetService(out layerManager));
	}

	/// <summary>
	/// The key is the trimmed text before the first ':'. The value is the trimmed second part
	/// passed to bool.Parse, defaulting to true when there is no colon; any further parts are
	/// ignored. For example, "Wood : false" sets woodEnabled to false, and "Zoom" sets zoomEnabled
	/// to true. A value other than true or false makes bool.Parse throw, so nothing is set and no
	/// change is marked.
	/// </summary>
	public void Notify(string action)
	{
		var inputPars = action.Split(':');

		var pars = new KeyValuePair<string, bool>(inputPars[0].Trim(), inputPars.Length > 1 ? bool.Parse(inputPars[1].Trim()) : true);

		switch (pars.Key)
		{
			case "Retry":
				retryEnabled = pars.Value;
				break;
			case "BuildMode":
				buildModeEnabled = pars.Value;
				break;
			case "DriveMode":
				driveModeEnabled = pars.Value;
				break;
			case "SimulateMode":
				simulateModeEnabled = pars.Value;
				break;
			case "Undo":
				undoEnabled = pars.Value;
				break;
			case "Clear":
				clearEnabled = pars.Value;
				break;
			case "MainMenu":
				mainMenuEnabled = pars.Value;
				break;
			case "LoadConstruction":
				loadConstructionEnabled = pars.Value;
				break;
			case "SaveConstruction":
				saveConstructionEnabled = pars.Value;
				break;
			case "Exit":
				exitEnabled = pars.Value;
				break;
			case "Wood":
				woodEnabled = pars.Value;
				break;
			case "Steel":
				steelEnabled = pars.Value;
				break;
			case "Cable":
				cableEnabled = pars.Value;
				break;
			case "Zoom":
				zoomEnabled = pars.Value;
				break;
			case "Pan":
				panEnabled = pars.Value;
				break;
			case "Cursor":
				cursorEnabled = pars.Value;
				break;
			case "Delete":
				deleteEnabled = pars.Value;
				break;
			case "Build":
				buildEnabled = pars.Value;
				break;
			case "TrackToggle":
				trackToggleEnabled = pars.Value;
				break;
			case "MoveJoint":
				moveJointEnabled = pars.Value;
				break;
			case "Pause":
				pauseEnabled = pars.Value;
				break;
			// Writes the same value to all 21 stored flags through All.
			case "AllInputs":
				All(pars.Value);
				break;
			// The window commands ignore the parsed value and replace whatever state the Windows
			// layer currently has.
			case "OkWindow":
				layerManager.Set("Windows", "TutorialOkWindow");
				break;
			case "Overlay":
				layerManager.Set("Windows", "TutorialOverlayWindow");
				break;
			case "OkOverlay":
				layerManager.Set("Windows", "TutorialOverlayOkWindow");
				break;
			case "Subtitle":
				layerManager.Set("Windows", "TutorialSubtitleWindow");
				break;
			case "Close":

				// The layer is cleared only while it shows one of the four tutorial windows, so
				// any other window that is open stays.
				var currentState = layerManager.GetLayerState("Windows");

				if (currentState == "TutorialOkWindow" ||
					currentState == "TutorialOverlayWindow" ||
					currentState == "TutorialOverlayOkWindow" ||
					currentState == "TutorialSubtitleWindow")
				{
					layerManager.Set("Windows", "");
				}

				break;
			// These two keys are accepted so they don't log an error, but they still mark a change
			// below.
			case "DoNothing":
				break;
			case "WaitForEvent":
				break;
			// An unknown key changes no flag, but it still falls through to mark a change.
			default:
				Debug.LogError("Action Not Found: " + pars.Key);
				break;
		}

		sometingChanged = true;
	}

	/// <summary>
	/// Runs after Update, so several Notify calls in the same frame produce only one SetChanged.
	/// </summary>
	void LateUpdate()
	{
		if (sometingChanged) 
		{
			SetChanged ();
			sometingChanged = false;
		}
	}

	/// <summary>
	/// Sets every stored flag; elementSelectionEnabled follows automatically because it is computed
	/// from four of them.
	/// </summary>
	void All(bool enabled)
	{
		retryEnabled = enabled;
		buildModeEnabled = enabled;
		driveModeEnabled = enabled;
		simulateModeEnabled = enabled;
		undoEnabled = enabled;
		clearEnabled = enabled;
		mainMenuEnabled = enabled;
		loadConstructionEnabled = enabled;
		saveConstructionEnabled = enabled;
		exitEnabled = enabled;
		woodEnabled = enabled;
		steelEnabled = enabled;
		cableEnabled = enabled;
		zoomEnabled = enabled;
		panEnabled = enabled;
		cursorEnabled = enabled;
		buildEnabled = enabled;
		deleteEnabled = enabled;
		trackToggleEnabled = enabled;
		moveJointEnabled = enabled;
		pauseEnabled = enabled;
	}

}
