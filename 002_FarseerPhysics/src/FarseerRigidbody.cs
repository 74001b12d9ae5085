/*
 * Wraps a Farseer Body in a Unity component and keeps serialized settings (mass, damping, gravity,
 * sleeping, body type, center of mass) that Create copies into each new body. The body is made
 * lazily: OnEnable and every read of body call Initialize, which registers the component through
 * FarseerWorld.AddBody unless its body was already disposed in the current world generation.
 * Setters write to the body when one exists, and also to the serialized field or the Transform, so
 * values survive a later Create. Dispose restores the local pose captured at the first Create. The
 * On... methods relay fixture callbacks to this component's public events.
 */
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics;
using UnityEngine;
using UnityEngine.Serialization;

public class FarseerRigidbody : MonoBehaviour
{
    /// <summary>
    /// Captured on the first Create only and restored by Dispose, so each discarded body returns
    /// the object to its pre-simulation local pose.
    /// </summary>
    private Vector3? initialLocalPosition;
    private Quaternion? initialLocalRotation;

    /// <summary>
    /// When true, UpdateBody moves the body's center of mass to _localCenterOfMass, read in the
    /// Transform's local space.
    /// </summary>
    [SerializeField] private bool setCenterOfMass;
    [SerializeField] [FormerlySerializedAs("centerOfMass")] private Vector2 _localCenterOfMass;

    [SerializeField] [FormerlySerializedAs("bodyType")] private BodyType initialBodyType;

    /// <summary>
    /// UpdateBody applies only positive values; 0 or less leaves the body's existing mass in place.
    /// </summary>
    [SerializeField] [FormerlySerializedAs("mass")] public float _mass;
    [SerializeField] [FormerlySerializedAs("linearDamping")] private float _linearDamping;
    [SerializeField] [FormerlySerializedAs("angularDamping")] private float _angularDamping;
    [SerializeField] private bool _ignoreGravity;
    public bool _sleepingAllowed = true;

    private FarseerWorld farseerWorld;

    private Body _body;

    /// <summary>
    /// World generation in which the body was last disposed, or -1 for none; Initialize will not
    /// re-register while this equals FarseerWorld.worldGeneration.
    /// </summary>
    private int _disposedInWorldGeneration = -1;

    public event OnCollisionEventHandler OnCollision;
    public event AfterCollisionEventHandler AfterCollision;
    public event OnSeparationEventHandler OnSeparation;
    public event OnTriggerEventHandler TriggerEntered;
    public event OnSeparationEventHandler TriggerExited;

    public Body body
    {
        get
        {
            // Because this runs on every read, any property access can register the component with
            // the world; the result is still null when no FarseerWorld exists or the generation
            // check blocks registration.
            Initialize();
            return _body;
        }
        private set
        {
            // The previous body is disposed before the new one is stored, so one component never
            // holds two live bodies.
            if (_body != null)
            {
                _body.Dispose();
            }
            _body = value;
        }
    }

    public bool isInitialized
    {
        get { return _body != null; }
    }

    public bool sleepingAllowed
    {
        get { return body.SleepingAllowed; }
        set
        {
            if (body == null || value == body.SleepingAllowed)
            {
                return;
            }
            body.SleepingAllowed = value;
        }
    }

    private float _eulerZ = 0;

    /// <summary>
    /// Positive rotation is CounterClockwise.
    /// </summary>
    public float eulerZ
    {
        get { return _eulerZ; }
        set
        {
            // The Transform is rotated about world Z by the difference from the cached angle, e.g.
            // from 30 to 45 turns it by 15 degrees; the cached value, not the Transform's current
            // angle, is the reference.
            if (_eulerZ == value)
            {
                return;
            }
            transform.Rotate(new Vector3(0, 0, 1), value - this._eulerZ, Space.World);
            this._eulerZ = value;
        }
    }

