using System.Collections.Generic;
using TMPro;
using TordeRel;
using UnityEngine;
using UnityEngine.UI;
using static Player.Parts;

namespace Player
{
	// The options view of the Options screen: its title, the entry prefabs the OptionsManager lists for the desktop platforms, the
	// OptionsViewCreator that instantiates them into a scrolled list the pad walks, Apply (shown while a change is pending), Cancel and the reset of the progress.
	public static class OptionsView
	{
		internal static readonly PlatformHelper.Platform[] Desktop = { PlatformHelper.Platform.Windows, PlatformHelper.Platform.Mac, PlatformHelper.Platform.Linux };

		public static List<OptionEntry> Entries()
		{
			return new List<OptionEntry>
			{
				Entry(Dropdown<AAOptionEntry>("AAOption"), "LC_OPTION_AA"),
				Entry(Dropdown<FPSOptionEntry>("FPSOption"), "LC_OPTION_FPS"),
				Entry(Dropdown<ShadowOptionEntry>("ShadowOption"), "LC_OPTION_SHADOWS"),
				Entry(Dropdown<PostFXOptionEntry>("PostFXOption"), "LC_OPTION_POSTFX"),
				Entry(Dropdown<ResolutionOptionEntry>("ResolutionOption"), "LC_OPTION_RESOLUTION"),
				Entry(Dropdown<LanguageOptionEntry>("LanguageOption"), "LC_OPTION_LANGUAGE"),
				Entry(Fullscreen(), "LC_OPTION_FULLSCREEN"),
				Entry(Slider("MusicOption", SliderOptionEntry.OptionType.Music, 0f, 1f), "LC_OPTION_MUSIC"),
				Entry(Slider("EffectsOption", SliderOptionEntry.OptionType.Fx, 0f, 1f), "LC_OPTION_EFFECTS"),
				Entry(Slider("VoiceOption", SliderOptionEntry.OptionType.Voice, 0f, 1f), "LC_OPTION_VOICE"),
				Entry(Slider("SensitivityOption", SliderOptionEntry.OptionType.Sensitivity, 0.25f, 2f), "LC_OPTION_SENSITIVITY"),
			};
		}

		// The view under the Options screen's content, returning its input layer; Cancel also leaves the screen, so reopening it shows the stored values.
		public static PortalInputActions Build(GameObject optionsContent)
		{
			GameObject view = Child(optionsContent, "OptionsView");
			Text<LocalizedTextMeshProText>(Child(view, "OptionsTitle"), "key", "LC_MENU_OPTIONS");
			GameObject list = Child(view, "OptionsList");
			CSScrollRect scroll = list.AddComponent<CSScrollRect>();
			scroll.viewport = Child(list, "Viewport").AddComponent<RectTransform>();
			scroll.content = Child(scroll.viewport.gameObject, "Entries").AddComponent<RectTransform>();
			// The list's scrollbar, shown while the entries are taller than the list's view.
			GameObject scrollbar = Child(list, "Scrollbar");
			scroll.verticalScrollbar = scrollbar.AddComponent<CSScrollBar>();
			VerticalScrollbarVisibility scrollbarVisibility = list.AddComponent<VerticalScrollbarVisibility>();
			Services.Set(scrollbarVisibility, "scrollbar", scrollbar);
			Services.Set(scrollbarVisibility, "container", scroll.viewport);
			Services.Set(scrollbarVisibility, "content", scroll.content);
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

			DeleteSavegameButton delete = Button<DeleteSavegameButton>(view, "DeleteSavegameButton");
			delete.inputActions = input;
			// With the pad, the button to press next for deleting and the presses made in a row so far.
			GameObject pattern = Child(delete.gameObject, "PadPattern");
			pattern.AddComponent<ControllerShortcutVisibility>();
			GameObject next = Child(pattern, "NextPadButton");
			next.AddComponent<Image>();
			next.AddComponent<SetControllerButtonSpriteDeletePattern>();
			for (int i = 0; i < delete.controllerPatternLength; i++)
				Marker<DeleteSavegamePatternStateVisibility>(pattern, "PatternStep" + i).onState = i;
			return input;
		}

		// An entry with its label, the localized name of its field.
		static OptionEntry Entry(GameObject prefab, string fieldName)
		{
			prefab.GetComponent<AOptionEntry>().fieldNameLokaString = fieldName;
			Text<OptionFieldNameTextSetter>(Child(prefab, "FieldName"));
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
