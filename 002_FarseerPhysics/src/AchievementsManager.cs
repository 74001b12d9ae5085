/*
 * Turns gameplay statistics into achievement progress reports to GamersNetwork. Startup waits for
 * the statistics profile and the network service. It then builds one report delegate per statistic
 * category and hooks the static StatisticsProfile change events, each of which queues its
 * category's delegate into a pending list. Queued delegates run only while the active scene is
 * MainMenu, which is checked whenever something is queued and on every scene change, or when
 * ReportAchievementsNow is called directly; the list is then emptied. Once the network says
 * achievements are loaded, every category is queued at once, so current progress is sent again
 * even if it was already reported.
 */
using TordeRel;
using TordeRel.GamersNetwork;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Reports the game's well-known achievements.
/// </summary>
public class AchievementsManager : InitializationBehaviour
{
    #region public constants

    /// <summary>
    /// Achievement ids handed unchanged to GamersNetwork.ReportAchievement by Report.
    /// </summary>
    public const string ChapterOneAccomplished = "ChapterOneAccomplished";
    public const string ChapterTwoAccomplished = "ChapterTwoAccomplished";
    public const string ChapterThreeAccomplished = "ChapterThreeAccomplished";
    public const string ChapterFourAccomplished = "ChapterFourAccomplished";
    public const string ChapterFiveAccomplished = "ChapterFiveAccomplished";
    public const string ChapterSixAccomplished = "ChapterSixAccomplished";

    public const string SamePortalXTransitions = "SamePortalXTransitions";

    public const string PortalBackAndForthXTimes = "PortalBackAndForthXTimes";

    public const string FirstTurretDestroyed = "FirstTurretDestroyed";

    public const string SameVehicleBouncedXTimes = "SameVehicleBouncedXTimes";

    public const string _20ConvoysDelivered = "20ConvoysDelivered";
    public const string _40ConvoysDelivered = "40ConvoysDelivered";
    public const string _60ConvoysDelivered = "60ConvoysDelivered";

    public const string PortalTransitions01 = "PortalTransitions01";
    public const string PortalTransitions02 = "PortalTransitions02";

    public const string CrashTestDummies = "CrashTestDummies";

    #endregion

    #region threshold constants

    /// <summary>
    /// Chapter offsets: chapter N's progress is highestSucceededLevel minus the previous chapter's
    /// value, divided by 10.
    /// </summary>
    public const int ChapterOneAccomplishedLevel = 10;
    public const int ChapterTwoAccomplishedLevel = 20;
    public const int ChapterThreeAccomplishedLevel = 30;
    public const int ChapterFourAccomplishedLevel = 40;
    public const int ChapterFiveAccomplishedLevel = 50;
    public const int ChapterSixAccomplishedLevel = 60;

    /// <summary>
    /// Denominators for progress fractions: a statistic equal to its threshold reports 100 percent,
    /// and half of it reports 50.
    /// </summary>
    public const int SamePortalXTransitionsThreshold = 15;
    public const int PortalBackAndForthXTimesThreshold = 30;
    public const int SameVehicleBouncedXTimesThreshold = 25;
    public const int PortalTransitions01Threshold = 1000;
    public const int PortalTransitions02Threshold = 5000;
    public const int CrashTestDummiesThreshold = 100;

    #endregion

    #region private fields

    /// <summary>
    /// Multicast delegate that reports all six chapters in one call. Each report delegate here is
    /// built once in AddStatisticEventReports and reused, so the same instance is recognised in
    /// reportActions.
    /// </summary>
    System.Action ChapterAccomplishedAction;

    System.Action SamePortalXTransitionsAction;

    System.Action PortalBackAndForthXTimesAction;

    System.Action FirstTurretDestroyedAction;

    System.Action SameVehicleBouncedXTimesAction;

    System.Action ConvoysDeliveredAction;

    System.Action PortalTransitionsAction;

    System.Action VehicleDestroyedAction;

    /// <summary>
    /// Pending reports waiting for a flush; holds each delegate at most once until
    /// ReportAchievementsNow clears it.
    /// </summary>
    List<System.Action> reportActions = new List<System.Action>();

    StatisticsProfile statisticsProfile;


    #endregion

    void AddReportAction(System.Action reportAction)
    {
        // Delegate equality keeps a category from being queued twice while it is pending; after a
        // flush it can be queued again.
        if (!reportActions.Contains(reportAction))
        {
            reportActions.Add(reportAction);
            // Tries to flush straight away, which only happens on the MainMenu scene.
            SceneBasedReport();
        }
    }

