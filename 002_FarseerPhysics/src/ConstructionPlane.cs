/*
 * Creates one shared plane at Awake, passing through this object's position with normal
 * Vector3.back.
 */
using UnityEngine;
using TordeRel;

public class ConstructionPlane : SingletonInitializationBehaviour<ConstructionPlane> {
    public Plane plane;

    protected override void Awake() {
        base.Awake();
        plane = new Plane(Vector3.back, transform.position);
    }
}
