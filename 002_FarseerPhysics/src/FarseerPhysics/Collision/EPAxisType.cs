/*
 * Tags an axis as unknown, or as belonging to edge A or edge B.
 */
namespace FarseerPhysics.Collision {
public enum EPAxisType {
    Unknown,
    EdgeA,
    EdgeB
}
}
