using System.Collections.Generic;
using UnityEngine;

// Hands out copies of prefabs and takes them back: a pooled copy that is destroyed is deactivated and
// kept for the next Instantiate of the same prefab instead of being deleted.
public static class ObjectPoolController
{
	private class PooledInstance
	{
		public int prefabID;
		public int usageCount;
		public bool inPool;
	}

	private static readonly Dictionary<int, List<GameObject>> _pools = new Dictionary<int, List<GameObject>>();
	private static readonly Dictionary<int, PooledInstance> _instances = new Dictionary<int, PooledInstance>();

	// Makes sure the pool of the prefab holds a dormant copy. The copy is made while the prefab is
	// inactive, so it does not start up before it is handed out.
	public static void Preload(GameObject prefab)
	{
		List<GameObject> pool = GetPool(prefab.GetInstanceID());
		pool.RemoveAll(obj => obj == null);
		if (pool.Count > 0)
		{
			return;
		}
		bool wasActive = prefab.activeSelf;
		prefab.SetActive(false);
		GameObject copy = Object.Instantiate(prefab);
		prefab.SetActive(wasActive);
		_instances[copy.GetInstanceID()] = new PooledInstance { prefabID = prefab.GetInstanceID(), inPool = true };
		pool.Add(copy);
	}

	// Takes a copy from the pool of the prefab, or makes a new one. A reused copy gets the prefab's
	// active state back; it is not awakened or started again.
	public static GameObject Instantiate(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent = null)
	{
		List<GameObject> pool = GetPool(prefab.GetInstanceID());
		while (pool.Count > 0)
		{
			GameObject obj = pool[pool.Count - 1];
			pool.RemoveAt(pool.Count - 1);
			if (obj == null)
			{
				_instances.Remove(obj.GetInstanceID());
				continue;
			}
			_instances[obj.GetInstanceID()].inPool = false;
			obj.transform.SetParent(parent, false);
			obj.transform.position = position;
			obj.transform.rotation = rotation;
			obj.SetActive(prefab.activeSelf);
			return obj;
		}
		GameObject copy = Object.Instantiate(prefab, position, rotation, parent);
		_instances[copy.GetInstanceID()] = new PooledInstance { prefabID = prefab.GetInstanceID() };
		return copy;
	}

	public static void Destroy(GameObject obj)
	{
		if (!ReturnToPool(obj))
		{
			Object.Destroy(obj);
		}
	}

	public static void DestroyImmediate(GameObject obj)
	{
		if (!ReturnToPool(obj))
		{
			Object.DestroyImmediate(obj);
		}
	}

	// Counts how often a pooled object went back to its pool; 0 for objects that are not pooled.
	internal static int GetUsageCount(GameObject obj)
	{
		PooledInstance instance;
		return _instances.TryGetValue(obj.GetInstanceID(), out instance) ? instance.usageCount : 0;
	}

	private static bool ReturnToPool(GameObject obj)
	{
		PooledInstance instance;
		if (obj == null || !_instances.TryGetValue(obj.GetInstanceID(), out instance))
		{
			return false;
		}
		if (instance.inPool)
		{
			return true;
		}
		instance.inPool = true;
		instance.usageCount++;
		obj.SetActive(false);
		obj.transform.SetParent(null, false);
		GetPool(instance.prefabID).Add(obj);
		return true;
	}

	private static List<GameObject> GetPool(int prefabID)
	{
		List<GameObject> pool;
		if (!_pools.TryGetValue(prefabID, out pool))
		{
			pool = new List<GameObject>();
			_pools[prefabID] = pool;
		}
		return pool;
	}
}
