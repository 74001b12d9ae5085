/*
 * Singleton that keeps player preferences inside the loaded Profile service, with typed getters
 * that return null for unknown keys and setters that write through and then call SetChanged.
 * AwakeEx waits for base initialization, the Profile service and the file system service together,
 * then takes the serialized player prefs from the profile and sets isLoaded. The getters and
 * setters depend on that step, since ppProfile stays unassigned until it finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TordeRel;

// device profile that only handles the player preferences

public class ConsolePlayerPrefsProfile : SingletonInitializationBehaviour<ConsolePlayerPrefsProfile>{

    public bool isLoaded { get; private set; }

	private SerializedPlayerPrefs ppProfile;

    protected override IEnumerable AwakeEx()
    {
		isLoaded = false;

		Profile profile;

		yield return WaitAll(
            base.AwakeEx(),
            GetService<Profile>(out profile),
			WaitForServiceSync<CSFileSystem.FileSystem>(null)
        );

        ppProfile = profile.serializedProfile.serializedPlayerPrefs;
        isLoaded = true;
    }

    public void SetBool(string key, bool val)
    {
        ppProfile.SetBool(key, val);
        SetChanged();
    }

    public void SetString(string key, string val)
    {
        ppProfile.SetString(key, val);
        SetChanged();
    }

    public void SetInt(string key, int val)
    {
        ppProfile.SetInt(key, val);
        SetChanged();
    }

    public void SetFloat(string key, float val)
    {
        ppProfile.SetFloat(key, val);
        SetChanged();
    }

    /// <summary>
    /// Checks existence first, so callers can tell a missing key from a stored false.
    /// </summary>
    public bool? GetBool(string key)
    {
        if (!ppProfile.BoolExists(key))   
            return null;

        return ppProfile.GetBool(key);
    }

    public string GetString(string key)
    {
        if (!ppProfile.StringExists(key))
            return null;

        return ppProfile.GetString(key);
    }

    public int? GetInt(string key)
    {
        if (!ppProfile.IntExists(key))
            return null;

        return ppProfile.GetInt(key);
    }

    public float? GetFloat(string key)
    {
        if (!ppProfile.FloatExists(key))        
            return null;

        return ppProfile.GetFloat(key);
    }
}
