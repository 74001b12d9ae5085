using System;
using System.Collections;
using TordeRel;

// Runs the rules of a level: holds the difficulty being driven, tells when pausing is possible and
// ends a drive. A drive is won once every mandatory checkpoint has been passed by all vehicles of
// the run, and failed once all of them have spawned and none can still reach a checkpoint. On a
// win the selected level is marked done for the difficulty, the target after it is selected for
// the next scene load and onLevelFinished is raised.
public class LevelController : SingletonInitializationBehaviour<LevelController>
{
    public static event Action onLevelFinished;

    private SerializedLevel.Mode _currentDifficulty = SerializedLevel.Mode.NORMAL;
    private LevelStateManager levelStateManager;
    private Checkpoints checkpoints;
    private Vehicles vehicles;
    private IBinding<LevelTargetInfo> selectedLevelBinding;

    public SerializedLevel.Mode currentDifficulty
    {
        get { return _currentDifficulty; }
        set
        {
            if (_currentDifficulty == value)
                return;

            _currentDifficulty = value;
            SetChanged();
        }
    }

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(
            base.AwakeEx(),
            GetService(ref levelStateManager),
            GetService(ref checkpoints),
            GetService(ref vehicles),
            GetService(ref selectedLevelBinding));

        levelStateManager.AddStartAction(LevelStateStarted);
    }

    protected override void OnDestroyEx()
    {
        if (levelStateManager != null)
            levelStateManager.RemoveStartAction(LevelStateStarted);

        base.OnDestroyEx();
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();

        // Whether pausing is possible follows the level state, so dependents hear of state changes.
        if (HasChanged(levelStateManager))
            SetChanged();
    }

    // Pausing is possible while building, simulating or driving.
    public bool PauseFunctionEnabled()
    {
        switch (levelStateManager.state)
        {
            case LS.Build:
            case LS.Simulate:
            case LS.Drive:
                return true;
            default:
                return false;
        }
    }

    // Checked once a frame, outside the physics step in which the checkpoints count vehicles.
    private void Update()
    {
        if (levelStateManager == null || levelStateManager.state != LS.Drive)
            return;

        if (IsFinishReached())
            levelStateManager.FinishReached();
        else if (IsRunOver())
            levelStateManager.Failed();
    }

    private bool IsFinishReached()
    {
        int mandatoryCount = 0;
        foreach (Checkpoint checkpoint in checkpoints.GetCheckpoints())
        {
            if (!checkpoint.isMandatory)
                continue;

            if (!checkpoints.IsPassed(checkpoint))
                return false;

            mandatoryCount++;
        }
        return mandatoryCount > 0;
    }

    // True once every vehicle of the run has spawned and none is left that a checkpoint would still
    // count: each is gone, deactivated, or destroyed without counting when destroyed.
    private bool IsRunOver()
    {
        if (vehicles.vehicleSpecs == null || vehicles.vehicleSpecs.runCount <= 0 || vehicles.spawnedVehiclesCount < vehicles.vehicleSpecs.runCount)
            return false;

        for (int i = 0; i < vehicles.spawnedVehicleReferences.Count; i++)
        {
            Vehicle vehicle = vehicles.spawnedVehicleReferences[i].Get();
            if (vehicle != null && vehicle.gameObject.activeInHierarchy && (!vehicle.isDestroyed || vehicle.triggerCheckpointIfExploded))
                return false;
        }
        return true;
    }

    private void LevelStateStarted(LS lastState, LS state)
    {
        if (state != LS.Win)
            return;

        if (selectedLevelBinding.Data != null)
        {
            selectedLevelBinding.Data.SetDone(currentDifficulty);
            TargetInfo next = LevelPackages.instance.GetNextTarget(selectedLevelBinding.Data);
            if (next != null)
                LevelPackages.instance.SelectTargetOnNextSceneLoad(next);
        }

        if (onLevelFinished != null)
            onLevelFinished();
    }
}
