// Stand-in for the Farseer physics engine's ChainShape (FarseerPhysics.Collision.Shapes): a line of edges, open or closed.
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision.Shapes
{
    public class ChainShape : Shape
    {
        // The owner's list, read as it is at each query.
        public Vertices Vertices { get; private set; }

        private readonly bool _loop;

        public ChainShape(Vertices vertices, bool createLoop)
        {
            // Radius stays zero in this stub. Farseer's chain constructor sets it to
            // Settings.PolygonRadius.
            ShapeType = ShapeType.Chain;
            Vertices = vertices;
            _loop = createLoop;
        }

        // A closed chain has one more edge, from the last vertex back to the first.
        internal override int ChildCount
        {
            get { return _loop ? Vertices.Count : Vertices.Count - 1; }
        }

        private void GetEdge(int childIndex, ref Transform transform, out Vector2 v1, out Vector2 v2)
        {
            v1 = MathUtils.Mul(ref transform, Vertices[childIndex]);
            v2 = MathUtils.Mul(ref transform, Vertices[(childIndex + 1) % Vertices.Count]);
        }

        public override void ComputeAABB(out AABB aabb, ref Transform transform, int childIndex)
        {
            Vector2 v1, v2;
            GetEdge(childIndex, ref transform, out v1, out v2);
            aabb.LowerBound = new Vector2(System.Math.Min(v1.X, v2.X) - Radius, System.Math.Min(v1.Y, v2.Y) - Radius);
            aabb.UpperBound = new Vector2(System.Math.Max(v1.X, v2.X) + Radius, System.Math.Max(v1.Y, v2.Y) + Radius);
        }

        internal override bool TestPoint(ref Transform transform, ref Vector2 point)
        {
            return false;
        }

        // Edges are hit from either side; the normal faces the ray's start.
        internal override bool RayCast(out RayCastOutput output, ref RayCastInput input, ref Transform transform, int childIndex)
        {
            output = default(RayCastOutput);
            Vector2 v1, v2;
            GetEdge(childIndex, ref transform, out v1, out v2);
            Vector2 d = input.Point2 - input.Point1;
            Vector2 e = v2 - v1;
            Vector2 normal = new Vector2(e.Y, -e.X);
            normal.Normalize();
            float numerator = Vector2.Dot(normal, v1 - input.Point1);
            float denominator = Vector2.Dot(normal, d);
            if (denominator == 0f)
            {
                return false;
            }
            float t = numerator / denominator;
            if (t < 0f || t > input.MaxFraction)
            {
                return false;
            }
            float ee = e.LengthSquared();
            if (ee == 0f)
            {
                return false;
            }
            float s = Vector2.Dot(input.Point1 + t * d - v1, e) / ee;
            if (s < 0f || s > 1f)
            {
                return false;
            }
            output.Fraction = t;
            output.Normal = numerator > 0f ? -normal : normal;
            return true;
        }

        internal override void ComputeMass(out float mass, out Vector2 center, out float inertia)
        {
            mass = 0f;
            center = Vector2.Zero;
            inertia = 0f;
        }

        // An edge as a two-sided polygon of two corners.
        internal override void GetWorldPolygon(int childIndex, ref Transform transform, TempPolygon polygon)
        {
            // In this stub every edge is collided alone, as this two-sided polygon. Farseer
            // collides chain edges with CollideEdgeAndCircle and CollideEdgeAndPolygon, which also
            // take the neighbouring chain vertices into account.
            Vector2 v1, v2;
            GetEdge(childIndex, ref transform, out v1, out v2);
            Vector2 e = v2 - v1;
            Vector2 normal = new Vector2(e.Y, -e.X);
            normal.Normalize();
            polygon.Vertices[0] = v1;
            polygon.Vertices[1] = v2;
            polygon.Normals[0] = normal;
            polygon.Normals[1] = -normal;
            polygon.Count = 2;
        }
    }
}
