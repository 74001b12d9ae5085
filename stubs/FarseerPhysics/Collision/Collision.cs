// Stand-in for the Farseer physics engine's narrow phase (FarseerPhysics.Collision): shape overlap and contact manifolds.
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision
{
    public static class Collision
    {
        private static readonly TempPolygon _polygonA = new TempPolygon();
        private static readonly TempPolygon _polygonB = new TempPolygon();

        /// <summary>
        /// Overlap is read from the contact manifold in this stub. Farseer's TestOverlap instead
        /// runs the GJK distance query on the two shapes and reports overlap when the distance is
        /// below ten times Settings.Epsilon.
        /// </summary>
        public static bool TestOverlap(Shape shapeA, int indexA, Shape shapeB, int indexB, ref Transform xfA, ref Transform xfB)
        {
            Manifold manifold;
            if (shapeA.ShapeType == ShapeType.Circle && shapeB.ShapeType != ShapeType.Circle)
            {
                Collide(out manifold, shapeB, indexB, ref xfB, shapeA, indexA, ref xfA);
            }
            else
            {
                Collide(out manifold, shapeA, indexA, ref xfA, shapeB, indexB, ref xfB);
            }
            return manifold.PointCount > 0;
        }

        // Shape B may be a circle only when shape A is a circle, a polygon or a chain; shape A is a circle only when B is one too.
        internal static void Collide(out Manifold manifold, Shape shapeA, int indexA, ref Transform xfA, Shape shapeB, int indexB, ref Transform xfB)
        {
            manifold = default(Manifold);
            if (shapeA.ShapeType == ShapeType.Circle)
            {
                CollideCircles(ref manifold, (CircleShape)shapeA, ref xfA, (CircleShape)shapeB, ref xfB);
                return;
            }
            shapeA.GetWorldPolygon(indexA, ref xfA, _polygonA);
            if (shapeB.ShapeType == ShapeType.Circle)
            {
                CollidePolygonAndCircle(ref manifold, _polygonA, shapeA.Radius, ref xfA, (CircleShape)shapeB, ref xfB);
                return;
            }
            shapeB.GetWorldPolygon(indexB, ref xfB, _polygonB);
            CollidePolygons(ref manifold, _polygonA, ref xfA, _polygonB, ref xfB, shapeA.Radius + shapeB.Radius);
        }

        private static void SetSinglePoint(ref Manifold manifold, Vector2 localPoint)
        {
            ManifoldPoint point = new ManifoldPoint();
            point.LocalPoint = localPoint;
            manifold.Points[0] = point;
            manifold.PointCount = 1;
        }

        private static void CollideCircles(ref Manifold manifold, CircleShape circleA, ref Transform xfA, CircleShape circleB, ref Transform xfB)
        {
            Vector2 d = MathUtils.Mul(ref xfB, circleB.Position) - MathUtils.Mul(ref xfA, circleA.Position);
            float radius = circleA.Radius + circleB.Radius;
            if (d.LengthSquared() > radius * radius)
            {
                return;
            }
            manifold.Type = ManifoldType.Circles;
            manifold.LocalPoint = circleA.Position;
            SetSinglePoint(ref manifold, circleB.Position);
        }

        // The polygon is in world space; the manifold keeps its normal and face point in A's frame and the circle centre in B's.
        private static void CollidePolygonAndCircle(ref Manifold manifold, TempPolygon polygon, float polygonRadius, ref Transform xfA, CircleShape circle, ref Transform xfB)
        {
            Vector2 c = MathUtils.Mul(ref xfB, circle.Position);
            float radius = polygonRadius + circle.Radius;
            float separation = float.MinValue;
            int normalIndex = 0;
            for (int i = 0; i < polygon.Count; i++)
            {
                float s = Vector2.Dot(polygon.Normals[i], c - polygon.Vertices[i]);
                if (s > radius)
                {
                    return;
                }
                if (s > separation)
                {
                    separation = s;
                    normalIndex = i;
                }
            }
            Vector2 v1 = polygon.Vertices[normalIndex];
            Vector2 v2 = polygon.Vertices[(normalIndex + 1) % polygon.Count];
            Vector2 normal = polygon.Normals[normalIndex];
            Vector2 point = 0.5f * (v1 + v2);
            if (separation >= Settings.Epsilon)
            {
                // Outside: the centre faces a corner or the inside of the nearest face.
                Vector2 corner = v1;
                if (Vector2.Dot(c - v1, v2 - v1) > 0f)
                {
                    corner = Vector2.Dot(c - v2, v1 - v2) <= 0f ? v2 : point;
                }
                if (corner != point)
                {
                    if ((c - corner).LengthSquared() > radius * radius)
                    {
                        return;
                    }
                    normal = c - corner;
                    normal.Normalize();
                    point = corner;
                }
            }
            manifold.Type = ManifoldType.FaceA;
            manifold.LocalNormal = MathUtils.MulT(xfA.q, normal);
            manifold.LocalPoint = MathUtils.MulT(ref xfA, point);
            SetSinglePoint(ref manifold, circle.Position);
        }

        // Largest separation of polygon 2 from the faces of polygon 1, and the face that gives it.
        private static float FindMaxSeparation(out int edgeIndex, TempPolygon polygon1, TempPolygon polygon2)
        {
            edgeIndex = 0;
            float maxSeparation = float.MinValue;
            for (int i = 0; i < polygon1.Count; i++)
            {
                Vector2 n = polygon1.Normals[i];
                Vector2 v = polygon1.Vertices[i];
                float si = float.MaxValue;
                for (int j = 0; j < polygon2.Count; j++)
                {
                    float sij = Vector2.Dot(n, polygon2.Vertices[j] - v);
                    if (sij < si)
                    {
                        si = sij;
                    }
                }
                if (si > maxSeparation)
                {
                    maxSeparation = si;
                    edgeIndex = i;
                }
            }
            return maxSeparation;
        }

        // Keeps the part of segment a-b behind the line; answers false when nothing is left.
        private static bool ClipSegmentToLine(ref Vector2 a, ref Vector2 b, Vector2 normal, float offset)
        {
            float da = Vector2.Dot(normal, a) - offset;
            float db = Vector2.Dot(normal, b) - offset;
            if (da > 0f && db > 0f)
            {
                return false;
            }
            if (da > 0f || db > 0f)
            {
                Vector2 crossing = a + da / (da - db) * (b - a);
                if (da > 0f)
                {
                    a = crossing;
                }
                else
                {
                    b = crossing;
                }
            }
            return true;
        }

        // Separating axis test over the faces of both polygons (world space), then clipping of the incident face against the reference face.
        private static void CollidePolygons(ref Manifold manifold, TempPolygon polygonA, ref Transform xfA, TempPolygon polygonB, ref Transform xfB, float totalRadius)
        {
            int edgeA;
            float separationA = FindMaxSeparation(out edgeA, polygonA, polygonB);
            if (separationA > totalRadius)
            {
                return;
            }
            int edgeB;
            float separationB = FindMaxSeparation(out edgeB, polygonB, polygonA);
            if (separationB > totalRadius)
            {
                return;
            }
            TempPolygon polygon1 = polygonA;
            TempPolygon polygon2 = polygonB;
            Transform xf1 = xfA;
            Transform xf2 = xfB;
            int edge1 = edgeA;
            manifold.Type = ManifoldType.FaceA;
            if (separationB > separationA + 0.0005f)
            {
                polygon1 = polygonB;
                polygon2 = polygonA;
                xf1 = xfB;
                xf2 = xfA;
                edge1 = edgeB;
                manifold.Type = ManifoldType.FaceB;
            }
            Vector2 normal = polygon1.Normals[edge1];
            int incident = 0;
            float minDot = float.MaxValue;
            for (int i = 0; i < polygon2.Count; i++)
            {
                float dot = Vector2.Dot(normal, polygon2.Normals[i]);
                if (dot < minDot)
                {
                    minDot = dot;
                    incident = i;
                }
            }
            Vector2 c0 = polygon2.Vertices[incident];
            Vector2 c1 = polygon2.Vertices[(incident + 1) % polygon2.Count];
            Vector2 v11 = polygon1.Vertices[edge1];
            Vector2 v12 = polygon1.Vertices[(edge1 + 1) % polygon1.Count];
            Vector2 tangent = v12 - v11;
            tangent.Normalize();
            // Both side planes pass exactly through the reference face's end corners in this stub.
            // Farseer adds totalRadius to both side offsets, so it keeps incident points up to
            // that far beyond the face's ends.
            if (!ClipSegmentToLine(ref c0, ref c1, -tangent, -Vector2.Dot(tangent, v11)) ||
                !ClipSegmentToLine(ref c0, ref c1, tangent, Vector2.Dot(tangent, v12)))
            {
                return;
            }
            manifold.LocalNormal = MathUtils.MulT(xf1.q, normal);
            manifold.LocalPoint = MathUtils.MulT(ref xf1, 0.5f * (v11 + v12));
            float frontOffset = Vector2.Dot(normal, v11);
            int count = 0;
            for (int i = 0; i < 2; i++)
            {
                Vector2 clipPoint = i == 0 ? c0 : c1;
                if (Vector2.Dot(normal, clipPoint) - frontOffset <= totalRadius)
                {
                    // Only LocalPoint is filled in on each point here. Farseer also records a
                    // contact id that names the vertex and face features that produced the point.
                    ManifoldPoint point = new ManifoldPoint();
                    point.LocalPoint = MathUtils.MulT(ref xf2, clipPoint);
                    manifold.Points[count] = point;
                    count++;
                }
            }
            manifold.PointCount = count;
        }
    }
}
