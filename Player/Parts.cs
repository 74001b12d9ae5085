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

		// A visibility showing or hiding its blank image.
		public static T Marker<T>(GameObject parent, string name) where T : Visibility
		{
			T visibility;
			Visible(parent, name, out visibility).AddComponent<Image>();
			return visibility;
		}

		public static T Button<T>(GameObject parent, string name) where T : CSButton
		{
			GameObject go = Child(parent, name);
			go.AddComponent<Button>();
			return go.AddComponent<T>();
		}

		// A button that the pad's button, raised by the input layer above it, also presses.
		public static T PadButton<T>(GameObject parent, string name, PortalInputActions.ButtonEvent padButton) where T : CSButton
		{
			T button = Button<T>(parent, name);
			button.listenOnButtonEvent = true;
			button.buttonEvent = padButton;
			return button;
		}

		// The input layer of a screen or window without a list, on its content, so that it holds the pad and keys while shown; the
		// keyboard's Submit counts as the pad's A and Cancel as its B.
		public static ButtonEventsInputAction ButtonInput(GameObject content)
		{
			ButtonEventsInputAction input = content.AddComponent<ButtonEventsInputAction>();
			Services.Set(input, "keyboardButtonEventMapping", new List<PortalInputActions.KeyBoardButtonEventMapping>
			{
				new PortalInputActions.KeyBoardButtonEventMapping { key = "Submit", value = PortalInputActions.ButtonEvent.A },
				new PortalInputActions.KeyBoardButtonEventMapping { key = "Cancel", value = PortalInputActions.ButtonEvent.B },
			});
			return input;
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

		// A blank material, with the name given.
		public static Material Blank(string name = "")
		{
			return new Material(Shader.Find("Standard")) { name = name };
		}

		// A line of two points, drawn with a blank material.
		public static LineRenderer Line(GameObject parent, string name)
		{
			LineRenderer line = Child(parent, name).AddComponent<LineRenderer>();
			line.positionCount = 2;
			line.sharedMaterial = Blank();
			return line;
		}

		// A screen of the level whose content is visible in the given level states.
		public static GameObject Screen(GameObject root, string name, params LS[] states)
		{
			GameObject screen = Child(root, name + "Screen");
			screen.AddComponent<LevelStateVisibility>().visibleOn = states;
			return Child(screen, name + "Content");
		}

		// The loading layers of a scene's root: LoadingScreen is "Loading" until the loading manager has loaded the scene, and a blank
		// loading screen shows while it is, vanishing once the manager reports loaded; SceneFader is "Fading" while the scene fader fades out.
		public static void LoadingLayers(GameObject root)
		{
			LoadingScreenLayerSetter loading = root.AddComponent<LoadingScreenLayerSetter>();
			loading.setWhenLoading = new List<LayerState> { new LayerState("LoadingScreen", "Loading") };
			loading.setWhenLoaded = new List<LayerState> { new LayerState("LoadingScreen", string.Empty) };
			root.AddComponent<SceneFaderLayerSetter>();
			GameObject screen = Child(root, "LoadingScreen");
			LayerVisibility visibility = screen.AddComponent<LayerVisibility>();
			Services.Set(visibility, "layersOR", new List<LayerState> { new LayerState("LoadingScreen", "Loading") });
			visibility.servicesToWaitForBeforeVanishing.Add(new Visibility.SyncIniResetSruct { behaviour = root.AddComponent<WaitForLoadingManager>(), resetAndStart = true });
			Child(screen, "LoadingScreenContent");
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
