/*
 * Forwards trigger contacts from the Farseer collider on this object to the VehicleBendies in a
 * parent, but only once that component's start delay has passed. The references are resolved on
 * each enable.
 */
using UnityEngine;
using TordeRel;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;

public class VehicleBendyTrigger : MonoBehaviour
{
    private FarseerCollider trigger;
    private VehicleBendies vehicleBendies;

    private void OnEnable()
    {
        trigger = GetComponent<FarseerCollider>();
        trigger.OnTriggerEntered += OnTriggerEntered;
        vehicleBendies = GetComponentInParent<VehicleBendies>();
    }

    private void OnDisable()
    {
        if (trigger != null)
        {
            trigger.OnTriggerEntered -= OnTriggerEntered;
        }
    }

    void OnTriggerEntered(Fixture fixtureA, Fixture fixtureB, Contact contact)
    {
        if (vehicleBendies.IsBendyTriggerEnabled())
        {
            vehicleBendies.FireBendyTriggerTriggered();
        }
    }
}
