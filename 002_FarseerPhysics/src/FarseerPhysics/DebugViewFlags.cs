using System;

namespace FarseerPhysics {
/// <summary>
/// Flag the state of the debug view
/// </summary>
[Flags]
public enum DebugViewFlags {
    /// <summary>
    /// Draw the collision shapes
    /// </summary>
    Shape = (1 << 0),

    /// <summary>
    /// The flags combine as bits; for example, Shape | AABB is 5. Bit 3 (value 8) is not used, so
    /// the values jump from AABB (4) to CenterOfMass (16).
    /// </summary>
    Joint = (1 << 1),

    /// <summary>
    /// Draw each fixtures AABB
    /// </summary>
    AABB = (1 << 2),

    /// <summary>
    /// Draw each body's center of mass
    /// </summary>
    CenterOfMass = (1 << 4),

    /// <summary>
    /// Draws the performance panel
    /// </summary>
    DebugPanel = (1 << 5),

    /// <summary>
    /// Draws each contact point
    /// </summary>
    ContactPoints = (1 << 6),

    /// <summary>
    /// Draws each contact normal
    /// </summary>
    ContactNormals = (1 << 7),
    
    /// <summary>
    /// Draws the points of bodies with fixed rotations
    /// </summary>
    PolygonPoints = (1 << 8),

    PerformanceGraph = (1 << 9),

    Controllers = (1 << 10)
}
}
