/*
 * Drives a physics vehicle made of Farseer bodies under a Portal2DEntityParent. On each physics
 * step raised by PhysicsSynchronizer, it updates wheel ground contact, caps body velocities
 * through BridgeController, derives the center-of-mass velocity and raises FixedUpdated. Wheels
 * supply torque by calling GetAcceleration, which returns zero until StartEngineTime of simulated
 * time has passed since the last enable. Whenever the master entity changes, the wheel list and
 * previous position are refreshed and every body's mass is rescaled so their sum matches the
 * configured mass.
 */
using UnityEngine;
using TordeRel;
using System;

[Cloneable]
public class Vehicle : InitializationBehaviour
{
    public event Action<Vehicle> OnExploded;
    public event Action FixedUpdated;
    public event Action WheelsContactedGround;
    /// <summary>
    /// The wheels must be off the ground for longer than this many simulated seconds before
    /// hasGroundContact turns false.
    /// </summary>
    private const float airborneTimeThreshold = 0.2f;

    private GUIStyle style;
    public bool hasGroundContact { get; private set; }


    #region Vehicle Parameters

    [SerializeField]
    private float maxSpeed = 100;

    [Tooltip("-1 back wheel drive, 1.. front wheel drive")]
    [Range(-1,1)]
    public float backFrontWheelAccelerationShift = 0;

    [SerializeField]
    [Tooltip("Beschleunigungswert (Motorstaerke)")]
    private float acceleration = 1;

    [SerializeField]
    [Tooltip("maximale horizontale Beschleunigung")]
    private float maxHorizontalAcceleration = 20;

    [Tooltip("Simuliert den Rollwiderstand")]
    [Range(0, 3f)]
    public float rollingFriction = 0.5f;

    public float StartEngineTime = 0.5f;

    [Header("Handling Parameters")]
    [Tooltip("Gesamtmasse des Vehikels (fuer Weltphysik und Bruecke)")]
    [SerializeField]
    private float mass;

    [Header("Explosion stuff")]
    [SerializeField]
    public bool triggerCheckpointIfExploded = true;

    [Tooltip("If true applies the acceleration force at the VehicleWheel rigidbody\nIf false applies the acceleration force at the vehicle body rigidbody")]
    public bool applyWheelAccelerationForceAtWheel = true;

    //not cloneable because its created after launch
    private VehicleWheel[] vehicleWheels = new VehicleWheel[0];


    #endregion
    /// <summary>
    /// Simulated time at the last enable. isEngineRunning measures StartEngineTime from here.
    /// </summary>
    [CloneableField]
    private float engineStartReferenceTime;

    float currentAirborneTime = 0f;
    private Vector2 _previousCenterOfMassPos;
    BridgeController bridgeController;
    public bool isDestroyed
    {
        get
        {
            return entityParent.isDestroyed;
        }
    }

    private PhysicsSynchronizer physicsSynchronizer;
    private Portal2DEntityParent entityParent;

    bool isInitialized = false;

    public Vector2 centerOfMassVelocity { get; private set; }

    public float currentAcceleration { get; set; }
    public float currentMaxHorizontalAcceleration { get; set; }
    public float currentMaxSpeed { get; set; }
    public int startNumber { get; set; }
    public float totalMass
    {
        get
        {
            return mass;
        }
    }
    public Vector2 centerOfVehicleMass
    {
        get
        {
            return entityParent.masterPosition;
        }
    }

    /// <summary>
    /// Returns True if the Vehicles Engine is started and the vehicle is not destroyed
    /// </summary>
    public bool isEngineRunning
    {
        get
        {
            // True only once more than StartEngineTime simulated seconds have passed since enable
            // and the entity is not destroyed. With the default 0.5, the engine runs from 0.5 s
            // after enable.
            return SingletonInitializationBehaviour<PhysicsSynchronizer>.instance.simulatedTime - engineStartReferenceTime > StartEngineTime && isDestroyed == false;
        }
    }

    /// <summary>
    /// Return the speed of the vehicle relative to its forward vector
    /// </summary>
    public Vector2 localSpeed
    {
        get
        {
            // Turns the master's world velocity into this transform's local space. Then x is
            // negated, because forward is -right (see GetForwardVector), and the result is halved.
            var local = transform.worldToLocalMatrix.MultiplyVector(entityParent.masterLinearVelocity);
            return new Vector2(-local.x, local.y) / 2;
        }
    }

    void Initialize()
    {
        isInitialized = true;
        entityParent = GetComponent<Portal2DEntityParent>();
    }

    protected override void OnEnableEx()
    {
        // The current tuning values are reset from the serialized defaults on every enable, so
        // changes made at runtime do not survive a disable.
        currentAcceleration = acceleration;
        currentMaxSpeed = maxSpeed;
        currentMaxHorizontalAcceleration = maxHorizontalAcceleration;

        base.OnEnableEx();

        if (bridgeController == null)
        {
            bridgeController = SingletonInitializationBehaviour<BridgeController>.instance;
        }

        if (physicsSynchronizer == null)
        {
            physicsSynchronizer = SingletonInitializationBehaviour<PhysicsSynchronizer>.instance;
        }

        if(isInitialized == false)
        {
            // Initialize must run before the entityParent subscriptions below, because it is what
            // sets entityParent.
            Initialize();
        }

        physicsSynchronizer.StepVehicles += OnVehiclesStepped;
        // Re-enabling restarts the engine warm-up delay.
        engineStartReferenceTime = SingletonInitializationBehaviour<PhysicsSynchronizer>.instance.simulatedTime;

        this.entityParent.OnMasterChanged += EntityParent_OnMasterChanged;
        // Called once directly so that wheels, previous position and mass are set up for the
        // master that already exists.
        EntityParent_OnMasterChanged();
        this.entityParent.OnDestroyed += EntityParent_OnDestroy;
    }

