/*
 * Holds one raycast hit: the fixture, point, normal and distance.
 */
using UnityEngine;

public struct FarseerRaycastHit {
    public FarseerPhysics.Dynamics.Fixture fixture;
    public Vector2 point;
    public Vector2 normal;
    public float distance;
}
