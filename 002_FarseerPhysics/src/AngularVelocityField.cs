/*
 * Forces a fixed spin on vehicles inside a trigger volume. Trigger enter and exit keep a set of
 * vehicle rigidbodies keyed by instance ID. Each FixedUpdate then overwrites their angular
 * velocity with the configured value, and a level-state reset empties the set.
 */
using System.Collections;
using TordeRel;
using System.Collections.Generic;
using UnityEngine;

public class AngularVelocityField : LevelStateListeningInitializationBehaviour
{
    /// <summary>
    /// This value is written to every tracked rigidbody on each physics step, replacing the
    /// rigidbody's spin rather than adding to it.
    /// </summary>
    [Range(-7, 7)]
    public float angularVelocity;

    private bool triggered = false;

    /// <summary>
    /// Keyed by the rigidbody's GameObject instance ID, so the body and wheel colliders of one
    /// vehicle share a single entry.
    /// </summary>
    private Dictionary<int, FarseerRigidbody> vehicleRigidbodies;

    protected override IEnumerable AwakeEx()
    {        
        yield return WaitAll(base.AwakeEx());
        vehicleRigidbodies = new Dictionary<int, FarseerRigidbody>();
    }

    protected override void OnLevelStateReset(LS lastState, LS state)
    {
        base.OnLevelStateReset(lastState, state);
        // Clearing here stops vehicles that were inside at reset time from keeping the forced spin
        // afterwards.
        ClearVehicleRigidbodies();
    }
    protected override void OnDestroyEx()
    {
        base.OnDestroyEx();
    }

    void ClearVehicleRigidbodies()
    {
        vehicleRigidbodies.Clear();
        SetChanged();
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("Vehicle") ||
            other.gameObject.layer == LayerMask.NameToLayer("VehicleWheel"))
        {
            FarseerRigidbody f = GetMainVehicleRigidbody(other.transform);
            // The key check makes a second collider of the same vehicle entering harmless.
            if (!vehicleRigidbodies.ContainsKey(f.gameObject.GetInstanceID()))
            {
                vehicleRigidbodies.Add(f.gameObject.GetInstanceID(), f);
            }
        }

    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("Vehicle") ||
            other.gameObject.layer == LayerMask.NameToLayer("VehicleWheel"))
        {
            FarseerRigidbody f = GetMainVehicleRigidbody(other.transform);
            // A vehicle is removed as soon as any one of its colliders leaves, even if other
            // colliders are still inside.
            if (vehicleRigidbodies.ContainsKey(f.gameObject.GetInstanceID()))
            {
                vehicleRigidbodies.Remove(f.gameObject.GetInstanceID());
            }
        }
    }

    private FarseerRigidbody GetMainVehicleRigidbody(Transform vehicleTransform)
    {
        // Climbs to the hierarchy root, then takes the first Vehicle at or below it, so the
        // FarseerRigidbody must sit on that Vehicle's GameObject.
        Transform tmp = vehicleTransform;
        while (tmp.transform.parent != null)
        {
            tmp = tmp.transform.parent;
        }

        return tmp.GetComponentInChildren<Vehicle>().GetComponent<FarseerRigidbody>();
    }

    void FixedUpdate()
    {
        foreach (FarseerRigidbody f in vehicleRigidbodies.Values)
        {
            f.angularVelocity = angularVelocity;
        }
    }
}
