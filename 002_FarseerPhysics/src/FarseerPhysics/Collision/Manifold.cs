using System;

namespace FarseerPhysics.Collision {
/// <summary>
/// Only the first PointCount entries of Points are valid. FixedArray2 holds at most two points.
/// </summary>
public struct Manifold {
    /// <summary>
    /// Not use for Type.Points.
    /// </summary>
    public Microsoft.Xna.Framework.Vector2 LocalNormal;

    /// <summary>
    /// Usage depends on manifold type.
    /// </summary>
    public Microsoft.Xna.Framework.Vector2 LocalPoint;

    /// <summary>
    /// The number of used contacts.
    /// </summary>
    public int PointCount;

    /// <summary>
    /// The points of contact.
    /// </summary>
    public FarseerPhysics.Common.FixedArray2<ManifoldPoint> Points;

    /// <summary>
    /// The type of manifold
    /// </summary>
    public ManifoldType Type;
}
}
