// Stand-in for the Farseer physics engine's AABB (FarseerPhysics.Collision): an axis-aligned bounding box.
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision
{
    public struct AABB
    {
        public Vector2 LowerBound;
        public Vector2 UpperBound;

        public AABB(Vector2 min, Vector2 max)
        {
            LowerBound = min;
            UpperBound = max;
        }

        public Vector2 Center
        {
            get { return 0.5f * (LowerBound + UpperBound); }
        }

        // Half the size on each axis.
        public Vector2 Extents
        {
            get { return 0.5f * (UpperBound - LowerBound); }
        }

        public static bool TestOverlap(ref AABB a, ref AABB b)
        {
            return a.LowerBound.X <= b.UpperBound.X && b.LowerBound.X <= a.UpperBound.X &&
                   a.LowerBound.Y <= b.UpperBound.Y && b.LowerBound.Y <= a.UpperBound.Y;
        }
    }
}