    public float mass
    {
        get
        {
            return body.Mass;
        }
        set
        {
            if (body == null)
            {
                _mass = value;
                return;
            }

            // Inertia is scaled by the same ratio as mass, so the same shape keeps the same
            // distribution, e.g. going from mass 2 to 6 triples inertia; a current body mass of 0
            // makes the ratio infinite or NaN.
            float ratio = value / body.Mass;

            body.Inertia *= ratio;
                //new http://www.box2d.org/forum/viewtopic.php?f=3&p=6481#p6481

            _mass = value;
            body.Mass = value;

            if (SingletonMonoBehaviour<PhysicsLogger>.DoesInstanceExist())
            {
            }
        }
    }

    public float linearDamping
    {
        get
        {
            return body.LinearDamping;
        }
        set
        {
            if (body != null)
            {
                body.LinearDamping = value;
            }
            // The field is kept even with no body, so the next Create applies it.
            _linearDamping = value;
        }
    }

    public float angularDamping
    {
        get
        {
            return body.AngularDamping;
        }
        set
        {
            if (body != null)
            {
                body.AngularDamping = value;
            }
            _angularDamping = value;
        }
    }

    /// <summary>
    /// YOU MAY NOT MANUALLY CHANGE THE POSITION, ROTATION, OR SCALE OF THE GAMEOBJECT. Use SetPositionAndRotation instead to prevent permanent 'IgnoreTransform' setting.
    /// </summary>
    public Vector2 position
    {
        get
        {
            return body.Position.ToUnityVector();
        }
        set
        {
            if (body != null)
            {
                body.Position = value.ToXnaVector();
                // Waking the body makes a sleeping body respond to the move at once.
                body.Awake = true;
            }
            // The Transform's z is kept, since only x and y take part in the 2D simulation.
            transform.position = new Vector3(value.x, value.y, transform.position.z);
        }
    }

    public float rotation
    {
        get
        {
            if (body == null)
            {
                // With no body, the Transform's z angle times ZFlipValue is returned, the same
                // sign factor Create uses when it builds the body rotation.
                return transform.eulerAngles.z * transform.ZFlipValue();
            }
            return body.Rotation * Mathf.Rad2Deg;
        }
        set
        {
            // Ignored before a body exists, so the Transform is not rotated either.
            if (!isInitialized)
            {
                return;
            }
            if (body != null)
            {
                body.Rotation = value * Mathf.Deg2Rad;
                body.Awake = true;
            }
            // Dividing by ZFlipValue converts the physics angle back to the Transform's
            // convention, the inverse of the factor used in Create and the getter.
            eulerZ = value / transform.ZFlipValue();
        }
    }

    /// <summary>
    /// YOU MAY NOT MANUALLY CHANGE THE POSITION, ROTATION, OR SCALE OF THE GAMEOBJECT.
    /// </summary>
    public void SetPositionAndRotation(Vector2 position, float angle)
    {
        if (!isInitialized)
        {
            return;
        }
        if (body != null)
        {
            Microsoft.Xna.Framework.Vector2 pos = position.ToXnaVector();
            // Position and angle are set in one call, with the angle converted from degrees to
            // radians.
            body.SetTransform(ref pos, angle * Mathf.Deg2Rad);
            body.Awake = true;
        }
        transform.position = new Vector3(position.x, position.y, transform.position.z);
        eulerZ = angle / transform.ZFlipValue();
    }

    public Vector2 velocity
    {
        get
        {
            if (body == null)
            {
                return Vector2.zero;
            }
            return body.LinearVelocity.ToUnityVector();
        }
        set
        {
            body.LinearVelocity = value.ToXnaVector();
        }
    }

    public float angularVelocity
    {
        get
        {
            // Converts between Farseer's radians per second and degrees per second, applying
            // ZFlipValue in both directions.
            return body.AngularVelocity * Mathf.Rad2Deg * transform.ZFlipValue();
        }
        set
        {
            body.AngularVelocity = value * Mathf.Deg2Rad * transform.ZFlipValue();
        }
    }

