/*
 * Base component tying a Unity object to one Farseer fixture on the FarseerRigidbody found in its
 * parents. OnEnable registers with the shared world and the synchronizer's fixed update; Create
 * then builds the shape through the subclass, creates the fixture, copies friction, bounciness and
 * layer masks, and chains fixture events through this collider to the rigidbody. OnFixtureCollided
 * disables contacts for trigger pairs or effector-ignored pairs and queues trigger contacts;
 * PreSolveTriggerEvents fires an enter once both colliders queued the same contact, and EndOfStep
 * fires an exit for triggers not seen in the current step. Dispose undoes Create's wiring.
 */
using FarseerPhysics.Collision.Shapes;
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using Object = UnityEngine.Object;

public abstract class FarseerCollider : MonoBehaviour
{
    /// <summary>
    /// Friction and bounciness are copied in Create; with no material both are zero.
    /// </summary>
    public PhysicsMaterial2D material;

    public bool _isTrigger;

    /// <summary>
    /// Only when set does a change in lossy scale rebuild the shape during fixed update.
    /// </summary>
    public bool _allowRescale;

    public float density = 1f;

    /// <summary>
    /// When true, the FarseerEffector found in the parents is consulted for every contact of this
    /// collider.
    /// </summary>
    [SerializeField]
    bool _usedByEffector;

    public bool usedByEffector
    { 
        get { return _usedByEffector; } 
        set { _usedByEffector = value; }
    }

    /// <summary>
    /// Static, so every collider shares one world reference, fetched lazily on first use.
    /// </summary>
    static FarseerWorld _farseerWorld;

    FarseerWorld farseerWorld
    {
        get
        {
            if (_farseerWorld == null)
            {
                _farseerWorld = FarseerWorld.Instance;
            }
            return _farseerWorld;
        }
    }

    static PhysicsSynchronizer _physicsSyncronizer;
    PhysicsSynchronizer physicsSyncronizer
    {
        get
        {
            if (_physicsSyncronizer == null)
            {
                _physicsSyncronizer = PhysicsSynchronizer.instance;
            }
            return _physicsSyncronizer;
        }
    }

    /// <summary>
    /// Cached after the first successful lookup; while none is found the parent search repeats on
    /// each access.
    /// </summary>
    FarseerEffector _effector;

    FarseerEffector effector
    {
        get
        {
            if (_effector == null)
            {
                _effector = this.GetComponentInParent<FarseerEffector>();
            }
            return _effector;
        }
    }

    /// <summary>
    /// Bit mask of categories this fixture collides with, built by UpdateCollisionMasks from the
    /// Physics2D layer matrix.
    /// </summary>
    Category collidesWith;

    /// <summary>
    /// Lossy scale at the last shape build, compared in fixed update to detect a rescale.
    /// </summary>
    Vector3 _prevLossyScale;

    public FarseerRigidbody farseerRigidbody { get; private set; }
    /// <summary>
    /// Needs a created fixture; uses child 0's AABB, and Bounds takes full size, hence extents
    /// times two.
    /// </summary>
    public Bounds bounds
    {
        get
        {
            AABB aabb;
            fixture.GetAABB(out aabb, 0);

            return new Bounds(aabb.Center.ToUnityVector(), aabb.Extents.ToUnityVector() * 2);
        }
    }

    public bool isTrigger
    {
        get { return _isTrigger; }
        set { _isTrigger = value; }
    }
    public Fixture fixture { get; private set; } // Set when the collider has been created in the physics simulation
    public bool isInitialized
    {
        get { return fixture != null; }
    }
    /// <summary>
    /// Reads and writes the fixture directly, so it is only usable after Create.
    /// </summary>
    public Category collisionCategories
    {
        get
        {
            return fixture.CollisionCategories;
        }
        set
        {
            fixture.CollisionCategories = value;
        }
    }

    /// <summary>
    /// Subclasses return a new shape when shape is null and otherwise refresh the one passed in.
    /// </summary>
    public abstract Shape UpdateShape(FarseerRigidbody farseerRigidbody, Shape shape);

    /// <summary>
    /// Contacts queued this step by OnFixtureCollided, waiting to be matched with the other
    /// collider's queue; emptied at each fixed update.
    /// </summary>
    List<UnhandledTriggerCollision> unhandledTriggerCollisions = new List<UnhandledTriggerCollision>(10);