    protected override void OnDisableEx()
    {
        base.OnDisableEx();
        currentAirborneTime = 0;
        hasGroundContact = false;
        centerOfMassVelocity = Vector2.zero;
        this.entityParent.OnDestroyed -= EntityParent_OnDestroy;
        this.entityParent.OnMasterChanged -= EntityParent_OnMasterChanged;

        if (physicsSynchronizer != null)
        {
            physicsSynchronizer.StepVehicles -= OnVehiclesStepped;
        }
    }

    /// <summary>
    /// OnExploded is raised only when the destruction reason is not FinishReached. It is then
    /// cleared in every case, so subscribers are notified at most once.
    /// </summary>
    private void EntityParent_OnDestroy(Portal2DEntityDestructionMeta obj)
    {
        //level failed        
        if (obj.reason != Portal2DEntityDestructionMeta.DestructionReason.FinishReached)
        {
            if (OnExploded != null)
                OnExploded(this);
        }
        OnExploded = null;
        SetChanged();
    }

    private void EntityParent_OnMasterChanged()
    {
        if (entityParent.master == null)
            return;
        // Wheels are searched under the current master, not under this object, so after a master
        // change only the new master's wheels count.
        vehicleWheels = entityParent.master.GetComponentsInChildren<VehicleWheel>();
        // Resetting the previous position stops the first velocity sample after a master change
        // from including the jump between bodies.
        _previousCenterOfMassPos = this.centerOfVehicleMass;
        SetPhysicsTotalMass(totalMass);
    }

    public float GetPhysicsTotalMass()
    {
        return this.entityParent.masterMass;
    }

    /// <summary>
    /// Scales every body, inactive ones included, by target divided by current total. For example,
    /// bodies summing to 50 with mass 200 are each multiplied by 4.
    /// </summary>
    private void SetPhysicsTotalMass(float mass)
    {
        float total = GetPhysicsTotalMass();
        float multiplier = mass / total;

        var bodies = GetComponentsInChildren<FarseerRigidbody>(true);
        foreach (var b in bodies)
        {
            b._mass *= multiplier;
        }
    }

    /// <summary>
    /// The split uses Lerp(0, 2, (shift + 1) / 2) for the front and the mirrored value for the
    /// back. Shift 0 gives both 1×. Shift 1 gives front 2× and back 0. Shift -0.5 gives front 0.5×
    /// and back 1.5×. At or above currentMaxSpeed, the result is 0.
    /// </summary>
    public float GetAcceleration(VehicleWheel wheel)
    {
        if (isEngineRunning == false)
            return 0f;

        Vector2 velocity = entityParent.masterLinearVelocity;

        bool reachedMaxSpeed = velocity.magnitude >= currentMaxSpeed;

        if (reachedMaxSpeed)
            return 0;

        if (wheel.isFrontWheel)
            return currentAcceleration * Mathf.Lerp(0, 2, (backFrontWheelAccelerationShift + 1) / 2);

        return currentAcceleration * Mathf.Lerp(0, 2, (-backFrontWheelAccelerationShift + 1) / 2);
    }

    public int GetWheelCount()
    {
        return this.vehicleWheels.Length;
    }

    public Vector2 GetForwardVector()
    {
        return BridgeController.WorldToPlaneCoord(-entityParent.farseerRigidbody.transform.right).normalized;
    }

    /// <summary>
    /// Farseer Rigidbody was updated
    /// </summary>
    void OnVehiclesStepped()
    {
        // Ground contact is updated first, so FixedUpdated listeners see this step's state.
        UpdateGroundContact();

        var bodies = entityParent.master.rigidBodies;
        for (int i = 0; i < bodies.Count; i++)
        {
            bridgeController.LimitVelocity(bodies[i]);
        }

        // Finite difference of the master position over the synchronizer's deltaTime. The stored
        // position then moves forward for the next step.
        centerOfMassVelocity = (centerOfVehicleMass - _previousCenterOfMassPos) / SingletonInitializationBehaviour<PhysicsSynchronizer>.instance.deltaTime;
        _previousCenterOfMassPos = centerOfVehicleMass;

        if (FixedUpdated != null) FixedUpdated();
    }

    /// <summary>
    /// Contact is gained at once, but lost only after the airborne timer passes the threshold. With
    /// a deltaTime of 0.02, about 11 airborne steps are needed. The timer only counts while the
    /// flag is still true.
    /// </summary>
    void UpdateGroundContact()
    {
        bool onGround = HasGroundContact();

        if (onGround)
        {
            currentAirborneTime = 0;
        }

        if (!hasGroundContact && onGround)
        {
            hasGroundContact = true;
            if (WheelsContactedGround != null) WheelsContactedGround();
        }
        else if (hasGroundContact && !onGround)
        {
            currentAirborneTime += SingletonInitializationBehaviour<PhysicsSynchronizer>.instance.deltaTime;
            if (currentAirborneTime > airborneTimeThreshold)
                hasGroundContact = false;
        }
    }

    /// <summary>
    /// True if any wheel touches ground. With no wheels, it is false.
    /// </summary>
    bool HasGroundContact()
    {
        for (int i = 0; i < vehicleWheels.Length; i++)
        {
            if (vehicleWheels[i].hasGroundContact)
                return true;
        }
        return false;
    }
}
