/*
 * Turns a vehicle's requested acceleration into a drive force for each wheel on Farseer bodies.
 * OnAfterCollision records the latest contact, which ResetGroundContact clears before each world
 * step. PhysicsUpdate limits the acceleration by available grip and a horizontal cap, adds rolling
 * friction, and applies the force at the wheel or the vehicle body, with the opposite force on the
 * touched rigidbody. OnEnable must run first: it caches components, gravity and the controller,
 * and hooks the two events that OnDisable unhooks.
 */
using TordeRel;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using UnityEngine;
using System;

[Cloneable]
public class VehicleWheel : MonoBehaviour
{
    [HideInInspector]
    public bool hasBridgeGroundContact;
    public GroundContactCollision groundContactCollision;

    public float bridgeLinkNormalForce;

    private GUIStyle style;

    [HideInInspector]
    [Tooltip("Change only if the Physics gravity is changed")]
    public float Force = 1f;
    [HideInInspector]
    public float ForceFadeInDistance = 0.1f; // Relative to the radius
    [HideInInspector]
    public float Radius = 0.1f;

    public bool isFrontWheel = false;

    BridgeController bridgeController;

    public float frictionFactorForPropulsion = 10;
    public float bridgeLinkFrictionFactor = 1;
    public bool propulsion = true;

    [HideInInspector]
    public bool infiniteFriction = false;

    /// <summary>
    /// Grounded if the bridge flag is set or a collision was recorded in the latest step; only the
    /// latter carries data for the reaction force.
    /// </summary>
    public bool hasGroundContact { get { return hasBridgeGroundContact || hasGroundGroundContact; } }
    bool hasGroundGroundContact { get { return groundContactCollision.hasContact; } }

    float frictionWithGround = 0.5f;

    [HideInInspector]
    [CloneableField(typeof(VehicleWheel), "PerformOnClone")]
    public Vector3 previousPosition;
    [HideInInspector]
    public Vector2 groundContactNormal;
    [SerializeField]
    private FarseerRigidbody vehicleBodyRigidbody;
    private FarseerRigidbody farseerRigidbody;
    Vehicle vehicle;
    private Portal2DEntity entity;
    [SerializeField, Tooltip("Only relevant if the force is applied at the vehicle body rigidbody.\nDefined in the local space of the vehicle body rigidbody's center of mass.")]
    private Vector2 forceOffset;
    private Vector2 gravity;
    private bool isInitialized;

    /// <summary>
    /// Named by the CloneableField attribute on previousPosition; sets the copy's previousPosition
    /// to the copy's own position.
    /// </summary>
    public static void PerformOnClone(Component src, Component dst)
    {
        var newWheel = dst as VehicleWheel;
        newWheel.previousPosition = newWheel.transform.position;
    }


	/// <summary>
	/// Runs once, from the first OnEnable. A collider radius above Radius sets Radius to half of
	/// it: 0.3 against 0.1 gives 0.15.
	/// </summary>
	void Initialize()
	{
        isInitialized = true;
		farseerRigidbody = GetComponent<FarseerRigidbody>();
		vehicle = GetComponentInParent<Vehicle>();
		entity = GetComponentInParent<Portal2DEntity>();

		var wheelFGFixture = GetComponent<FarseerCircleCollider>();
		float minRadius = wheelFGFixture.radius;

		if (minRadius > Radius)
		{
            Radius = minRadius / 2;
        }
    }

    void OnEnable()
    {
        if(!isInitialized)
        {
            Initialize();
        }
        farseerRigidbody.AfterCollision += OnAfterCollision;

        bridgeController = SingletonInitializationBehaviour<BridgeController>.instance;

        // Gravity is read on each enable, so later changes apply only after the wheel is
        // re-enabled.
        gravity = bridgeController.GetGravityForAcceleration();

        groundContactCollision.hasContact = false;

        infiniteFriction = false;

        previousPosition = farseerRigidbody.position;
        bridgeController.RegisterVehicleWheel(this);
        SingletonInitializationBehaviour<PhysicsSynchronizer>.instance.BeforeWorldStep += ResetGroundContact;
    }

    void OnDisable()
    {
        bridgeController.UnRegisterVehicleWheel(this);
        if (SingletonInitializationBehaviour<PhysicsSynchronizer>.DoesSingletonInstanceExist())
        {
            SingletonInitializationBehaviour<PhysicsSynchronizer>.instance.BeforeWorldStep -= ResetGroundContact;
        }
        if (farseerRigidbody != null)
        {
            farseerRigidbody.AfterCollision -= OnAfterCollision;
        }
    }

    /// <summary>
    /// Hooked to BeforeWorldStep, so hasContact stays true only if OnAfterCollision fired during
    /// the latest step.
    /// </summary>
    void ResetGroundContact()
    {
        groundContactCollision.hasContact = false;
    }