    /// <summary>
    /// One entry per other fixture currently inside this trigger, with the synchronizer step in
    /// which its contact was last seen.
    /// </summary>
    List<TriggerCollision> activeTriggerCollisions = new List<TriggerCollision>(10);

    /// <summary>
    /// Scratch list so EndOfStep can collect ended entries before removing them, keeping the first
    /// loop's indices valid.
    /// </summary>
    List<Fixture> endedTriggerCollisions = new List<Fixture>();

    // Physics events
    public event OnCollisionEventHandler OnCollision;
    public event AfterCollisionEventHandler AfterCollision;
    public event OnSeparationEventHandler OnSeparation;

    // Trigger events
    public event OnTriggerEventHandler OnTriggerEntered;
    public event OnSeparationEventHandler OnTriggerExited;

    struct TriggerCollision
    {
        public Fixture fixture;
        public int step;

    }

    struct UnhandledTriggerCollision
    {
        public Fixture fixtureA;
        public Fixture fixtureB;
        public Contact contact;
    }

    /// <summary>
    /// Returns at once when a fixture already exists; otherwise it finds the rigidbody and
    /// registers with the world and fixed update.
    /// </summary>
    void Initialize()
    {
        if (this.isInitialized)
        {
            return;
        }

        if (farseerRigidbody == null)
        {
            farseerRigidbody = GetComponentInParent<FarseerRigidbody>();
        }
        // Without a parent rigidbody the collider logs an error and stays unregistered.
        if (farseerRigidbody == null)
        {
            Debug.LogError("No FarseerRigidbody found for FarseerCollider!", this);
            return;
        }
        farseerWorld.AddCollider(this);

        this.usedByEffector = this._usedByEffector;

        physicsSyncronizer.HandleFixedUpdate += Instance_HandleFixedUpdate;

        if (this.fixture != null)
        {
            this.fixture.CollidesWith = this.collidesWith;
        }
    }

    void OnEnable()
    {
        Initialize();
    }

    /// <summary>
    /// Setting CollidesWith to None stops new contacts while keeping the fixture, and clearing the
    /// lists drops active triggers without raising exit events.
    /// </summary>
    void OnDisable()
    {
        if (this.fixture != null)
        {
            // Used to disable contacts without destroying the fixture
            this.fixture.CollidesWith = Category.None;
        }

        this.activeTriggerCollisions.Clear();
        unhandledTriggerCollisions.Clear();

        // Uses the static fields rather than the lazy properties, so disabling never starts an
        // instance lookup.
        if (_farseerWorld != null)
        {
            _farseerWorld.RemoveCollider(this);
        }
        if (_physicsSyncronizer != null)
        {
            _physicsSyncronizer.HandleFixedUpdate -= Instance_HandleFixedUpdate;
        }
    }

    /// <summary>
    /// Clearing the queue here means trigger contacts are only paired within the same fixed step.
    /// </summary>
    void Instance_HandleFixedUpdate()
    {
        unhandledTriggerCollisions.Clear();
        // The flag is reset here, so each check sees only transform changes made since the
        // previous fixed update.
        if (this.transform.hasChanged)
        {
            this.transform.hasChanged = false;
            // E.g. lossy scale going from (1,1,1) to (2,2,1) with rescaling allowed and a fixture
            // present rebuilds the shape once and stores the new scale.
            if (this._allowRescale && this._prevLossyScale != this.transform.lossyScale && this.fixture != null)
            {
                this._prevLossyScale = this.transform.lossyScale;
                UpdateShape();
            }
        }
    }

    /// <summary>
    /// Requires an existing fixture, since it passes fixture.Shape to the subclass.
    /// </summary>
    public void UpdateShape()
    {
        this.UpdateShape(farseerRigidbody, fixture.Shape);
    }

