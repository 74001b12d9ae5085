/*
 * Moves this object along the spline tagged "StartSpline" as a marker for one vehicle slot, one
 * slot closer to distance zero on each spawn-animation step that Vehicles signals.
 * ResetSpawnAnimation places the marker at its configured slot and stores the step speed. Each
 * StepSpawnAnimation then runs a coroutine that moves the marker between the distances of two
 * neighbouring slots. A marker whose slot is above the level's normal-mode car count is hidden and
 * ignores steps, and a marker that reaches distance zero is hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TordeRel;
using Dreamteck.Splines;
using UnityEngine;

public class VehicleSpawnStepAnimation : InitializationBehaviour
{
  private Vehicles vehicles;
  private SplinePositioner splinePositioner;
  private FarseerCoroutine stepAnimation;
  private float stepSpeed;
  [SerializeField]
  private int position;
  private int currentPosition;
  private IBinding<LevelTargetInfo> selectedLevelBinding;
  private int carCount;
  /// <summary>
  /// Slots map linearly onto spline distance, so slot 16 sits at 120 and neighbouring slots are 7.5
  /// apart.
  /// </summary>
  private int maxVehicles = 16;
  private float maxSplineDistance = 120f;

  protected override IEnumerable AwakeEx()
  {
    this.splinePositioner = this.GetComponent<SplinePositioner>();
    this.splinePositioner.mode = SplinePositioner.Mode.Distance;
    // The marker stays hidden until the first reset decides whether this slot is in use.
    this.GetComponent<MeshRenderer>().enabled = false;
    yield return WaitAll(base.AwakeEx(), this.GetService<Vehicles>(ref this.vehicles), this.GetService<IBinding<LevelTargetInfo>>(ref this.selectedLevelBinding));
    this.currentPosition = this.position;
    this.vehicles.ResetSpawnAnimation += new Action<float>(this.OnReset);
    this.vehicles.StepSpawnAnimation += new Action(this.OnStepSpawnAnimation);
  }

  private void SetStartSpline()
  {
    GameObject gameObject = GameObject.FindGameObjectWithTag("StartSpline");
    if (gameObject != null)
      this.splinePositioner.computer = gameObject.GetComponent<SplineComputer>();
    else
      Debug.LogError("StartSpline not found");
  }

  protected override void OnDestroyEx()
  {
    if (this.vehicles != null)
    {
      this.vehicles.ResetSpawnAnimation -= new Action<float>(this.OnReset);
      this.vehicles.StepSpawnAnimation -= new Action(this.OnStepSpawnAnimation);
    }
    base.OnDestroyEx();
  }

  protected override void OnServiceChanged()
  {
    base.OnServiceChanged();
    if (!this.HasChanged(this.selectedLevelBinding))
      return;
    // The car count comes from the level's NORMAL configuration and is re-read only when the bound
    // level data changes.
    this.carCount = this.selectedLevelBinding.Data.GetConfiguration(SerializedLevel.Mode.NORMAL).carCount;
  }

  private void OnReset(float speed)
  {
    // The spline is looked up lazily on the first reset, not in AwakeEx.
    if (this.splinePositioner.computer == null)
      this.SetStartSpline();
    if (this.stepAnimation != null)
    {
      this.stepAnimation.Abort();
      this.stepAnimation = null;
    }
    // An unused slot is parked at the far end of the spline (slot 16, distance 120) and hidden.
    if (this.carCount < this.position)
    {
      this.currentPosition = this.maxVehicles;
      this.GetComponent<MeshRenderer>().enabled = false;
    }
    else
    {
      this.GetComponent<MeshRenderer>().enabled = true;
      this.currentPosition = this.position;
    }
    this.splinePositioner.SetDistance(this.Distance(this.currentPosition), false);
    this.stepSpeed = speed;
  }

  private void OnStepSpawnAnimation()
  {
    if (this.carCount < this.position)
      return;
    // A step that arrives while the previous one is still running aborts it. The slot is
    // decremented here because the aborted coroutine never reaches its own decrement, so each step
    // still advances exactly one slot.
    if (this.stepAnimation != null)
    {
      --this.currentPosition;
      this.stepAnimation.Abort();
    }
    // The target slot is clamped at 0, so a marker at slot 0 is asked to move from 0 to 0.
    this.stepAnimation = this.StartFarseerCoroutine(this.StepAnimation(this.stepSpeed, this.currentPosition, Mathf.Max(this.currentPosition - 1, 0)));
  }

  private float Distance(int position)
  {
    // Example: slot 4 gives InverseLerp(0, 16, 4) = 0.25, which is a distance of 30.
    return Mathf.Lerp(0.0f, this.maxSplineDistance, Mathf.InverseLerp(0.0f, (float) this.maxVehicles, (float) position));
  }

  private IEnumerator StepAnimation(float speed, int startPosition, int endPosition)
  {
    float aniTime = 0.0f;
    float startDistance = this.Distance(startPosition);
    float endDistance = this.Distance(endPosition);
    float targetDistance = this.Distance(startPosition);
    while ((double) aniTime < 1.0)
    {
      // targetDistance starts at the start distance, so a marker already at distance zero hides at
      // once without moving.
      if (Mathf.Approximately(targetDistance, 0.0f))
      {
        this.GetComponent<MeshRenderer>().enabled = false;
        break;
      }
      // Progress is scaled by speed, so the move takes 1/speed of accumulated synchronizer time.
      // At speed 4 that is 0.25.
      aniTime += PhysicsSynchronizer.instance.deltaTime * speed;
      targetDistance = Mathf.Lerp(startDistance, endDistance, aniTime);
      this.splinePositioner.SetDistance(targetDistance, false);
      yield return null;
    }
    // Snapping to endDistance covers an early break and a last lerp that stopped short of the end.
    this.splinePositioner.SetDistance(endDistance, false);
    if (Mathf.Approximately(endDistance, 0.0f))
      this.GetComponent<MeshRenderer>().enabled = false;
    --this.currentPosition;
    this.stepAnimation = null;
  }
}
