/*
 * Caches one instance of T for each T. The instance is found in the scene, created on demand or
 * registered by itself, and it is cleared again when that same instance unregisters.
 */
using UnityEngine;

public static class UnitySingleton<T> where T : MonoBehaviour
{
	private static T _instance;

	public static T GetSingleton(bool throwErrorIfNotFound, bool autoCreate, bool searchInObjectHierarchy = true)
	{
		if (_instance == null && searchInObjectHierarchy)
		{
			_instance = Object.FindObjectOfType<T>();
		}
		// Abstract types are skipped because AddComponent cannot create them.
		if (_instance == null && autoCreate && !typeof(T).IsAbstract)
		{
			_instance = new GameObject(typeof(T).Name).AddComponent<T>();
		}
		if (_instance == null)
		{
			if (throwErrorIfNotFound)
			{
				// This only logs; null is still returned.
				Debug.LogError("No instance of singleton " + typeof(T).Name + " found.");
			}
			return null;
		}
		return _instance;
	}

	// The first live instance stays the singleton; a later one only takes over once it is gone.
	internal static void Register(T instance)
	{
		if (_instance == null)
		{
			_instance = instance;
		}
	}

	internal static void Unregister(T instance)
	{
		if (ReferenceEquals(_instance, instance))
		{
			_instance = null;
		}
	}
}
