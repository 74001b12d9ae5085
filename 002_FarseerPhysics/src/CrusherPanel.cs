/*
 * Raises VehicleHit with the transform of the Portal2DEntity parent when the panel collides with
 * an object on the Vehicle or VehicleWheel layer.
 */
using System;
using UnityEngine;

public class CrusherPanel : MonoBehaviour {

    public event Action<Transform> VehicleHit;

    void OnCollisionEnter(Collision collision) {
        if (collision.gameObject.layer == LayerMask.NameToLayer("Vehicle") || collision.gameObject.layer == LayerMask.NameToLayer("VehicleWheel")) {
            var vehicle = collision.gameObject.GetComponentInParent<Portal2DEntity>().transform;
            if (VehicleHit != null) VehicleHit(vehicle);
        }
    }
}