    protected override IEnumerable AwakeEx()
    {
        // Waits until base initialisation, the StatisticsProfile service lookup and the
        // GamersNetwork service are all done, since every later step reads statisticsProfile or
        // GamersNetwork.Instance.
        yield return WaitAll(base.AwakeEx(), GetService(ref statisticsProfile), WaitForServiceAlive<GamersNetwork>());

        // The delegates are built before the change events are hooked, so no handler can ever
        // queue a null delegate.
        AddStatisticEventReports();

        SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;

        // If loading has already completed, every category is queued now; otherwise queuing waits
        // for the load-complete event.
        if (GamersNetwork.Instance.achievementsLoadStatus == GamersNetwork.AchievementsLoadStatus.Completed)
        {
            ReportAllAchievements();
        }
        else
        {
            GamersNetwork.Instance.OnAchievementsLoadComplete += Instance_OnAchievementsLoadComplete;
        }
    }

    private void Instance_OnAchievementsLoadComplete()
    {
        // Unsubscribes first so this handler queues the full report at most once; a load that ends
        // in any other status queues nothing here.
        GamersNetwork.Instance.OnAchievementsLoadComplete -= Instance_OnAchievementsLoadComplete;

        if (GamersNetwork.Instance.achievementsLoadStatus == GamersNetwork.AchievementsLoadStatus.Completed)
        {
            ReportAllAchievements();
        }
    }

    /// <summary>
    /// When the achievements are loaded, invoke all, even if it's redundant
    /// </summary>
    private void ReportAllAchievements()
    {
        AddChapterAccomplishedAction();
        AddPortalLoopAction();
        AddPortalPingPongAction();
        AddFirstTurretDestroyedAction();
        AddBounceStreakAction();
        AddConvoysDeliveredAction();
        AddPortalDriveThroughsAction();
        AddVehiclesDestroyedAction();
    }

    /// <summary>
    /// Subscribes to all relevant watching actions like "SamePortalXTransitions".
    /// </summary>
    void AddStatisticEventReports()
    {
        // Example with highestSucceededLevel 25: chapter one (2.5) and chapter two (1.5) clamp to
        // 100 percent, chapter three gives (25 - 20) / 10 = 50 percent, and chapters four to six
        // are negative and clamp to 0.
        ChapterAccomplishedAction = () => Report(ChapterOneAccomplished, statisticsProfile.highestSucceededLevel / 10f);
        ChapterAccomplishedAction += () => Report(ChapterTwoAccomplished, (statisticsProfile.highestSucceededLevel - ChapterOneAccomplishedLevel) / 10f);
        ChapterAccomplishedAction += () => Report(ChapterThreeAccomplished, (statisticsProfile.highestSucceededLevel - ChapterTwoAccomplishedLevel) / 10f);
        ChapterAccomplishedAction += () => Report(ChapterFourAccomplished, (statisticsProfile.highestSucceededLevel - ChapterThreeAccomplishedLevel) / 10f);
        ChapterAccomplishedAction += () => Report(ChapterFiveAccomplished, (statisticsProfile.highestSucceededLevel - ChapterFourAccomplishedLevel) / 10f);
        ChapterAccomplishedAction += () => Report(ChapterSixAccomplished, (statisticsProfile.highestSucceededLevel - ChapterFiveAccomplishedLevel) / 10f);

        SamePortalXTransitionsAction = () => Report(SamePortalXTransitions, statisticsProfile.longestPortalLoop / (float)SamePortalXTransitionsThreshold);

        PortalBackAndForthXTimesAction = () => Report(PortalBackAndForthXTimes, statisticsProfile.longestPortalPingPong / (float)PortalBackAndForthXTimesThreshold);

        // Uses Report's default of 1, which is 100 percent; AddFirstTurretDestroyedAction queues
        // it only once a turret has been destroyed.
        FirstTurretDestroyedAction = () => Report(FirstTurretDestroyed);

        SameVehicleBouncedXTimesAction = () => Report(SameVehicleBouncedXTimes, statisticsProfile.longestBounceStreak / (float)SameVehicleBouncedXTimesThreshold);

        // With 30 convoys delivered: 1.5 clamps to 100 percent, 0.75 gives 75 and 0.5 gives 50.
        ConvoysDeliveredAction = () => Report(_20ConvoysDelivered, statisticsProfile.convoysDelivered / 20f);
        ConvoysDeliveredAction += () => Report(_40ConvoysDelivered, statisticsProfile.convoysDelivered / 40f);
        ConvoysDeliveredAction += () => Report(_60ConvoysDelivered, statisticsProfile.convoysDelivered / 60f);

        PortalTransitionsAction = () => Report(PortalTransitions01, statisticsProfile.portalDriveThroughs / (float)PortalTransitions01Threshold);
        PortalTransitionsAction += () => Report(PortalTransitions02, statisticsProfile.portalDriveThroughs / (float)PortalTransitions02Threshold);

        VehicleDestroyedAction = () => Report(CrashTestDummies, statisticsProfile.vehicleDestructions / (float)CrashTestDummiesThreshold);


        // These are static events, so they hold references to this instance until OnDestroyEx
        // removes the handlers.
        StatisticsProfile.HighestSucceededLevelChanged += AddChapterAccomplishedAction;
        StatisticsProfile.LongestPortalLoopChanged += AddPortalLoopAction;
        StatisticsProfile.LongestPortalPingPongChanged += AddPortalPingPongAction;
        StatisticsProfile.TurretDestructionsChanged += AddFirstTurretDestroyedAction;
        StatisticsProfile.LongestBounceStreakChanged += AddBounceStreakAction;
        StatisticsProfile.ConvoysDeliveredChanged += AddConvoysDeliveredAction;
        StatisticsProfile.PortalDriveThroughsChanged += AddPortalDriveThroughsAction;
        StatisticsProfile.VehicleDestructionsChanged += AddVehiclesDestroyedAction;
    }

