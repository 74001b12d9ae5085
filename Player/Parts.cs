using System.Collections.Generic;
using TordeRel;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	// The pieces the scenes are built of: named children, buttons, and the screens and windows whose content a state shows.
	public static class Parts
	{
		public static GameObject Child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent.transform);
			return go;
		}

		public static T Button<T>(GameObject parent, string name) where T : CSButton
		{
			GameObject go = Child(parent, name);
			go.AddComponent<Button>();
			return go.AddComponent<T>();
		}

		// A button of the level that the tutorial greys out while its switch for that button is off.
		public static T Button<T>(GameObject parent, string name, TutorialButtonInteractible.uibt tutorialSwitch) where T : CSButton
		{
			T button = Button<T>(parent, name);
			button.gameObject.AddComponent<TutorialButtonInteractible>().button = tutorialSwitch;
			return button;
		}

		// A text label shown by a UIText, with a serialized field set (e.g. the localization key).
		public static T Text<T>(GameObject go, string field = null, object value = null) where T : Component
		{
			go.AddComponent<TMPro.TextMeshProUGUI>();
			T text = go.AddComponent<T>();
			if (field != null)
				Services.Set(text, field, value);
			return text;
		}

		// An object whose content the visibility shows or hides.
		public static GameObject Visible<T>(GameObject parent, string name, out T visibility) where T : Visibility
		{
			GameObject go = Child(parent, name);
			visibility = go.AddComponent<T>();
			return Child(go, name + "Content");
		}

		public static GameObject Visible<T>(GameObject parent, string name) where T : Visibility
		{
			T visibility;
			return Visible(parent, name, out visibility);
		}

		// A line of two points, drawn with a blank material.
		public static LineRenderer Line(GameObject parent, string name)
		{
			LineRenderer line = Child(parent, name).AddComponent<LineRenderer>();
			line.positionCount = 2;
			line.sharedMaterial = new Material(Shader.Find("Standard"));
			return line;
		}

		// A screen of the level whose content is visible in the given level states.
		public static GameObject Screen(GameObject root, string name, params LS[] states)
		{
			GameObject screen = Child(root, name + "Screen");
			screen.AddComponent<LevelStateVisibility>().visibleOn = states;
			return Child(screen, name + "Content");
		}

		// An object whose content is visible while the Windows layer is in one of the states.
		public static GameObject Window(GameObject parent, string name, params string[] states)
		{
			List<LayerState> layers = new List<LayerState>();
			foreach (string state in states)
				layers.Add(new LayerState("Windows", state));
			GameObject window = Child(parent, name);
			Services.Set(window.AddComponent<LayerVisibility>(), "layersOR", layers);
			return Child(window, name + "Content");
		}
	}
}
