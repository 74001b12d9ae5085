/*
 * Pairs an axis index and separation value with its axis type.
 */
using System;

namespace FarseerPhysics.Collision {
public struct EPAxis {
    public int Index;
    public float Separation;
    public EPAxisType Type;
}
}