    protected override void OnDestroyEx()
    {
        base.OnDestroyEx();

        // The instance check guards teardown when no GamersNetwork instance exists. Removing a
        // handler that already unsubscribed itself is a no-op for events.
        if (GamersNetwork.DoesInstanceExist())
        {
            GamersNetwork.Instance.OnAchievementsLoadComplete -= Instance_OnAchievementsLoadComplete;
        }

        SceneManager.activeSceneChanged -= SceneManager_activeSceneChanged;

        StatisticsProfile.HighestSucceededLevelChanged -= AddChapterAccomplishedAction;
        StatisticsProfile.LongestPortalLoopChanged -= AddPortalLoopAction;
        StatisticsProfile.LongestPortalPingPongChanged -= AddPortalPingPongAction;
        StatisticsProfile.TurretDestructionsChanged -= AddFirstTurretDestroyedAction;
        StatisticsProfile.LongestBounceStreakChanged -= AddBounceStreakAction;
        StatisticsProfile.ConvoysDeliveredChanged -= AddConvoysDeliveredAction;
        StatisticsProfile.PortalDriveThroughsChanged -= AddPortalDriveThroughsAction;
        StatisticsProfile.VehicleDestructionsChanged -= AddVehiclesDestroyedAction; 
    }

    void AddChapterAccomplishedAction()
    {
        AddReportAction(ChapterAccomplishedAction);
    }

    void AddPortalLoopAction()
    {
        AddReportAction(SamePortalXTransitionsAction);
    }

    void AddPortalPingPongAction()
    {
        AddReportAction(PortalBackAndForthXTimesAction);
    }

    void AddFirstTurretDestroyedAction()
    {
        // Skips queuing while no turret has been destroyed, because this achievement always
        // reports full completion.
        if (statisticsProfile.turretDestructions > 0)
        {
            AddReportAction(FirstTurretDestroyedAction);
        }
    }

    void AddBounceStreakAction()
    {
        AddReportAction(SameVehicleBouncedXTimesAction);
    }

    void AddConvoysDeliveredAction()
    {
        AddReportAction(ConvoysDeliveredAction);
    }

    void AddPortalDriveThroughsAction()
    {
        AddReportAction(PortalTransitionsAction);
    }

    void AddVehiclesDestroyedAction()
    {
        AddReportAction(VehicleDestroyedAction);
    }

    /// <summary>
    /// Reports the pending achievements only when on MainMenu
    /// </summary>
    void SceneBasedReport()
    {
        // Exact, case-sensitive match on the active scene's name.
        if (SceneManager.GetActiveScene().name.Equals("MainMenu"))
        {
            ReportAchievementsNow();
        }
    }

    /// <summary>
    /// Checks on every scene change whether pending achievements can be reported
    /// </summary>
    /// <param name="arg0"></param>
    /// <param name="arg1"></param>
    private void SceneManager_activeSceneChanged(Scene arg0, Scene arg1)
    {
        SceneBasedReport();
    }

    /// <summary>
    /// Reports all pending achievements immediately, regardless of the current scene
    /// </summary>
    public void ReportAchievementsNow()
    {
        // Runs each queued delegate in queue order, then empties the list, so nothing is sent
        // again until it is queued again.
        for (int i = 0; i < reportActions.Count; i++)
        {
            reportActions[i].Invoke();
        }
        reportActions.Clear();
    }

    void Report(string id, float percent = 1)
    {
        // Turns a 0-1 fraction into a percentage and clamps it; for example, 1.5 becomes 100 and
        // -0.5 becomes 0.
        GamersNetwork.ReportAchievement(id, Mathf.Clamp(percent * 100, 0, 100));
    }
}
