/*
 * An object activator whose trigger destroys entities of chosen types, or breaks bridge links,
 * that enter it. On each trigger entry, while active and with a non-empty destroys list, it looks
 * up the entering collider's Portal2DEntityParent. A matching entityType gets DestroyEntity with
 * this trigger's reason, the first contact point and dissolveDuration, and the touched body's
 * speeds can be halved. A collider without an entity parent is checked for an unbroken BridgeLink
 * instead. Either path raises EntityDestroyed.
 */
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TordeRel;

public class Portal2DEntityDestroyTrigger : AObjectActivator
{
    public event Action EntityDestroyed;
    public Portal2DEntityDestructionMeta.DestructionReason destructionReason;

    public List<Portal2DEntityParent.EntityType> destroys;

    private FarseerRigidbody farseerRigidbody;
    public bool decelerateRigidbody;
    public bool destroyBridgeLinks = true;
    public float dissolveDuration = 5f;

    protected override void Awake()
    {
        base.Awake();
        farseerRigidbody = GetComponent<FarseerRigidbody>();
        // Paired with the unsubscribe in OnDestroyEx, which checks for null in case no
        // FarseerRigidbody was found.
        farseerRigidbody.TriggerEntered += Rb_TriggerEntered;
    }
    protected override void OnDestroyEx()
    {
        base.OnDestroyEx();
        if (farseerRigidbody != null)
        {
            farseerRigidbody.TriggerEntered -= Rb_TriggerEntered;
        }
    }

    private void Rb_TriggerEntered(Fixture connectedFixture, Fixture otherFixture, Contact contact)
    {
        if (destroys == null || destroys.Count == 0 || !isActive) return;
        FarseerCollider otherEntityFarseerCollider = otherFixture.UserData as FarseerCollider;
        Portal2DEntityParent entityParent = otherEntityFarseerCollider.GetComponentInParent<Portal2DEntityParent>();
        if (entityParent != null)
        {
            if (destroys.Contains(entityParent.entityType))
            {
                entityParent.DestroyEntity(new Portal2DEntityDestructionMeta(destructionReason)
                {
                    hitPoint = contact.GetContactPoint(0),
                    dissolveDuration = dissolveDuration,
                });
                if (decelerateRigidbody)
                {
                    // Only the body of the touching fixture is slowed, not the whole entity; for
                    // example, a speed of 6 becomes 3.
                    FarseerRigidbody f = (FarseerRigidbody)otherFixture.Body.UserData;
                    f.velocity *= 0.5f;
                    f.angularVelocity *= 0.5f;
                }
                FireDestructionEvent();
            }
        }
        else
        {
            BridgeLink bl = otherEntityFarseerCollider.GetComponent<BridgeLink>();
            // Skipping links that are already broken keeps EntityDestroyed from firing again for
            // the same link.
            if (destroyBridgeLinks && bl != null && !bl.isBroken)
            {
                bl.BreakAfterCollision();
                FireDestructionEvent();
            }
        }

    }

    private void FireDestructionEvent()
    {
        if (EntityDestroyed != null)
        {
            EntityDestroyed();
        }
    }

    /// <summary>
    /// Activation does nothing by itself; being active only gates Rb_TriggerEntered through
    /// isActive.
    /// </summary>
    protected override IEnumerator ActivatorExt()
    {
        yield break;
    }
}
