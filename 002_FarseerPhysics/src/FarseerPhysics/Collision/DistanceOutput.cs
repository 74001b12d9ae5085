namespace FarseerPhysics.Collision {
/// <summary>
/// Output for computing the distance.
/// </summary>
public struct DistanceOutput {
    public int Iterations;      // number of GJK iterations used
    /// <summary>
    /// The distance between PointA and PointB.
    /// </summary>
    public float Distance;
    public Microsoft.Xna.Framework.Vector2 PointA;       // closest point on shapeA
    public Microsoft.Xna.Framework.Vector2 PointB;       // closest point on shapeB
}
}
