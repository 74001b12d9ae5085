// Stand-in for the Farseer physics engine's ContactVelocityConstraint and VelocityConstraintPoint (FarseerPhysics.Dynamics.Contacts): what a contact reports after a step.
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics.Contacts
{
    public class ContactVelocityConstraint
    {
        public Vector2 normal;
        public int pointCount;
        public VelocityConstraintPoint[] points = { new VelocityConstraintPoint(), new VelocityConstraintPoint() };
    }

    public class VelocityConstraintPoint
    {
        public float normalImpulse;
        public float normalMass;
    }
}
