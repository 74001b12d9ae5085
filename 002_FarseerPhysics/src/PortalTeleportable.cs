/*
 * Holds the prefab Portal instantiates as a lingering clone when teleporting this vehicle.
 */
using UnityEngine;

public class PortalTeleportable : MonoBehaviour {
    public GameObject clonePrefab;
}
