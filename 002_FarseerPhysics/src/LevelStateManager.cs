/*
 * Holds the level's current state as a singleton, and every change goes through SetNewState. Each
 * transition either runs the reset callbacks, then OnStateResetComplete, then the start callbacks,
 * or runs only the resume callbacks. Listeners receive the old and the new state. Finishing a load
 * shows a fullscreen ad and then enters Intro. Pause remembers Build or Drive so that UnPause can
 * return to it.
 */
using System.Collections;
using TordeRel;
using UnityEngine;
using UnityEngine.EventSystems;
using PathologicalGames;
using System.Collections.Generic;

public class LevelStateManager : SingletonInitializationBehaviour<LevelStateManager>
{
    private LS _state;
    public LS state
    {
        get
        {
            return _state;
        }
    }

    /// <summary>
    /// The state UnPause returns to. It defaults to Build.
    /// </summary>
    private LS _stateOnPause = LS.Build;

    private LoadingManager loadingManager;

    /// <summary>
    /// Separate callback lists for each transition kind. LevelStateListeningInitializationBehaviour
    /// subclasses register through the Add and Remove methods.
    /// </summary>
    private CSAction<LS, LS> resetActions = new CSAction<LS, LS>(100);
    private CSAction<LS, LS> startActions = new CSAction<LS, LS>(100);
    private CSAction<LS, LS> resumeActions = new CSAction<LS, LS>(100);

    public CSAction<LS> OnStateResetComplete = new CSAction<LS>();

    private void SetNewState(LS state, bool reset = true)
    {
        // Re-entering the current state always resets. For example, DriveMode(false) while already
        // in Drive still runs reset and start, not resume.
        if (reset || _state == state)
        {
            resetActions.Invoke(_state, state);
            OnStateResetComplete.Invoke(state);
            startActions.Invoke(_state, state);
        }
        else
        {
            resumeActions.Invoke(_state, state);
        }

        // The state is stored only after the callbacks, so during them the state property still
        // returns the old state.
        _state = state;

        SetChanged();
    }

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(
            base.AwakeEx(),
            GetService(ref loadingManager)
        );

        loadingManager.OnLoadComplete += LevelFinishedLoading;
    }

    /// <summary>
    /// Removes the handler added in AwakeEx.
    /// </summary>
    protected override void OnDestroyEx()
    {
        loadingManager.OnLoadComplete -= LevelFinishedLoading;
    }

    private void LevelFinishedLoading()
    {
        TordeRel.AdProvider.AdProvider.ShowFullscreenAd(TordeRel.AdProvider.AdLocation.LevelStart);
        Intro();
    }

    public void Failed()
    {
        SetNewState(LS.Fail, true);
    }

    public void FinishReached()
    {
        SetNewState(LS.Win, true);
    }

    public void Pause()
    {
        // Only Build and Drive are remembered. Pausing from Simulate, Intro or any other state
        // returns to Build.
        switch (_state)
        {
            case LS.Build:
            case LS.Drive:
                this._stateOnPause = this.state;
                break;
            default:
                this._stateOnPause = LS.Build;
                break;
        }

        SetNewState(LS.Pause, true);
    }

    /// <summary>
    /// The reset flag is passed through, so false resumes the remembered state unless it equals the
    /// Pause state.
    /// </summary>
    public void UnPause(bool reset)
    {
        switch (_stateOnPause)
        {
            case LS.Drive:
                DriveMode(reset);
                break;
            default:
                BuildMode(reset);
                break;
        }
    }

    public void DriveMode(bool reset)
    {
        SetNewState(LS.Drive, reset);
    }

    public void Intro()
    {
        SetNewState(LS.Intro, true);
    }

    public void BuildMode(bool reset)
    {
        SetNewState(LS.Build, reset);
    }

    public void SimulationMode(bool reset)
    {
        SetNewState(LS.Simulate, reset);
    }

    private bool JumpPressed()
    {
        if (Input.GetKeyDown(KeyCode.J))
        {
            return true;
        }

        if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began
                || Input.GetMouseButtonDown(0))
        {
            EventSystem eventSystem = EventSystem.current;
            PointerEventData pointerEventData = new PointerEventData(eventSystem);
            pointerEventData.position = Input.GetMouseButtonDown(0) ? Input.mousePosition.XY() : Input.GetTouch(0).position;
            this.raycastHits.Clear();
            EventSystem.current.RaycastAll(pointerEventData, this.raycastHits);
            return this.raycastHits.Count == 0;
        }

        return false;
    }
    private List<RaycastResult> raycastHits = new List<RaycastResult>();

    public void AddResetAction(System.Action<LS, LS> action)
    {
        resetActions += action;
    }
    public void RemoveResetAction(System.Action<LS, LS> action)
    {
        resetActions -= action;
    }

    public void AddStartAction(System.Action<LS, LS> action)
    {
        startActions += action;
    }
    public void RemoveStartAction(System.Action<LS, LS> action)
    {
        startActions -= action;
    }

    public void AddResumeAction(System.Action<LS, LS> action)
    {
        resumeActions += action;
    }
    public void RemoveResumeAction(System.Action<LS, LS> action)
    {
        resumeActions -= action;
    }

    /// <summary>
    /// Going to the background while driving enters Pause. Other states are left alone.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if(pause && this.state == LS.Drive)
            this.Pause();
    }
}
