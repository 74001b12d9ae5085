// Stand-in for the Farseer physics engine's Shape (FarseerPhysics.Collision.Shapes): the base of circle, polygon and chain shapes.
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision.Shapes
{
    // The order ranks the shapes of a contact: the shape with the higher value is the contact's first shape.
    internal enum ShapeType
    {
        Circle = 0,
        Polygon = 2,
        Chain = 3
    }

    public abstract class Shape
    {
        internal ShapeType ShapeType;

        public float Radius { get; set; }

        public float Density { get; set; }

        // Number of parts tested one by one: the edges of a chain, one for other shapes.
        internal abstract int ChildCount { get; }

        public abstract void ComputeAABB(out AABB aabb, ref Transform transform, int childIndex);

        // Refreshes what the shape derives from the data its owner changed in place (vertex list, position).
        public virtual void UpdateShape()
        {
        }

        internal abstract bool TestPoint(ref Transform transform, ref Vector2 point);

        // Reports no hit when the ray starts inside the shape.
        internal abstract bool RayCast(out RayCastOutput output, ref RayCastInput input, ref Transform transform, int childIndex);

        // Mass, centre of mass and rotational inertia about the body origin, from Density and the area.
        internal abstract void ComputeMass(out float mass, out Vector2 center, out float inertia);

        // Writes the corners and outward normals of a polygon or chain edge in world space; circles have none.
        internal virtual void GetWorldPolygon(int childIndex, ref Transform transform, TempPolygon polygon)
        {
            polygon.Count = 0;
        }
    }
}
