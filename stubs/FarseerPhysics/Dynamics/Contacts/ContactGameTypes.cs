// Stand-in for the Farseer physics engine's Contact (FarseerPhysics.Dynamics.Contacts): the members that answer in the engine's and the game's own vector types.
using FarseerPhysics.Common;

namespace FarseerPhysics.Dynamics.Contacts
{
    public partial class Contact
    {
        public void GetContactInfo(out UnityEngine.Vector2 normal, out Vector2Pair points)
        {
            Microsoft.Xna.Framework.Vector2 worldNormal;
            FixedArray2<Microsoft.Xna.Framework.Vector2> worldPoints;
            GetWorldManifold(out worldNormal, out worldPoints);
            normal = new UnityEngine.Vector2(worldNormal.X, worldNormal.Y);
            points = new Vector2Pair(worldPoints);
        }

        // The middle of the contact points; zero when there are none.
        public UnityEngine.Vector2 GetContactPoint()
        {
            Microsoft.Xna.Framework.Vector2 worldNormal;
            FixedArray2<Microsoft.Xna.Framework.Vector2> worldPoints;
            GetWorldManifold(out worldNormal, out worldPoints);
            Microsoft.Xna.Framework.Vector2 point = worldPoints[0];
            if (Manifold.PointCount == 2)
            {
                point = 0.5f * (worldPoints[0] + worldPoints[1]);
            }
            return new UnityEngine.Vector2(point.X, point.Y);
        }
    }
}
