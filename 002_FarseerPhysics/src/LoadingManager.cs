/*
 * Queues sync behaviours and waits for them one at a time after each scene load, reporting
 * progress through State. Behaviours registered while Unloaded are held until sceneLoaded starts
 * LoadChecker, which waits, sets Ready and starts them. LoadChecker then loops forever, waiting
 * for queued behaviours in order and setting Loaded when the queue empties. Later registrations
 * start immediately and join the queue.
 */
using TordeRel;
using CustomCoroutines = TordeRel.Coroutines.CustomCoroutines;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class LoadingManager : InitializationBehaviour
{
    public enum LoadingState
    {
        Unloaded,
        Loading,
        Loaded,
        Ready
    }

    private LoadingState _state = LoadingState.Unloaded;
    public LoadingState State
    {
        get { return _state; }
        private set
        {
            // Setting the current value again fires no event and no change notification.
            if (value == _state) return;

            _state = value;
            if (_state == LoadingState.Loaded && OnLoadComplete != null)
            {
                OnLoadComplete();
                // Subscribers are dropped after the call, so each one is notified only once.
                OnLoadComplete = null;
            }

            SetChanged();
        }
    }

    public float delayAfterSceneChange = 0.5f;

    private List<SyncInitializationBehaviour> toStartWhenReady = new List<SyncInitializationBehaviour>();
    private List<SyncInitializationBehaviour> toLoad = new List<SyncInitializationBehaviour>();

    public event Action OnLoadComplete;

    protected override IEnumerable AwakeEx()
    {
        yield return base.AwakeEx();
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
    }

    protected override void OnDestroyEx()
    {
        SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
    }

    void SceneManager_sceneLoaded(Scene arg0, LoadSceneMode arg1)
    {
        // A new LoadChecker starts for every scene that loads.
        StartCoroutine(LoadChecker());
    }

    public void StartSyncBehaviourWithLoadingScreen(SyncInitializationBehaviour toWaitFor)
    {
        if (State == LoadingState.Unloaded)
        {
            toStartWhenReady.Add(toWaitFor);
        }
        else
        {
            toLoad.Add(toWaitFor);
            // The behaviour starts at once in Force mode, and LoadChecker waits for it through
            // toLoad.
            toWaitFor.StartSyncronization(CustomCoroutines.SyncMode.Force);
        }
    }

    IEnumerable LoadChecker()
    {
        // Real time is used, so the timescale has no effect; a delay of 0 skips the wait.
        if (delayAfterSceneChange != 0) yield return new WaitForSecondsRealtime(delayAfterSceneChange);

        State = LoadingState.Ready;

        for (int i = 0; i < toStartWhenReady.Count; i++)
        {
            toLoad.Add(toStartWhenReady[i]);
            toStartWhenReady[i].StartSyncronization(CustomCoroutines.SyncMode.Force);
        }
        toStartWhenReady.Clear();

        while (true)
        {
            while (toLoad.Count == 0) yield return null;

            State = LoadingState.Loading;
            // The index stays 0 and the head is removed each pass, so entries added during a wait
            // are also handled before the loop ends.
            for (int i = 0; i < toLoad.Count; )
            {
                yield return WaitForServiceSync(toLoad[0]);
                toLoad.RemoveAt(0);
            }

            if (toLoad.Count == 0) State = LoadingState.Loaded;
        }
    }
}