    public Vector2 worldCenterOfMass
    {
        get
        {
            return body.WorldCenter.ToUnityVector();
        }
        set
        {
            // Maps a world point into body space using position and eulerZ at unit scale, e.g.
            // with the object at (2,0) and no rotation, world (3,1) gives local (1,1).
            Matrix4x4 inverse = GetTranformationMatrix().inverse;
            Vector3 newOffset = inverse.MultiplyPoint(value.XYZ());
            localCenterOfMass = newOffset;
        }
    }

    public Vector2 localCenterOfMass
    {
        get
        {
            return body.LocalCenter.ToUnityVector();
        }
        set
        {
            body.LocalCenter = value.ToXnaVector();
        }
    }

    public bool ignoreGravity
    {
        get
        {
            return body.IgnoreGravity;
        }
        set
        {
            if (body != null)
            {
                body.IgnoreGravity = value;
            }
            _ignoreGravity = value;
        }
    }

    public BodyType bodyType
    {
        get
        {
            return body.BodyType;
        }
        set
        {
            // Stored in initialBodyType as well, so a later Create builds the body with the new
            // type.
            initialBodyType = value;
            if (body != null)
            {
                body.BodyType = value;
                // UpdateBody then reapplies the configured mass and center of mass to the changed
                // body.
                UpdateBody();
            }
        }
    }

    public void OnPoolableObjectDeactivated()
    {
        OnDestroy();
        // Clearing the generation marker after teardown lets a pooled object register again within
        // the same world generation when it is reused.
        _disposedInWorldGeneration = -1;
    }

    private void Initialize()
    {
        if (!isInitialized && SingletonMonoBehaviour<FarseerWorld>.DoesInstanceExist())
        {
            // Skips registration when this body was disposed in the current generation, e.g.
            // disposed in generation 3 while worldGeneration is still 3.
            if (_disposedInWorldGeneration == -1 || _disposedInWorldGeneration != FarseerWorld.worldGeneration)
            {
                farseerWorld = SingletonMonoBehaviour<FarseerWorld>.Instance;
                farseerWorld.AddBody(this);
            }
        }
    }

    private void OnEnable()
    {
        Initialize();
    }

    private void OnDestroy()
    {
        // farseerWorld is set only after Initialize has registered, so unregistered components
        // skip RemoveBody.
        if (farseerWorld != null)
        {
            farseerWorld.RemoveBody(this);
        }
        Dispose();
    }

    public Body Create(World world)
    {
        // Disposing an existing body first restores the Transform to its initial pose, so the new
        // body is built from that pose rather than from the simulated one.
        Dispose();

        if (initialLocalPosition == null)
        {
            initialLocalPosition = transform.localPosition;
            initialLocalRotation = transform.localRotation;
        }

        var position = new Microsoft.Xna.Framework.Vector2(transform.position.x, transform.position.y);
        // Caching the Transform's angle here makes later eulerZ deltas start from its actual
        // rotation.
        _eulerZ = transform.eulerAngles.z;

        body = new Body(world, position, eulerZ * transform.ZFlipValue() * Mathf.Deg2Rad, initialBodyType, this);
        // These setters push the serialized values into the new body; reading body inside them no
        // longer re-enters Initialize because _body is now set.
        linearDamping = _linearDamping;
        angularDamping = _angularDamping;
        ignoreGravity = _ignoreGravity;
        sleepingAllowed = _sleepingAllowed;

        // Mass and center of mass overrides run after the body and its other settings exist.
        UpdateBody();

        return body;
    }

    public delegate void InitializedDelegate(FarseerRigidbody farseerRigidbody);

    /// <summary>
    /// Gets a matrix that converts points from local space to world space.
    /// </summary>
    public Matrix4x4 GetTranformationMatrix()
    {
        Quaternion unityQuat = Quaternion.Euler(0, 0, eulerZ * transform.ZFlipValue());
        Matrix4x4 matrix = Matrix4x4.TRS(transform.position, unityQuat, Vector3.one);
        return matrix;
    }

