namespace FarseerPhysics.Collision {
/// <summary>
/// Ray-cast input data.
/// </summary>
public struct RayCastInput {
    /// <summary>
    /// The end point for the ray cast.
    /// </summary>
    public Microsoft.Xna.Framework.Vector2 Point1;

    /// <summary>
    /// The start point for the ray cast.
    /// </summary>
    public Microsoft.Xna.Framework.Vector2 Point2;

    /// <summary>
    /// Truncate the ray to reach up to this maximum distance.
    /// </summary>
    public float MaxFraction;
}
}
