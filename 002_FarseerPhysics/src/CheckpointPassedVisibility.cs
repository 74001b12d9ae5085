/*
 * Shows its object only when the checkpoint obtained as a service counts as passed by
 * Checkpoints.IsPassed, which means every run has triggered it; visibility is re-evaluated in
 * OnServiceChanged.
 */
using TordeRel;
using System.Collections;
using UnityEngine;

public class CheckpointPassedVisibility : Visibility
{
  private Checkpoints checkpoints;
  private Checkpoint checkpoint;

  protected override IEnumerable AwakeEx()
  {
    yield return InitializationBehaviour.WaitAll
    (
      base.AwakeEx(),

      this.GetService(out this.checkpoints),
      this.GetService(out this.checkpoint)
    );
  }

  protected override void OnServiceChanged()
  {
    base.OnServiceChanged();

    this.SetVisible(this.checkpoints.IsPassed(this.checkpoint) );
  }
}
