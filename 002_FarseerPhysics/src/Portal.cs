/*
 * Teleports vehicles and cargo that enter this portal's trigger to the connected portal, mirroring
 * their position and velocity through it. Both portals share a triggered flag, and the connected
 * portal's PortalEdge colliders are disabled for 0.2 s, so the arriving object is not sent
 * straight back. ResetTrigger restores both the flag and the colliders. Vehicles with a
 * PortalTeleportable clone prefab leave a short-lived copy at the entrance that carries the old
 * trail, while the vehicle itself gets a fresh trail.
 */
using TordeRel;
using System.Collections;
using UnityEngine;

public class Portal : InitializationBehaviour {

    public enum Directions { Entrance, Exit };

    private BridgeController bridgeController;

    public Portal connectedPortal;

    public Transform portalMoveArea;

    bool triggered;

    Directions direction;

    protected override IEnumerable AwakeEx() {
        return InitializationBehaviour.WaitAll(base.AwakeEx(),
            GetService(ref bridgeController));
    }

    void OnTriggerEnter(Collider other) {
        if (other.gameObject.layer == LayerMask.NameToLayer("Vehicle") || other.gameObject.layer == LayerMask.NameToLayer("VehicleWheel")) {
            if (!triggered) {
                // The root is used so every part of the vehicle moves together, whichever wheel or
                // body collider entered.
                Transform vehicle = other.transform.root;
                TrailRenderer trail = vehicle.GetComponentInChildren<TrailRenderer>();
                var chassis = vehicle.GetComponentInChildren<Vehicle>().GetComponent<FarseerRigidbody>();
                Vector2 v = chassis.velocity;

                PortalTeleportable teleportable = vehicle.GetComponent<PortalTeleportable>();
                if (teleportable != null && teleportable.clonePrefab != null) {
                    // The clone copies each body's pose and velocity by matching child names, so
                    // it keeps moving at the entrance for a moment.
                    GameObject clone = Instantiate(teleportable.clonePrefab, vehicle.position, Quaternion.identity);
                    var fcs = clone.GetComponentsInChildren<FarseerRigidbody>();
                    foreach (var fc in fcs) {
                        var orig = vehicle.Find(fc.name).GetComponent<FarseerRigidbody>();
                        fc.transform.position = orig.transform.position;
                        fc.transform.rotation = orig.transform.rotation;
                        fc.velocity = orig.velocity;
                    }
                    // The trail is split: the existing trail moves into the clone under the child
                    // of the same name, and a new copy takes its place on the vehicle. The code
                    // below works with that new copy.
                    GameObject origTrail = Instantiate(trail.gameObject, trail.transform.position, trail.transform.rotation);
                    origTrail.transform.parent = trail.transform.parent;
                    trail.transform.parent = clone.transform.Find(trail.transform.parent.name);
                    origTrail.name = trail.name;
                    trail = origTrail.GetComponent<TrailRenderer>();
                    // Clone lifetime shrinks with speed: 10 or below gives 0.35 s, 30 or above
                    // gives 0.075 s, and 20 gives about 0.21 s.
                    var delay = Mathf.Lerp(0.075f, 0.350f, Mathf.InverseLerp(30, 10, v.magnitude));
                    StartCoroutine(DestroyTeleportClone(clone, delay));
                }

                float z = vehicle.transform.position.z;
                Vector3 vlocal = transform.InverseTransformDirection(v);

                // Set on both portals so the exit trigger ignores the arriving vehicle until
                // ResetTrigger runs.
                triggered = true;
                connectedPortal.triggered = true;

                DeactivateConnectedPortal();
                bridgeController.preventsWheelsFromPassingThroughTracks = false;

                // The vehicle is parented to a temporary object posed like this portal; that
                // object then moves to the exit pose turned 180 degrees about its local up axis.
                // This carries the vehicle's offset from the entrance over to the exit.
                GameObject tempPortalParent = new GameObject("TempPortalParent");
                tempPortalParent.transform.position = transform.position;
                tempPortalParent.transform.rotation = transform.rotation;

                vehicle.parent = tempPortalParent.transform;
                if (trail != null) {
                    StartCoroutine(DisableTrail(trail));
                }
                vlocal.y = -vlocal.y;
                tempPortalParent.transform.position = connectedPortal.transform.position;
                tempPortalParent.transform.rotation = connectedPortal.transform.rotation;
                tempPortalParent.transform.Rotate(Vector3.up, 180f, Space.Self);

                vehicle.position = new Vector3(vehicle.position.x, vehicle.position.y, z);

                vehicle.parent = null;
                DestroyImmediate(tempPortalParent);
                foreach (var rb in vehicle.GetComponentsInChildren<FarseerRigidbody>()) {
                    // Flipping local y earlier and negating here maps the entry velocity through
                    // the exit's orientation; every body part gets the same chassis velocity.
                    rb.velocity = -connectedPortal.transform.TransformDirection(vlocal);
                }

                Invoke("ResetTrigger", 0.2f);
            }
        } else if (other.gameObject.layer == LayerMask.NameToLayer("Cargo")) {
            // Cargo follows the same transfer using its Unity Rigidbody velocity, with no clone,
            // no trail and no bridge flag change.
            if (!triggered) {               
                float z = other.transform.position.z;

                GameObject tempPortalParent = new GameObject("TempPortalParent");
                tempPortalParent.transform.position = transform.position;
                tempPortalParent.transform.rotation = transform.rotation;

                other.transform.parent = tempPortalParent.transform;
                Vector3 vlocal = transform.InverseTransformDirection(other.GetComponent<Rigidbody>().velocity);

                triggered = true;
                connectedPortal.triggered = true;

                DeactivateConnectedPortal();
                vlocal.y = -vlocal.y;
                tempPortalParent.transform.position = connectedPortal.transform.position;
                tempPortalParent.transform.rotation = connectedPortal.transform.rotation;
                tempPortalParent.transform.Rotate(Vector3.up, 180f, Space.Self);

                other.transform.position = new Vector3(other.transform.position.x, other.transform.position.y, z);

                other.transform.parent = null;
                DestroyImmediate(tempPortalParent);
                other.GetComponent<Rigidbody>().velocity = -connectedPortal.transform.TransformDirection(vlocal);

                Invoke("ResetTrigger", 0.2f);
            }
        }
    }

