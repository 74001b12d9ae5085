/*
 * One-way platform: keeps a collision only while the other body moves onto the platform's surface.
 * Relative velocity is taken in the platform's local frame, rotated by the arc offset, and
 * compared with the surfaceArc around local up; contacts outside the arc are ignored or treated as
 * triggers.
 */
using TordeRel.Math;
using UnityEngine;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;

public class FarseerPlatformEffector : FarseerEffector
{
    public float surfaceArc = 180f;

    public bool treatIgnoredAsTrigger;

    public float surfaceArcOffset;

    protected override Effect _CheckEffected(Fixture fixtureA, Fixture fixtureB, Contact contact)
    {
        // fixtureA is the collider carrying this effector, fixtureB the other one; a missing body
        // counts as zero velocity.
        Body bodyA = fixtureA.Body;
        Body bodyB = fixtureB.Body;

        Vector2 platformVelocity = bodyA == null ? Vector2.zero : bodyA.LinearVelocity.ToUnityVector();
        Vector2 myVelocity = bodyB == null ? Vector2.zero : bodyB.LinearVelocity.ToUnityVector();

        Vector3 relVel = this.transform.InverseTransformDirection(myVelocity - platformVelocity);
        relVel = relVel.RotateAroundZ(-this.surfaceArcOffset);

        // Reversing the motion makes a body falling straight down point along up, giving angle 0:
        // with surfaceArc 180 that is within ±90, so it collides.
        float angle = Vector2.up.GetAngle(-relVel.normalized);
        if (this.surfaceArc / 2f >= Mathf.Abs(angle))
        {
            return Effect.Unaffected;
        }

        if (this.treatIgnoredAsTrigger)
        {
            return Effect.treatAsTrigger;
        }
        return Effect.ignoreCollision;
    }
}