    /// <summary>
    /// Needs farseerRigidbody, which Initialize sets; without it nothing is created.
    /// </summary>
    public void Create()
    {
        if (this.farseerRigidbody == null)
        {
            Debug.LogError("Created fixture but rigidbody was null!");
            return;
        }
        Shape shape;
        // Recorded before building, so the first fixed update does not see a scale change and
        // rebuild.
        this._prevLossyScale = this.transform.lossyScale;
        // Create fixture
        shape = this.UpdateShape(farseerRigidbody, null);
        // The collider is stored as the fixture's user data; the casts in OnFixtureCollided and
        // the effectors rely on that.
        this.fixture = farseerRigidbody.body.CreateFixture(shape, this);
        if (this.material != null)
        {
            this.fixture.Friction = material.friction;
            this.fixture.Restitution = material.bounciness;
        }
        else
        {
            this.fixture.Friction = 0;
            this.fixture.Restitution = 0;
        }
        // Must follow fixture creation, because it writes the masks straight onto the fixture.
        UpdateCollisionMasks();

        this.fixture.OnCollision += this.OnFixtureCollided;
        this.fixture.AfterCollision += this.OnAfterFixtureCollided;
        this.fixture.OnSeparation += this.OnFixtureSeparated;

        // Pairs queued trigger contacts before new contacts are solved.
        this.fixture.PreSolveNewContact += this.PreSolveTriggerEvents;

        // Rigidbody handlers are reached only through this collider's events, after its own
        // filtering.
        this.OnCollision += this.farseerRigidbody.OnFixtureCollided;
        this.AfterCollision += this.farseerRigidbody.OnAfterFixtureCollided;
        this.OnSeparation += this.farseerRigidbody.OnFixtureSeparated;
        this.OnTriggerEntered += this.farseerRigidbody.OnTriggerEntered;
        this.OnTriggerExited += this.farseerRigidbody.OnTriggerExited;

        // Update rigidbody
        this.farseerRigidbody.UpdateBody();
    }

    /// <summary>
    /// Checks run in order: both triggers, this effector, the other collider's effector, then
    /// trigger handling; each early exit disables the contact and raises no collision event.
    /// </summary>
    void OnFixtureCollided(Fixture fixtureA, Fixture fixtureB, Contact contact, ref ReturnBool enabled)
    {
        using (TordeRelProfiling.EndProfileOnDispose p = TordeRelProfiling.Profile("Fixture Collided", this))
        {
            // Here fixtureA belongs to this collider and fixtureB to the other one.
            FarseerCollider otherCollider = (FarseerCollider)fixtureB.UserData;

            if (this.isTrigger && otherCollider.isTrigger)
            {
                enabled.value = false;
                return;
            }

            // The effector receives this collider's fixture first, and the other collider's check
            // below gets the pair swapped so it too sees its own fixture first.
            FarseerEffector.Effect effected = FarseerEffector.Effect.Unaffected;
            if (this.usedByEffector && this.effector != null)
            {
                effected = this.effector.CheckEffected(fixtureA, fixtureB, contact);
            }

            if (effected == FarseerEffector.Effect.ignoreCollision)
            {
                enabled.value = false;
                return;
            }

            if (otherCollider.usedByEffector && otherCollider.effector != null)
            {
                FarseerEffector.Effect otherEffected = otherCollider.effector.CheckEffected(fixtureB, fixtureA, contact);
                if (otherEffected == FarseerEffector.Effect.ignoreCollision)
                {
                    enabled.value = false;
                    return;
                }
            }

            // ^ binds tighter than ||: a trigger touching a solid, or a treatAsTrigger answer from
            // this effector, queues the contact; the other effector's treatAsTrigger does not.
            if (this.isTrigger ^ otherCollider.isTrigger || effected == FarseerEffector.Effect.treatAsTrigger) // If one is trigger
            {
                this.unhandledTriggerCollisions.Add(new UnhandledTriggerCollision()
                {
                    fixtureA = fixtureA,
                    fixtureB = fixtureB,
                    contact = contact
                });

                enabled.value = false;
                return;
            }

            // Only solid contacts that passed every filter reach the collision event and, through
            // it, the rigidbody.
            if (this.OnCollision != null)
            {
                using (TordeRelProfiling.EndProfileOnDispose p2 = TordeRelProfiling.Profile("Fixture Collided Multicast", this))
                {
                    this.OnCollision(fixtureA, fixtureB, contact, ref enabled);
                }
            }
        }
    }