    void OnAfterCollision(Fixture fixtureA, Fixture fixtureB, Contact contact, ContactVelocityConstraint impulse)
    {
        // The newest collision in a step overwrites earlier ones; the normal, in plane
        // coordinates, sets the drive direction and the grip.
        groundContactNormal = BridgeController.WorldToPlaneCoord(contact.GetContactNormal()).normalized;

        Body bodyA = fixtureA.Body;
        Body bodyB = fixtureB.Body;

        Vector2 velocityA = bodyA.LinearVelocity.ToUnityVector();
        Vector2 velocityB = bodyB.LinearVelocity.ToUnityVector();

        var collisionData = new GroundContactCollision()
        {
            hasContact = true,
            farseerRigidbody = (FarseerRigidbody)fixtureB.Body.UserData,
            point = contact.GetContactPoint(0),
            relativeVelocity = velocityA - velocityB
        };

        groundContactCollision = collisionData;
    }

    public void PhysicsUpdate()
    {
        Vector2 forceToApply = Vector2.zero;
        // Only a propelled wheel on the master entity that touches ground gets drive force and
        // rolling friction; otherwise a zero force is applied below.
        if (propulsion && entity.isMaster && hasGroundContact)
        {
            float accelerationToApply = vehicle.GetAcceleration(this);
            int wheelCount = vehicle.GetWheelCount();

            if (accelerationToApply > 0 && wheelCount > 0)
            {
                // Ground dot: 1 when the negated contact normal points along gravity, smaller on
                // slopes.
                float accelerationUsedAtGroundContact = Vector2.Dot(gravity.normalized, -groundContactNormal);
                float accelerationUsedAgainstDrag = Vector2.Dot(vehicle.GetForwardVector(), -groundContactNormal);

                float factor = Mathf.Max(accelerationUsedAgainstDrag, 0);//if we go down the hill faster then by gravity
                factor *= factor;

                // With a gravity magnitude of 9.81, a ground dot of 0.8 gives 7.85, while a
                // forward dot of 0.5 squares to 0.25 and a request of 40 gives 10; the larger, 10,
                // wins.
                float gravityAcceleration = Mathf.Max(Mathf.Max(accelerationUsedAtGroundContact * gravity.magnitude, factor * accelerationToApply), 0); //positive value pointing out of the wheel


                // With bridge contact only, the bridge link normal force per unit of mass per
                // wheel, times bridgeLinkFrictionFactor, is used when it is larger.
                if (!groundContactCollision.hasContact)
                {
                    float linkForce = bridgeLinkNormalForce / GetVehicleMassPerWheel();
                    linkForce *= bridgeLinkFrictionFactor;
                    if (linkForce > gravityAcceleration)
                    {
                        gravityAcceleration = linkForce;
                    }
                }

                float accelerationToHaveFriction = gravityAcceleration * frictionWithGround;
                accelerationToHaveFriction *= frictionFactorForPropulsion;
                if (!infiniteFriction)
                {
                    // Caps the magnitude at the grip limit and keeps the sign: 9.81 × 0.5 × 10 =
                    // 49.05 turns a request of 60 into 49.05.
                    accelerationToApply = Mathf.Sign(accelerationToApply) * Mathf.Min(accelerationToHaveFriction, Math.Abs(accelerationToApply));

                    // Scales the request so that the ground dot raised to
                    // horizontalAccelerationCurvePower, times the request, stays at or below
                    // currentMaxHorizontalAcceleration: with a dot of 1, a request of 30 against a
                    // cap of 20 scales by 2/3.
                    float gAccelerationToApply = Mathf.Pow((accelerationUsedAtGroundContact),bridgeController.horizontalAccelerationCurvePower) * accelerationToApply;
                    if (gAccelerationToApply > vehicle.currentMaxHorizontalAcceleration)
                    {
                        accelerationToApply *= vehicle.currentMaxHorizontalAcceleration / gAccelerationToApply;
                    }
                }

                // Surface tangent (the normal rotated −90°), flipped below to follow the vehicle's
                // forward vector.
                Vector2 directionOfForce = new Vector2(groundContactNormal.y, -groundContactNormal.x);
                if (Vector2.Dot(vehicle.GetForwardVector(), directionOfForce) < 0)
                {
                    directionOfForce *= -1;
                }

                float forceMagnitude = accelerationToApply * vehicle.totalMass;
                // Each wheel applies an equal share of the vehicle's force.
                forceMagnitude /= wheelCount;

                forceToApply = directionOfForce * forceMagnitude;
            }

            forceToApply += _ComputeRollingFriction(forceToApply);
        }

        Vector3 force = BridgeController.PlaneToWorldCoord(forceToApply);
        if (farseerRigidbody != null)
        {
            previousPosition = farseerRigidbody.position;
            if (float.IsNaN(force.x) || float.IsNaN(force.y) || float.IsNaN(force.z))
            {
                // Any NaN component zeroes the whole force.
                force = Vector3.zero;
            }

            FarseerRigidbody rbOfForceApplication = farseerRigidbody;
            Vector3 forceOrigin = farseerRigidbody.position;
            // Otherwise the force goes to the vehicle body at its center of mass, shifted by
            // forceOffset in the body's local space.
            if (!vehicle.applyWheelAccelerationForceAtWheel)
            {
                rbOfForceApplication = vehicleBodyRigidbody;
                forceOrigin = vehicleBodyRigidbody.transform.TransformPoint(vehicleBodyRigidbody.localCenterOfMass + forceOffset);
            }

            rbOfForceApplication.ApplyForce(force.XY(), forceOrigin);
            Debug.DrawLine(forceOrigin, forceOrigin + force / 100f, Color.red);
        }

        // The reaction goes to the touched rigidbody only when a collision was recorded this step.
        if (hasGroundContact && groundContactCollision.hasContact)
        {
            if (groundContactCollision.farseerRigidbody != null) // mabye the rigidbody was destroyed e.g. on an axle break
                groundContactCollision.farseerRigidbody.ApplyForce(-force, groundContactCollision.point);
        }
    }

