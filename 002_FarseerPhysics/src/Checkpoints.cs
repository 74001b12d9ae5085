/*
 * Keeps the list of Checkpoint objects in the scene and relays their change notifications as its
 * own. The list is rebuilt when loading completes and on every level state reset. Each rebuild
 * first unsubscribes from the old entries and then subscribes to the new ones, so no handler is
 * registered twice. IsPassed compares a checkpoint's vehicle count with the run count from
 * Vehicles.
 */
using TordeRel;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Checkpoints : LevelStateListeningInitializationBehaviour
{
  private LoadingManager loadingManager;
  private Vehicles vehicles;
  private List<Checkpoint> checkpoints = new List<Checkpoint>(1);

  protected override IEnumerable AwakeEx()
  {
    yield return InitializationBehaviour.WaitAll(base.AwakeEx(), this.GetService(out this.loadingManager), this.GetService(out this.vehicles));

    this.loadingManager.OnLoadComplete += this.LoadingManager_OnLoadComplete;
    // Covers loading that already finished before the subscription, because OnLoadComplete would
    // then not fire for it.
    if (this.loadingManager.State == LoadingManager.LoadingState.Loaded)
    {
      this.LoadingManager_OnLoadComplete();
    }
  }

  /// <summary>
  /// Any checkpoint's SetChanged becomes a change of this object, so one listener here sees every
  /// checkpoint update.
  /// </summary>
  private void Checkpoints_Changed(IDependencyObject obj)
  {
    this.SetChanged();
  }

  protected override void OnDestroyEx()
  {
    base.OnDestroyEx();

    this.loadingManager.OnLoadComplete -= this.LoadingManager_OnLoadComplete;
  }

  protected override void OnLevelStateReset(LS lastState, LS state)
  {
    base.OnLevelStateReset(lastState, state);
    this.ResetCheckpoints();
  }

  private void LoadingManager_OnLoadComplete()
  {
    this.ResetCheckpoints();
  }

  private void ResetCheckpoints()
  {
    for(int index = 0; index < this.checkpoints.Count; index++)
    {
      this.checkpoints[index].Changed -= this.Checkpoints_Changed;
    }

    this.checkpoints = FindObjectsOfType<Checkpoint>().ToList();

    for (int index = 0; index < this.checkpoints.Count; index++)
    {
      this.checkpoints[index].Changed += this.Checkpoints_Changed;
    }

    this.SetChanged();
  }

  public bool IsPassed(Checkpoint checkpoint)
  {
    // Compares the count with runCount: if runCount is 3 and two vehicles have triggered the
    // checkpoint, it is not passed. Always false while no vehicles have spawned.
    return this.vehicles.hasSpawnedVehicles &&
      checkpoint.GetVehicleTriggeredCount() >= this.vehicles.vehicleSpecs.runCount;
  }

  public IEnumerable<Checkpoint> GetCheckpoints()
  {
    return this.checkpoints;
  }

  public int GetCheckpointCount()
  {
    return this.checkpoints.Count;
  }
}
