/*
 * Picks the frame-rate preset at startup and records the selected preset's name in the options
 * profile. Once base initialization and OptionsProfile are ready, AwakeEx uses this platform's
 * default preset name if the saved name is empty or the defaults always overwrite, then falls back
 * to defaultFPSFallback if still empty. SetFPSToPreset looks that name up in fpsPresets.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TordeRel;
using UnityEngine;

public class FPSOptionsManager : SingletonInitializationBehaviour<FPSOptionsManager>
{
    FPSPreset _selectedFPSPreset;
    public FPSPreset selectedFPSPreset
    {
        get
        {
            return _selectedFPSPreset;
        }
        set
        {
            // Reassigning the same preset does nothing; a new one writes its name to the profile
            // and calls SetChanged.
            if (_selectedFPSPreset == value)
            {
                return;
            }
            _selectedFPSPreset = value;
            optionsProfile.fpsPreset = _selectedFPSPreset.presetName;
            this.SetChanged();
        }
    }

    public string defaultFPSFallback = "30FPS";

    public List<DefaultFPSSettings> defaults = new List<DefaultFPSSettings>();

    //a list of custom IQ-presists/quality-settings
    public List<FPSPreset> fpsPresets = new List<FPSPreset>();

    OptionsProfile optionsProfile;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(
            base.AwakeEx(),
            GetService(ref optionsProfile)
            );

        PlatformHelper.Platform platform = PlatformHelper.GetPlatform(Application.platform);

        DefaultFPSSettings currentDefaults = defaults.FirstOrDefault(x => x.platform == platform);

        string platformPreset = optionsProfile.fpsPreset;
        if (currentDefaults != null)
        {
            if(currentDefaults.alwaysOverwrite || string.IsNullOrEmpty(platformPreset))
            {
                platformPreset = currentDefaults.defaultPresetName;
            }
        }

        if (string.IsNullOrEmpty(platformPreset))
        {
            platformPreset = defaultFPSFallback;
        }

        SetFPSToPreset(platformPreset);
    }

    public void SetFPSToPreset(string presetName)
    {
        // An unknown name changes nothing, so without an earlier selection selectedFPSPreset stays
        // null.
        FPSPreset preset = fpsPresets.FirstOrDefault(x => x.presetName == presetName);
        if (preset != null)
        {
            // When the profile already holds this name, only the backing field is set, skipping
            // the profile write and SetChanged.
            if (preset.presetName != optionsProfile.fpsPreset)
                selectedFPSPreset = preset;
            else
                _selectedFPSPreset = preset;

        }
    }

    [System.Serializable]
    public class FPSPreset
    {
        public string presetName;
        public string presetDisplayNameLokaKey;
        public int value;
    }

    [System.Serializable]
    public class DefaultFPSSettings
    {
        public PlatformHelper.Platform platform;
        public bool alwaysOverwrite = false;
        public string defaultPresetName = "30FPS";
    }
}
