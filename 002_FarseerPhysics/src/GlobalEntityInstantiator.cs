using System.Collections.Generic;
using TordeRel;
using UnityEngine;

// Spawns the runtime objects of a level (links, joints, vehicles, spheres...) through the object
// pool, grouped by category so a whole category can be removed at once. Objects whose destruction
// must wait until the physics step is over are queued and removed by DeleteGameObjects, at the
// latest at the end of the frame.
public class GlobalEntityInstantiator : SingletonMonoBehaviour<GlobalEntityInstantiator>
{
    private static readonly Dictionary<string, List<GameObject>> categories = new Dictionary<string, List<GameObject>>();
    private static readonly List<GameObject> objectsToDelete = new List<GameObject>();

    // Without a position or rotation the prefab's own is used.
    public static GameObject InstantiateObject(GameObject prefab, string category, Vector3? position, Quaternion? rotation)
    {
        GameObject instance = ObjectPoolController.Instantiate(prefab, position ?? prefab.transform.position, rotation ?? prefab.transform.rotation);

        List<GameObject> objects;
        if (!categories.TryGetValue(category, out objects))
        {
            objects = new List<GameObject>();
            categories.Add(category, objects);
        }
        objects.RemoveAll(obj => obj == null);
        objects.Add(instance);
        return instance;
    }

    // A copy under the parent; position, rotation and scale are local to it.
    public static GameObject InstantiateObject(GameObject original, Transform parent, Vector3? position, Quaternion? rotation, Vector3? scale, string name)
    {
        return GameObjectHelper.Instantiate(original, parent, position, rotation, scale, name);
    }

    public static void DestroyOnEndOfFrame(GameObject gameObject)
    {
        if (!objectsToDelete.Contains(gameObject))
        {
            objectsToDelete.Add(gameObject);
        }
        // Reading Instance creates the instance whose LateUpdate removes the queued objects; without
        // one they go at once.
        if (Instance == null)
        {
            DeleteGameObjects();
        }
    }

    // Removes every object of the category now; pooled objects go back to their pool.
    public static void DestroyObjectsImmediate(string category)
    {
        List<GameObject> objects;
        if (!categories.TryGetValue(category, out objects))
        {
            return;
        }

        var toDestroy = objects.ToArray();
        objects.Clear();
        for (int i = 0; i < toDestroy.Length; i++)
        {
            objectsToDelete.Remove(toDestroy[i]);
            if (toDestroy[i] != null)
            {
                ObjectPoolController.DestroyImmediate(toDestroy[i]);
            }
        }
    }

    // Removes the objects queued by DestroyOnEndOfFrame now.
    public static void DeleteGameObjects()
    {
        while (objectsToDelete.Count > 0)
        {
            GameObject obj = objectsToDelete[objectsToDelete.Count - 1];
            objectsToDelete.RemoveAt(objectsToDelete.Count - 1);
            if (obj == null)
            {
                continue;
            }

            foreach (List<GameObject> objects in categories.Values)
            {
                objects.Remove(obj);
            }
            ObjectPoolController.DestroyImmediate(obj);
        }
    }

    private void LateUpdate()
    {
        DeleteGameObjects();
    }
}
