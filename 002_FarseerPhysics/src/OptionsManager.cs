/*
 * Holds the user options in an OptionsProfile service and applies the volume options to
 * AudioController categories. At awake it records each category's current volume as a baseline and
 * then scales every baseline by the stored setting. For example, a setting of 0.5 on a baseline of
 * 0.8 gives 0.4. Property setters write through to the profile, reapply volumes where relevant and
 * call SetChanged, while apply and cancel raise events for listeners. It also narrows the option
 * prefabs to those available on the running platform.
 */
using System.Collections;
using System.Collections.Generic;
using TordeRel;
using UnityEngine;

public class OptionsManager : SingletonInitializationBehaviour<OptionsManager>
{
    /// <summary>
    /// The single store for all option values. The properties below only read and write its fields,
    /// so they require AwakeEx to have resolved it first.
    /// </summary>
    private OptionsProfile optionsProfile;

    [HideInInspector]
    public List<OptionEntry> optionsEntries;

    [SerializeField]
    public string[] musicCategories;
    [SerializeField]
    public string[] effectCategories;
    [SerializeField]
    public string[] voiceCategories;

    /// <summary>
    /// Baseline volumes per category, index-aligned with the matching category array. SetVolumes
    /// reads them by the same index.
    /// </summary>
    private float[] musicCategoriesInitialVolumes;
    private float[] effectCategoriesInitialVolumes;
    private float[] voiceCategoriesInitialVolumes;

    private List<GameObject> platformPrefabs = new List<GameObject>();

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(
            base.AwakeEx(),
            this.GetService(ref this.optionsProfile)
        );

        // Baselines are read before any SetVolumes call, so they hold the categories' unscaled
        // volumes rather than already-scaled ones.
        this.GetVolumes(this.effectCategories, out this.effectCategoriesInitialVolumes);
        this.GetVolumes(this.musicCategories, out this.musicCategoriesInitialVolumes);
        this.GetVolumes(this.voiceCategories, out this.voiceCategoriesInitialVolumes);

        this.SetVolumes(this.effectCategories, this.effectVolume, this.effectCategoriesInitialVolumes);
        this.SetVolumes(this.musicCategories, this.musicVolume, this.musicCategoriesInitialVolumes);
        this.SetVolumes(this.voiceCategories, this.voiceVolume, this.voiceCategoriesInitialVolumes);

        // Keeps only the entries whose availability list contains the current runtime platform as
        // mapped by PlatformHelper, preserving the order of optionsEntries.
        for (int i = 0; i < this.optionsEntries.Count; i++)
        {
            OptionEntry optionsEntry = this.optionsEntries[i];
            if (optionsEntry.available.Contains(PlatformHelper.GetPlatform(Application.platform)))
                this.platformPrefabs.Add(optionsEntry.optionPrefab);
        }
    }

    public float effectVolume
    {
        get { return this.optionsProfile.effectVolume; }
        set
        {
            // An equal value returns early, so volumes are not reapplied and the options are not
            // marked changed.
            if (this.optionsProfile.effectVolume != value)
            {
                this.optionsProfile.effectVolume = value;
                this.SetVolumes(this.effectCategories, value, this.effectCategoriesInitialVolumes);
                this.SetChanged();
            }
        }
    }

    public float musicVolume
    {
        get { return this.optionsProfile.musicVolume; }
        set
        {
            if (this.optionsProfile.musicVolume != value)
            {
                this.optionsProfile.musicVolume = value;
                this.SetVolumes(this.musicCategories, value, this.musicCategoriesInitialVolumes);
                SetChanged();
            }
        }
    }

    public float voiceVolume
    {
        get { return this.optionsProfile.voiceVolume; }
        set
        {
            // Unlike effect and music volume, this setter reapplies the volumes and marks the
            // options changed even when the value is the same.
            this.optionsProfile.voiceVolume = value;
            this.SetVolumes(this.voiceCategories, value, this.voiceCategoriesInitialVolumes);
            this.SetChanged();
        }
    }

    public float controllerCursorSensitivity
    {
        get { return optionsProfile.cursorSensitivity; }
        set
        {
            optionsProfile.cursorSensitivity = value;
            SetChanged();
        }
    }

    public bool showNotifications
    {
        get { return this.optionsProfile.showNotifications; }
        set
        {
            if (this.optionsProfile.showNotifications != value)
            {
                this.optionsProfile.showNotifications = value;
                this.SetChanged();
            }
        }
    }

    public string selectedLanguage
    {
        get { return this.optionsProfile.selectedLanguage; }
        set
        {
            if (value == this.optionsProfile.selectedLanguage)
                return;
            this.optionsProfile.selectedLanguage = value;
            this.SetChanged();
        }
    }

    public event System.Action OnApplyOptions;
    public event System.Action OnCancelOptions;

    /// <summary>
    /// Apply and cancel each raise their event and mark the options changed. Neither method writes
    /// anything to the profile itself.
    /// </summary>
    public void SaveOptions()
    {
        if (this.OnApplyOptions != null)
            this.OnApplyOptions();
        this.SetChanged();
    }

    public void CancelOptions()
    {
        if (this.OnCancelOptions != null)
            this.OnCancelOptions();
        this.SetChanged();
    }

    void GetVolumes(string[] categories, out float[] volumes)
    {
        volumes = new float[categories.Length];

        for (int i = 0; i < categories.Length; i++)
            volumes[i] = AudioController.GetCategoryVolume(categories[i]);
    }

    /// <summary>
    /// Returns the internal list itself, not a copy, so any changes a caller makes affect this
    /// manager's list.
    /// </summary>
    public List<GameObject> GetOptionPrefabsForPlatform()
    {
        return this.platformPrefabs;
    }

    /// <summary>
    /// Each category gets the volume times its own baseline, so 0 mutes them all and 1 restores the
    /// baselines. initialVolumes must be at least as long as categories.
    /// </summary>
    void SetVolumes(string[] categories, float volume, float[] initialVolumes)
    {
        for (int i = 0; i < categories.Length; i++)
            AudioController.SetCategoryVolume(categories[i], volume * initialVolumes[i]);
    }
}

[System.Serializable]
public class OptionEntry
{
    public GameObject optionPrefab;
    public List<PlatformHelper.Platform> available = new List<PlatformHelper.Platform>();
}
