using System;
using System.Reflection;
using TordeRel;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	// The main menu scene: its layers, loading manager and screens, each screen shown by its Screens layer state.
	public static class MainMenuScene
	{
		public static void Build()
		{
			GameObject root = new GameObject("MainMenu");
			root.SetActive(false);
			root.AddComponent<SceneStateSetter>().state = SceneState.State.MainMenu;
			Services.Set(root.AddComponent<LayerManager>(), "layerDefinitions", Layers("Screens", "Start", "Windows", "", "LoadingScreen", "", "SceneFader", "", "OfficeFader", ""));
			root.AddComponent<LoadingManager>();

			GameObject start = MenuScreen(root, "Start");
			Button<ExitGameButton>(start, "ExitGameButton");
			LayerButton options = Button<LayerButton>(start, "OptionsButton");
			Services.Set(options, "layer", "Screens");
			Services.Set(options, "state", "Options");
			options.addOldLayerToStack = true;

			GameObject optionsScreen = MenuScreen(root, "Options");
			LayerButton back = Button<LayerButton>(optionsScreen, "BackButton");
			Services.Set(back, "layer", "Screens");
			back.getLayerFromStack = true;
			root.AddComponent<HierarchyUIElementBinding>();
			Button<HierarchyUIElement>(optionsScreen, "GraphicsButton");
			GameObject graphics = new GameObject("Graphics");
			graphics.transform.SetParent(optionsScreen.transform);
			graphics.AddComponent<HierarchyUIElementSelectedVisibility>().visbleOnElement = "GraphicsButton";
			GameObject graphicsContent = new GameObject("GraphicsContent");
			graphicsContent.transform.SetParent(graphics.transform);
			Button<HierarchyElementBackButton>(graphicsContent, "GraphicsBackButton");

			root.SetActive(true);
		}

		// A screen object under the root, its content visible while the Screens layer is in the screen's state.
		static GameObject MenuScreen(GameObject root, string state)
		{
			GameObject screen = new GameObject(state);
			screen.transform.SetParent(root.transform);
			Services.Set(screen.AddComponent<LayerVisibility>(), "layersOR", new System.Collections.Generic.List<LayerState> { new LayerState("Screens", state) });
			GameObject content = new GameObject(state + "Content");
			content.transform.SetParent(screen.transform);
			return content;
		}

		static T Button<T>(GameObject parent, string name) where T : CSButton
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent.transform);
			go.AddComponent<Button>();
			return go.AddComponent<T>();
		}

		// The layer definitions of the LayerManager, as name and start state pairs.
		static Array Layers(params string[] nameAndStartState)
		{
			Type type = typeof(LayerManager).GetNestedType("LayerDefinition", BindingFlags.NonPublic);
			Array layers = Array.CreateInstance(type, nameAndStartState.Length / 2);
			for (int i = 0; i < layers.Length; i++)
			{
				object layer = Activator.CreateInstance(type, true);
				type.GetField("name").SetValue(layer, nameAndStartState[2 * i]);
				type.GetField("buildStartState").SetValue(layer, nameAndStartState[2 * i + 1]);
				layers.SetValue(layer, i);
			}
			return layers;
		}
	}
}
