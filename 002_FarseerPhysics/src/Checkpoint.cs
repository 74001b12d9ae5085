/*
 * Records which vehicles pass through this object's trigger collider, but does the work in the
 * physics fixed step rather than in the contact callback. A trigger contact only queues the
 * vehicle; HandleFixedUpdate, subscribed to PhysicsSynchronizer in AwakeEx, counts each start
 * number once, raises OnCheckpointReached and plays a sound. A Final checkpoint also raises
 * OnFinishReached, destroys the vehicle entity and updates level statistics. A level state reset
 * empties both lists and calls SetChanged so that listeners recompute.
 */
using TordeRel;
using FarseerPhysics.Dynamics;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Checkpoint : LevelStateListeningInitializationBehaviour
{
  public event System.Action OnCheckpointReached;
  public event System.Action<Vehicle> OnFinishReached;

  [SerializeField]
  private Type type;
  public string reachedSfx;
  private FarseerCollider farseerCollider;
  /// <summary>
  /// Holds start numbers rather than vehicles, so a vehicle with a given start number is counted
  /// once until the next level state reset.
  /// </summary>
  private List<int> triggeredVehicles = new List<int>(20);
  public string reachedGoalSound = "VehicleReachedGoal";
  /// <summary>
  /// Filled by trigger callbacks and drained on every fixed update; OnVehicleTriggered keeps its
  /// entries unique.
  /// </summary>
  private List<Vehicle> justTriggeredVehicles = new List<Vehicle>(4);

  public bool isMandatory
  {
    // Normal and Final checkpoints are mandatory; Optional and UnlockItem are not.
    get { return this.type == Type.Normal || this.type == Type.Final; }
  }

  public bool isOptional
  {
    get { return this.type == Type.Optional; }
  }

  public bool isFinal
  {
    get { return this.type == Type.Final; }
  }
  
  public bool isUnlockItem
  {
    get { return this.type == Type.UnlockItem; }
  }

  protected override IEnumerable AwakeEx()
  {
    yield return InitializationBehaviour.WaitAll(base.AwakeEx());

    this.farseerCollider = this.GetComponent<FarseerCollider>();
    this.farseerCollider.OnTriggerEntered += this.FarseerCollider_OnTriggerEntered;
    PhysicsSynchronizer.instance.HandleFixedUpdate += this.HandleFixedUpdate;
  }

  protected override void OnLevelStateReset(LS lastState, LS state)
  {
    base.OnLevelStateReset(lastState, state);

    this.triggeredVehicles.Clear();
    this.justTriggeredVehicles.Clear();
    this.SetChanged();
  }

  private void FarseerCollider_OnTriggerEntered(Fixture connected, Fixture other, FarseerPhysics.Dynamics.Contacts.Contact contact)
  {
    // The cast expects the other fixture's UserData to be a FarseerCollider and throws if it holds
    // another type.
    var otherFarseerCollider = (FarseerCollider)other.UserData;
    var vehicle = otherFarseerCollider.GetComponentInParent<Vehicle>();
    // A destroyed vehicle still counts when its triggerCheckpointIfExploded flag is set.
    if (vehicle != null && (!vehicle.isDestroyed || vehicle.triggerCheckpointIfExploded)) 
    { 
        OnVehicleTriggered(vehicle);
    }
  }

  protected override void OnDestroyEx()
  {
    this.farseerCollider.OnTriggerEntered -= this.FarseerCollider_OnTriggerEntered;
    // During teardown the PhysicsSynchronizer singleton may already be gone, so the handler is
    // removed only if it still exists.
    if (PhysicsSynchronizer.DoesSingletonInstanceExist())
    {
      PhysicsSynchronizer.instance.HandleFixedUpdate -= this.HandleFixedUpdate;
    }

    base.OnDestroyEx();
  }

  public int GetVehicleTriggeredCount()
  {
    return this.triggeredVehicles.Count;
  }

  private void OnVehicleTriggered(Vehicle vehicle)
  {
    if (!this.justTriggeredVehicles.Contains(vehicle))
    {
      this.justTriggeredVehicles.Add(vehicle);
    }
  }

  private void HandleFixedUpdate()
  {
    // Limits sound to at most one per fixed step: if three vehicles reach a Normal checkpoint in
    // the same step, reachedSfx plays once.
    var isSoundPlayed = false;

    for (int index = 0; index < this.justTriggeredVehicles.Count; index++)
    {
      var vehicle = this.justTriggeredVehicles[index];
      // A vehicle whose start number is already recorded is skipped, so repeated contacts add no
      // count, event or sound.
      if (!this.triggeredVehicles.Contains(vehicle.startNumber))
      {
        this.triggeredVehicles.Add(vehicle.startNumber);

        if (this.OnCheckpointReached != null)
        {
          this.OnCheckpointReached();
        }

        if (this.type == Type.Final)
        {
          if(this.OnFinishReached != null)
          {
            this.OnFinishReached(vehicle);
          }
          vehicle.GetComponent<Portal2DEntityParent>().DestroyEntity(new Portal2DEntityDestructionMeta(Portal2DEntityDestructionMeta.DestructionReason.FinishReached));
          LevelStatisticsUpdater.instance.VehicleReachedFinish();
          
          if (!isSoundPlayed)
          {
            isSoundPlayed = true;
            AudioController.Play(this.reachedGoalSound);
          }
        }
        else
        {
          if (!isSoundPlayed)
          {
            isSoundPlayed = true;

            // An empty reachedSfx plays nothing, but the flag is still set, so no other sound
            // plays in this step.
            if (this.reachedSfx != string.Empty)
            {
              AudioController.Play(this.reachedSfx);
            }
          }
        }

        this.SetChanged();
      }
    }

    // Clearing here makes the next step handle only contacts that arrive after this one.
    this.justTriggeredVehicles.Clear();
  }

  public enum Type
  {
    Normal,
    Optional,
    Final,
    UnlockItem
  }
}
