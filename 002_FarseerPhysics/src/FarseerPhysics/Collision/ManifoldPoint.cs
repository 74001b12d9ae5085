namespace FarseerPhysics.Collision {
/// <summary>
/// Contact point.
/// </summary>
public struct ManifoldPoint {
    /// <summary>
    /// unique identifier of contact point between 2 shapes
    /// </summary>
    public ContactID Id;

    /// <summary>
    /// usage depends on manifold type
    /// </summary>
    public Microsoft.Xna.Framework.Vector2 LocalPoint;

    /// <summary>
    /// the non-penetration impulse
    /// </summary>
    public float NormalImpulse;

    /// <summary>
    /// the friction impulse
    /// </summary>
    public float TangentImpulse;
}
}
