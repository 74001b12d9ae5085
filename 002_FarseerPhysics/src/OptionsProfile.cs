/*
 * Exposes the player's option settings as properties over the options record held inside the
 * Profile service's serialized profile. These cover volumes, controller cursor sensitivity,
 * notification and tutorial switches, and the graphics, frame-rate and language presets. AwakeEx
 * waits for Profile and then takes that record, so no property may be used before that has
 * happened. Each setter stores the value and calls SetChanged.
 */
using System;
using System.Collections;
using TordeRel;
using TordeRel.CheatGui;

public class OptionsProfile : SingletonInitializationBehaviour<OptionsProfile>
{
    // Options
    [NonSerialized]
    private SerializedOptions serializedOptions;

    /// <summary>
    /// The number and bool setters call SetChanged on every assignment, even when the value is
    /// unchanged, unlike the string setters further down.
    /// </summary>
    [CheatGuiDisplayableAttribute(true, true)]
    public float effectVolume
    {
        get { return serializedOptions.effectVolume; }
        set { serializedOptions.effectVolume = value; SetChanged(); }
    }

    [CheatGuiDisplayableAttribute(true, true)]
    public float musicVolume
    {
        get { return serializedOptions.musicVolume; }
        set { serializedOptions.musicVolume = value; SetChanged(); }
    }

    [CheatGuiDisplayableAttribute(true, true)]
    public float voiceVolume
    {
        get { return serializedOptions.voiceVolume; }
        set { serializedOptions.voiceVolume = value; SetChanged(); }
    }

    [CheatGuiDisplayableAttribute(true, true)]
    public float cursorSensitivity
    { 
        get { return serializedOptions.controllerCursorSensitivity; } 
        set { serializedOptions.controllerCursorSensitivity = value; SetChanged(); }
    }

    [CheatGuiDisplayableAttribute(true, true)]
    public bool showNotifications
    {
        get { return serializedOptions.showNotifications; }
        set { serializedOptions.showNotifications = value; SetChanged(); }
    }

    [CheatGuiDisplayableAttribute(true, true)]
    public bool tutorialsEnabled
    {
        get { return serializedOptions.tutorialsEnabled; }
        set { serializedOptions.tutorialsEnabled = value; SetChanged(); }
    }

    [CheatGuiDisplayableAttribute(true, true)]
    public string postFxPreset
    {
        get { return serializedOptions.postFXPreset; }
        set
        {
            // String == compares contents, so assigning an equal string, such as the same preset
            // name picked again, leaves the record untouched and skips SetChanged.
            if(serializedOptions.postFXPreset == value) return;
            serializedOptions.postFXPreset = value;
            SetChanged();
        }
    }

    [CheatGuiDisplayableAttribute(true, true)]
    public string aAPreset
    {
        get { return serializedOptions.aASetting; }
        set
        {
            if(serializedOptions.aASetting == value) return;
            serializedOptions.aASetting = value;
            SetChanged();
        }
    }

    [CheatGuiDisplayableAttribute(true, true)]
    public string shadowPreset
    {
        get { return serializedOptions.shadowPreset; }
        set
        {
            if(serializedOptions.shadowPreset == value) return;
            serializedOptions.shadowPreset = value;
            SetChanged();
        }
    }

    public string fpsPreset
    {
        get { return serializedOptions.fpsPreset; }
        set
        {
            if(serializedOptions.fpsPreset == value) return;
            serializedOptions.fpsPreset = value;
            SetChanged();
        }
    }

    public string selectedLanguage
    {
        get { return serializedOptions.selectedLanguage; }
        set
        {
            if(serializedOptions.selectedLanguage == value) return;
            serializedOptions.selectedLanguage = value;
            SetChanged();
        }
    }

	protected override IEnumerable AwakeEx ()
	{
		Profile profile;
		yield return WaitAll (base.AwakeEx (), GetService<Profile> (out profile));

		// Reads profile.serializedProfile right after the wait, so Profile must have loaded or
		// created its serialized profile by then; otherwise this line throws.
		serializedOptions = profile.serializedProfile.serializedOptions;
	}
}
