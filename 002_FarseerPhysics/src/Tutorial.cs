/*
 * Runs scripted tutorial sequences for each level. At startup it groups the configured step rows
 * into one context per level label. When loading completes, it runs the selected level's steps in
 * a coroutine. Each step can play a voice line, wait for a trigger event, execute an action
 * (handled here or forwarded to the action notificator) and highlight a registered element. It
 * then waits for finish events whose forks pick the next step by label. Game callbacks become
 * named events through FireTutorialEvent, which only releases waits listed in
 * tutorialEventsToWaitFor; reaching the end, a skipped or finished tutorial, or the level ending
 * calls onTutorialFinished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Tutorial : LevelStateListeningInitializationBehaviour
{

    /// <summary>
    /// Action name that checks the flags list; its result arrives as the trueEvent or falseEvent
    /// tutorial event, which the step's "True:label,False:label" forks wait for.
    /// </summary>
    private const string hasAllFlagsAction = "HasAllFlags";
    private const string trueEvent = "True";
    private const string falseEvent = "False";
    
    /// <summary>
    /// When false, StartTutorial ends the tutorial at once unless it is called with forceTutorial.
    /// </summary>
    [SerializeField]
    private bool _tutorialEnabled;
    /// <summary>
    /// Start is set at the end of AwakeEx, Running once a level's steps begin, and Ended by the
    /// onTutorialFinished handler.
    /// </summary>
    public enum TutorialState
    {
        Start,
        Running,
        Ended
    }

    #region Public Member

    /// <summary>
    /// Raised by StartTutorial right before a level's steps begin, after shoudLoadDefaultBridge is
    /// set to true.
    /// </summary>
    public event Action OnLoadDefaultBridge;


    public bool tutorialEnabled
    {
        get { return _tutorialEnabled; }
    }

    public TutorialState tutorialState
    {
        get;
        private set;
    }

    /// <summary>
    /// Together with hintNames, set by the ShowHints and HideHints actions and cleared on reset and
    /// on finish.
    /// </summary>
    public bool showHints
    {
        get;
        private set;
    }

    /// <summary>
    /// Holds the localization key of the latest step that had one; it is not cleared between steps.
    /// </summary>
    public string currentTutorialLocalizationKey
    {
        get;
        private set;
    }

    public bool shoudLoadDefaultBridge
    {
        get;
        set;
    }

    #endregion

    private TordeRel.LayerManager layerManager;

    /// <summary>
    /// Flag names that the HasAllFlags action checks; a step passes only if every listed name is
    /// present.
    /// </summary>
    [NonSerialized]
    public List<string> flags = new List<string>();

    private JointMover jointMover;

    private BridgeController bridgeController;

    private BridgeBuilder bridgeBuilder;

    private LoadingManager loadingManager;

    private BridgeLinkToggler bridgeLinkToggler;

    public List<string> hintNames = new List<string>();

    private TutorialProfile tutorialProfile;

    private CameraMovement cameraMovement;

    /// <summary>
    /// Objects found by ShowHierarchy, keyed by their search name, so HideHierarchy can reuse the
    /// same object instead of searching again.
    /// </summary>
    private Dictionary<string, GameObject> shownObjects = new Dictionary<string, GameObject>();

    private TutorialActionNotificator tutorialActionNotificator;

    private OptionsManager optionsManager;

    /// <summary>
    /// Voice line currently playing; StopVoiceLine stops it and restores any music volume lowered
    /// by PlayVoiceLine.
    /// </summary>
    private PoolableReference<AudioObject> lastVoiceLine = new PoolableReference<AudioObject>();
    /// <summary>
    /// Cap for music while a voice line plays, as a fraction of the voice volume.
    /// </summary>
    [SerializeField]
    private float musicVolumePercentOfVoiceVolume = 0.5f;
    private float originalMusicVolume;
    private bool changedMusicVolume;


    private TutorialHighlight tutorialHighlight;

    private Configuration configuration;

    /// <summary>
    /// Filled by RegisterHighlight; Highlight looks elements up here by the step's highlight name.
    /// </summary>
    private Dictionary<string, TutorialHighlightable> registeredHighlightables;

    /// <summary>
    /// One context per level label, built by ReadTutorials and looked up by the selected level's
    /// name.
    /// </summary>
    private Dictionary<string, TutorialContext> tutorialContexts;

    private TordeRel.IBinding<LevelTargetInfo> selectedLevelBinding;

    private List<TutorialAction> currentTutorialActions;

    /// <summary>
    /// Pending event names. A wait ends when FireTutorialEvent or ForwardTutorial removes its name,
    /// and the list is cleared after every step.
    /// </summary>
    private List<string> tutorialEventsToWaitFor;

    /// <summary>
    /// Position in currentTutorialActions; TutorialCoroutine advances it or jumps to a fork's
    /// label.
    /// </summary>
    private int tutorialIndex;

    private TordeRel.Coroutines.CustomCoroutines.CoroutineEx tutorialCoroutine;

    private bool debugTutorial = false;


    public Action onTutorialFinished;

    /// <summary>
    /// Every service must be resolved before the collections are created and the configuration is
    /// read, because ReadTutorials and the subscriptions below use them.
    /// </summary>
    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(
            base.AwakeEx(),
            GetService<TordeRel.LayerManager>(ref layerManager, searchForAll: false),
            GetService<TutorialHighlight>(ref tutorialHighlight, searchForAll: false),
            GetService<Configuration>(ref configuration, searchForAll: false),
            GetService<JointMover>(ref jointMover, searchForAll: false),
            GetService<BridgeController>(ref bridgeController, searchForAll: false),
            GetService<BridgeBuilder>(ref bridgeBuilder, searchForAll: false),
            GetService<BridgeLinkToggler>(ref bridgeLinkToggler, searchForAll: false),
            GetService<TutorialProfile>(ref tutorialProfile, searchForAll: false),
            GetService<CameraMovement>(ref cameraMovement, searchForAll: false),
            GetService<TutorialActionNotificator>(ref tutorialActionNotificator, searchForAll: false),
            GetService<LoadingManager>(ref loadingManager, searchForAll: false),
            GetService<TordeRel.IBinding<LevelTargetInfo>>(ref selectedLevelBinding, searchForAll: false),
            GetService<OptionsManager>(ref optionsManager, searchForAll: false),
            WaitForService<Rating>()
        );
        
        tutorialEventsToWaitFor = new List<string>();
        registeredHighlightables = new Dictionary<string, TutorialHighlightable>();
        tutorialContexts = new Dictionary<string, TutorialContext>();

        ReadTutorials();
        DisableHighlight();

        jointMover.JointSelected += OnJointSelected;
        jointMover.JointMoved += OnJointMoved;
        bridgeController.BridgeElementDeletedByUser += OnBridgeElementDeleted;
        bridgeBuilder.MaterialSelected += OnMaterialSelected;
        bridgeBuilder.BridgeLinkAdded += OnBridgeLinkAdded;
        bridgeLinkToggler.TrackToggled += OnTrackToggled;
        layerManager.LayerChanged += LayerManager_LayerChanged;
        LevelController.onLevelFinished += LevelController_onLevelFinished;
        StatisticsProfile.VehicleDestructionsChanged += StatisticsProfile_VehicleDestructionsChanged;
        loadingManager.OnLoadComplete += LoadingManager_OnLoadComplete;
        // Shared finishing path: marks the tutorial Ended, tells the notificator to re-enable all
        // inputs and drops any hints.
        onTutorialFinished += () =>
        {
            tutorialState = TutorialState.Ended;
            tutorialActionNotificator.Notify("AllInputs:true");
            showHints = false;
            hintNames.Clear();
        };
        tutorialState = TutorialState.Start;

        // In case load already complete before we got here
        if (loadingManager.State == LoadingManager.LoadingState.Loaded)
        {
            LoadingManager_OnLoadComplete();
        }
    }

    /// <summary>
    /// Handler runs once, since it unsubscribes itself first. It stops a still-running sequence and
    /// ends the tutorial; if the tutorial already ended, nothing more happens.
    /// </summary>
    private void LevelController_onLevelFinished()
    {
        LevelController.onLevelFinished -= LevelController_onLevelFinished;

        if (tutorialState != TutorialState.Ended)
        {
            if (tutorialCoroutine != null)
            {
                tutorialCoroutine.Stop();
            }
            Debug.Log("Tutorial finished due to finish level!");
            onTutorialFinished();
        }
    }

    private void StatisticsProfile_VehicleDestructionsChanged()
    {
        FireTutorialEvent("VehicleDestroyed");
    }

    /// <summary>
    /// For example, layer "Windows" changing to state "Pause" fires "LayerEntered_Windows_Pause".
    /// </summary>
    private void LayerManager_LayerChanged(string layer, string oldState, string newState)
    {
        string eventName = "LayerEntered_" + layer + "_" + newState;
        FireTutorialEvent(eventName);
    }

    protected override void OnDestroyEx()
    {
        base.OnDestroyEx();
        LevelController.onLevelFinished -= LevelController_onLevelFinished;
        StatisticsProfile.VehicleDestructionsChanged -= StatisticsProfile_VehicleDestructionsChanged;

        if (loadingManager != null)
        {
            loadingManager.OnLoadComplete -= LoadingManager_OnLoadComplete;
        }

        StopVoiceLine();
    }

    /// <summary>
    /// Lowers music while a voice line plays. With voice 0.8 and the factor 0.5, the cap is 0.4, so
    /// music at 0.7 drops to 0.4 and 0.7 is saved. With voice at 0, music is left alone.
    /// </summary>
    private void PlayVoiceLine(string audioItem)
    {
        float voiceVolume = optionsManager.voiceVolume;
        float musicVolume = optionsManager.musicVolume;
        float maxMusicVolume = this.musicVolumePercentOfVoiceVolume * voiceVolume;
        if (voiceVolume > 0f && musicVolume > maxMusicVolume)
        {
            this.originalMusicVolume = musicVolume;
            optionsManager.musicVolume = maxMusicVolume;
            this.changedMusicVolume = true;
        }
        lastVoiceLine.Set(AudioController.Play(audioItem));
    }

    /// <summary>
    /// Undoes PlayVoiceLine: stops the tracked line and restores the saved music volume, but only
    /// if PlayVoiceLine lowered it.
    /// </summary>
    private void StopVoiceLine()
    {
        if (lastVoiceLine.Get() != null)
        {
            lastVoiceLine.Get().Stop();
            lastVoiceLine.Set(null);
        }
        if (this.changedMusicVolume)
        {
            this.changedMusicVolume = false;
            optionsManager.musicVolume = this.originalMusicVolume;
        }
    }

    private void LoadingManager_OnLoadComplete()
    {
        StartTutorial();
    }

    /// <summary>
    /// Marks the level's tutorial finished in the profile before firing the event, so a step
    /// waiting on "LevelFinished" sees the saved state.
    /// </summary>
    protected override void OnLevelFinished()
    {
        OnLevelSuccessfullyFinished();
        FireTutorialEvent("LevelFinished");
    }

    protected override void OnLevelStateStart(LS lastState, LS state)
    {
        base.OnLevelStateStart(lastState, state);

        if (state == LS.Drive)
        {
            FireTutorialEvent("DriveModeEntered");
        }
        else if (state == LS.Simulate)
        {
            FireTutorialEvent("TestModeEntered");
        }
        else if (state == LS.Build)
        {
            FireTutorialEvent("BuildModeEntered");
        }
    }

    private void OnJointSelected(JointMovement jointMovement)
    {
        FireTutorialEvent("JointSelected");
    }

    /// <summary>
    /// Also fires "AllBridgeElementsDeleted" once the deletion leaves zero links in the bridge.
    /// </summary>
    private void OnBridgeElementDeleted()
    {
        FireTutorialEvent("BridgeElementDeleted");

        if (bridgeController.GetTotalLinkCount() == 0)
        {
            FireTutorialEvent("AllBridgeElementsDeleted");
        }
    }

    private void OnJointMoved(JointMovement jointMovement)
    {
        FireTutorialEvent("JointMoved");
    }

    private void OnMaterialSelected(BridgeLinkType type)
    {
        if (type == BridgeLinkType.Steel)
        {
            FireTutorialEvent("SteelSelected");
        }
        if (type == BridgeLinkType.Cable)
        {
            FireTutorialEvent("CableSelected");
        }
    }

    private void OnBridgeLinkAdded()
    {
        FireTutorialEvent("BridgeLinkAdded");
    }

    private void OnTrackToggled()
    {
        FireTutorialEvent("TrackToggled");
    }


    /// <summary>
    /// Rows are grouped by position. A row whose label is not empty and not "End" opens a group
    /// keyed by that label. The following rows, including the closing "End" row, are appended until
    /// "End" is seen. While no group is open, rows with an empty or "End" label are skipped. A
    /// label that appears twice as a group start makes Dictionary.Add throw.
    /// </summary>
    private void ReadTutorials()
    {
        List<TutorialStepConfiguration> tutorialConfigurations = configuration.tutorialStepConfigurations;

        bool startOfTutorial = true;
        TutorialContext currentTutorialGroup = null;

        Debug.Log("Reading tutorials...");
        foreach (TutorialStepConfiguration config in tutorialConfigurations)
        {
            if (startOfTutorial)
            {
                if (startOfTutorial && config.label != string.Empty && config.label != "End")
                {
                    // tutorial does not exist
                    if (!tutorialProfile.HasTutorialState(config.label))
                    {
                        // Registers a not-yet-finished state for tutorials the profile has never
                        // seen; existing states are kept.
                        tutorialProfile.SetTutorialState(config.label, false);
                    }

                    currentTutorialGroup = new TutorialContext();
                    tutorialContexts.Add(config.label, currentTutorialGroup);
                    AddStepToContext(config, currentTutorialGroup);
                    startOfTutorial = false;
                }
            }
            else
            {
                if (currentTutorialGroup != null)
                {
                    AddStepToContext(config, currentTutorialGroup);
                }

                if (config.label == "End")
                {
                    startOfTutorial = true;
                }
            }
        }
    }

    /// <summary>
    /// Converts one configuration row into a TutorialAction. The checks below only log authoring
    /// warnings and never reject the row.
    /// </summary>
    private void AddStepToContext(TutorialStepConfiguration config, TutorialContext group)
    {
        List<TutorialFork> tutorialForks = new List<TutorialFork>();

        if (config.action == "Overlay" && config.finishEvents == string.Empty)
        {
            LogTutorialWarning("Overlay with message \"" + config.message + "\" has no finish event");
        }

        if (config.action == "OkWindow" && !config.finishEvents.Contains("WaitForSeconds:") && config.finishEvents.Contains(":"))
        {
            LogTutorialWarning("OkWindow with message \"" + config.message + "\" has forks");
        }

        if (config.action == "OkOverlay" && !config.finishEvents.Contains("WaitForSeconds:") && config.finishEvents.Contains(":"))
        {
            LogTutorialWarning("OkOverlay with message \"" + config.message + "\" has forks");
        }

        if (config.action == "BlockInput" && !config.finishEvents.Contains("WaitForSeconds:"))
        {
            LogTutorialWarning("BlockInput has no WaitForSeconds");
        }

        if (config.action == hasAllFlagsAction)
        {
            if (!config.finishEvents.Contains("True:") || !config.finishEvents.Contains("False:"))
            {
                LogTutorialWarning("HasAllFlags has no conditional forks (True:...,False:...)");
            }
        }

        // OkWindow and OkOverlay rows take precedence over the other branches. Their whole
        // finishEvents string becomes the jump label that applies once "TutorialOk" fires.
        if (config.action == "OkWindow" && config.finishEvents != string.Empty)
        {
            tutorialForks.Add(new TutorialFork()
            {
                finishEvent = "TutorialOk",
                gotoLabel = config.finishEvents
            });
        }
        else if (config.action == "OkOverlay" && config.finishEvents != string.Empty)
        {
            tutorialForks.Add(new TutorialFork()
            {
                finishEvent = "TutorialOk",
                gotoLabel = config.finishEvents
            });
        }
        else if (config.finishEvents.Contains("WaitForSeconds:"))
        {
            // "WaitForSeconds:2.5" splits into ["WaitForSeconds", "2.5"], which gives one timed
            // fork of 2.5 seconds, parsed culture-neutrally.
            string[] finishParts = config.finishEvents.Split(':');
            tutorialForks.Add(new TutorialFork()
            {
                finishEvent = "WaitForSeconds",
                waitForSeconds = TordeRel.CultureNeutralParse.Float(finishParts[1])
            });
        }
        else
        {
            ParseFinishEvents(config.finishEvents, ref tutorialForks);
        }

        TutorialAction tutorialAction = new TutorialAction()
        {
            label = config.label,
            action = config.action,
            parameters = config.parameters,
            localizationKey = config.localizationKey,
            triggerEvent = config.triggerEvent,
            finishTutorialForks = tutorialForks,
            highlight = config.highlight
        };

        group.tutorialActions.Add(tutorialAction);
    }

    private void LogTutorialWarning(string message)
    {
        if (Application.isEditor)
        {
            Debug.Log(message);
            return;
        }
        Debug.LogWarning(message);
    }

    /// <summary>
    /// Parses comma-separated "event:label" pairs after removing all spaces. For example, "A:L1, B"
    /// becomes forks (A, "L1") and (B, ""). An empty string adds no forks.
    /// </summary>
    private void ParseFinishEvents(string finishEvents, ref List<TutorialFork> tutorialForks)
    {
        finishEvents = finishEvents.Replace(" ", string.Empty);
        if (finishEvents == string.Empty)
        {
            return;
        }
        string[] forkParts = finishEvents.Split(',');

        foreach (string forkPart in forkParts)
        {
            TutorialFork currentFork = new TutorialFork();

            string[] forkComponents = forkPart.Split(':');
            currentFork.finishEvent = forkComponents[0];

            if (forkComponents.Length > 1)
            {
                currentFork.gotoLabel = forkComponents[1];
            }
            else
            {
                currentFork.gotoLabel = string.Empty;
            }

            tutorialForks.Add(currentFork);
        }
    }

    public bool TutorialExistsForLevel(string levelname)
    {
        return tutorialContexts.ContainsKey(levelname);
    }

    /// <summary>
    /// ResetTutorial runs first in every branch. forceTutorial bypasses the enabled switch, the
    /// options setting and the finished-state check. Every branch that does not start the steps
    /// calls onTutorialFinished.
    /// </summary>
    public void StartTutorial(bool forceTutorial = false)
    {
        ResetTutorial();
        if (tutorialEnabled || forceTutorial)
        {
            string levelName = selectedLevelBinding.Data.name;
            Debug.Log("Scene loaded, checking for tutorials for level \"" + levelName + "\"");

            if (!TordeRel.SingletonInitializationBehaviour<OptionsProfile>.instance.tutorialsEnabled && !forceTutorial)
            {
                Debug.Log("Tutorial disabled");
                onTutorialFinished();
            }
            else if (TutorialExistsForLevel(levelName))
            {
                if (tutorialProfile.IsTutorialFinished(levelName) && !forceTutorial)
                {
                    Debug.Log("Tutorial for " + levelName + " found, tutorial already finished.");
                    onTutorialFinished();
                }
                else
                {
                    tutorialState = TutorialState.Running;
                    Debug.Log("Tutorial for " + levelName + " found, starting tutorial...");

                    shoudLoadDefaultBridge = true;
                    if (OnLoadDefaultBridge != null)
                    {
                        OnLoadDefaultBridge();
                    }

                    // Copies the level's actions into a new list, so the loop iterates its own
                    // list rather than the stored context's.
                    currentTutorialActions = new List<TutorialAction>(tutorialContexts[levelName].tutorialActions);
                    tutorialCoroutine = StartCoroutine(TutorialCoroutine());
                }
            }
            else
            {
                onTutorialFinished();
            }
        }
        else
        {
            Debug.Log("Tutorial disabled or levelLoader not ready! -> Finished!");
             onTutorialFinished();
        }
    }

    /// <summary>
    /// Records completion only for levels that have a tutorial and are not already marked finished.
    /// </summary>
    private void OnLevelSuccessfullyFinished()
    {
        string levelName = selectedLevelBinding.Data.name;
        if (tutorialContexts.ContainsKey(levelName) && !tutorialProfile.IsTutorialFinished(levelName))
        {
            tutorialProfile.SetTutorialState(levelName, true);
            Debug.Log(levelName + " finished, tutorial done.");
        }
    }

    /// <summary>
    /// StopAllCoroutines also stops a running TutorialCoroutine and any pending HasAllFlags delay,
    /// so a restart begins with no stale waits.
    /// </summary>
    private void ResetTutorial()
    {
        StopAllCoroutines();
        DisableHighlight();
        tutorialEventsToWaitFor.Clear();
        showHints = false;
        hintNames.Clear();
    }

    /// <summary>
    /// Before running any step, waits until the "Windows" layer is in its empty state.
    /// </summary>
    private IEnumerable TutorialCoroutine()
    {
		while (!layerManager.IsSet("Windows", string.Empty))
        {
            yield return null;
        }

        tutorialIndex = 0;
        while (tutorialIndex < currentTutorialActions.Count)
        {
            TutorialAction tutorialAction = currentTutorialActions[tutorialIndex];

            // The voice line starts before the trigger wait, so it can already be playing while
            // the step waits for its trigger.
            if (!string.IsNullOrEmpty(tutorialAction.localizationKey))
            {
                currentTutorialLocalizationKey = tutorialAction.localizationKey;
                AudioItem audioItem = AudioController.GetAudioItem(tutorialAction.localizationKey);
                if (audioItem != null)
                {
                    PlayVoiceLine(tutorialAction.localizationKey);
                }
            }

            //wait for trigger
            if (tutorialAction.triggerEvent != string.Empty)
            {
                yield return WaitForTutorialEvent(tutorialAction.triggerEvent);
            }

            //execute action
            ExecuteTutorialAction(tutorialAction.action, tutorialAction.parameters);
            if (tutorialAction.highlight != string.Empty)
            {
                Highlight(tutorialAction.highlight, blockInput: tutorialAction.action == "OkOverlay");
            }

            // Runs after the action and highlight are applied, so listeners see this step's state.
            SetChanged();

            //wait for fork
            string action = tutorialAction.action.Split(':')[0].Trim();
            if (tutorialAction.finishTutorialForks.Count > 0)
            {
                // When forks exist, they fully decide the wait; the fallbacks below are only used
                // when a step has no forks.
                yield return WaitForTutorialEvents(tutorialAction.finishTutorialForks);
            }
            else
            {
                if (action == "OkWindow")
                {
                    yield return WaitForTutorialEvent("TutorialOk");
                }
                else if (action == "OkOverlay")
                {
                    yield return WaitForTutorialEvent("TutorialOk");
                }
                else if (action == "WaitForEvent")
                {
                    yield return WaitForTutorialEvent(tutorialAction.parameters);
                }
            }

            StopVoiceLine();

            // gotoLabel is set only by fork waits. The first step with a matching label wins; if
            // none matches, or it matches the current step, the index just advances. For example,
            // at index 2 a fork to the label at index 0 loops back to 0.
            if (gotoLabel != string.Empty)
            {
                int oldIndex = tutorialIndex;
                for (int i = 0; i < currentTutorialActions.Count; i++)
                {
                    if (currentTutorialActions[i].label == gotoLabel)
                    {
                        tutorialIndex = i;
                        break;
                    }
                }

                if (tutorialIndex == oldIndex)
                {
                    tutorialIndex += 1;
                }
            }
            else
            {
                tutorialIndex += 1;
            }
            gotoLabel = string.Empty;

            TutorialAction nextTutorialAction = null;
            if (tutorialIndex < currentTutorialActions.Count)
            {
                nextTutorialAction = currentTutorialActions[tutorialIndex];
            }

            // The window stays open only when the next step has no trigger and the same action
            // string. Consecutive OkWindow steps therefore reuse one window.
            if (nextTutorialAction == null ||
                (nextTutorialAction != null &&
                (nextTutorialAction.triggerEvent != string.Empty ||
                nextTutorialAction.action != tutorialAction.action))
               )
            {
                //close window
                ExecuteTutorialAction("Close", string.Empty);
            }

            // The highlight is kept only when the next step has no trigger and sets its own
            // highlight, which then replaces this one.
            if (nextTutorialAction == null ||
                (nextTutorialAction != null &&
                (nextTutorialAction.triggerEvent != string.Empty ||
                nextTutorialAction.highlight == string.Empty))
                )
            {
                DisableHighlight();
            }
            // Drops unfired fork events so they cannot end a later wait.
            tutorialEventsToWaitFor.Clear();
        }

        //tutorial end reached
        Debug.Log("End of " + SceneManager.GetActiveScene().name + " tutorial reached.");
        onTutorialFinished();
    }

    /// <summary>
    /// Actions named below are handled locally; any other name, including "Close", is forwarded
    /// unchanged to the notificator.
    /// </summary>
    private void ExecuteTutorialAction(string action, string parameters)
    {
        if (debugTutorial)
            Debug.Log("Executing " + action);

        if (action == "HideHints")
        {
            showHints = false;
            hintNames.Clear();
            SetChanged();
        }
        else if (action == "ShowHints")
        {
            showHints = true;
            hintNames.Clear();
            // Hint names are separated by ';', for example "A;B" shows hints A and B.
            hintNames.AddRange(parameters.Split(';'));
            SetChanged();
        }
        else if (action == "ShowHierarchy")
        {
            GameObject gameObject = GameObject.Find(parameters);
            if (gameObject != null)
            {
                shownObjects[parameters] = gameObject;
                // Only direct children are activated or deactivated; the named object itself and
                // deeper descendants are not touched.
                foreach (Transform child in gameObject.transform)
                {
                    child.gameObject.SetActive(true);
                }
            }
            else
            {
                Debug.Log(parameters + " not found.");
            }
        }
        else if (action == "HideHierarchy")
        {
            GameObject gameObject = null;
            if (!shownObjects.TryGetValue(parameters, out gameObject))
            {
                gameObject = GameObject.Find(parameters);
            }

            if (gameObject != null)
            {
                foreach (Transform child in gameObject.transform)
                {
                    child.gameObject.SetActive(false);
                }
            }
            else
            {
                Debug.Log(parameters + " not found.");
            }
        }
        else if (action == "CameraPosition")
        {
            // Parameters must be an integer; int.Parse throws otherwise.
            int board = int.Parse(parameters);
            cameraMovement.PlaceCamToPosition(board);
        }
        else if (action == "SelectMaterial")
        {
            switch (parameters)
            {
                case "Steel":
                    bridgeBuilder.SetCurrentBuildType(BridgeLinkType.Steel);
                    break;
                case "Cable":
                    bridgeBuilder.SetCurrentBuildType(BridgeLinkType.Cable);
                    break;
                // Material names other than Steel and Cable are ignored.
                default:
                    break;
            }

        }
        else if (action == hasAllFlagsAction)
        {
            HasAllFlags(parameters);
        }
        else
        {
            tutorialActionNotificator.Notify(action);
        }
    }

    /// <summary>
    /// "A, B" splits on commas and spaces into ["A", "B"]. An empty parameter list yields no names
    /// and therefore true.
    /// </summary>
    private void HasAllFlags(string parameters)
    {
        string[] targetFlags = parameters.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);

        bool hasAllFlags = true;
        foreach (var flag in targetFlags)
        {
            if (!flags.Contains(flag))
            {
                hasAllFlags = false;
                break;
            }
        }

        StartCoroutine(FireHasAllFlagsTutorialEvents(hasAllFlags));
    }

    /// <summary>
    /// The result event must fire after TutorialCoroutine has registered the step's True/False
    /// forks in the same frame, because FireTutorialEvent drops events that nobody waits for.
    /// </summary>
    private IEnumerable FireHasAllFlagsTutorialEvents(bool hasAllFlags)
    {
        // Wait a tad so other things can be hooked up etc.
        yield return new WaitForSeconds(0.2f);
        if (hasAllFlags)
        {
            FireTutorialEvent(trueEvent);
        }
        else
        {
            FireTutorialEvent(falseEvent);
        }
    }

    /// <summary>
    /// "BlockBackground" uses a zero-sized area with no highlighted background. Any other name must
    /// be registered, or a warning is logged and nothing changes, including camera panning.
    /// </summary>
    private void Highlight(string name, bool blockInput)
    {
        bool highlightBackground = true;
        if (name == "BlockBackground")
        {
            highlightBackground = false;
        }

        Vector2 halfHighlightSize = Vector2.zero;
        Vector2 worldPosition = Vector2.zero;
        Vector2 offset = Vector2.zero;
        bool isUiHighlight = false;
        TutorialHighlight.ArrowDirections arrowDirection = TutorialHighlight.ArrowDirections.Auto;
        if (name != "BlockBackground")
        {
            if (!registeredHighlightables.ContainsKey(name))
            {
                Debug.LogWarning("Highlightable element " + name + " not found");
                return;
            }

            TutorialHighlightable highlightable = registeredHighlightables[name];
            highlightable.GetArea(out worldPosition, out halfHighlightSize, out offset);
            arrowDirection = highlightable.GetArrowDirection();
            isUiHighlight = highlightable.isUiHighlight;
        }

        // Camera panning is turned off while a highlight is shown; DisableHighlight turns it back
        // on.
        tutorialHighlight.Set(worldPosition, halfHighlightSize, offset, blockInput, highlightBackground, arrowDirection, isUiHighlight);
        if (cameraMovement != null)
        {
            cameraMovement.cameraPanEnabled = false;
        }
    }

    private void DisableHighlight()
    {
        if (tutorialHighlight != null)
        {
            tutorialHighlight.Disable();
        }

        if (cameraMovement != null)
        {
            cameraMovement.cameraPanEnabled = true;
        }
    }

    /// <summary>
    /// Ends once the name is removed from the pending list, which happens through FireTutorialEvent
    /// or ForwardTutorial.
    /// </summary>
    private IEnumerable WaitForTutorialEvent(string eventName)
    {
        tutorialEventsToWaitFor.Add(eventName);
        while (tutorialEventsToWaitFor.Contains(eventName))
        {
            yield return null;
        }
    }

    private bool expediteWaitForSeconds;

    /// <summary>
    /// Expedites the current wait for coroutine started by WaitForSeconds().
    /// </summary>
    public void ExpediteCurrentWait()
    {
        this.expediteWaitForSeconds = true;
    }

    private string gotoLabel = string.Empty;
    /// <summary>
    /// A single timed fork counts down per frame. Otherwise every fork's event is registered, and
    /// each frame the forks are checked in order. The first fork whose event was removed sets
    /// gotoLabel, so if two fire in the same frame, the earlier fork wins.
    /// </summary>
    private IEnumerable WaitForTutorialEvents(List<TutorialFork> tutorialEvents)
    {
        this.expediteWaitForSeconds = false;
        if (tutorialEvents.Count == 1 && tutorialEvents[0].finishEvent == "WaitForSeconds")
        {
            float waitTime = tutorialEvents[0].waitForSeconds;
            while (waitTime > 0f && !this.expediteWaitForSeconds)
            {                
                // Unscaled time keeps the countdown running while the game is slowed or paused.
                if (Time.timeScale < 1f)
                {
                    waitTime -= Time.unscaledDeltaTime; // if the time is scaled down, use unscaled to continue game
                }
                else
                {
                    waitTime -= Time.deltaTime;
                }
                yield return null;
            }
        }
        else
        {
            gotoLabel = string.Empty;
            foreach (TutorialFork fork in tutorialEvents)
            {
                tutorialEventsToWaitFor.Add(fork.finishEvent);
            }

            while (true)
            {
                foreach (TutorialFork fork in tutorialEvents)
                {
                    if (!tutorialEventsToWaitFor.Contains(fork.finishEvent))
                    {
                        gotoLabel = fork.gotoLabel;
                        yield break;
                    }
                }
                yield return null;
            }
        }
    }

    /// <summary>
    /// Removes one pending occurrence of the name. Events that no wait is listening for are
    /// discarded, not queued.
    /// </summary>
    public void FireTutorialEvent(string eventName)
    {
        if (debugTutorial)
        {
            Debug.Log(eventName);
        }

        if (tutorialEventsToWaitFor.Contains(eventName))
        {
            tutorialEventsToWaitFor.Remove(eventName);
        }
    }

    [ContextMenu("Next Tutorial Step")]
    public void ForwardTutorial()
    {
        tutorialEventsToWaitFor.Clear();
    }

    [ContextMenu("Skip Tutorial")]
    public void SkipTutorial()
    {
        ResetTutorial();
        ExecuteTutorialAction("Close", string.Empty);
    }

    public string debugEvent = string.Empty;
    [ContextMenu("Fire Debug Event")]
    public void FireDebugEvent()
    {
        FireTutorialEvent(debugEvent);
    }

    /// <summary>
    /// The first highlightable registered under a name is kept, and later registrations with that
    /// name are ignored.
    /// </summary>
    public void RegisterHighlight(string name, TutorialHighlightable highlight)
    {
        if (!registeredHighlightables.ContainsKey(name))
        {
            registeredHighlightables.Add(name, highlight);
        }
    }

    /// <summary>
    /// Removes the entry by name, whichever instance is passed in.
    /// </summary>
    public void UnregisterHighlight(string name, TutorialHighlightable highlight)
    {
        if (registeredHighlightables.ContainsKey(name))
        {
            registeredHighlightables.Remove(name);
        }
    }
}
