/*
 * Chooses the active post-processing preset and hands out its profiles by mapping name. At startup
 * the stored preset name is replaced by the platform default when that entry forces an overwrite
 * or nothing is stored, then by defaultFallback if still empty, and is applied by name. Selecting
 * a different preset records its name in the options profile and signals a change, which listeners
 * use to fetch profiles with GetProfile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TordeRel;
using UnityEngine;
using UnityEngine.PostProcessing;


public class PostFXOptionsManager : SingletonInitializationBehaviour<PostFXOptionsManager>
{
    [Serializable]
    public class DefaultPostFX
    {
        public PlatformHelper.Platform platform;
        public bool alwaysOverwrite;
        public string defaultPresetName = "Medium";
    }

    [Serializable]
    public class FXPreset
    {
        [Serializable]
        public class FXAssetContainer
        {
            public string mappingName;
            public PostProcessingProfile profile;
        }

        public string presetName;
        public string presetDisplayNameLokaKey;
        public List<FXAssetContainer> profiles = new List<FXAssetContainer>();
    }

    FXPreset _selectedPreset;
    OptionsProfile optionsProfile;

    public string defaultFallback = "Medium";

    public List<DefaultPostFX> defaults = new List<DefaultPostFX>();
    public List<FXPreset> fxPresets = new List<FXPreset>();

    public FXPreset selectedPreset
    {
        get
        {
            return _selectedPreset;
        }
        set
        {
            // Reassigning the same preset object writes nothing and signals no change.
            if (_selectedPreset == value)
            {
                return;
            }
            _selectedPreset = value;
            optionsProfile.postFxPreset = _selectedPreset.presetName;
            SetChanged();
        }
    }

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(
            base.AwakeEx(), 
            GetService(out optionsProfile)
            );

        var platform = PlatformHelper.GetPlatform(Application.platform);
        // Only the first entry for the platform is used; later duplicates are ignored.
        var platformPreset = defaults.FirstOrDefault(x => x.platform == platform);
        var preset = optionsProfile.postFxPreset;

        if (platformPreset != null)
        {
            if (platformPreset.alwaysOverwrite || string.IsNullOrEmpty(preset))
            {
                preset = platformPreset.defaultPresetName;
            }
        }

        // Example: nothing stored and no entry for the platform gives "Medium" from
        // defaultFallback.
        if (string.IsNullOrEmpty(preset))
        {
            preset = defaultFallback;
        }

        SetQualityToPreset(preset);
    }

    public void SetQualityToPreset(string presetName)
    {
        // An unknown name changes nothing; if no preset was ever selected, GetProfile keeps
        // returning null.
        var preset = fxPresets.FirstOrDefault(x => x.presetName == presetName);
        if (preset != null)
        {
            if (preset.presetName != optionsProfile.postFxPreset)
            {
                selectedPreset = preset;
            }
            else
            {
                // The name already matches the stored option, so the field is set directly: no
                // profile write and no change signal.
                _selectedPreset = preset;
            }
        }
    }

    public PostProcessingProfile GetProfile(string mappingName)
    {
        if(selectedPreset == null)
        {
            return null;
        }
        FXPreset.FXAssetContainer item = selectedPreset.profiles.FirstOrDefault(x => x.mappingName == mappingName);
        
        return item == null ? null : item.profile;
    }
}
