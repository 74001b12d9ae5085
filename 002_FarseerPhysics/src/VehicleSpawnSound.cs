/*
 * Plays the configured audio item at this object's transform each time the Vehicles service raises
 * VehicleSpawned. It subscribes once AwakeEx has resolved that service and unsubscribes on destroy
 * if it was resolved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TordeRel;
using UnityEngine;

public class VehicleSpawnSound : InitializationBehaviour
{
  private Vehicles vehicles;
  [SerializeField]
  private string audioItem;

  protected override IEnumerable AwakeEx()
  {
    yield return WaitAll(base.AwakeEx(), this.GetService<Vehicles>(ref this.vehicles));
    this.vehicles.VehicleSpawned += new Action(this.OnVehicleSpawned);
  }

  protected override void OnDestroyEx()
  {
    if (this.vehicles != null)
      this.vehicles.VehicleSpawned -= new Action(this.OnVehicleSpawned);
    base.OnDestroyEx();
  }

  private void OnVehicleSpawned()
  {
    AudioController.Play(this.audioItem, this.transform);
  }
}
