/*
 * Stores per-player progress for targets and level packages in the lists of
 * Profile.serializedProfile. Records are found by name and created on first lookup, so even
 * read-only queries can add an empty record. AwakeEx must complete before any other call, because
 * the lists are null until then. Changes to scores, completion and bridges call SetChanged so the
 * profile can be saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using TordeRel;
using UnityEngine;
using System.Collections;

/// <summary>
/// Profile Service
/// A service which are regularly saved within profile.
/// </summary>
[ExecuteInEditMode]
public class TargetProfile : SingletonInitializationBehaviour<TargetProfile>
{
    /// <summary>
    /// This holds the profile's own list object, so records added here end up in the saved data.
    /// </summary>
    [NonSerialized]
    private List<SerializedLevelPackage> levelPackages;
    /// <summary>
    /// This shares the list object with the profile in the same way, and is searched by target
    /// name.
    /// </summary>
    [NonSerialized]
    private List<SerializedLevel> levels;
    /// <summary>
    /// Obtained from the service lookup in AwakeEx.
    /// </summary>
    private Profile profile;

    protected override IEnumerable AwakeEx()
    {
        // Waits for both base initialization and the Profile service before the profile data is
        // read.
        yield return WaitAll(base.AwakeEx(), GetService(ref profile));
        var saveData = profile.serializedProfile;
        this.levelPackages = saveData.serializedLevelPackages;
        this.levels = saveData.serializedLevels;
    }

    public bool IsLevelPackageUnlocked(PackageInfo package)
    {
        // A package without targets is reported as locked.
        if (package.targets == null || package.targets.Count == 0)
        {
            return false;
        }
        // A package counts as unlocked once any one of its targets is unlocked.
        return package.targets.Exists(x => x.IsTargetUnlocked());
    }

    public void SetLevelPackageDone(PackageInfo package)
    {
        var target = GetOrCreateSerializedLevelPackage(package);
        target.done = true;
        SetChanged();
    }

    public bool IsTargetUnlocked(TargetInfo target)
    {
        // A target without prerequisites starts unlocked.
        if (target.preTargets == null || target.preTargets.Length == 0)
        {
            return true;
        }
        for (int i = 0; i < target.preTargets.Length; i++)
        {
            // Every prerequisite must be done at NORMAL level or a mode that compares at or above
            // it.
            if (!target.preTargets[i].IsTargetDone(SerializedLevel.Mode.NORMAL))
            {
                return false;
            }
        }
        return true;
    }

    public void SetTargetDone(TargetInfo target, SerializedLevel.Mode doneType)
    {
        var s = GetOrCreateSerializedTarget(target);
        // Max keeps whichever mode has the higher underlying value, so completing a lower mode
        // never lowers the stored one.
        s.done = (SerializedLevel.Mode)Math.Max((int)doneType, (int)s.done);
        UpdateOverallProgress();
        SetChanged();
        target.SetChanged();
    }

    public void SetTargetNotDone(TargetInfo target)
    {
        var s = GetOrCreateSerializedTarget(target);
        s.done = SerializedLevel.Mode.NONE;
        UpdateOverallProgress();
        SetChanged();
        target.SetChanged();
    }

    private void UpdateOverallProgress()
    {
        // The overall percentage is recomputed after every completion change so the statistics
        // stay current.
        StatisticsProfile.instance.overallProgress = LevelPackages.instance.GetOverallProgressInPercent();
    }

    public bool IsTargetDone(TargetInfo target, SerializedLevel.Mode doneType)
    {
        // Because the check uses >=, a target stored with a higher mode also counts as done for
        // every lower mode.
        return (int)GetOrCreateSerializedTarget(target).done >= (int)doneType;
    }


    public int GetHighScore(LevelTargetInfo level, SerializedLevel.Mode mode)
    {
        SerializedLevel s = GetOrCreateSerializedTarget(level);
        // There is one score field per level record, so every mode reads the same value.
        return s.score;
    }

    public void SetHighScore(LevelTargetInfo level, int score, SerializedLevel.Mode doneType)
    {
        SerializedLevel s = GetOrCreateSerializedTarget(level);
        s.score = score;
        SetChanged();
    }

    public void SaveBridge(string name, LevelTargetInfo level, BridgeSaveData saveData)
    {
        // A bridge with no links is not saved, and any existing savegame of that name stays
        // unchanged.
        if (saveData.links == null || saveData.links.Count == 0)
        {
            return;
        }
        SerializedLevel s = GetOrCreateSerializedTarget(level);
        SerializedBridgeSavegame serializedBridgeSavegame = GetOrCreateSerializedBridgeSavegame(name, s);
        serializedBridgeSavegame.data = saveData;
        // Local time is stored as a long and decoded with DateTime.FromBinary in
        // GetBridgeSavegameTimeStamp.
        serializedBridgeSavegame.timestamp = DateTime.Now.ToBinary();
        SetChanged();
    }
    public SerializedBridgeSavegame GetBridge(string name, LevelTargetInfo level)
    {
        // Checking first stops a lookup of a missing name from creating an empty savegame.
        if (!HasBridgeSavegame(name, level))
        {
            return null;
        }

        SerializedLevel s = GetOrCreateSerializedTarget(level);
        return GetOrCreateSerializedBridgeSavegame(name, s);
    }

    public void DeleteBridge(string name, LevelTargetInfo level)
    {
        SerializedLevel s = GetOrCreateSerializedTarget(level);
        if (!HasBridgeSavegame(name, level))
        {
            return;
        }

        // Removes the first savegame whose name matches. The check above ensures a match exists.
        s.serializedBridgeSavegames.RemoveAt(EnumerableHelper.IndexOf(s.serializedBridgeSavegames, x => x.name == name));
    }

    public bool HasBridgeSavegame(string name, LevelTargetInfo level)
    {
        SerializedLevel s = GetOrCreateSerializedTarget(level);
        // Names are compared with an exact, case-sensitive Equals.
        for (int i = 0; i < s.serializedBridgeSavegames.Count; i++)
        {
            SerializedBridgeSavegame bridgeSavegame = s.serializedBridgeSavegames[i];
            if (bridgeSavegame.name.Equals(name))
            {
                return true;
            }
        }
        return false;
    }

    public DateTime? GetBridgeSavegameTimeStamp(string name, LevelTargetInfo level)
    {
        SerializedBridgeSavegame savegame = GetBridge(name, level);
        if (savegame == null)
        {
            return null;
        }
        // Returns the local time stored by SaveBridge.
        return DateTime.FromBinary(savegame.timestamp);
    }

    private SerializedBridgeSavegame GetOrCreateSerializedBridgeSavegame(string name, SerializedLevel level)
    {
        // Returns the first record with the same name, so each name maps to a single savegame.
        for (int i = 0; i < level.serializedBridgeSavegames.Count; i++)
        {
            SerializedBridgeSavegame saveData = level.serializedBridgeSavegames[i];
            if (saveData.name.Equals(name))
            {
                return saveData;
            }
        }

        // A missing savegame is created with this name and appended. Its data is empty until the
        // caller fills it in.
        var s = new SerializedBridgeSavegame(name);
        level.serializedBridgeSavegames.Add(s);
        return s;
    }

    public int GetNumberOfLevelStarts(LevelTargetInfo level)
    {
        SerializedLevel s = GetOrCreateSerializedTarget(level);
        return s.numberOfLevelStarts;
    }

    public void SetNumberOfLevelStarts(LevelTargetInfo level, int numberOfLevelStarts)
    {
        SerializedLevel s = GetOrCreateSerializedTarget(level);
        s.numberOfLevelStarts = numberOfLevelStarts;
        SetChanged();
    }

    public SerializedLevel GetOrCreateSerializedTarget(TargetInfo target)
    {
        return GetOrCreateSerializedTarget(target.name);
    }

    public SerializedLevel GetOrCreateSerializedTarget(string target)
    {
        // Linear search by exact name.
        for (int i = 0; i < levels.Count; i++)
        {
            if (levels[i].name.Equals(target))
            {
                return levels[i];
            }
        }
        // A missing record is appended and returned, so later lookups for the same name find it.
        levels.Add(new SerializedLevel(target));
        return levels[levels.Count() - 1];
    }


    public SerializedLevelPackage GetOrCreateSerializedLevelPackage(PackageInfo level)
    {
        return GetOrCreateSerializedLevelPackage(level.name);
    }

    public SerializedLevelPackage GetOrCreateSerializedLevelPackage(string packageName)
    {
        // Packages use the same find-or-append pattern as levels.
        for (int i = 0; i < levelPackages.Count; i++)
        {
            if (levelPackages[i].name.Equals(packageName))
            {
                return levelPackages[i];
            }
        }
        levelPackages.Add(new SerializedLevelPackage(packageName));
        return levelPackages[levelPackages.Count() - 1];
    }
}
