/*
 * Level-type target that copies its material, budget and difficulty settings from a
 * LevelTargetConfigEntry. Per-player state, such as high scores, start counts, completion and
 * bridge savegames, is stored through the TargetProfile singleton, keyed by this target. The full
 * level content (sLevelData) is loaded only on request, through LevelStorage and
 * LevelDataSerializer, and calculatedLevelHash is computed from the same raw bytes. SetDone
 * updates the high score and raises FirstTimeDone before the base class records completion, so the
 * first-time checks still see the old state.
 */
using System;
using System.Collections.Generic;
using TordeRel;
using TordeRel.Math;
using UnityEngine;
using System.Linq;
public class LevelTargetInfo : TargetInfo
{
    /// <summary>
    /// NonSerialized, because its easier to read like that. Its saved within the SerializedLevelData.
    /// </summary>
    [NonSerialized]
    public readonly bool hasWood;
    /// <summary>
    /// NonSerialized, because its easier to read like that. Its saved within the SerializedLevelData.
    /// </summary>
    [NonSerialized]
    public readonly bool hasSteel;
    /// <summary>
    /// NonSerialized, because its easier to read like that. Its saved within the SerializedLevelData.
    /// </summary>
    [NonSerialized]
    public readonly bool hasCable;
    /// <summary>
    /// NonSerialized, because its easier to read like that. Its saved within the SerializedLevelData.
    /// </summary>
    [NonSerialized]
    public readonly int budget;
    /// <summary>
    /// NonSerialized, because its easier to read like that. Its saved within the SerializedLevelData.
    /// </summary>
    [NonSerialized]
    public readonly bool onlyDriving;
    /// <summary>
    /// Cache filled on first read of availableBridgeLinkMaterials. Because the flags are readonly,
    /// it never needs rebuilding.
    /// </summary>
    private List<BridgeLinkType> _availableBridgeLinkMaterials;
    /// <summary>
    /// NonSerialized, because its easier to read like that. Its saved within the SerializedLevelData.
    /// </summary>
    [NonSerialized]
    public readonly LevelTargetConfigEntry.LevelTargetDifficultyConfiguration[] difficultyConfigurations = {
        new LevelTargetConfigEntry.LevelTargetDifficultyConfiguration(1, 0, 0)
    };
    /// <summary>
    /// Stays null until LoadFullLevelData has loaded and deserialized the level bytes. It is also
    /// null after a failed deserialization.
    /// </summary>
    public SerializedLevelData sLevelData;
    /// <summary>
    /// Stays -1 until level data has been loaded successfully.
    /// </summary>
    [NonSerialized]
    public int calculatedLevelHash = -1;

    /// <summary>
    /// The base constructor takes the id as its last argument, after preLevels.
    /// </summary>
    public LevelTargetInfo(PackageInfo packageInfo, int id, string name, string title, TargetInfo[] preLevels, LevelTargetConfigEntry configentry)
        : base(packageInfo, name, title, preLevels, id)
    {
        hasWood = configentry.hasWood;
        hasSteel = configentry.hasSteel;
        hasCable = configentry.hasCable;
        budget = configentry.budget;
        onlyDriving = configentry.onlyDriving;
        // Replaces the one-entry default. GetConfiguration clamps its index, so a config with only
        // one entry serves both NORMAL and HARD.
        difficultyConfigurations = configentry.difficultyConfigurations;
    }

    /// <summary>
    /// hasWood is not consulted here. Wood is added only when neither steel nor cable is enabled.
    /// For example, steel only gives [Steel], steel with cable gives [Steel, Cable], and neither
    /// gives [Wood].
    /// </summary>
    public List<BridgeLinkType> availableBridgeLinkMaterials
    {
        get
        {
            if (_availableBridgeLinkMaterials == null)
            {
                _availableBridgeLinkMaterials = new List<BridgeLinkType>();

                if (hasSteel)
                {
                    _availableBridgeLinkMaterials.Add(BridgeLinkType.Steel);
                }

                if (hasCable)
                {
                    _availableBridgeLinkMaterials.Add(BridgeLinkType.Cable);
                }

                // This fallback ensures the list is never empty.
                if (_availableBridgeLinkMaterials.Count == 0)
                {
                    _availableBridgeLinkMaterials.Add(BridgeLinkType.Wood);
                }
            }
            return _availableBridgeLinkMaterials;
        }
    }

