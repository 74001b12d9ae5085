/*
 * Turns the Farseer callbacks of a list of rigidbodies into entity-level events. On first enable
 * it finds its Portal2DEntityParent, builds a mask for the "Portal2D" layer and subscribes to four
 * collision and trigger events on each body. Trigger overlaps with portal-layer fixtures are
 * tracked per own fixture: EnteredPortal fires when the first fixture starts touching, LeftPortal
 * when the last one leaves. Collision callbacks are forwarded with FarseerColliders taken from
 * fixture UserData. It also computes the combined mass and center of mass of the bodies.
 */
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;

using System;
using System.Collections.Generic;
using UnityEngine;
using TordeRel;

public class Portal2DEntity : MonoBehaviour
{
    /// <summary>
    /// Result type of GetTotalEntityMassData.
    /// </summary>
    public struct MassData
    {
        public Vector2 worldCenterOfMass;
        public float totalMass;
    }
    public event System.Action<Portal2DEntity, Portal2D> EnteredPortal;
    public event System.Action<Portal2DEntity> LeftPortal;
    public delegate void OnAfterCollisionDelegate(Portal2DEntity entity, FarseerCollider thisCollider, FarseerCollider otherCollider, Contact contact, ContactVelocityConstraint impulse);
    public event Portal2DEntity.OnAfterCollisionDelegate OnAfterCollision;
    /// <summary>
    /// enabled is passed by ref straight through to handlers, so a handler can change the value the
    /// rigidbody gets back.
    /// </summary>
    public delegate void OnCollisionDelegate(Portal2DEntity entitiy, FarseerCollider thisCollider, FarseerCollider otherCollider, Contact contact, ref ReturnBool enabled);
    public event Portal2DEntity.OnCollisionDelegate OnCollision;
    public int DependencyDepth
    {
        get
        {
            return 0;
        }
    }
    /// <summary>
    /// entityType and isMaster read the parent found in OnEnable, so they need the component to
    /// have been enabled once.
    /// </summary>
    public Portal2DEntityParent.EntityType entityType
    {
        get
        {
            return this.entityParent.entityType;
        }
    }
    public bool isMaster
    {
        get
        {
            return this.entityParent.IsMaster(this);
        }
    }
    private Portal2DEntityParent entityParent;
    public List<FarseerRigidbody> rigidBodies;
    private LayerMask portalLayerMask;
    private bool isInitialized;
    /// <summary>
    /// Keys are this entity's own fixtures that currently overlap a portal-layer trigger; only the
    /// presence of a key matters.
    /// </summary>
    private Dictionary<FarseerPhysics.Dynamics.Fixture, bool> fixtureTeleportStates = new Dictionary<FarseerPhysics.Dynamics.Fixture, bool>();
    /// <summary>
    /// Guarded by isInitialized, so re-enabling never subscribes twice; bodies added to rigidBodies
    /// after the first enable are not subscribed.
    /// </summary>
    private void Initialize()
    {
        this.isInitialized = true;
        this.portalLayerMask = LayerMask.GetMask(new string[]
        {
            "Portal2D"
        });
        this.ApplyToBodies(new Action<int>(this.RegisterCollisionEvents));
    }
    private void OnEnable()
    {
        if (this.entityParent == null)
        {
            this.entityParent = base.GetComponentInParent<Portal2DEntityParent>();
        }
        if (!this.isInitialized)
        {
            this.Initialize();
        }
    }
    private void OnDisable()
    {
        // Drops all tracked overlaps without raising LeftPortal, so IsStillCollidingWithPortal is
        // false until new trigger contacts arrive.
        this.fixtureTeleportStates.Clear();
    }
    private void ApplyToBodies(Action<int> action)
    {
        for (int i = 0; i < this.rigidBodies.Count; i++)
        {
            action(i);
        }
    }
    public bool IsStillCollidingWithPortal()
    {
        return this.fixtureTeleportStates.Count > 0;
    }
    private void Portal2DEntity_TriggerEntered(Fixture connectedFixture, Fixture otherFixture, Contact contact)
    {
        FarseerCollider farseerCollider = (FarseerCollider)otherFixture.UserData;
        // Tests the other collider's layer bit; for example, layer 9 gives 1 << 9 = 512, which
        // must be set in the mask.
        if ((this.portalLayerMask.value & 1 << farseerCollider.gameObject.layer) != 0)
        {
            // Checked before adding, so only the first touching fixture raises EnteredPortal;
            // later fixtures just add a key.
            if (this.fixtureTeleportStates.Count == 0 && this.EnteredPortal != null)
            {
                this.EnteredPortal(this, farseerCollider.gameObject.GetComponent<Portal2D>());
            }
            if (!this.fixtureTeleportStates.ContainsKey(connectedFixture))
            {
                this.fixtureTeleportStates.Add(connectedFixture, true);
            }
        }
    }
    private void Portal2DEntity_TriggerExited(Fixture connectedFixture, Fixture otherFixture)
    {
        FarseerCollider farseerCollider = (FarseerCollider)otherFixture.UserData;
        if ((this.portalLayerMask.value & 1 << farseerCollider.gameObject.layer) != 0)
        {
            // Removing a fixture that was never tracked changes nothing, but if the map is already
            // empty LeftPortal is still raised.
            this.fixtureTeleportStates.Remove(connectedFixture);
            if (this.fixtureTeleportStates.Count == 0 && this.LeftPortal != null)
            {
                this.LeftPortal(this);
            }
        }
    }
    private void Portal2DEntity_OnCollision(Fixture thisFixture, Fixture otherFixture, Contact contact, ref ReturnBool enabled)
    {
        if (this.OnCollision != null)
        {
            // Both casts assume every fixture's UserData holds a FarseerCollider.
            FarseerCollider thisEntityFarseerCollider = (FarseerCollider)thisFixture.UserData;
            FarseerCollider otherEntityFarseerCollider = (FarseerCollider)otherFixture.UserData;
            this.OnCollision(this, thisEntityFarseerCollider, otherEntityFarseerCollider, contact, ref enabled);
        }
    }
    private void Portal2DEntity_AfterCollision(Fixture thisFixture, Fixture otherFixture, Contact contact, ContactVelocityConstraint impulse)
    {
        FarseerCollider thisEntityFarseerCollider = (FarseerCollider)thisFixture.UserData;
        FarseerCollider otherEntityFarseerCollider = (FarseerCollider)otherFixture.UserData;
        if (this.OnAfterCollision != null)
        {
            this.OnAfterCollision(this, thisEntityFarseerCollider, otherEntityFarseerCollider, contact, impulse);
        }
    }
    private void RegisterCollisionEvents(int rigidBodyIndex)
    {
        this.rigidBodies[rigidBodyIndex].OnCollision += new OnCollisionEventHandler(this.Portal2DEntity_OnCollision);
        this.rigidBodies[rigidBodyIndex].AfterCollision += new AfterCollisionEventHandler(this.Portal2DEntity_AfterCollision);
        this.rigidBodies[rigidBodyIndex].TriggerEntered += new OnTriggerEventHandler(this.Portal2DEntity_TriggerEntered);
        this.rigidBodies[rigidBodyIndex].TriggerExited += new OnSeparationEventHandler(this.Portal2DEntity_TriggerExited);
    }
    /// <summary>
    /// Mass-weighted average; for example, mass 1 at (0,0) and mass 3 at (4,0) give (12,0)/4 =
    /// (3,0) with total 4. An empty list returns zero mass at the origin.
    /// </summary>
    public MassData GetTotalEntityMassData()
    {
        if (this.rigidBodies.Count == 0)
        {
            return new MassData
            {
                worldCenterOfMass = Vector2.zero,
                totalMass = 0
            };
        }
        Vector2 weightedCenterOfMassSum = Vector2.zero;
        float massSum = 0f;
        for (int i = 0; i < this.rigidBodies.Count; i++)
        {
            FarseerRigidbody ro = this.rigidBodies[i];
            weightedCenterOfMassSum += ro.worldCenterOfMass * ro.mass;
            massSum += ro.mass;
        }
        return new MassData
        {
            worldCenterOfMass = weightedCenterOfMassSum / massSum,
            totalMass = massSum
        };
    }
    private void OnDrawGizmosSelected()
    {
        // Also needs at least one rigidbody, because index 0 is read.
        if (!Application.isPlaying || !this.rigidBodies[0].isInitialized)
        {
            return;
        }
        MassData data = this.GetTotalEntityMassData();
        Gizmos.color = Color.red;
        Gizmos.DrawCube((Vector3)data.worldCenterOfMass, new Vector3(0.1f, 0.1f, 0.1f));
    }
}
