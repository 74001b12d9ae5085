/*
 * Checks how options and progress are kept in the serialized profile. It covers applying and
 * cancelling changes in the options view, writing the profile on quit and reading it at the next
 * start, replacing a profile of another version, deleting the savegame, and the frame-rate,
 * post-effects and anti-aliasing presets. Restart resets the engine onto the same dataPath, so a
 * later boot reads what an earlier one wrote. StartAA builds only the services the anti-aliasing
 * manager needs, around a profile file written beforehand.
 */
using System.IO;
using System.Linq;
using TordeRel;
using TordeRel.Coroutines.CustomCoroutines;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class ProfileOptionsTests : EngineTest
	{
		/// <summary>
		/// This is the profile file in the user folder that each boot reads and that the tests
		/// write or decode directly.
		/// </summary>
		string ProfileFile { get { return System.IO.Path.Combine(dataPath, ProfileStorage.serializedProfileFilename); } }

		// A new start of the program on the same user folder, its log recorded as before.
		void Restart()
		{
			EngineHost.Reset();
			EngineHost.PersistentDataPath = dataPath;
			// The listener is added again after the reset, so error and exception texts still
			// reach errors.
			Application.logMessageReceived += (text, trace, type) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(text); };
		}

		static T Entry<T>() where T : Component
		{
			// Finds the entry of the given type in the open options view.
			return Object.FindObjectOfType<T>();
		}

		[Fact]
		public void OptionsChangedInTheViewAreAppliedAndStoredAndCancelRestoresThem()
		{
			Play.Boot();
			Play.ClickMenu("OptionsButton");
			EngineHost.RunFrames(5);
			// stored is the profile's options object itself. Later asserts read it after changes,
			// so the changes are written into this same object.
			SerializedOptions stored = Profile.instance.serializedProfile.serializedOptions;
			// The Apply button stays hidden until a setting differs from the applied one.
			Assert.False(Play.MenuObject("ApplyButton").activeInHierarchy);

			Entry<AAOptionEntry>().selectable.value = 0;
			Entry<FPSOptionEntry>().selectable.value = 1;
			Entry<ShadowOptionEntry>().selectable.value = 0;
			Entry<PostFXOptionEntry>().selectable.value = 0;
			Entry<ResolutionOptionEntry>().selectable.value = 0;
			Entry<ToggleOptionEntry>().toggle.isOn = false;
			// After the changes, Apply is shown, but anti-aliasing stays at 2 until Apply is
			// clicked.
			EngineHost.RunFrames(2);
			Assert.True(Play.MenuObject("ApplyButton").activeInHierarchy);
			Assert.Equal(2, QualitySettings.antiAliasing);

			Play.ClickMenu("ApplyButton");
			Assert.Equal(0, QualitySettings.antiAliasing);
			Assert.Equal(ShadowQuality.Disable, QualitySettings.shadows);
			// Resolution entry 0 with the toggle off gives 2560 by 1440 in a window.
			Assert.Equal((2560, 1440, false), (Screen.width, Screen.height, Screen.fullScreen));
			Assert.Equal(("NoAA", "60FPS", "Low", "Low"), (stored.aASetting, stored.fpsPreset, stored.shadowPreset, stored.postFXPreset));
			Assert.False(Play.MenuObject("ApplyButton").activeInHierarchy);

			Entry<AAOptionEntry>().selectable.value = 1;
			EngineHost.RunFrames(2);
			Assert.True(Play.MenuObject("ApplyButton").activeInHierarchy);
			// Cancel returns to the start screen and drops the pending change, so the reopened
			// view shows entry 0 again.
			Play.ClickMenu("CancelButton");
			Assert.True(LayerManager.instance.IsSet("Screens", "Start"));
			Play.ClickMenu("OptionsButton");
			Assert.Equal(0, Entry<AAOptionEntry>().selectable.value);
			Assert.Equal((0, "NoAA"), (QualitySettings.antiAliasing, stored.aASetting));
			Assert.False(Play.MenuObject("ApplyButton").activeInHierarchy);

			// The sliders take effect at once without Apply: a music value of 0.5 halves the music
			// category's volume.
			float music = AudioController.GetCategoryVolume("Music");
			SliderOptionEntry[] sliders = Object.FindObjectsOfType<SliderOptionEntry>();
			foreach (SliderOptionEntry slider in sliders)
				slider.slider.value = 0.5f;
			EngineHost.RunFrame();
			Assert.Equal((0.5f, 0.5f, 0.5f, 0.5f), (stored.musicVolume, stored.effectVolume, stored.voiceVolume, stored.controllerCursorSensitivity));
			Assert.Equal(music / 2, AudioController.GetCategoryVolume("Music"));
			Assert.False(Play.MenuObject("ApplyButton").activeInHierarchy);
			// Only the first error, the one logged during boot, is allowed.
			Assert.Empty(errors.Skip(1));

			// The language takes effect at once, and option texts are translated again, for
			// example the first anti-aliasing option reads "Aus".
			Entry<LanguageOptionEntry>().selectable.value = 1;
			EngineHost.RunFrames(2);
			Assert.Equal(("German", "German"), (Object.FindObjectOfType<ConfigurableLocalizer>().currentLanguage, stored.selectedLanguage));
			Assert.Equal("Aus", Entry<AAOptionEntry>().selectable.options[0].text);
			Assert.False(Play.MenuObject("ApplyButton").activeInHierarchy);
		}

		// Marks progress of each kind the profile keeps, through the game's own profile services.
		static void MakeProgress()
		{
			// The first target of the first package stands for level progress here and in the
			// checks after restart.
			TargetInfo first = LevelPackages.instance.levelPackages[0].targets[0];
			first.SetDone(SerializedLevel.Mode.NORMAL);
			TargetProfile.instance.SetLevelPackageDone(LevelPackages.instance.levelPackages[0]);
			TutorialProfile.instance.SetTutorialState(first.name, true);
			StatisticsProfile.instance.vehicleDestructions = 3;
			TipsProfile.instance.UnlockTip("TIP_1");
			AAOptionsManager.instance.SetQualityToPreset("NoAA");
			OptionsManager.instance.musicVolume = 0.25f;
		}

		[Fact]
		public void TheProfileWrittenOnQuitIsReadAndAppliedAtTheNextStart()
		{
			Play.Boot();
			// The music volume is read before MakeProgress sets 0.25, so after the restart it is
			// expected to be a quarter of this value.
			float music = AudioController.GetCategoryVolume("Music");
			MakeProgress();
			Application.Quit();
			EngineHost.RunUntilQuit(1);

			Restart();
			// Anti-aliasing is set to 8 before the boot, so reading 0 afterwards shows that the
			// stored NoAA preset was applied.
			QualitySettings.antiAliasing = 8;
			Play.Boot();
			TargetInfo first = LevelPackages.instance.levelPackages[0].targets[0];
			Assert.True(first.IsTargetDone(SerializedLevel.Mode.NORMAL));
			Assert.True(TutorialProfile.instance.IsTutorialFinished(first.name));
			Assert.Equal(3, StatisticsProfile.instance.vehicleDestructions);
			Assert.True(TipsProfile.instance.IsTipUnlocked("TIP_1"));
			Assert.Equal(0, QualitySettings.antiAliasing);
			Assert.Equal(music / 4, AudioController.GetCategoryVolume("Music"));
			// The only distinct error is the one about the uninitialized manager.
			Assert.Equal(new[] { "Steam Manager not initialized!" }, errors.Distinct());
		}

		[Fact]
		public void AProfileOfAnotherVersionIsReplacedByANewOneAtStart()
		{
			var old = new SerializedProfile();
			old.serializedLevels.Add(new SerializedLevel("Level01") { done = SerializedLevel.Mode.NORMAL });
			byte[] bytes;
			ProfileSerializer.Serialize(old, out bytes);
			// Bytes 1 and 2 are checked so that byte 2, the version, can be overwritten with V3.
			Assert.Equal(new byte[] { 0x08, (byte)SerializedProfileHeader.Version.V4 }, bytes.Skip(1).Take(2));
			bytes[2] = (byte)SerializedProfileHeader.Version.V3;
			Directory.CreateDirectory(dataPath);
			File.WriteAllBytes(ProfileFile, bytes);

			// The boot finds the header mismatch, starts with no progress, and writes a new file
			// that decodes with no level done.
			Play.Boot();
			Assert.DoesNotContain(Profile.instance.serializedProfile.serializedLevels, l => l.done != SerializedLevel.Mode.NONE);
			Assert.Contains("Profile Deserialization failed: HeaderMismatch", errors);
			SerializedProfile written;
			Assert.Equal(ProfileSerializer.DeSerializationStatus.Success, ProfileSerializer.Deserialize(File.ReadAllBytes(ProfileFile), out written));
			Assert.DoesNotContain(written.serializedLevels, l => l.done != SerializedLevel.Mode.NONE);
		}

		[Fact]
		public void DeletingTheSavegameClearsProgressKeepsOptionsAndRestartsAtTheEntryScene()
		{
			Play.Boot();
			MakeProgress();
			var loaded = new System.Collections.Generic.List<string>();
			// Scene loads are recorded only from the delete click onward.
			SceneManager.sceneLoaded += (scene, mode) => loaded.Add(scene.name);
			Play.ClickMenu("OptionsButton");
			Play.ClickMenu("DeleteSavegameButton");

			SerializedProfile written;
			// The file is rewritten at the click itself, before any frame runs.
			Assert.Equal(ProfileSerializer.DeSerializationStatus.Success, ProfileSerializer.Deserialize(File.ReadAllBytes(ProfileFile), out written));
			Assert.Empty(written.serializedLevels);
			Assert.Empty(written.serializedLevelPackages);
			Assert.Empty(written.serializedTutorialStates);
			Assert.Empty(written.serializedTips.unlockedTips);
			Assert.Equal(0, written.serializedStatistics.vehicleDestructions);
			// The options set by MakeProgress survive the delete.
			Assert.Equal(("NoAA", 0.25f), (written.serializedOptions.aASetting, written.serializedOptions.musicVolume));

			// Frames run until two scenes have loaded, at most 300, and they have to be the entry
			// scene and then the menu.
			for (int i = 0; i < 300 && loaded.Count < 2; i++)
				EngineHost.RunFrame();
			Assert.Equal(new[] { "StartScene", "MainMenu" }, loaded);
			EngineHost.RunFrames(60);
			Assert.False(LevelPackages.instance.levelPackages[0].targets[0].IsTargetDone(SerializedLevel.Mode.NORMAL));
			Assert.True(LayerManager.instance.IsSet("Screens", "Start"));
		}

		[Fact]
		public void WithNoValueInTheProfileTheFrameRatePresetIsThePlatformsDefault()
		{
			Play.Boot();
			// With no stored value, the 60FPS default is selected and written into the profile.
			Assert.Equal("60FPS", FPSOptionsManager.instance.selectedFPSPreset.presetName);
			Assert.Equal("60FPS", Profile.instance.serializedProfile.serializedOptions.fpsPreset);
		}

		[Fact]
		public void TheFrameRateChosenInTheOptionsIsTheLevelsTargetFrameRate()
		{
			Play.Boot();
			Play.ClickMenu("OptionsButton");
			EngineHost.RunFrames(5);
			// Entry 0 is the 30 FPS preset, which the level applies as
			// Application.targetFrameRate.
			Entry<FPSOptionEntry>().selectable.value = 0;
			EngineHost.RunFrames(2);
			Play.ClickMenu("ApplyButton");
			Play.Enter("Level01");
			Assert.Equal(30, Application.targetFrameRate);
		}

		[Fact]
		public void ThePostEffectsPresetChosenInTheOptionsSwitchesTheOfficeCamerasEffectsAndTheWindow()
		{
			Play.Boot();
			PostFxManagerPostProcessingBehaviour effects = Play.MenuObject("Main Camera").GetComponent<PostFxManagerPostProcessingBehaviour>();
			// By default the camera effects are on with a profile, the dust is shown and the
			// window uses the medium material.
			Assert.True(effects.enabled && effects.profile != null);
			Assert.True(Play.MenuObject("Dust").activeInHierarchy);
			Assert.Equal("WindowMedium", Play.MenuObject("Window").GetComponent<Renderer>().sharedMaterial.name);

			Play.ClickMenu("OptionsButton");
			EngineHost.RunFrames(5);
			// Entry 0 turns off the effects, hides the dust and gives the window the low material.
			Entry<PostFXOptionEntry>().selectable.value = 0;
			EngineHost.RunFrames(2);
			Play.ClickMenu("ApplyButton");
			Assert.False(effects.enabled);
			Assert.False(Play.MenuObject("Dust").activeInHierarchy);
			Assert.Equal("WindowLow", Play.MenuObject("Window").GetComponent<Renderer>().sharedMaterial.name);
		}

		// A profile, its options and the anti-aliasing manager started together, with the stored preset and the platform default given.
		AAOptionsManager StartAA(string stored, string platformDefault, bool alwaysOverwrite)
		{
			Restart();
			var profile = new SerializedProfile();
			profile.serializedOptions.aASetting = stored;
			byte[] bytes;
			ProfileSerializer.Serialize(profile, out bytes);
			Directory.CreateDirectory(dataPath);
			File.WriteAllBytes(ProfileFile, bytes);

			var go = new GameObject("Services");
			// The object stays inactive while presets and defaults are filled in, so the
			// components wake with them already set.
			go.SetActive(false);
			go.AddComponent<CSFileSystem.FileSystem>();
			go.AddComponent<ProfileStorage>();
			go.AddComponent<Profile>();
			go.AddComponent<OptionsProfile>();
			var aa = go.AddComponent<AAOptionsManager>();
			// There are three presets, with values 0, 2 and 4.
			foreach (var preset in new[] { ("NoAA", 0), ("2xMSAA", 2), ("4xMSAA", 4) })
				aa.aAPresets.Add(new AAOptionsManager.AAPreset { presetName = preset.Item1, value = preset.Item2 });
			if (platformDefault != null)
				aa.defaults.Add(new AAOptionsManager.DefaultAASettings { platform = PlatformHelper.GetPlatform(Application.platform), defaultPresetName = platformDefault, alwaysOverwrite = alwaysOverwrite });
			go.SetActive(true);
			// Frames run until the manager's state is Done, at most sixty.
			for (int i = 0; i < 60 && aa.State != YieldState.Done; i++)
				EngineHost.RunFrame();
			return aa;
		}

		[Fact]
		public void QualityPresetsComeFromTheProfileElseThePlatformDefaultElseTheFallback()
		{
			// The stored NoAA preset wins over a platform default that does not overwrite, which
			// gives 0.
			Assert.Equal(0, StartAA("NoAA", "4xMSAA", false).selectedAAPreset.value);
			// With alwaysOverwrite set, the platform default of 4xMSAA replaces the stored preset,
			// which gives 4.
			Assert.Equal(4, StartAA("NoAA", "4xMSAA", true).selectedAAPreset.value);
			// With nothing stored and no default, the fallback gives 2, and QualitySettings is set
			// to it.
			Assert.Equal(2, StartAA(null, null, false).selectedAAPreset.value);
			Assert.Equal(2, QualitySettings.antiAliasing);

			// A stored name that matches no preset logs an error.
			StartAA("Unknown", null, false);
			Assert.Contains("AA settings not found!", errors);
		}
	}
}
