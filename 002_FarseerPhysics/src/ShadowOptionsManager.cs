/*
 * Chooses a named shadow preset and pushes its shadow quality, resolution and projection into
 * Unity's QualitySettings. On awake it takes the preset name from the options profile, a
 * per-platform default or the global fallback. SetQualityToPreset then resolves that name against
 * shadowPresets and applies it. The selection is mirrored into the options profile's shadowPreset.
 * Each preset maps platforms to ShadowOption entries and has a fallback for platforms it does not
 * list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TordeRel;
using UnityEngine;

public class ShadowOptionsManager : SingletonInitializationBehaviour<ShadowOptionsManager> 
{
	[Serializable]
	public class DefaultShadowSettings
	{
		public PlatformHelper.Platform platform;
		public bool alwaysOverwrite;
		public string defaultPresetName = "Medium";
	}

	[Serializable]
	public class ShadowPreset
	{
		[Serializable]
		public class FXAssetContainer
		{
			public PlatformHelper.Platform platform;
			public ShadowOption shadowOptions;
		}
		
		public string presetName;
		public string presetDisplayNameLokaKey;
		public ShadowOption fallback;
		public List<FXAssetContainer> mapping = new List<FXAssetContainer>();
	}

	public string defaultShadowFallback = "Medium";
	public List<DefaultShadowSettings> defaults = new List<DefaultShadowSettings>();
	public List<ShadowPreset> shadowPresets = new List<ShadowPreset>();

	ShadowPreset _selectedShadowPreset;
	OptionsProfile optionsProfile;

	public ShadowPreset selectedShadowPreset
	{
		get { return _selectedShadowPreset; }
		set
		{
			if(_selectedShadowPreset == value)
			{
				return;
			}

			_selectedShadowPreset = value;
			optionsProfile.shadowPreset = _selectedShadowPreset.presetName;
			SetChanged();
		}
	}

	protected override IEnumerable AwakeEx()
	{
		yield return WaitAll(base.AwakeEx(), GetService(ref optionsProfile, null, false, true));
		
		var platform = PlatformHelper.GetPlatform(Application.platform);

		var settings = defaults.FirstOrDefault(x => x.platform == platform);
		string presetName = optionsProfile.shadowPreset;
			
		// A platform default replaces the stored name when alwaysOverwrite is set or nothing is
		// stored. For example, a stored "High" with alwaysOverwrite false stays "High".
		if (settings != null)
		{
			if (settings.alwaysOverwrite || string.IsNullOrEmpty(presetName))
			{
				presetName = settings.defaultPresetName;
			}
		}

		if (string.IsNullOrEmpty(presetName))
		{
			presetName = defaultShadowFallback;
		}

		SetQualityToPreset(presetName);
	}

	public void SetQualityToPreset(string presetName)
	{
		var found = shadowPresets.FirstOrDefault(x => x.presetName == presetName);
		if (found != null)
		{
			// When the name already matches the profile, only the backing field is set, so the
			// profile is not rewritten and SetChanged is not raised. An unknown name leaves the
			// current selection in place and simply reapplies it.
			if (found.presetName != optionsProfile.shadowPreset)
			{
				selectedShadowPreset = found;
			}
			else
			{
				_selectedShadowPreset = found;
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
		if (selectedShadowPreset == null)
		{
			Debug.LogError("Shadow settings not found!");
			return;
		}

		var found = selectedShadowPreset.mapping.FirstOrDefault(x => x.platform == PlatformHelper.GetPlatform(Application.platform));
		// Platforms missing from the preset's mapping use its fallback options.
		var shadows = found == null ? selectedShadowPreset.fallback : found.shadowOptions;
		
		// Each QualitySettings value is written only when it differs from the current one.
		if(QualitySettings.shadows != shadows.shadowQuality)
		{
			QualitySettings.shadows = shadows.shadowQuality;
		}
		
		if(QualitySettings.shadowResolution != shadows.shadowResolution)
		{
			QualitySettings.shadowResolution = shadows.shadowResolution;	
		}

		if(QualitySettings.shadowProjection != shadows.shadowProjection)
		{
			QualitySettings.shadowProjection = shadows.shadowProjection;	
		}
	}
}
