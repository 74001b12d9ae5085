using TMPro;
using UnityEngine;
using static Player.Parts;

namespace Player
{
	// The Level scene's tutorial: its windows of the Windows layer with the typed step text and their buttons, the marker its
	// steps highlight, and the cheat loader of the level's stored bridges.
	public static class TutorialUi
	{
		public static void Build(GameObject root)
		{
			Services.Set(root.GetComponentInChildren<Tutorial>(true), "_tutorialEnabled", true);
			GameObject ui = Child(root, "TutorialUi");

			// The step's text, typed while any tutorial window is open, with the button that ends the typing and a timed step.
			GameObject text = Window(ui, "TutorialText", "TutorialOkWindow", "TutorialSubtitleWindow", "TutorialOverlayWindow");
			GameObject typed = Child(text, "Text");
			typed.AddComponent<TextMeshProUGUI>();
			UITextTypeWriter writer = typed.AddComponent<UITextTypeWriter>();
			typed.AddComponent<TutorialLocaStringSetter>();
			Services.Set(Button<ExpediteTextTypeWriterButton>(text, "ExpediteTextTypeWriterButton"), "uiTextTypeWriter", writer);

			// The ok and overlay windows' buttons are also pressed by the pad's A, or Submit, through their windows' input layers.
			GameObject ok = Window(ui, "TutorialOkWindow", "TutorialOkWindow");
			ButtonInput(ok);
			PadButton<TutorialOkButton>(ok, "TutorialOkButton", PortalInputActions.ButtonEvent.A);
			GameObject overlay = Window(ui, "TutorialOverlayWindow", "TutorialOverlayWindow");
			ButtonInput(overlay);
			Services.Set(PadButton<TutorialEventButton>(overlay, "TutorialEventButton", PortalInputActions.ButtonEvent.A), "eventName", "TutorialContinue");

			// The anchor the tutorial level's bridge starts from, with a label kept over it.
			GameObject hint = Child(ui, "BuildHint");
			hint.transform.position = BridgeController.PlaneToWorldCoord(new Vector2(-4f, 0f));
			hint.AddComponent<WorldTutorialHighlightable>();
			Camera view = root.GetComponentInChildren<Camera>(true);
			UIWorldObjectFollower label = Child(ui, "BuildHintLabel").AddComponent<UIWorldObjectFollower>();
			label.target = hint.transform;
			label.SetCameras(view, view);

			// The level's buttons that the steps turn on, which a step may highlight by name.
			foreach (Transform button in root.GetComponentsInChildren<Transform>(true))
			{
				if (button.name == "BuildButton" || button.name == "SimulateButton" || button.name == "DriveButton")
				{
					button.gameObject.AddComponent<RectTransform>();
					button.gameObject.AddComponent<UITutorialHighlightable>();
				}
			}

			// The hints a step shows, and the hint bridge a step names, each of its links a ghost line between the link's ends.
			Visible<TutorialHintsVisibility>(ui, "Hints");
			GameObject hintBridge = Child(ui, "HintBridge");
			hintBridge.AddComponent<BridgeSaveDataRootBinding>().bridgeName = "Hint";
			GameObject ghost = Line(Visible<TutorialBridgeHintVisibility>(hintBridge, "HintBridgeLinks"), "GhostLine").gameObject;
			ghost.AddComponent<BridgeLinkSaveDataRootBinding>();
			ghost.AddComponent<SetGhostLinePositions>();
			ghost.AddComponent<GhostlineUV>();
			Child(ghost, "End");

			// A mark shown once the level's tutorial is done.
			Visible<TutorialDoneForLevelVisibility>(ui, "TutorialDone");

			Child(root, "Cheats").AddComponent<CheatBridgesLoader>();
		}
	}
}
