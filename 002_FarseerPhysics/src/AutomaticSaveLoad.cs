/*
 * Two components keep a per-level bridge autosave. The loader waits for its services, then, once
 * the loading manager reports loaded (at once or through its event), finds the scene's Bridges
 * object and restores the selected level's "autoSave" bridge, falling back to the default bridge.
 * The saver writes the current bridge to "autoSave" when a scene change begins, on quit, on pause,
 * and on a Build to Drive switch without cloud storage. On level finish it saves to a slot chosen
 * by difficulty. Both remove their event handlers in OnDestroyEx.
 */
using System.Collections;
using TordeRel;
using TordeRel.CloudStorage;
using UnityEngine;

public class AutomaticBridgeSavegameLoader : LevelStateListeningInitializationBehaviour
{
    const string defaultBridgeName = "Default";

    BridgeController bridgeController;
    IBinding<LevelTargetInfo> selectedLevelBinding;
    Tutorial tutorial;
    Bridges bridges;
    LoadingManager loadingManager;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(
            base.AwakeEx(),
            GetService(out bridgeController),
            GetService(out selectedLevelBinding),
            GetService(out tutorial),
            GetService(out loadingManager)
        );

        // Checking the state first covers loading that finished before this coroutine got here,
        // when the event would never fire again.
        if (loadingManager.State == LoadingManager.LoadingState.Loaded)
        {
            LoadingManager_OnLoadComplete();
        }
        else
        {
            loadingManager.OnLoadComplete += LoadingManager_OnLoadComplete;
        }

        // The tutorial can ask for the default bridge again at any later time.
        tutorial.OnLoadDefaultBridge += LoadDefaultBridgeIfAny;
    }

    protected override void OnDestroyEx()
    {
        base.OnDestroyEx();

        // Removing a handler that was never added, as when loading was already done, is a no-op
        // for C# events.
        loadingManager.OnLoadComplete -= LoadingManager_OnLoadComplete;
        tutorial.OnLoadDefaultBridge -= LoadDefaultBridgeIfAny;
    }

    void LoadingManager_OnLoadComplete()
    {
        // If the scene has no Bridges object this is null, and LoadDefaultBridgeIfAny then does
        // nothing.
        bridges = FindObjectOfType<Bridges>();

        Load();
    }

    void Load()
    {
        // When the tutorial wants the default bridge the autosave is skipped; a missing autosave
        // also falls through to the default.
        if (tutorial.shoudLoadDefaultBridge == false)
        {
            var levelTargetInfo = selectedLevelBinding.Data;

            var bridgeAutoSave = levelTargetInfo.ReadBridge("autoSave");
            if (bridgeAutoSave != null)
            {
                bridgeController.SetBridgeFromSaveData(bridgeAutoSave);
                return;
            }
        }
        LoadDefaultBridgeIfAny();
    }
    
    void LoadDefaultBridgeIfAny()
    {
        if (bridges != null)
        {
            var bridge = bridges.defaultBridge;
            if (bridge != null)
            {
                bridgeController.SetBridgeFromSaveData(bridges.LoadBridge(bridge, false));
                return;
            }

            // Reached only when Bridges has no default bridge; clearing the flag lets a later Load
            // use the autosave.
            tutorial.shoudLoadDefaultBridge = false;
        }
    }
}




public class AutomaticBridgeSavegameSaver : LevelStateListeningInitializationBehaviour
{
    IBinding<LevelTargetInfo> selectedLevelBinding;
    BridgeController bridgeController;
    CloudStorageConfiguration cloudStorageConfiguration;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(
            base.AwakeEx(),
            GetService(out selectedLevelBinding),
            GetService(out bridgeController),
            TryGetService(out cloudStorageConfiguration)
        );

        // A scene change stores the autosave, then clears the bridge and deletes the spawned
        // objects.
        SceneManagement.OnSceneChangeBegin += CreateAutoSaveAndDestroy;
    }

    protected override void OnDestroyEx()
    {
        SceneManagement.OnSceneChangeBegin -= CreateAutoSaveAndDestroy;
        base.OnDestroyEx();
    }

    void CreateAutoSaveAndDestroy()
    {
        CreateAutosave();

        // The save runs first so it is taken from the bridge as it stood before clearing.
        bridgeController.ClearBridge();

        GlobalEntityInstantiator.DeleteGameObjects();
    }

    protected override void OnLevelStateReset(LS lastState, LS state)
    {
        base.OnLevelStateReset(lastState, state);

        if (cloudStorageConfiguration != null)
        {
            // With no cloud configuration, or any other transition or cloud type, no autosave is
            // made here.
            if (cloudStorageConfiguration.Context.cloud is UnavailableCloud
                && state == LS.Drive && lastState == LS.Build)
            {
                CreateAutosave();
            }
        }
    }


    protected override void OnLevelFinished()
    {
        base.OnLevelFinished();
		// NORMAL goes to "slot5" and HARD to "slot6"; any other difficulty saves nothing.
		switch (LevelController.instance.currentDifficulty)
		{
		case SerializedLevel.Mode.NORMAL:
			selectedLevelBinding.Data.SaveBridge(bridgeController.GetStoredBridgeForSerialization(), "slot5");
			break;
		case SerializedLevel.Mode.HARD:
			selectedLevelBinding.Data.SaveBridge(bridgeController.GetStoredBridgeForSerialization(), "slot6");
			break;
		default:
			break;
		}
    }
    
    void OnApplicationQuit()
    {
        CreateAutosave(true);
    }

    void OnApplicationPause(bool pause)
    {
        // Only a pause (true) saves; resuming (false) is ignored by the overload below.
        CreateAutosave(pause);
    }

    void CreateAutosave(bool isPaused)
    {
        if (isPaused)
        {
            CreateAutosave();
        }
    }

    public void CreateAutosave()
    {
        selectedLevelBinding.Data.SaveBridge(bridgeController.GetStoredBridgeForSerialization(), "autoSave");
        // The autosave is also written to the profile here, which the difficulty slot saves above
        // do not do.
        Profile.instance.Write();
    }
}
