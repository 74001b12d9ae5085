/*
 * Enumerates point states: Null, Add, Persist and Remove.
 */
namespace FarseerPhysics.Collision {
public enum PointState {
    Null, 
    Add, 
    Persist, 
    Remove
}
}
