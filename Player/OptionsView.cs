using System.Collections.Generic;
using TMPro;
using TordeRel;
using UnityEngine;
using UnityEngine.UI;
using static Player.Parts;

namespace Player
{
	// The options view of the Options screen: the entry prefabs the OptionsManager lists for the desktop platforms, the
	// OptionsViewCreator that instantiates them into a scrolled list the pad walks, Apply (shown while a change is pending), Cancel and the reset of the progress.
	public static class OptionsView
	{
		internal static readonly PlatformHelper.Platform[] Desktop = { PlatformHelper.Platform.Windows, PlatformHelper.Platform.Mac, PlatformHelper.Platform.Linux };

		public static List<OptionEntry> Entries()
		{
			return new List<OptionEntry>
			{
				Entry(Dropdown<AAOptionEntry>("AAOption")),
				Entry(Dropdown<FPSOptionEntry>("FPSOption")),
				Entry(Dropdown<ShadowOptionEntry>("ShadowOption")),
				Entry(Dropdown<PostFXOptionEntry>("PostFXOption")),
				Entry(Dropdown<ResolutionOptionEntry>("ResolutionOption")),
				Entry(Dropdown<LanguageOptionEntry>("LanguageOption")),
				Entry(Fullscreen()),
				Entry(Slider("MusicOption", SliderOptionEntry.OptionType.Music, 0f, 1f)),
				Entry(Slider("EffectsOption", SliderOptionEntry.OptionType.Fx, 0f, 1f)),
				Entry(Slider("VoiceOption", SliderOptionEntry.OptionType.Voice, 0f, 1f)),
				Entry(Slider("SensitivityOption", SliderOptionEntry.OptionType.Sensitivity, 0.25f, 2f)),
			};
		}

		// The view under the Options screen's content, returning its input layer; Cancel also leaves the screen, so reopening it shows the stored values.
		public static PortalInputActions Build(GameObject optionsContent)
		{
			GameObject view = Child(optionsContent, "OptionsView");
			GameObject list = Child(view, "OptionsList");
			CSScrollRect scroll = list.AddComponent<CSScrollRect>();
			scroll.viewport = Child(list, "Viewport").AddComponent<RectTransform>();
			scroll.content = Child(scroll.viewport.gameObject, "Entries").AddComponent<RectTransform>();
			list.AddComponent<ControllerMoveScrollRectVertical>();
			view.AddComponent<OptionsViewCreator>().parentTransform = scroll.content;
			ListViewInputActions input = MainMenuScene.ListInput(view, scroll.content);

			GameObject apply = Child(view, "ApplyVisibility");
			apply.AddComponent<ApplyOptionsButtonVisibility>();
			Button<ApplyOptionsButton>(apply, "ApplyButton");

			GameObject cancel = Button<CancelOptionsButton>(view, "CancelButton").gameObject;
			LayerButton back = cancel.AddComponent<LayerButton>();
			Services.Set(back, "layer", "Screens");
			back.getLayerFromStack = true;

			Button<DeleteSavegameButton>(view, "DeleteSavegameButton").inputActions = input;
			return input;
		}

		static OptionEntry Entry(GameObject prefab)
		{
			return new OptionEntry { optionPrefab = prefab, available = new List<PlatformHelper.Platform>(Desktop) };
		}

		static GameObject Dropdown<T>(string name) where T : AOptionEntry
		{
			GameObject prefab = EngineHost.CreatePrefab(name);
			prefab.AddComponent<RectTransform>();
			Services.Set(prefab.AddComponent<T>(), "selectable", prefab.AddComponent<TMP_Dropdown>());
			return prefab;
		}

		static GameObject Fullscreen()
		{
			GameObject prefab = EngineHost.CreatePrefab("FullscreenOption");
			prefab.AddComponent<RectTransform>();
			prefab.AddComponent<ToggleOptionEntry>().toggle = prefab.AddComponent<Toggle>();
			return prefab;
		}

		static GameObject Slider(string name, SliderOptionEntry.OptionType type, float min, float max)
		{
			GameObject prefab = EngineHost.CreatePrefab(name);
			prefab.AddComponent<RectTransform>();
			Slider slider = prefab.AddComponent<Slider>();
			slider.minValue = min;
			slider.maxValue = max;
			SliderOptionEntry entry = prefab.AddComponent<SliderOptionEntry>();
			entry.soundType = type;
			entry.slider = slider;
			return prefab;
		}
	}
}
