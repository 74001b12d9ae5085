/*
 * Builds the game's level packages and their targets from the level configuration, then tracks
 * which package is selected. AwakeEx waits for the configuration, statistics profile and selection
 * binding services, then calls DeSerializeLevelsFile. That method groups configuration entries by
 * package name and gives packages ids 1, 2, 3 in the order of that list. It also fills allTargets,
 * which spans every package. The next and previous navigation relies on each package's id being
 * its list index plus one. Done and unlocked state is read from and written to TargetProfile,
 * while statisticsProfile is updated when a level is first finished.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;
using System.Collections;
using TordeRel;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Random = UnityEngine.Random;

public class LevelPackages : SingletonInitializationBehaviour<LevelPackages>
{
    /// <summary>
    /// Rebuilt in AwakeEx; it is indexed by id - 1 during navigation.
    /// </summary>
    public List<PackageInfo> levelPackages;

    private SelectedLevelPackageBinding selectedLevelPackageBinding;
    private PackageInfo selectedLevelPackage;
    public PackageInfo SelectedLevelPackage
    {
        get { return selectedLevelPackage; }
        private set
        {
            // Returning early on an equal value means the binding and SetChanged fire only on a
            // real change.
            if (selectedLevelPackage == value)
            {
                return;
            }
            selectedLevelPackage = value;
            selectedLevelPackageBinding.SetImmediate(selectedLevelPackage);
            SetChanged();
        }
    }

    private Configuration configuration;
    private StatisticsProfile statisticsProfile;

    /// <summary>
    /// Holds every target of every package in the order DeSerializeLevelsFile creates them, which
    /// is also ascending consecutiveNumber order.
    /// </summary>
    private List<TargetInfo> allTargets = new List<TargetInfo>(100);

    /// <summary>
    /// Searches the selected package, not necessarily currentTarget's own package, for the first
    /// later target of the wanted type, then moves on package by package. For example, with current
    /// number 5 and package 1 holding targets 1 to 6 where 6 is a story, asking for LEVEL skips 6
    /// and returns the first level of package 2.
    /// </summary>
    public TargetInfo GetNextTarget(TargetInfo currentTarget, TargetInfo.TargetType? targetType = null)
    {
        if (selectedLevelPackage == null)
        {
            return null;
        }

        var package = SelectedLevelPackage;
        while (true)
        {
            var nextTarget = package.targets.FirstOrDefault(x => x.consecutiveNumber > currentTarget.consecutiveNumber && (targetType == null || x.GetTargetType() == targetType));
            if (nextTarget != null)
            {
                return nextTarget;
            }

            package = levelPackages.FirstOrDefault(x => x.id > package.id);
            if (package == null)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Does nothing if no package contains the target; otherwise selects its package and stores the
    /// target on TargetManager so it is applied after the next scene load.
    /// </summary>
    public void SelectTargetOnNextSceneLoad(TargetInfo target)
    {
        PackageInfo levelPackage = GetPackageFromTarget(target);

        if (levelPackage == null)
        {
            return;
        }

        SelectedLevelPackage = levelPackage;
        TargetManager.instance.ToSetOnSceneLoad = target;
    }

    /// <summary>
    /// Linear scan that returns the first package whose target list contains the target, or null.
    /// </summary>
    private PackageInfo GetPackageFromTarget(TargetInfo target)
    {
        for (int i = 0; i < levelPackages.Count; i++)
        {
            PackageInfo package = levelPackages[i];
            if (package.containsTarget(target))
            {
                return package;
            }
        }

        return null;
    }

    /// <summary>
    /// The services must be resolved first because DeSerializeLevelsFile reads configuration and
    /// the SelectedLevelPackage setter uses the binding.
    /// </summary>
    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(
            base.AwakeEx(),
            GetService(ref configuration),
            GetService(ref statisticsProfile),
            GetService(ref selectedLevelPackageBinding)
        );

        levelPackages = new List<PackageInfo>();

        DeSerializeLevelsFile();

        // The package argument of the event is ignored; only the level count reaches
        // UnlockAllTargetsUntil.
        TordeRel.UnlockCode.ServiceCodeHandling.AllLevelsUpToGivenLevelUnlocked += (package, level) => this.UnlockAllTargetsUntil(level);
    }

    public TargetInfo lastUnlockedTarget
    {
        get
        {
            // Finds the first target that is unlocked but not done in NORMAL mode. If there is
            // none, it falls back to the last target, and Last throws on an empty list.
            var target = allTargets.FirstOrDefault(x => x.IsLastUnlockedTarget());
            if (target == null)
                target = allTargets.Last();

            return target;
        }
    }

    private void DeSerializeLevelsFile()
    {
        levelPackages.Clear();

        // Level and story numbering are counted separately, and consecutiveNumber counts both
        // together.
        int packageIndex = 1;
        int levelIndex = 1;
        int storyTargetIndex = 1;
        int consecutiveNumber = 1;

        List<string> packageNames = configuration.levelConfigurations.Select(x => x.levelPackage).Distinct().ToList();

        for (int i = 0; i < packageNames.Count; i++)
        {
            PackageInfo package = new PackageInfo();
            package.name = packageNames[i];
            package.id = packageIndex;
            packageIndex++;

            // FindAll keeps configuration order, so targets inside a package follow the file's
            // order.
            List<LevelConfiguration> targetConfigs = configuration.levelConfigurations.FindAll(x => x.levelPackage.Equals(package.name));

            List<TargetInfo> targetInfoList = new List<TargetInfo>(targetConfigs.Count);

            for (int j = 0; j < targetConfigs.Count; j++)
            {
                TargetInfo target = null;

                var targetConfigEntry = targetConfigs[j];

                // Prerequisites are looked up only among targets already built. A preLevels name
                // that appears later in the configuration, or not at all, is dropped silently.
                var preTargets = allTargets.Where(l => targetConfigEntry.preLevels.Any(n => n == l.name)).ToArray();

                switch (targetConfigEntry.GetTargetType())
                {
                    case TargetInfo.TargetType.LEVEL:
                        var levelConfig = (LevelTargetConfigEntry)targetConfigEntry;
                        LevelTargetInfo level = new LevelTargetInfo(package, levelIndex, levelConfig.name, levelConfig.title, preTargets, levelConfig);
                        level.targetInfo = (levelIndex + 1) + "";
                        level.consecutiveNumber = consecutiveNumber;
                        levelIndex++;
                        // Only levels report first completion. Story targets do not touch the
                        // statistics.
                        level.FirstTimeDone += this.OnLevelFirstTimeDone;
                        target = level;
                        break;
                    case TargetInfo.TargetType.STORY:
                        var storyConfig = (StoryTargetConfigEntry)targetConfigEntry;
                        StoryTargetInfo storyInfo = new StoryTargetInfo(package, storyTargetIndex, storyConfig.name, storyConfig.title, preTargets, storyConfig);
                        storyInfo.targetInfo = (storyTargetIndex + 1) + "";
                        storyInfo.consecutiveNumber = consecutiveNumber;
                        storyTargetIndex++;
                        target = storyInfo;
                        break;
                }
                // This increases for every target and is never reset between packages. A first
                // package with 3 targets gets 1 to 3, and the next one starts at 4.
                consecutiveNumber++;
                targetInfoList.Add(target);
                this.allTargets.Add(target);
            }
            package.targets = targetInfoList;
            levelPackages.Add(package);
        }
        // Needs the packages to be complete, since the choice depends on each package's unlock
        // state.
        SelectLastUnlockedLevelPackage();
    }

    public void SelectLastUnlockedLevelPackage()
    {
        if (levelPackages.Count > 0)
            SelectedLevelPackage = levelPackages.Last(x => x.IsUnlocked());
    }

    private void OnLevelFirstTimeDone(LevelTargetInfo level, SerializedLevel.Mode mode)
    {

        // Called once per level on its first completion. A HARD completion also counts one
        // delivered convoy.
        statisticsProfile.UpdateHighesSucceededLevel(level);

        if (mode == SerializedLevel.Mode.HARD)
        {
            statisticsProfile.convoysDelivered++;
        }
    }

    public PackageInfo GetPackageInfo(string packageName)
    {
        // First throws when no package has that name.
        return levelPackages.First(x => x.name.Equals(packageName));
    }

    /// <summary>
    /// With nothing selected, it picks the first unlocked package. Otherwise HasNextPackage(false)
    /// ignores locks, so a locked package can be selected.
    /// </summary>
    public bool SelectNextLevelPackage()
    {
        if (SelectedLevelPackage == null)
        {
            SelectedLevelPackage = levelPackages.First(x => x.IsUnlocked());
            return true;
        }

        if (HasNextPackage(false))
        {
            // Index id - 1 + 1 equals id, the next package. For example, selected id 2 sits at
            // index 1, and index 2 holds id 3.
            SelectedLevelPackage = levelPackages[SelectedLevelPackage.id - 1 + 1];
            return true;
        }

        return false;
    }

    public bool SelectPrevLevelPackage()
    {
        if (SelectedLevelPackage == null)
        {
            SelectedLevelPackage = levelPackages.First(x => x.IsUnlocked());
            return true;
        }

        if (HasPrevPackage())
        {
            // Index id - 2 is the previous package. For example, id 3 moves to index 1, which is
            // id 2.
            SelectedLevelPackage = levelPackages[selectedLevelPackage.id - 1 - 1];
            return true;
        }

        return false;
    }

    public bool HasNextPackage(bool onlyUnlocked = false)

    {
        // With no selection, "next" means that some unlocked package exists.
        if (SelectedLevelPackage == null)
        {
            return levelPackages.Exists(x => x.IsUnlocked());
        }

        if (onlyUnlocked)
            return levelPackages.Exists(x => x.id > selectedLevelPackage.id
                                             && x.IsUnlocked());
        else
            return levelPackages.Exists(x => x.id > selectedLevelPackage.id);
    }

    public bool HasPrevPackage()

    {
        if (SelectedLevelPackage == null)
        {
            return levelPackages.Exists(x => x.IsUnlocked());
        }

        // Only the package with id 1 has no previous package.
        return SelectedLevelPackage.id - 1 > 0;
    }

    private void UnlockAllTargetsUntil(int target)
    {
        // Marks the first target entries of allTargets done in NORMAL mode and stops at the end of
        // the list. Zero or a negative count changes nothing.
        for (int i = 0; i < target; i++)
        {
            if (i >= allTargets.Count)
            {
                break;
            }

            TargetProfile.instance.SetTargetDone(allTargets[i], SerializedLevel.Mode.NORMAL);
        }
    }

    /// <summary>
    /// Each level counts two points (NORMAL and HARD) and each story counts one. For example, 2
    /// levels and 1 story give 5 points; 3 of them done gives 60. With no targets, the result is
    /// 0/0, which is NaN.
    /// </summary>
    public float GetOverallProgressInPercent()
    {
        int numberOfUnlocked = 0;
        int numberOfDone = 0;

        for (int i = 0; i < allTargets.Count; i++)
        {
            TargetInfo target = allTargets[i];
            switch (target.GetTargetType())
            {
                case TargetInfo.TargetType.LEVEL:
                    numberOfUnlocked += 2;

                    if (target.IsTargetDone(SerializedLevel.Mode.NORMAL))
                    {
                        numberOfDone++;
                    }

                    if (target.IsTargetDone(SerializedLevel.Mode.HARD))
                    {
                        numberOfDone++;
                    }
                    break;
                case TargetInfo.TargetType.STORY:
                    numberOfUnlocked ++;

                    if (target.IsTargetDone(SerializedLevel.Mode.NORMAL))
                    {
                        numberOfDone++;
                    }

                    break;
            }
        }

        // Casting to float avoids integer division, which would truncate, for example, 3/5 to 0.
        return (float) numberOfDone / (float) numberOfUnlocked * 100;
    }

}

/// <summary>
/// Package descriptor created by LevelPackages. Its unlock state is asked of TargetProfile each
/// time instead of being stored here.
/// </summary>
public class PackageInfo
{
    [NonSerialized]
    public int id;

    [NonSerialized]
    public string name;

    [NonSerialized]
    public List<TargetInfo> targets;

    public bool IsUnlocked()
    {
        return TargetProfile.instance.IsLevelPackageUnlocked(this);
    }

    public bool containsTarget(TargetInfo level)
    {
        // targets is assigned only in DeSerializeLevelsFile, so this needs a built package.
        return targets.Contains(level);
    }

    public override string ToString()
    {
        return id + " " + name;
    }
}