    /// <summary>
    /// Starts tracking a new trigger overlap and raises enter, or refreshes the step of an overlap
    /// already tracked.
    /// </summary>
    void TreatCollisionAsTrigger(UnhandledTriggerCollision triggerCollision)
    {
        using (TordeRelProfiling.EndProfileOnDispose p = TordeRelProfiling.Profile("TreatCollision"))
        {
            // Tracking only happens when enter has a subscriber; Create always adds the
            // rigidbody's handler.
            if (this.OnTriggerEntered != null)
            {
                var index = -1;
                for (int i = 0; i < this.activeTriggerCollisions.Count; i++)
                {
                    if (object.ReferenceEquals(this.activeTriggerCollisions[i].fixture, triggerCollision.fixtureB))
                    {
                        index = i;
                        break;
                    }
                }

                // Overlaps are keyed by the other fixture's reference, so several contacts with
                // the same fixture raise enter once.
                if (index == -1)
                {
                    using (TordeRelProfiling.EndProfileOnDispose p2 = TordeRelProfiling.Profile("TriggerEnter"))
                    {
                        this.activeTriggerCollisions.Add(new TriggerCollision()
                        {
                            fixture = triggerCollision.fixtureB,
                            step = this.physicsSyncronizer.steps,
                        });
                        // Sleeping stays off while any trigger is active; EndOfStep restores the
                        // rigidbody's own setting once none remain.
                        this.farseerRigidbody.sleepingAllowed = false;
                        this.OnTriggerEntered(triggerCollision.fixtureA, triggerCollision.fixtureB, triggerCollision.contact);
                    }
                }
                else
                {
                    // Update step to keep track of which are active up to date
                    TriggerCollision t = this.activeTriggerCollisions[index];
                    t.step = this.physicsSyncronizer.steps;
                    this.activeTriggerCollisions[index] = t;
                }
            }
        }
    }

    void OnAfterFixtureCollided(Fixture fixtureA, Fixture fixtureB, Contact contact, ContactVelocityConstraint impulse)
    {
        if (this.AfterCollision != null)
        {
            this.AfterCollision(fixtureA, fixtureB, contact, impulse);
        }
    }

    void OnFixtureSeparated(Fixture fixtureA, Fixture fixtureB)
    {
        if (this.OnSeparation != null)
        {
            this.OnSeparation(fixtureA, fixtureB);
        }
    }

    /// <summary>
    /// Fires an enter only for contacts the other collider also queued mirrored, with fixtures
    /// swapped and the same contact, so both sides must have let the contact through as a trigger
    /// in this step.
    /// </summary>
    void PreSolveTriggerEvents(Contact contact)
    {
        for (int i = 0; i < unhandledTriggerCollisions.Count; i++)
        {
            var triggerCollision = this.unhandledTriggerCollisions[i];

            FarseerCollider otherCollider = triggerCollision.fixtureB.UserData as FarseerCollider;
            for (int j = 0; j < otherCollider.unhandledTriggerCollisions.Count; j++)
            {
                var otherTrigger = otherCollider.unhandledTriggerCollisions[j];
                // Each mirrored match calls TreatCollisionAsTrigger; repeated matches for one
                // fixture only refresh its step.
                if (object.ReferenceEquals(otherTrigger.fixtureA, triggerCollision.fixtureB) &&
                    object.ReferenceEquals(otherTrigger.fixtureB, triggerCollision.fixtureA) &&
                    object.ReferenceEquals(otherTrigger.contact, triggerCollision.contact))
                {
                    TreatCollisionAsTrigger(triggerCollision);
                }
            }
        }
    }

    /// <summary>
    /// Ends overlaps whose other fixture was not refreshed in this step, then releases the sleep
    /// block if none are left.
    /// </summary>
    public void EndOfStep()
    {
        endedTriggerCollisions.Clear();
        for (int i = 0; i < this.activeTriggerCollisions.Count; i++)
        {
            var collision = this.activeTriggerCollisions[i];
            // A fixture without a body is dropped without an exit event.
            if (collision.fixture.Body == null)
            {
                endedTriggerCollisions.Add(collision.fixture);
                continue;
            }
            // E.g. an entry last seen at step 41 while steps is 42 raises exit if the other body
            // is awake; a sleeping body keeps the overlap alive.
            if (collision.step != this.physicsSyncronizer.steps && collision.fixture.Body.Awake)
            {
                this.OnTriggerExited(this.fixture, collision.fixture);
                endedTriggerCollisions.Add(collision.fixture);
            }
        }

        for (int i = 0; i < endedTriggerCollisions.Count; i++)
        {
            for (int j = 0; j < this.activeTriggerCollisions.Count; j++)
            {
                if (object.ReferenceEquals(this.activeTriggerCollisions[j].fixture, endedTriggerCollisions[i]))
                {
                    this.activeTriggerCollisions.RemoveAt(j);
                    break;
                }
            }
        }

        // Restores sleeping only when every trigger of this collider has ended and the value
        // differs from the rigidbody's stored setting.
        if (this.farseerRigidbody != null)
        {
            if (this.activeTriggerCollisions.Count == 0 &&
                this.farseerRigidbody.sleepingAllowed != this.farseerRigidbody._sleepingAllowed)
            {
                this.farseerRigidbody.sleepingAllowed = this.farseerRigidbody._sleepingAllowed;
            }
        }
    }