    Vector2 _ComputeRollingFriction(Vector2 forceFromEngine)
    {
        Vector3 relVelocity;
        if (groundContactCollision.hasContact)
            relVelocity = groundContactCollision.relativeVelocity;
        else
            relVelocity = farseerRigidbody.velocity;

        // Velocity comes from the recorded collision or from the wheel itself; if a non-zero
        // engine force opposes it, it is reversed so the friction then opposes the engine force.
        if (!TordeRel.Math.Vector2Helper.Approximates(forceFromEngine, Vector2.zero) && Vector2.Dot(forceFromEngine, relVelocity) < 0)
            relVelocity *= -1;

        Vector2 force = _ComputeFriction(BridgeController.WorldToPlaneCoord(relVelocity), vehicle.rollingFriction);
        return force;
    }

    /// <summary>
    /// Friction along the surface tangent opposes the tangential velocity, with size coefficient ×
    /// mass per wheel; a zero coefficient gives zero force.
    /// </summary>
    private Vector2 _ComputeFriction(Vector2 relativeVelocity, float frictionCoeff)
    {
        if (frictionCoeff == 0)
            return Vector2.zero;

        // This is coefficient times mass per wheel, used as the friction size.
        float frictionForce = frictionCoeff * GetVehicleMassPerWheel();

        float accelerationForOneStep = frictionCoeff;
        float speedChangeForOneStep = SingletonInitializationBehaviour<PhysicsSynchronizer>.instance.deltaTime * accelerationForOneStep;

        Vector2 frictionDirection = new Vector2(groundContactNormal.y, -groundContactNormal.x);

        float velocityInFriction = Vector2.Dot(frictionDirection, relativeVelocity);

        Vector2 frictionSign;
        if (velocityInFriction > 0)
        {
            frictionSign = -frictionDirection;
            velocityInFriction = -velocityInFriction;
        }
        else
        {
            frictionSign = frictionDirection;
        }

        // If one step's speed change would exceed the tangential speed, the force shrinks to just
        // cancel that speed: coefficient 2, deltaTime 0.02 and speed 0.01 scale it by 0.25.
        if (speedChangeForOneStep > -velocityInFriction)
            frictionForce *= -velocityInFriction / speedChangeForOneStep;

        return frictionSign * frictionForce;
    }

    /// <summary>
    /// Zero while the distance exceeds Radius plus trackWheelDistanceOffset, full Force once
    /// penetration passes ForceFadeInDistance, linear in between, then times the controller's
    /// gravity: Radius 0.1, offset 0, distance 0.05 and fade 0.1 give half of Force.
    /// </summary>
    public float GetBridgeTrackPenetrationForce(float distance)
    {
        float penetration = Radius + bridgeController.trackWheelDistanceOffset - distance;
        float penetrationForce = 0f;
        if (penetration > 0f)
        {
            if (penetration > this.ForceFadeInDistance)
            {
                penetrationForce = this.Force;
            }
            else
            {
                penetrationForce = this.Force * penetration / this.ForceFadeInDistance;
            }
        }
        penetrationForce *= bridgeController.GravityForAcceleration;
        return penetrationForce;
    }

    public float GetVehicleBridgeMassPerWheel()
    {
        return vehicle.totalMass / vehicle.GetWheelCount();
    }

    public float GetVehicleMassPerWheel()
    {
        return vehicle.totalMass / vehicle.GetWheelCount();
    }

    /// <summary>
    /// Removes the collider, the rigidbody and this component at once.
    /// </summary>
    void OnAxleBroke(float breakForce)
    {
        DestroyImmediate(GetComponent<FarseerCircleCollider>());
        DestroyImmediate(farseerRigidbody);
        DestroyImmediate(this);
    }

    public struct GroundContactCollision
    {
        public bool hasContact;
        public FarseerRigidbody farseerRigidbody;
        public Vector2 relativeVelocity;
        public Vector2 point;
    }
}
