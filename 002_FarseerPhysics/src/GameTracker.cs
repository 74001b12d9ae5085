/*
 * Sends analytics events through the Tracker singleton: app info at startup, a first-launch event
 * while the persisted AppAlreadyStarted flag is unset, piracy state and premium resource flows.
 * AwakeEx creates the persisted preferences and waits for base initialization and four services.
 * It then hooks the purchaser's purchase event and waits until the Tracker is initialized before
 * sending the startup events. isFirstStart is read before TrackFirstLaunchInfo sets the flag, so
 * it stays true for that whole first session and lets TrackInitialPremium report the starting
 * premium.
 */
using TordeRel;
using TordeRel.Tracker;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameTracker : InitializationBehaviour {
    private const string highestSucceededLevelParameterName = "HighestSucceededLevel";
    private const string currentLevelParameterName = "CurrentLevel";
    private const string premiumShopEnteredFromWhereParameterName = "ShopEnteredFromWhere";
    /// <summary>
    /// When false, TrackGeneralInfos sends nothing inside the editor. The other events are not
    /// gated by this field.
    /// </summary>
    [SerializeField] private bool TrackInEditor;

    private Configuration configuration;
    private StatisticsProfile statisticsProfile;
    private Purchaser purchaser;
    private SelectedLevelBinding selectedLevelBinding;
    private LayerManager layerManager;

    private PlayerPreferences.Bool appAlreadyStarted;
    private PlayerPreferences.String firstLaunchCalendarWeek;

    private bool isFirstStart = true;
    /// <summary>
    /// These report values are computed from the bound services on each read.
    /// </summary>
    private string highestSucceededLevelParameterValue { get { return statisticsProfile.highestSucceededLevel.ToString(); } }
    private string currentLevelParameterValue { get { return selectedLevelBinding.Data.id.ToString(); } }
    private string versionParameterValue { get { return configuration.version; } }
    private string energyShopEnteredFromWhereParameterValue {
        get {
            // The MainMenu scene reports "Map", and any other scene reports the selected level id.
            var inMap = SceneManager.GetActiveScene().name == "MainMenu";
            return inMap ? "Map" : currentLevelParameterValue;
        }
    }

    /// <summary>
    /// In MainMenu, an EnergyShop window on top of the Windows layer takes precedence over the
    /// Screens layer. Puzzle and Character states map to their screen names, an empty or Map state
    /// maps to "Map", and any other state gives "Undefined".
    /// </summary>
    private string premiumShopEnteredFromWhereParameterValue {
        get {
            var inMap = SceneManager.GetActiveScene().name == "MainMenu";

            if (inMap) {
                var layer = layerManager.TopOfStack("Windows");

                if (layer == "EnergyShop")
                    return "EnergyShop";

                var screenLayerState = layerManager.GetLayerState("Screens");

                if (screenLayerState == "Puzzle")
                    return "PuzzleScreen";

                if (screenLayerState == "Character")
                    return "CharacterScreen";

                if (string.IsNullOrEmpty(screenLayerState) || screenLayerState == "Map")
                    return "Map";

                return "Undefined";
            } else {
                return currentLevelParameterValue;
            }
        }
    }

    protected bool IsTracking { get { return true; } }

    protected override IEnumerable AwakeEx() {
        appAlreadyStarted = new PlayerPreferences.Bool("AppAlreadyStarted", false);
        firstLaunchCalendarWeek = new PlayerPreferences.String("FirstLaunchCalendarWeek", string.Empty);
        yield return InitializationBehaviour.WaitAll(base.AwakeEx());
        yield return GetService(ref configuration);
        yield return GetService(ref statisticsProfile);
        yield return GetService(ref purchaser);
        yield return GetService(ref selectedLevelBinding);

        // Read before TrackFirstLaunchInfo writes the flag, so it keeps describing the current
        // session.
        isFirstStart = !appAlreadyStarted.value;

        purchaser.IAPPackagePurchased += TrackIapPackagePurchased;

        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            LogHook.AddExcludeFilter("An invalid object handle was used.", logOnce: true);
        }

        // Startup events wait here, one frame at a time, until the Tracker singleton is
        // initialized.
        while (!SingletonMonoBehaviour<TordeRel.Tracker.Tracker>.Instance.isInitialized) {
            yield return null;
        }

        TrackGeneralInfos();
        if (isFirstStart) {
            TrackFirstLaunchInfo("unknown");
        }
    }

    protected override void OnDestroyEx() {
        // purchaser stays null if the object is destroyed before AwakeEx has obtained it.
        if (purchaser != null) {
            purchaser.IAPPackagePurchased -= TrackIapPackagePurchased;
        }
        base.OnDestroyEx();
    }

    /// <summary>
    /// An inclusive integer range with a label. The constructor rejects a lower bound above the
    /// upper bound, and equal bounds give a bucket with one value.
    /// </summary>
    private class Bucket {
        public readonly int lowerBound;
        public readonly int upperBound;
        public readonly string name;

        public Bucket(int lowerBound, int upperBound, string name) {
            if (lowerBound > upperBound) {
                throw new ArgumentException();
            }

            this.lowerBound = lowerBound;
            this.upperBound = upperBound;
            this.name = name;
        }

        public bool Contains(int value) {
            return lowerBound <= value && value <= upperBound;
        }
    }

    /// <summary>
    /// Returns the first bucket that contains the value, in array order, so overlapping buckets
    /// resolve to the earlier one. Returns null when none matches.
    /// </summary>
    private Bucket FindBucket(Bucket[] buckets, int value) {
        for (var i = 0; i < buckets.Length; i++) {
            var bucket = buckets[i];

            if (bucket.Contains(value)) {
                return bucket;
            }
        }

        return null;
    }

    /// <summary>
    /// Reported only during the first session as decided in AwakeEx; later sessions ignore the
    /// call.
    /// </summary>
    public void TrackInitialPremium(int amount) {
        if (isFirstStart) {
            TrackResourceReceived(ResourceType.Premium, amount, ResourceLocation.InitialPremium);
        }
    }

    /// <summary>
    /// Setting the flag makes later launches skip this event. The launch week, such as "2020_05",
    /// is stored in preferences and also sent with the event.
    /// </summary>
    private void TrackFirstLaunchInfo(string campaignName) {
        appAlreadyStarted.value = true;

        var data = new Dictionary<string, string>();
        data.Add("Version", versionParameterValue);

        var calendarWeek = CalendarWeek.GetCalendarWeekString();
        firstLaunchCalendarWeek.value = calendarWeek;
        Debug.Log("CalendarWeekString: " + calendarWeek);

        data.Add("CalendarWeek", calendarWeek);
        data.Add("CampaignName", campaignName);

        Tracker.TrackEvent("FirstAppLaunch", data);
    }

    private void TrackGeneralInfos() {
        if (!Application.isEditor || TrackInEditor) {
            var data = new Dictionary<string, string>();
            data.Add("Version", versionParameterValue);
            data.Add("TrackerVersion", versionParameterValue);
            data.Add("SystemLanguage", Application.systemLanguage.ToString());
            Tracker.TrackEvent("AppInfo", data);
        }
    }

    public void TrackIapPackagePurchased(IAPPackageConfiguration iapPackageConfiguration, int revenueInCents, string itemId, string receipt, string signature) {
        switch (iapPackageConfiguration.iapPackageType) {
            case IAPPackageConfiguration.IAPPackageType.COINS:
            case IAPPackageConfiguration.IAPPackageType.MENERGYBOOST:
            case IAPPackageConfiguration.IAPPackageType.UNLIMITED_CHECKPOINTS:
                break;
        }
    }

    private static void TrackProductPurchased(int revenueInCents, string currencyCode, string itemType, string itemId, string cartType, string receipt, string signature) {
        Tracker.TrackPurchase(currencyCode, revenueInCents, itemType, itemId, cartType);
    }

    /// <summary>
    /// The detection state's enum name is sent as the "state" value of a "Piracy" event.
    /// </summary>
    public void TrackPiracy(PiracyDetector.DetectionState state) {
        var eventName = "Piracy";
        var data = new Dictionary<string, string>();
        data.Add("state", state.ToString());
        Tracker.TrackEvent(eventName, data);
    }

    /// <summary>
    /// TrackResourceReceived and TrackResourceSpent send these enum member names as strings, so
    /// renaming a member changes the reported value.
    /// </summary>
    public enum ResourceType {
        Premium
    }

    public enum ResourceLocation {
        NotApplicable,
        CheatGuiSource,
        CheatGuiSink,
        InitialPremium,
        PremiumShop,
        RewardedVideo,
        LevelStart,
        InLevelHint,
        FirstTimeLevelTrophy,
        FriendInviteReward
    }

    public enum PremiumSink {
        InLevelHints
    }

    internal void TrackLevelEnter(LevelTargetInfo data) {
    }

    internal void TrackLevelSucceeded(LevelTargetInfo data) {
    }

    internal void TrackDriveAttempt(LevelTargetInfo data) {
    }

    public void TrackResourceReceived(ResourceType resourceType, float amount, ResourceLocation resourceLocation) {
        Tracker.TrackResourceReceived(resourceType.ToString(), amount, resourceLocation.ToString());
    }

    public void TrackResourceSpent(ResourceType resourceType, float amount, ResourceLocation resourceLocation) {
        Tracker.TrackResourceSpent(resourceType.ToString(), amount, resourceLocation.ToString());
    }
}
