using System.Collections.Generic;
using TMPro;
using TordeRel;
using UnityEngine;
using UnityEngine.UI;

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

			Button<TutorialOkButton>(Window(ui, "TutorialOkWindow", "TutorialOkWindow"), "TutorialOkButton");
			Services.Set(Button<TutorialEventButton>(Window(ui, "TutorialOverlayWindow", "TutorialOverlayWindow"), "TutorialEventButton"), "eventName", "TutorialContinue");

			// The anchor the tutorial level's bridge starts from.
			GameObject hint = Child(ui, "BuildHint");
			hint.transform.position = BridgeController.PlaneToWorldCoord(new Vector2(-4f, 0f));
			hint.AddComponent<WorldTutorialHighlightable>();

			Child(root, "Cheats").AddComponent<CheatBridgesLoader>();
		}

		// An object whose content is visible while the Windows layer is in one of the states.
		static GameObject Window(GameObject parent, string name, params string[] states)
		{
			List<LayerState> layers = new List<LayerState>();
			foreach (string state in states)
				layers.Add(new LayerState("Windows", state));
			GameObject window = Child(parent, name);
			Services.Set(window.AddComponent<LayerVisibility>(), "layersOR", layers);
			return Child(window, name + "Content");
		}

		static T Button<T>(GameObject parent, string name) where T : CSButton
		{
			GameObject go = Child(parent, name);
			go.AddComponent<Button>();
			return go.AddComponent<T>();
		}

		static GameObject Child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent.transform);
			return go;
		}
	}
}
