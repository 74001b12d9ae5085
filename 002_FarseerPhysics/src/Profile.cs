/*
 * Owns the player's serialized profile and its lifetime. On startup it takes bytes kept for a
 * quick restart; otherwise it asks ProfileStorage whether the profile file exists, then reads it
 * or creates a new one, and then marks itself initialized. Loading goes through ProfileSerializer,
 * and a failed deserialization is replaced by a fresh profile that is written back at once. Write
 * serializes the whole record and hands it to storage. It is called on reset, quit and pause, and
 * does nothing until initialized is set.
 */
using System;
using System.Collections;
using TordeRel;
using TordeRel.CheatGui;
using UnityEngine;

public class Profile : SingletonInitializationBehaviour<Profile>
{
    public delegate void OffsetHandler(int delta);

    // SerializedProfile
    [NonSerialized]
    public SerializedProfile serializedProfile;

    // Sub-Profiles
    public StatisticsProfile statistics { get; private set; }

    // Profile flags
    public bool initialized { get; private set; }

    // Used to restart the game quickly with keeping this profile
    public static byte[] profileToLoadOnRestart = null;

    // Is the game Unlocked after the premium upgrade.
    [CheatGuiDisplayableAttribute(true, true)]
    public bool premiumUpgradePurchased
    {
        get
        {
            // Stored as an int: only 1 reads as true and any other stored value reads as false,
            // while the setter writes 1 or 0.
            int value =  0;
            serializedProfile.premiumUpgradePurchased.Get(out value);
            return value == 1 ? true : false;
        }
        set
        {
            serializedProfile.premiumUpgradePurchased.Set(value ? 1 : 0);
            SetChanged();
        }
    }

    public event Action PremiumVersionUnlocked;

	[CheatGuiDisplayableAttribute(true, true)]
	public bool appRated
	{
		get { return serializedProfile.appRated; }
		set { serializedProfile.appRated = value; SetChanged(); }
	}

    protected override IEnumerable AwakeEx()
    {
        // wait for base
        yield return base.AwakeEx();

        // If a profile was loaded when restart the game was triggered, we load that one
        // otherwise we try to load the profile from file or create a new one
        if (Profile.profileToLoadOnRestart != null)
        {
            // Clearing the static after loading makes a later start read from storage again
            // instead of reusing the same bytes.
            Load(Profile.profileToLoadOnRestart);
            Profile.profileToLoadOnRestart = null;
        }
        else
        {
            LoadOrCreateSerializedProfile();

            // A file that exists but can't be read is loaded as null, which Load replaces with a
            // new profile, so this loop ends.
            while (serializedProfile == null)
            {
                yield return null;
            }
        }

        // Set this global flag
        initialized = true;
    }

    private void LoadOrCreateSerializedProfile()
    {
        ProfileStorage.DoesProfileExist(OnProfileExists, OnProfileNotExists);
    }

    private void OnProfileExists()
    {
        ProfileStorage.Read(OnReadComplete);
    }

    private void OnReadComplete(byte[] bytes)
    {
        Load(bytes); 
    }

    private void OnProfileNotExists()
    {
        Debug.Log("No profile exists. Creating new profile.");

        serializedProfile = CreateInitialProfile();
        // initialized is set before Write, here and in Load's failure path, because Write returns
        // early otherwise and the new profile would stay unsaved.
        initialized = true;

        Write();
    }

    private void Load(byte[] bytes)
    {
        // On success serializedProfile is the deserialized record, and initialized stays false
        // until AwakeEx sets it after the wait loop.
        ProfileSerializer.DeSerializationStatus ds = ProfileSerializer.Deserialize(bytes, out serializedProfile);
        if (ds != ProfileSerializer.DeSerializationStatus.Success)
        {
            Debug.LogError("Profile Deserialization failed: " + ds);
            serializedProfile = CreateInitialProfile();
            initialized = true;
            Write();
        }
    }

    private SerializedProfile CreateInitialProfile()
    {
        SerializedProfile serializedProfile = new SerializedProfile();

        return serializedProfile;
    }

    public void Write()
    {
        if (!initialized) return; 

        byte[] bytes;

        if (ProfileSerializer.Serialize(serializedProfile, out bytes) == ProfileSerializer.DeSerializationStatus.Success)
        {
            ProfileStorage.Write(bytes);
        }
        else
        {
            Debug.LogError("Error Serializing Profile!");
        }
    }

    public void CreateNewProfile()
    {
        // The lists are cleared in place rather than replaced, so objects holding the same list,
        // such as TutorialProfile's tutorial states, see the reset. Options, the premium flag and
        // appRated are kept.
        serializedProfile.serializedLevelPackages.Clear();
        serializedProfile.serializedLevels.Clear();
        serializedProfile.serializedTutorialStates.Clear();
        serializedProfile.serializedStatistics = new SerializedStatistics();
        serializedProfile.serializedTips = new SerializedTips();
        
        Write();
        
        SetChanged();
    }

    private void OnApplicationQuit()
    {
        Debug.Log("OnApplicationQuit called");

        Write();
    }

    void OnApplicationPause(bool pause) 
    {
        if(pause)
        {
            Debug.Log(DateTimeHelper.ToSortableUtcStringFast(DateTime.UtcNow) + " Paused");
        }
        else
        {
            Debug.Log(DateTimeHelper.ToSortableUtcStringFast(DateTime.UtcNow) + " Resumed");
        }

        // Only pausing saves; resuming just logs.
        if (pause) 
        {
            Write();
        }
    }
}
