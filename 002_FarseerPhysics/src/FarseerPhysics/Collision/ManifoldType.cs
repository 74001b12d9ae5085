namespace FarseerPhysics.Collision {
/// <summary>
/// The manifold type
/// </summary>
public enum ManifoldType {
    /// <summary>
    /// Circles are stacked to on of another.
    /// </summary>
    Circles,

    /// <summary>
    /// FaceA only have points.
    /// </summary>
    FaceA,

    /// <summary>
    /// FaceB only have points.
    /// </summary>
    FaceB
}
}
