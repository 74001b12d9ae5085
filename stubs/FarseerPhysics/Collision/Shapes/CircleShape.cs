// Stand-in for the Farseer physics engine's CircleShape (FarseerPhysics.Collision.Shapes).
using System;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision.Shapes
{
    public class CircleShape : Shape
    {
        // Centre in the body's local frame.
        public Vector2 Position { get; set; }

        public CircleShape(float radius, float density)
        {
            ShapeType = ShapeType.Circle;
            Radius = radius;
            Density = density;
        }

        internal override int ChildCount
        {
            get { return 1; }
        }

        public override void ComputeAABB(out AABB aabb, ref Transform transform, int childIndex)
        {
            Vector2 p = MathUtils.Mul(ref transform, Position);
            aabb.LowerBound = new Vector2(p.X - Radius, p.Y - Radius);
            aabb.UpperBound = new Vector2(p.X + Radius, p.Y + Radius);
        }

        internal override bool TestPoint(ref Transform transform, ref Vector2 point)
        {
            Vector2 d = point - MathUtils.Mul(ref transform, Position);
            return d.LengthSquared() <= Radius * Radius;
        }

        internal override bool RayCast(out RayCastOutput output, ref RayCastInput input, ref Transform transform, int childIndex)
        {
            output = default(RayCastOutput);
            Vector2 s = input.Point1 - MathUtils.Mul(ref transform, Position);
            float b = s.LengthSquared() - Radius * Radius;
            Vector2 r = input.Point2 - input.Point1;
            float c = Vector2.Dot(s, r);
            float rr = r.LengthSquared();
            float sigma = c * c - rr * b;
            if (sigma < 0f || rr < Settings.Epsilon)
            {
                return false;
            }
            // The nearer root; it is negative when the ray starts inside.
            float a = -(c + (float)Math.Sqrt(sigma));
            if (a < 0f || a > input.MaxFraction * rr)
            {
                return false;
            }
            a /= rr;
            output.Fraction = a;
            Vector2 normal = s + a * r;
            normal.Normalize();
            output.Normal = normal;
            return true;
        }

        internal override void ComputeMass(out float mass, out Vector2 center, out float inertia)
        {
            float rr = Radius * Radius;
            mass = Density * (float)Math.PI * rr;
            center = Position;
            inertia = mass * (0.5f * rr + Position.LengthSquared());
        }
    }
}
