/*
 * Byte-sized tag for a contact feature: Vertex (0) or Face (1).
 */
namespace FarseerPhysics.Collision {
internal enum ContactFeatureType : byte {
    Vertex = 0,
    Face = 1
}
}
