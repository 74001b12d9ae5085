namespace FarseerPhysics.Collision {
/// <summary>
/// The features that intersect to form the contact point
/// This must be 4 bytes or less.
/// </summary>
public struct ContactFeature {
    /// <summary>
    /// Four single bytes, so the struct exactly overlays ContactID.Key. Adding a field breaks that
    /// overlay.
    /// </summary>
    public byte IndexA;    ///< Feature index on ShapeA
    public byte IndexB;    ///< Feature index on ShapeB
    public byte TypeA;     ///< The feature type on ShapeA
    public byte TypeB;     ///< The feature type on ShapeB
}
}