    /// <summary>
    /// Builds the category masks from Unity's 2D layer matrix: a layer-8 collider ignoring only
    /// layer 9 collides with every bit except bit 9 and gets category 1&lt;&lt;8 = 256. Needs an
    /// existing fixture.
    /// </summary>
    public void UpdateCollisionMasks()
    {
        collidesWith = Category.None;
        int layer = this.gameObject.layer;

        // Loops over all 32 Unity layers, matching the 32 category bits.
        for (int i = 0; i < 32; i++)
        {
            if (!Physics2D.GetIgnoreLayerCollision(layer, i))
            {
                collidesWith |= GetCategoryForLayer(i);
            }
        }

        fixture.CollidesWith = collidesWith;
        collisionCategories = GetCategoryForLayer(layer);

        // IsSensor is forced off; trigger behaviour comes from disabling contacts in
        // OnFixtureCollided instead.
        fixture.IsSensor = false;
    }

    /// <summary>
    /// Layer 5 maps to category 32; the layer must be 0 to 31 to fit the mask.
    /// </summary>
    public static Category GetCategoryForLayer(int layer)
    {
        return (Category)(1 << layer);
    }

    /// <summary>
    /// LayerMask bits line up one to one with category bits, so the value is reinterpreted as is.
    /// </summary>
    public static Category GetCategoryForLayers(LayerMask layerMask)
    {
        return (Category)layerMask.value;
    }

    /// <summary>
    /// Does nothing without a fixture; otherwise it removes every handler Create added, then
    /// disposes the fixture.
    /// </summary>
    public void Dispose()
    {
        if (this.fixture != null)
        {
            this.fixture.OnCollision -= this.OnFixtureCollided;
            this.fixture.AfterCollision -= this.OnAfterFixtureCollided;
            this.fixture.OnSeparation -= this.OnFixtureSeparated;

            this.fixture.PreSolveNewContact -= this.PreSolveTriggerEvents;

            this.OnCollision -= this.farseerRigidbody.OnFixtureCollided;
            this.AfterCollision -= this.farseerRigidbody.OnAfterFixtureCollided;
            this.OnSeparation -= this.farseerRigidbody.OnFixtureSeparated;
            this.OnTriggerEntered -= this.farseerRigidbody.OnTriggerEntered;
            this.OnTriggerExited -= this.farseerRigidbody.OnTriggerExited;

            this.fixture.Dispose();
            // Clearing the fixture makes isInitialized false again, so a later OnEnable can
            // register anew.
            this.fixture = null;

            if (this.farseerRigidbody != null && this.farseerRigidbody.isInitialized)
            {
                this.farseerRigidbody.UpdateBody();
            }
        }
    }

    /// <summary>
    /// Needs a created fixture; the point is passed through unchanged after conversion to XNA.
    /// </summary>
    public bool TestPoint(Vector2 position)
    {
        Microsoft.Xna.Framework.Vector2 xnaVector2 = position.ToXnaVector();
        return this.fixture.TestPoint(ref xnaVector2);
    }

    /// <summary>
    /// Casts against child 0 only; MaxFraction 1 limits the ray to the segment from a to b, and on
    /// a miss both outputs stay zero.
    /// </summary>
    public bool Raycast(Vector2 a, Vector2 b, out Vector2 point, out Vector2 normal)
    {
        point = Vector2.zero;
        normal = Vector2.zero;
        var input = new RayCastInput()
        {
            Point1 = a.ToXnaVector(),
            Point2 = b.ToXnaVector(),
            MaxFraction = 1
        };
        RayCastOutput result;
        if (this.fixture.RayCast(out result, ref input, 0))
        {
            // The hit is rebuilt from the fraction: a=(0,0), b=(10,0), fraction 0.3 gives (3,0).
            Vector2 p = a + (b - a) * result.Fraction;

            point = p;
            normal = result.Normal.ToUnityVector();
            return true;
        }
        return false;
    }
}
