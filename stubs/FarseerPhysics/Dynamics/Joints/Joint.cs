// Stand-in for the Farseer physics engine's Joint (FarseerPhysics.Dynamics.Joints): the base of the joint types, which keep their settings only.
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics.Joints
{
    // There is no joint solver: a joint holds its bodies and settings, and its bodies do not collide with each other.
    public abstract class Joint
    {
        protected Joint()
        {
        }

        protected Joint(Body bodyA, Body bodyB)
        {
            BodyA = bodyA;
            BodyB = bodyB;
        }

        public Body BodyA { get; set; }

        public Body BodyB { get; set; }

        public object UserData { get; set; }

        public float Breakpoint { get; set; } = float.MaxValue;

        public Vector2 GetReactionForce(float invDt)
        {
            return Vector2.Zero;
        }

        public float GetReactionTorque(float invDt)
        {
            return 0f;
        }

        protected static Vector2 ToLocal(Body body, Vector2 anchor, bool useWorldCoordinates)
        {
            return useWorldCoordinates ? body.GetLocalPoint(anchor) : anchor;
        }

        protected static float AnchorDistance(Body bodyA, Vector2 localAnchorA, Body bodyB, Vector2 localAnchorB)
        {
            return (bodyB.GetWorldPoint(localAnchorB) - bodyA.GetWorldPoint(localAnchorA)).Length();
        }
    }
}
