using UnityEngine;

public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	// Finds the live instance, or creates a GameObject holding one.
	public static T Instance
	{
		get { return UnitySingleton<T>.GetSingleton(true, true); }
	}

	// Returns the registered instance, or null; never creates one.
	public static T DoesInstanceExist()
	{
		return UnitySingleton<T>.GetSingleton(false, false, false);
	}

	protected virtual void Awake()
	{
		UnitySingleton<T>.Register(this as T);
	}

	protected virtual void OnDestroy()
	{
		UnitySingleton<T>.Unregister(this as T);
	}
}
