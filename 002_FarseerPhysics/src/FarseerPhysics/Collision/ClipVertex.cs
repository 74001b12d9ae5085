namespace FarseerPhysics.Collision {
/// <summary>
/// Used to compute contact points for polygons.
/// </summary>
public struct ClipVertex {
    /// <summary>
    /// A clipped vertex position plus the contact ID of the features that produced it.
    /// </summary>
    public Microsoft.Xna.Framework.Vector2 V;
    public ContactID ID;
}
}