    /// <summary>
    /// Disables the connected portal's colliders named PortalEdge; ResetTrigger turns them back on.
    /// </summary>
    private void DeactivateConnectedPortal() {
        BoxCollider[] cs = connectedPortal.transform.GetComponentsInChildren<BoxCollider>();
        foreach (BoxCollider c in cs) {
            if (c.name == "PortalEdge") {
                c.enabled = false;
            }
        }
    }

    private void ResetTrigger() {
        triggered = false;
        connectedPortal.triggered = false;
        BoxCollider[] cs = connectedPortal.transform.GetComponentsInChildren<BoxCollider>();
        foreach (BoxCollider c in cs) {
            if (c.name == "PortalEdge") {
                c.enabled = true;
            }
        }
    }

    /// <summary>
    /// A negative time empties the trail; after 0.1 s it returns to 1 s, unless the trail has been
    /// destroyed by then.
    /// </summary>
    IEnumerable DisableTrail(TrailRenderer trail) {
        trail.time = -1;
        yield return new WaitForSeconds(0.1f);
        if (trail != null) {
            trail.time = 1;
        }
    }

    /// <summary>
    /// After the delay the clone is removed, but its trail is detached and kept ten times as long:
    /// for example 0.2 s, then 2 s.
    /// </summary>
    IEnumerable DestroyTeleportClone(GameObject clone, float time) {
        yield return new WaitForSeconds(time);
        TrailRenderer trail = clone.GetComponentInChildren<TrailRenderer>();
        trail.transform.parent = null;
        DestroyImmediate(clone);
        yield return new WaitForSeconds(time * 10);
        DestroyImmediate(trail.gameObject);
    }
}
