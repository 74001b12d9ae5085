// Stand-in for the Farseer physics engine's PolygonShape (FarseerPhysics.Collision.Shapes): a convex polygon.
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision.Shapes
{
    public class PolygonShape : Shape
    {
        // The corners in counter-clockwise order with their outward normals, in the body's local frame.
        private readonly TempPolygon _local = new TempPolygon();

        // The owner's list: changed in place, then read again by UpdateShape.
        public Vertices Vertices { get; private set; }

        public PolygonShape(Vertices vertices, float density)
        {
            // Radius stays zero in this stub. Farseer's polygon constructor sets it to
            // Settings.PolygonRadius.
            ShapeType = ShapeType.Polygon;
            Vertices = vertices;
            Density = density;
            UpdateShape();
        }

        internal override int ChildCount
        {
            get { return 1; }
        }

        // Copies the corners counter-clockwise (a mirrored box lists them clockwise) and computes the normals.
        public override void UpdateShape()
        {
            // Apart from reversing a clockwise list, the vertices are used as given, with no
            // convex hull and no check on their count. Farseer copies the list when it is assigned
            // and either forces it counter-clockwise or replaces it with its convex hull.
            int n = Vertices.Count;
            float area = 0f;
            for (int i = 0; i < n; i++)
            {
                area += MathUtils.Cross(Vertices[i], Vertices[(i + 1) % n]);
            }
            for (int i = 0; i < n; i++)
            {
                _local.Vertices[i] = area >= 0f ? Vertices[i] : Vertices[n - 1 - i];
            }
            _local.Count = n;
            for (int i = 0; i < n; i++)
            {
                Vector2 edge = _local.Vertices[(i + 1) % n] - _local.Vertices[i];
                Vector2 normal = new Vector2(edge.Y, -edge.X);
                normal.Normalize();
                _local.Normals[i] = normal;
            }
        }

        public override void ComputeAABB(out AABB aabb, ref Transform transform, int childIndex)
        {
            Vector2 lower = MathUtils.Mul(ref transform, _local.Vertices[0]);
            Vector2 upper = lower;
            for (int i = 1; i < _local.Count; i++)
            {
                Vector2 v = MathUtils.Mul(ref transform, _local.Vertices[i]);
                lower = new Vector2(System.Math.Min(lower.X, v.X), System.Math.Min(lower.Y, v.Y));
                upper = new Vector2(System.Math.Max(upper.X, v.X), System.Math.Max(upper.Y, v.Y));
            }
            aabb.LowerBound = new Vector2(lower.X - Radius, lower.Y - Radius);
            aabb.UpperBound = new Vector2(upper.X + Radius, upper.Y + Radius);
        }

        internal override bool TestPoint(ref Transform transform, ref Vector2 point)
        {
            Vector2 p = MathUtils.MulT(ref transform, point);
            for (int i = 0; i < _local.Count; i++)
            {
                if (Vector2.Dot(_local.Normals[i], p - _local.Vertices[i]) > 0f)
                {
                    return false;
                }
            }
            return true;
        }

        internal override bool RayCast(out RayCastOutput output, ref RayCastInput input, ref Transform transform, int childIndex)
        {
            output = default(RayCastOutput);
            Vector2 p1 = MathUtils.MulT(ref transform, input.Point1);
            Vector2 d = MathUtils.MulT(ref transform, input.Point2) - p1;
            float lower = 0f;
            float upper = input.MaxFraction;
            int index = -1;
            // Clips the ray against the half-plane of each edge; it enters through the edge that raised the lower bound last.
            for (int i = 0; i < _local.Count; i++)
            {
                float numerator = Vector2.Dot(_local.Normals[i], _local.Vertices[i] - p1);
                float denominator = Vector2.Dot(_local.Normals[i], d);
                if (denominator == 0f)
                {
                    if (numerator < 0f)
                    {
                        return false;
                    }
                }
                else if (denominator < 0f && numerator < lower * denominator)
                {
                    lower = numerator / denominator;
                    index = i;
                }
                else if (denominator > 0f && numerator < upper * denominator)
                {
                    upper = numerator / denominator;
                }
                if (upper < lower)
                {
                    return false;
                }
            }
            if (index < 0)
            {
                return false;
            }
            output.Fraction = lower;
            output.Normal = MathUtils.Mul(transform.q, _local.Normals[index]);
            return true;
        }

        internal override void ComputeMass(out float mass, out Vector2 center, out float inertia)
        {
            // Sums the triangles fanned out from the first corner.
            Vector2 s = _local.Vertices[0];
            Vector2 c = Vector2.Zero;
            float area = 0f;
            float i0 = 0f;
            for (int i = 1; i < _local.Count - 1; i++)
            {
                Vector2 e1 = _local.Vertices[i] - s;
                Vector2 e2 = _local.Vertices[i + 1] - s;
                float cross = MathUtils.Cross(e1, e2);
                float triangleArea = 0.5f * cross;
                area += triangleArea;
                c += triangleArea / 3f * (e1 + e2);
                float intx2 = e1.X * e1.X + e2.X * e1.X + e2.X * e2.X;
                float inty2 = e1.Y * e1.Y + e2.Y * e1.Y + e2.Y * e2.Y;
                i0 += 0.25f / 3f * cross * (intx2 + inty2);
            }
            mass = Density * area;
            if (area > Settings.Epsilon)
            {
                c = c * (1f / area);
            }
            center = c + s;
            inertia = Density * i0 + mass * (center.LengthSquared() - c.LengthSquared());
        }

        internal override void GetWorldPolygon(int childIndex, ref Transform transform, TempPolygon polygon)
        {
            for (int i = 0; i < _local.Count; i++)
            {
                polygon.Vertices[i] = MathUtils.Mul(ref transform, _local.Vertices[i]);
                polygon.Normals[i] = MathUtils.Mul(transform.q, _local.Normals[i]);
            }
            polygon.Count = _local.Count;
        }
    }
}
