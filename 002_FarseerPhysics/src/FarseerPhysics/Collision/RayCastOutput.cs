namespace FarseerPhysics.Collision {
/// <summary>
/// Ray-cast output data.
/// </summary>
public struct RayCastOutput {
    /// <summary>
    /// Factor along the ray when the impact happened.
    /// </summary>
    public float Fraction;

    /// <summary>
    /// The normal at the contact point.
    /// </summary>
    public Microsoft.Xna.Framework.Vector2 Normal;
}
}