    public void UpdateBody()
    {
        if (_mass > 0)
        {
            // Going through the mass setter rescales inertia along with the mass.
            mass = _mass;
        }
        if (setCenterOfMass)
        {
            if (SingletonMonoBehaviour<PhysicsLogger>.DoesInstanceExist())
            {
            }
            // The serialized local offset is converted to world space, then the worldCenterOfMass
            // setter converts it into body space.
            worldCenterOfMass = transform.TransformPoint(_localCenterOfMass);
        }
        if (SingletonMonoBehaviour<PhysicsLogger>.DoesInstanceExist())
        {
        }
    }

    public void Dispose()
    {
        if (_body != null)
        {
            _body.Dispose();
            _body = null;
            // Recording the generation keeps a later read of body from recreating the body
            // straight away through Initialize.
            _disposedInWorldGeneration = FarseerWorld.worldGeneration;
            if (initialLocalPosition != null)
            {
                // Restores the pose captured at the first Create, undoing the movement applied
                // during simulation.
                transform.localPosition = initialLocalPosition.Value;
                transform.localRotation = initialLocalRotation.Value;
            }
        }
    }

    public void ApplyForce(Vector2 force)
    {
        body.ApplyForce(force.ToXnaVector());
    }

    public void ApplyForce(Vector2 force, Vector2 position)
    {
        body.ApplyForce(force.ToXnaVector(), position.ToXnaVector());
    }

    public void ApplyTorque(float torque)
    {
        body.ApplyTorque(torque);
    }

    public void ApplyTorqueImpulse(float impulse)
    {
        body.ApplyAngularImpulse(impulse);
    }

    public void ApplyLinearImpulse(Vector2 impulse)
    {
        body.ApplyLinearImpulse(impulse.ToXnaVector());
    }

    public void ApplyLinearImpulse(Vector2 impulse, Vector2 point)
    {
        body.ApplyLinearImpulse(impulse.ToXnaVector(), point.ToXnaVector());
    }

    public void ResetMassData()
    {
        body.ResetMassData();
    }

    public void OnFixtureCollided(Fixture fixtureA, Fixture fixtureB, FarseerPhysics.Dynamics.Contacts.Contact contact, ref ReturnBool enabled)
    {
        if (OnCollision != null)
        {
            // enabled is passed by reference, so a subscriber can change it for the caller.
            OnCollision(fixtureA, fixtureB, contact, ref enabled);
        }
    }

    public void OnAfterFixtureCollided(Fixture fixtureA, Fixture fixtureB, FarseerPhysics.Dynamics.Contacts.Contact contact, FarseerPhysics.Dynamics.Contacts.ContactVelocityConstraint impulse)
    {
        if (AfterCollision != null)
        {
            AfterCollision(fixtureA, fixtureB, contact, impulse);
        }
    }

    public void OnFixtureSeparated(Fixture fixtureA, Fixture fixtureB)
    {
        if (OnSeparation != null)
        {
            OnSeparation(fixtureA, fixtureB);
        }
    }

    public void OnTriggerEntered(Fixture connectedFixture, Fixture otherFixture, FarseerPhysics.Dynamics.Contacts.Contact contact)
    {
        if (TriggerEntered != null)
        {
            TriggerEntered(connectedFixture, otherFixture, contact);
        }
    }

    public void OnTriggerExited(Fixture connectedFixture, Fixture otherFixture)
    {
        if (TriggerExited != null)
        {
            TriggerExited(connectedFixture, otherFixture);
        }
    }

    private void OnDrawGizmosSelected()
    {
        Color originalColor = Gizmos.color;
        Gizmos.color = new Color(1, 0, 0, 0.5F);

        // Checking isInitialized avoids reading body, which would call Initialize and could
        // register the component while gizmos are drawn.
        if (isInitialized)
        {
            Gizmos.DrawWireCube(worldCenterOfMass, new Vector3(0.1f, 0.1f, 0.1f));
        }

        // The configured center is drawn from the serialized offset whether or not a body exists.
        if (this.setCenterOfMass)
        {
            Gizmos.color = new Color(1, 0, 0, 0.5F);
            Gizmos.DrawCube(
                this.transform.TransformPoint(this._localCenterOfMass.XYZ()), new Vector3(0.1f, 0.1f, 0.1f));
        }

        Gizmos.color = originalColor;
    }

}
