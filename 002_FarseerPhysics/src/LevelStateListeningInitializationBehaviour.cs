/*
 * Base class that turns LevelStateManager's reset, start and resume callbacks into virtual hooks
 * for subclasses. It registers the three callbacks on enable and removes them on disable. Resets,
 * starts and resumes into Drive, Build, Simulate or Intro reach the matching hooks. Starts of
 * Pause, Win and Fail reach their own hooks, and other transitions are ignored.
 */
using System.Collections;
using TordeRel;

public abstract class LevelStateListeningInitializationBehaviour : InitializationBehaviour
{
    protected LevelStateManager levelStateManager;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(
            base.AwakeEx(),
            GetService(ref levelStateManager)
        );
    }

    protected override void OnEnableEx()
    {
        base.OnEnableEx();
        // If AwakeEx has not yet assigned the service, it is fetched directly so registration
        // still happens.
        if (levelStateManager == null)
            levelStateManager = Injection.Get<LevelStateManager>(this, null, false);
        levelStateManager.AddResetAction(StateResets);
        levelStateManager.AddStartAction(StateStarts);
        levelStateManager.AddResumeAction(StateResumes);
    }

    protected override void OnDisableEx()
    {
        base.OnDisableEx();
        // The null check skips removal when the manager was never obtained.
        if (levelStateManager != null)
        {
            levelStateManager.RemoveResetAction(StateResets);
            levelStateManager.RemoveStartAction(StateStarts);
            levelStateManager.RemoveResumeAction(StateResumes);
        }
    }

    private void StateResets(LS ls, LS ns)
    {
        switch(ns)
        {
            case LS.Drive:
            case LS.Build:
            case LS.Simulate:
            case LS.Intro:
                this.OnLevelStateReset(ls, ns);
                break;
        }
    }

    private void StateStarts(LS ls, LS ns)
    {
        switch (ns)
        {
            case LS.Drive:
            case LS.Build:
            case LS.Simulate:
            case LS.Intro:
                this.OnLevelStateStart(ls, ns);
                break;
            // These states arrive only on start, because LevelStateManager always enters Pause,
            // Win and Fail with reset, so no resume is sent for them.
            case LS.Pause:
                this.OnLevelPaused();
                break;
            case LS.Win:
                this.OnLevelFinished();
                break;
            case LS.Fail:
                this.OnLevelFailed();
                break;
        }
    }

    private void StateResumes(LS ls, LS ns)
    {
        switch (ns)
        {
            case LS.Drive:
            case LS.Build:
            case LS.Simulate:
            case LS.Intro:
                this.OnLevelStateResume(ls, ns);
                break;
        }
    }

    protected virtual void OnLevelStateReset(LS lastState, LS state)
    {
    }

    protected virtual void OnLevelStateStart(LS lastState, LS state)
    {
    }

    protected virtual void OnLevelStateResume(LS lastState, LS state)
    {
    }

    protected virtual void OnLevelFinished()
    {
    }

    /// <summary>
    /// Will be called when the player fails the level or is pushed out of the level.
    /// </summary>
    protected virtual void OnLevelFailed()
    {
    }

    protected virtual void OnLevelPaused()
    {
    }
}
