/*
 * Shows its object once at least one vehicle has triggered the checkpoint obtained as a service;
 * visibility is re-evaluated in OnServiceChanged.
 */
using TordeRel;
using System.Collections;
using UnityEngine;

public class CheckpointReachedVisibility : Visibility
{
  private Checkpoint checkpoint;

  protected override IEnumerable AwakeEx()
  {
    yield return InitializationBehaviour.WaitAll
    (
      base.AwakeEx(),

      this.GetService(out this.checkpoint)
    );
  }

  protected override void OnServiceChanged()
  {
    base.OnServiceChanged();

    this.SetVisible(this.checkpoint.GetVehicleTriggeredCount() > 0);
  }
}