    /// <summary>
    /// The count lives in the profile record, not in this object. The only caller of the private
    /// setter is OnLevelReset.
    /// </summary>
    public int numberOfLevelStarts {
        get {
            return TargetProfile.instance.GetNumberOfLevelStarts(this);
        }
        // Marks this target as changed after writing the count to the profile.
        private set {
            TargetProfile.instance.SetNumberOfLevelStarts(this, value);
            SetChanged();
        }
    }

    /// <summary>
    /// NORMAL maps to index 0 and HARD to index 1. Any other mode keeps index 0.
    /// </summary>
    public LevelTargetConfigEntry.LevelTargetDifficultyConfiguration GetConfiguration(SerializedLevel.Mode mode)
    {
        int configIndex = 0;
        switch (mode)
        {
            case SerializedLevel.Mode.NORMAL:
                configIndex = 0;
                break;
            case SerializedLevel.Mode.HARD:
                configIndex = 1;
                break;
        }
        // Clamping prevents an out-of-range index. For example, HARD with a one-entry array gives
        // Min(1, 0) = 0, the NORMAL settings.
        return difficultyConfigurations[Mathf.Min(configIndex, difficultyConfigurations.Length - 1)];
    }

    /// <summary>
    /// HARD becomes playable once NORMAL is done. Any mode other than NORMAL or HARD is reported as
    /// locked.
    /// </summary>
    public bool DifficultyUnlocked(SerializedLevel.Mode mode)
    {
        if (mode == SerializedLevel.Mode.NORMAL)
        {
            return true;
        }
        if (mode == SerializedLevel.Mode.HARD)
        {
            return IsTargetDone(SerializedLevel.Mode.NORMAL);
        }
        return false;
    }

    /// <summary>
    /// The score is read from the profile record for this level.
    /// </summary>
    public override int GetHighScore(SerializedLevel.Mode mode)
    {
        return TargetProfile.instance.GetHighScore(this, mode);
    }

    /// <summary>
    /// The score is stored under the difficulty LevelController is currently running.
    /// </summary>
    public void SetHighScore(int score)
    {
        TargetProfile.instance.SetHighScore(this, score, LevelController.instance.currentDifficulty);
    }

    public override TargetType GetTargetType()
    {
        return TargetType.LEVEL;
    }

    /// <summary>
    /// Is fired if a level is first time solved.
    /// Level first value is the levelInfo.
    /// SerializedLevel.Mode second value refers to the mode played.
    /// </summary>
    public event Action<LevelTargetInfo, SerializedLevel.Mode> FirstTimeDone;

    /// <summary>
    /// The high score is checked first, and the FirstTimeDone checks run before base.SetDone
    /// records the new state. Done in the other order, the checks would already see the level as
    /// done.
    /// </summary>
    public override void SetDone(SerializedLevel.Mode mode)
    {
        CheckHighScore();
        if (this.FirstTimeDone != null)
        {
            // Any completion counts as a first NORMAL solve if NORMAL was not done yet. So a
            // first-ever HARD win raises the event twice: once for NORMAL, then once for HARD.
            if (!IsTargetDone(SerializedLevel.Mode.NORMAL))
            {
                this.FirstTimeDone(this, SerializedLevel.Mode.NORMAL);
            }
            // No NORMAL check is needed here because NORMAL was handled just above.
            if (mode == SerializedLevel.Mode.HARD && !IsTargetDone(mode))
            {
                this.FirstTimeDone(this, mode);
            }
        }
        base.SetDone(mode);
    }

