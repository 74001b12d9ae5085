/*
 * Lists the three separation function kinds: Points, FaceA, FaceB.
 */
namespace FarseerPhysics.Collision {
public enum SeparationFunctionType {
    Points,
    FaceA,
    FaceB
}
}
