/*
 * Base for components that decide, contact by contact, whether a collision proceeds, is ignored or
 * is treated as a trigger. CheckEffected applies the trigger and layer-mask filters shared by all
 * effectors before asking the subclass.
 */
using UnityEngine;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;

public abstract class FarseerEffector : MonoBehaviour
{
    public enum Effect
    {
        Unaffected,
        ignoreCollision,
        treatAsTrigger,
    }

    public bool useColliderMask;
    public LayerMask colliderMask;

    public bool handleTriggers;

    protected abstract Effect _CheckEffected(Fixture fixtureA, Fixture fixtureB, Contact contact);

    public Effect CheckEffected(Fixture fixtureA, Fixture fixtureB, Contact contact)
    {
        // Both colliders are read from the contact's own fixture order rather than from the
        // arguments.
        FarseerCollider colliderA = (FarseerCollider)contact.FixtureA.UserData;
        FarseerCollider colliderB = (FarseerCollider)contact.FixtureB.UserData;

        if (colliderA.isTrigger || colliderB.isTrigger)
        {
            if (this.handleTriggers == false)
            {
                return Effect.Unaffected;
            }
        }

        // The OR leaves the mask unchanged only when colliderB's layer bit is already set: mask
        // 0b1000 with layer 3 is ignored.
        if (this.useColliderMask && (this.colliderMask | (1 << colliderB.gameObject.layer)) == this.colliderMask)
        {
            return Effect.ignoreCollision;
        }

        return _CheckEffected(fixtureA, fixtureB, contact);
    }
}
