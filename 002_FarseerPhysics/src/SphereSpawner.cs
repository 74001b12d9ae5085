/*
 * Spawns the sphere prefab at every listed transform on each physics step count listed in
 * spawnsteps, grouped under the "spheres" name. That group is destroyed when the Farseer
 * simulation ends. The spawn callback comes from a PhysicsSynchronizer on this object, which is
 * added if missing.
 */
using UnityEngine;
using System.Collections.Generic;

public class SphereSpawner : MonoBehaviour
{
    public GameObject spherePrefab;

    public List<Transform> positions;
    public List<int> spawnsteps = new List<int>();

    private PhysicsSynchronizer physicsSynchronizer;

    void Awake()
    {
        physicsSynchronizer = GetComponent<PhysicsSynchronizer>();
        if (physicsSynchronizer == null)
            physicsSynchronizer = gameObject.AddComponent<PhysicsSynchronizer>();

        FarseerWorld.Instance.OnSimulationEnd += Instance_OnSimulationEnd;
        physicsSynchronizer.SpawnVehicles += OnSpawnStepped;
    }

    void OnDestroy()
    {
        // Unsubscribing from the world is skipped if it no longer exists.
        if (SingletonMonoBehaviour<FarseerWorld>.DoesInstanceExist())
            FarseerWorld.Instance.OnSimulationEnd -= Instance_OnSimulationEnd;

        if (physicsSynchronizer != null)
            physicsSynchronizer.SpawnVehicles -= OnSpawnStepped;
    }

    void Instance_OnSimulationEnd()
    {
        GlobalEntityInstantiator.DestroyObjectsImmediate("spheres");
    }

    public void OnSpawnStepped()
    {
        // The step count is read from the global PhysicsSynchronizer.instance, not the local one;
        // a step missing from spawnsteps spawns nothing.
        if (spawnsteps.Contains(PhysicsSynchronizer.instance.steps))
        {
            for (int i = 0; i < positions.Count; i++)
            {
                GlobalEntityInstantiator.InstantiateObject(spherePrefab, "spheres", positions[i].position, positions[i].rotation);
            }
        }
    }
}
