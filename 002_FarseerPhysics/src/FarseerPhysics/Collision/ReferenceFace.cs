namespace FarseerPhysics.Collision {
/// <summary>
/// The edge from v1 to v2 with its normal. The side normals and offsets bound the two ends of this
/// edge when incident points are clipped.
/// </summary>
public struct ReferenceFace {
    public int i1;  // the edge vertices indexes
    public int i2;

    public Microsoft.Xna.Framework.Vector2 v1;  // the current vertice
    public Microsoft.Xna.Framework.Vector2 v2;  // the next vertice

    public Microsoft.Xna.Framework.Vector2 normal;  // normal on the edge v1,v2

    // Side normals (stacking contact)
    public float sideOffset1;
    public Microsoft.Xna.Framework.Vector2 sideNormal1; // ortho9nal to "normal"
    public float sideOffset2;
    public Microsoft.Xna.Framework.Vector2 sideNormal2; // opposite to "sideNormal1"
}
}
