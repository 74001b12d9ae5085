/*
 * Abstract base for level and story targets. LevelPackages fills in the fields, and the done and
 * unlocked status are read from and written to TargetProfile. The constructor subscribes to each
 * prerequisite's Changed event, so a change in a prerequisite also raises this target's Changed
 * event for dependents.
 */
using System;
using TordeRel;
using UnityEngine;

public abstract class TargetInfo : DependencyObject
{
    public enum TargetType
    {
        LEVEL,
        STORY
    }

    [NonSerialized]
    public int consecutiveNumber = -99;

    [NonSerialized]
    public PackageInfo packageInfo;

    [NonSerialized]
    public int id;

    [NonSerialized]
    public string name;

    [NonSerialized]
    public string title;

    [NonSerialized]
    public TargetInfo[] preTargets;

    [NonSerialized]
    public string targetInfo = string.Empty;

    public TargetInfo(PackageInfo packageInfo, string name, string title, TargetInfo[] preLevels, int id)
    {
        this.id = id;
        this.packageInfo = packageInfo;
        this.name = name;
        this.title = title;
        this.preTargets = preLevels;
        if (preLevels != null)
        {
            foreach (var lvl in preLevels)
            {
                // This chains change notification, so a target that depends on this one can
                // re-check its unlock state.
                lvl.Changed += this.OnPreviousNodeChanged;
            }
        }
    }

    private void OnPreviousNodeChanged(IDependencyObject dependencyObject)
    {
        this.SetChanged();
    }

    public bool IsTargetDone(SerializedLevel.Mode mode)
    {
        return TargetProfile.instance.IsTargetDone(this, mode);
    }

    public bool IsTargetUnlocked()
    {
        return TargetProfile.instance.IsTargetUnlocked(this);
    }

    /// <summary>
    /// True for an unlocked target that is not yet done in Normal mode. HARD completion is
    /// ignored.
    /// </summary>
    public bool IsLastUnlockedTarget()
    {
        return IsTargetUnlocked() && !this.IsTargetDone(SerializedLevel.Mode.NORMAL);
    }

    public virtual void SetDone(SerializedLevel.Mode mode)
    {
        TargetProfile.instance.SetTargetDone(this, mode);
        // Saves through the profile first, then notifies listeners, including targets that list
        // this one as a prerequisite.
        SetChanged();
    }

    public abstract TargetType GetTargetType();

    public abstract int GetHighScore(SerializedLevel.Mode mode);

    public override string ToString()
    {
        return this.id + " " + this.GetTargetType() + " " + this.name;
    }
}
