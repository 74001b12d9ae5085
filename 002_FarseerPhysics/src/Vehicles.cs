/*
 * Plans, spawns and tracks the vehicles of a level run. On the first physics spawn step in the
 * Drive state, it builds a time-ordered list with two actions per run: an animation trigger, and
 * 1/animationSpeed later the actual spawn, each run offset further along the spawn-right
 * direction. Every spawn step runs all actions whose time has passed, raising StepSpawnAnimation
 * or VehicleSpawned. Once the last vehicle is out it reports a drive attempt. Level-state resets
 * and the end of the Farseer simulation clear the queue and destroy everything in the "vehicles"
 * group. vehicleSpecs must be set through SetVehicleSpecs before planning runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TordeRel;
using UnityEngine;

public class Vehicles : LevelStateListeningInitializationBehaviour
{
  public bool preventSpawn;
  private IBinding<LevelTargetInfo> selectedLevelBinding;
  private GameTracker gameTracker;
  private PhysicsSynchronizer physicsSynchronizer;
  [Tooltip("Minimum speed scale factor of spawn animation (adjusted when using shorter spawn time intervalls)")]
  public int minSpawnAnimationSpeed = 4;
  public float wheelSuspensionFriction = 15f;
  [NonSerialized]
  public List<int> spawnedVehicles = new List<int>();
  [NonSerialized]
  public List<PoolableReference<Vehicle>> spawnedVehicleReferences = new List<PoolableReference<Vehicle>>();
  [NonSerialized]
  public List<int> explodedVehicles = new List<int>();
  public Vector2 baseSpawnOffset = Vector2.zero;
  private bool spawnsCalculated;
  private int vehicleSpawnCounter;
  /// <summary>
  /// Stays in time order with a positive time offset: 1/animationSpeed never exceeds the interval,
  /// so each spawn falls at or before the next run's trigger.
  /// </summary>
  private List<Vehicles.SpawnAction> spawnActions = new List<Vehicles.SpawnAction>();

  public event Action StepSpawnAnimation;

  public event Action<float> ResetSpawnAnimation;

  public event Action VehicleSpawned;

  public VehicleSpecs vehicleSpecs { get; private set; }

  public VehicleStartPosition vehicleStartPosition
  {
    get
    {
      // FindObjectOfType searches the scene on every access.
      return UnityEngine.Object.FindObjectOfType<VehicleStartPosition>();
    }
  }

  public bool hasSpawnedVehicles
  {
    get
    {
      return this.spawnedVehiclesCount > 0;
    }
  }

  public int spawnedVehiclesCount
  {
    get
    {
      return this.spawnedVehicles.Count;
    }
  }

  public int explodedVehiclesCount
  {
    get
    {
      return this.explodedVehicles.Count;
    }
  }

  protected override void OnLevelStateReset(LS lastState, LS state)
  {
    base.OnLevelStateReset(lastState, state);
    this.RemoveVehicles();
    // Speed 0 only repositions the markers; planning raises the event again with the real
    // animation speed.
    if (this.ResetSpawnAnimation == null)
      return;
    this.ResetSpawnAnimation(0.0f);
  }

  public void SetVehicleSpecs(VehicleSpecs specs)
  {
    this.vehicleSpecs = specs;
    // The prefab is inactive while the pool preloads it and is reactivated afterwards.
    specs.prefab.SetActive(false);
    ObjectPoolController.Preload(specs.prefab);
    specs.prefab.SetActive(true);
  }

  protected override IEnumerable AwakeEx()
  {
    yield return WaitAll(base.AwakeEx(), this.GetService<IBinding<LevelTargetInfo>>(ref this.selectedLevelBinding), this.GetService<GameTracker>(ref this.gameTracker), this.GetService<PhysicsSynchronizer>(ref this.physicsSynchronizer));
    this.physicsSynchronizer.SpawnVehicles += new Action(this.OnVehicleSpawnStepped);
    SingletonMonoBehaviour<FarseerWorld>.Instance.OnSimulationEnd += new Action(this.RemoveVehicles);
  }

  protected override void OnDestroyEx()
  {
    if (this.physicsSynchronizer != null)
      this.physicsSynchronizer.SpawnVehicles -= new Action(this.OnVehicleSpawnStepped);
    if (SingletonMonoBehaviour<FarseerWorld>.DoesInstanceExist())
      SingletonMonoBehaviour<FarseerWorld>.Instance.OnSimulationEnd -= new Action(this.RemoveVehicles);
    base.OnDestroyEx();
  }

  public void RemoveVehicles()
  {
    if (this.spawnActions.Count > 0)
      this.spawnActions.Clear();
    this.DestroyVehicles();
    this.SetChanged();
  }

  private void DestroyVehicles()
  {
    GlobalEntityInstantiator.DestroyObjectsImmediate("vehicles");
    this.spawnedVehicles.Clear();
    this.explodedVehicles.Clear();
    this.spawnedVehicleReferences.Clear();
    this.spawnsCalculated = false;
  }

  private void OnVehicleSpawnStepped()
  {
    // Spawning proceeds only in Drive with preventSpawn off, and the plan is built lazily on the
    // first such step.
    if (LevelStateManager.instance.state != LS.Drive || this.preventSpawn)
      return;
    if (!this.spawnsCalculated)
      this.CalculateVehiclesSpawnPositions();
    bool spawnedVehicle = false;
    while (this.spawnActions.Count > 0)
    {
      Vehicles.SpawnAction spawnAction = this.spawnActions[0];
      // Because the list is ordered, the first action not yet due ends this step; several due
      // actions can run in one step.
      if (spawnAction.time > PhysicsSynchronizer.instance.simulatedTime)
        break;
      if (spawnAction.isAnimationTrigger)
      {
        if (this.StepSpawnAnimation != null)
          this.StepSpawnAnimation();
      }
      else
      {
        spawnedVehicle = true;
        Vehicles.VehicleToSpawn vehicleToSpawn = spawnAction.vehicleToSpawn;
        this.SpawnVehicleGameObject(vehicleToSpawn.vehicleSpecs, vehicleToSpawn.position, vehicleToSpawn.rotation, this.vehicleSpawnCounter);
        ++this.vehicleSpawnCounter;
        if (this.VehicleSpawned != null)
          this.VehicleSpawned();
      }
      this.spawnActions.RemoveAt(0);
    }
    // The drive attempt is reported once, on the step that spawned the last queued vehicle.
    if (!spawnedVehicle || this.spawnActions.Count != 0)
      return;
    this.gameTracker.TrackDriveAttempt(this.selectedLevelBinding.Data);
  }

  public void CalculateVehiclesSpawnPositions()
  {
    // Rebuilding destroys existing vehicles first, and start numbers restart at 0.
    this.DestroyVehicles();
    this.PrepareVehicleSpawnList();
    this.spawnsCalculated = true;
    this.vehicleSpawnCounter = 0;
  }

  private void PrepareVehicleSpawnList()
  {
    Vector3 spawnForward;
    Vector3 spawnRight;
    this.vehicleStartPosition.GetSpawn(out spawnForward, out spawnRight);
    Vector3 spawnOffset = Vector3.zero;
    Vector3 planeOrigin = BridgeController.PlaneToWorldCoord(Vector2.zero);
    // Subtracting the mapped origin turns plane offsets into world vectors that keep only
    // direction and length.
    Vector3 offset = BridgeController.PlaneToWorldCoord(this.baseSpawnOffset) - planeOrigin;
    Vector3 offsetBetween = BridgeController.PlaneToWorldCoord(new Vector2(this.vehicleSpecs.offsetBetweenVehicles, 0.0f)) - planeOrigin;
    // Only the x component of the converted gap is used as the step along spawnRight.
    float gapX = offsetBetween.x;
    spawnForward += offset;
    Quaternion rotation = Quaternion.Euler(0.0f, 180f, 0.0f) * Quaternion.Inverse(Quaternion.FromToRotation(Vector3.right, spawnRight));
    if (spawnRight.x < 0.0)
      rotation = Quaternion.FromToRotation(Vector3.right, -spawnRight);
    float interval = this.vehicleSpecs.timeOffsetBetweenVehicles;
    // A zero time offset falls back to an interval of 1 and a spawn rate of 1.
    if (interval == 0.0)
      interval = 1f;
    float spawnRate = 1f;
    if (this.vehicleSpecs.timeOffsetBetweenVehicles != 0.0)
      spawnRate = 1f / this.vehicleSpecs.timeOffsetBetweenVehicles;
    // Example: an offset of 0.5 gives rate 2, but minSpawnAnimationSpeed 4 wins, so each spawn
    // comes 0.25 after its trigger. An offset of 0.1 gives rate 10 and a 0.1 delay.
    float animationSpeed = Mathf.Max(spawnRate, (float) this.minSpawnAnimationSpeed);
    for (int index = 0; index < this.vehicleSpecs.runCount; ++index)
    {
      float triggerTime = index * interval;
      float spawnTime = triggerTime + 1f / animationSpeed;
      Vehicles.SpawnAction spawnAction1 = new Vehicles.SpawnAction()
      {
        time = triggerTime,
        isAnimationTrigger = true,
        vehicleToSpawn = null
      };
      Vehicles.VehicleToSpawn vehicleToSpawn = new Vehicles.VehicleToSpawn()
      {
        vehicleSpecs = this.vehicleSpecs,
        position = spawnForward + spawnOffset,
        rotation = rotation,
        startSpeed = this.vehicleSpecs.startSpeed
      };
      Vehicles.SpawnAction spawnAction2 = new Vehicles.SpawnAction()
      {
        time = spawnTime,
        isAnimationTrigger = false,
        vehicleToSpawn = vehicleToSpawn
      };
      this.spawnActions.Add(spawnAction1);
      this.spawnActions.Add(spawnAction2);
      spawnOffset += gapX * spawnRight;
    }
    // Markers get the same speed that sets the delay between trigger and spawn, so a marker step
    // spans that delay.
    if (this.ResetSpawnAnimation != null)
      this.ResetSpawnAnimation(animationSpeed);
    this.SetChanged();
  }

  private void SpawnVehicleGameObject(
    VehicleSpecs vehicleSpecs,
    Vector3 position,
    Quaternion rotation,
    int startNumber)
  {
    GameObject prefab = vehicleSpecs.prefab;
    position = Vehicles.PlaceVehicleOnGround(position, prefab);
    GameObject gameObject = GlobalEntityInstantiator.InstantiateObject(prefab, "vehicles", new Vector3?(position), new Quaternion?(rotation));
    Vehicle componentInChildren = gameObject.GetComponentInChildren<Vehicle>();
    // The explosion handler unsubscribes itself, so each vehicle reports at most one explosion.
    componentInChildren.OnExploded += new Action<Vehicle>(this.Vehicle_OnExploded);
    componentInChildren.startNumber = startNumber;
    this.spawnedVehicles.Add(startNumber);
    this.spawnedVehicleReferences.Add(new PoolableReference<Vehicle>(componentInChildren));
    FarseerRigidbody[] componentsInChildren = gameObject.GetComponentsInChildren<FarseerRigidbody>();
    float startSpeed = vehicleSpecs.startSpeed;
    // Every rigidbody starts with the same velocity, startSpeed along the object's negative right
    // axis.
    Vector2 vector2 = gameObject.transform.right.XY() * -startSpeed;
    for (int index = 0; index < componentsInChildren.Length; ++index)
      componentsInChildren[index].velocity = vector2;
    this.SetChanged();
  }

  private void Vehicle_OnExploded(Vehicle vehicle)
  {
    vehicle.OnExploded -= new Action<Vehicle>(this.Vehicle_OnExploded);
    if (!this.explodedVehicles.Contains(vehicle.startNumber))
      this.explodedVehicles.Add(vehicle.startNumber);
    this.SetChanged();
  }

  private static Vector3 PlaceVehicleOnGround(Vector3 position, GameObject prefab)
  {
    float y1 = prefab.transform.localScale.y;
    VehicleWheel[] componentsInChildren1 = prefab.GetComponentsInChildren<VehicleWheel>(true);
    // The first Vehicle component found in the prefab sets the reference height, so the prefab
    // needs at least one.
    float y2 = prefab.GetComponentsInChildren<Vehicle>(true)[0].transform.localPosition.y;
    float num1 = float.MaxValue;
    foreach (VehicleWheel vehicleWheel in componentsInChildren1)
    {
      float y3 = vehicleWheel.transform.localScale.y;
      FarseerCircleCollider component = vehicleWheel.GetComponent<FarseerCircleCollider>();
      float num2 = vehicleWheel.transform.localPosition.y - y2;
      float y4 = component.center.y;
      float num3 = -component.radius * y3;
      // The Vehicle height is subtracted and added back, so this is the wheel's local y plus its
      // scaled collider centre minus its scaled radius: the bottom of that wheel. Example: a wheel
      // at -0.5 with centre 0, radius 0.4 and scale 1 bottoms out at -0.9.
      float num4 = y2 + num2 + y4 * y3 + num3;
      if ((double) num4 < (double) num1)
        num1 = num4;
    }
    position.y += -num1 * y1;
    // The lowest wheel bottom is lifted to the spawn height, scaled by the prefab, plus a 0.3
    // margin. For the -0.9 example that is 1.2 upward at scale 1.
    position.y += 0.3f;
    return position;
  }

  /// <summary>
  /// A queued action is either an animation trigger, with no vehicle, or a spawn carrying the
  /// vehicle to create.
  /// </summary>
  private class SpawnAction
  {
    public float time;
    public bool isAnimationTrigger;
    public Vehicles.VehicleToSpawn vehicleToSpawn;
  }

  private class VehicleToSpawn
  {
    public VehicleSpecs vehicleSpecs;
    public Vector3 position;
    public Quaternion rotation;
    public float startSpeed;
  }
}