    private void CheckHighScore()
    {
        // With no score binding there is no round score, so the stored high score is left as it
        // is.
        if(LevelAnalytic.scoreAnalyticBinding == null) // Can happen on editor.
        {
            return;
        }
        int newScore = LevelAnalytic.scoreAnalyticBinding.Data.ScoreThisRound;
        int oldScore = GetHighScore(LevelController.instance.currentDifficulty);
        // An old score of -1 means no score has been stored yet, so any new score is accepted.
        // Otherwise the new score must be strictly higher, for example 150 replaces 120 but 120
        // does not replace 120.
        if (newScore > oldScore || oldScore == -1)
        {
            SetHighScore(newScore);
        }
    }

    public void OnLevelReset()
    {
        // The increment reads the count from the profile, adds one, and writes it back through the
        // private setter, which also calls SetChanged.
        numberOfLevelStarts++;
    }

    /// <summary>
    /// Without a name, the bridge is written to the "autoSave" slot.
    /// </summary>
    public void SaveBridge(BridgeSaveData bridgeSaveData, string name = "autoSave")
    {
        TargetProfile.instance.SaveBridge(name, this, bridgeSaveData);
    }

    public BridgeSaveData ReadBridge(string name = "autoSave")
    {
        SerializedBridgeSavegame bS = TargetProfile.instance.GetBridge(name, this);
        if (bS == null)
        {
            return null;
        }
        return bS.data;
    }

    /// <summary>
    /// Empty names and "autoSave" are ignored, so the autosave slot cannot be removed through this
    /// method.
    /// </summary>
    public void DeleteBridge(string name)
    {
        if (string.IsNullOrEmpty(name) || name == "autoSave")
        {
            return;
        }
        TargetProfile.instance.DeleteBridge(name, this);
    }

    public bool HasBridgeSavegame(string name = "autoSave")
    {
        return TargetProfile.instance.HasBridgeSavegame(name, this);
    }

    /// <summary>
    /// Only the seven named slots "slot0" to "slot6" are checked. An "autoSave" bridge does not
    /// count.
    /// </summary>
    public bool HasAnyBridgeSavegame()
    {
        return TargetProfile.instance.HasBridgeSavegame("slot0", this) 
            || TargetProfile.instance.HasBridgeSavegame("slot1", this) 
            || TargetProfile.instance.HasBridgeSavegame("slot2", this) 
            || TargetProfile.instance.HasBridgeSavegame("slot3", this) 
            || TargetProfile.instance.HasBridgeSavegame("slot4", this) 
            || TargetProfile.instance.HasBridgeSavegame("slot5", this) 
            || TargetProfile.instance.HasBridgeSavegame("slot6", this);
    }

    public DateTime? GetBridgeSavegameTimestamp(string name)
    {
        return TargetProfile.instance.GetBridgeSavegameTimeStamp(name, this);
    }

    /// <summary>
    /// The callbacks may run now or in a later frame, depending on how LevelStorage loads the file.
    /// OnDone is not called when reading or deserialization fails.
    /// </summary>
    private void LoadLevelData(Action OnDone = null)
    {
        LevelStorage.instance.Read(name, (bytes) =>
        {
            // Deserialize writes straight into sLevelData, so a failed attempt leaves it null.
            if (!LevelDataSerializer.Deserialize(bytes, out sLevelData))
            {
                Debug.LogError("Deserializing level data failed!");
                return;
            }
            // The hash is taken from the raw file bytes with the same FastHash that
            // LevelDataSerializer.Serialize uses.
            calculatedLevelHash = FastHash.ComputeHash(bytes);
            if (OnDone != null)
            {
                OnDone();
            }
        }, (ex) =>
        {
            Debug.Log("Error loading File " + name);
            Debug.LogError(ex);
        });       
    }

    /// <summary>
    /// When data is already loaded and no reload is forced, OnDone runs synchronously. When loading
    /// is needed, it runs only after a successful load.
    /// </summary>
    public void LoadFullLevelData(bool forceReload = false, Action OnDone = null)
    {
        if (sLevelData == null || forceReload)
        {
            Debug.Log("Loading full level data of level: " + this.name);
            LoadLevelData(OnDone);
        }
        else
        {
            Debug.Log("Full leveldata already loaded for level " + this.name);
            if (OnDone != null)
            {
                OnDone();
            }
        }
        
    }
}
