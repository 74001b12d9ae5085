/*
 * Picks an anti-aliasing preset when the scene starts and writes its sample count into Unity's
 * QualitySettings. AwakeEx waits for the OptionsProfile service. It then takes a preset name from
 * the stored profile value, the matching per-platform default, or defaultAAFallback, in that
 * order, and hands the name to SetQualityToPreset. Going through the selectedAAPreset setter
 * writes the chosen name back into the profile and calls SetChanged. OnServiceChanged applies the
 * current selection again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TordeRel;
using System.Xml.Serialization;

public class AAOptionsManager : SingletonInitializationBehaviour<AAOptionsManager>
{
	public string defaultAAFallback = "2xMSAA";

	[Serializable]
	public class DefaultAASettings
	{
		public PlatformHelper.Platform platform;
		public bool alwaysOverwrite;
		public string defaultPresetName = "2xMSAA";
	}
	public List<DefaultAASettings> defaults = new List<DefaultAASettings>();

	[Serializable]
	public class AAPreset
	{
		public string presetName;
		public string presetDisplayNameLokaKey;
		public int value;
	}
	public List<AAPreset> aAPresets = new List<AAPreset>();

	private AAPreset _selectedAAPreset;
	public AAPreset selectedAAPreset
	{
		get { return _selectedAAPreset; }
		// The value must not be null, because its presetName is copied into the profile.
		set 
		{
			// Assigning the preset that is already selected returns early, so neither the profile
			// is written nor SetChanged raised.
			if (_selectedAAPreset == value)
				return;

			_selectedAAPreset = value;
			optionsProfile.aAPreset = _selectedAAPreset.presetName;
			SetChanged();
		}
	}

	OptionsProfile optionsProfile;
	protected override IEnumerable AwakeEx()
	{
		yield return InitializationBehaviour.WaitAll(base.AwakeEx(), GetService<OptionsProfile>(ref optionsProfile));

		var platform = PlatformHelper.GetPlatform(Application.platform);
		var defaultAASettings = defaults.FirstOrDefault(x => x.platform == platform);

		var newAAPreset = optionsProfile.aAPreset;
		if (defaultAASettings != null)
		{
			// With alwaysOverwrite set, the platform default replaces whatever the profile stored;
			// without it, only an empty stored name is replaced.
			if (defaultAASettings.alwaysOverwrite || string.IsNullOrEmpty(newAAPreset))
			{
				newAAPreset = defaultAASettings.defaultPresetName;
			}
		}
		if (string.IsNullOrEmpty(newAAPreset))
		{
			newAAPreset = defaultAAFallback;
		}

		SetQualityToPreset(newAAPreset);
	}

	public void SetQualityToPreset(string presetName)
	{
		// A name that matches no preset leaves the previous selection in place; SetQualitySettings
		// then still runs and logs an error if nothing was ever selected.
		var newPreset = aAPresets.FirstOrDefault(x => x.presetName == presetName);
		if (newPreset != null)
		{
			// A different name goes through the setter so the profile is updated and SetChanged
			// fires; the same name sets only the field, so no change is announced.
			if (newPreset.presetName != optionsProfile.aAPreset)
			{
				selectedAAPreset = newPreset;
			}
			else
			{
				_selectedAAPreset = newPreset;
			}
		}
		SetQualitySettings();
	}

	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();
		SetQualitySettings();
	}

	public void SetQualitySettings()
	{
		if (selectedAAPreset == null)
		{
			Debug.LogError("AA settings not found!");
			return;
		}

		// Compares first so the same sample count is not written again.
		if (QualitySettings.antiAliasing != selectedAAPreset.value)
			QualitySettings.antiAliasing = selectedAAPreset.value;
	}
}
