using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision
{
    /// <summary>
    /// Scratch polygon with fixed-size arrays of Settings.MaxPolygonVertices; only the first Count
    /// entries are meaningful.
    /// </summary>
    public class TempPolygon
    {
        public Vector2[] Vertices = new Vector2[Settings.MaxPolygonVertices];  // vertices in local coordinate system
        public Vector2[] Normals = new Vector2[Settings.MaxPolygonVertices];  // unit normals in local coordinate system
        public int Count;				// number of vertices
    }
}
