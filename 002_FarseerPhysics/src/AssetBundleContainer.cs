/*
 * Loads one asset bundle from the streaming-assets folder during sync initialization, then loads
 * GameObjects from it on request. The bundle can be loaded synchronously or asynchronously, and
 * loaded objects can be cached by name. Unload, called explicitly or on destroy, frees the bundle
 * and removes this container from the loader's list.
 */
using System.Collections;
using System.Collections.Generic;
using TordeRel;
using CustomCoroutines = TordeRel.Coroutines.CustomCoroutines;
using UnityEngine;

public class AssetBundleContainer : SyncInitializationBehaviour
{
	public string bundleName;

	public AssetBundle bundle;

	public bool allowCache;

	public bool loadAsync;

	public bool showDebugLog;

	public bool allowCachingObjects;

	/// <summary>
	/// Maps an object name to its loaded object; a null value means a load for that name is still
	/// running.
	/// </summary>
	private Dictionary<string, GameObject> cache = new Dictionary<string, GameObject>();

	protected override void OnDestroyEx()
	{
		base.OnDestroyEx();
		Unload();
	}

	protected override IEnumerable Sync(CustomCoroutines.SyncMode mode)
	{
		if (showDebugLog)
		{
			UnityEngine.Debug.Log("--Started Loading Asset-Bundle: " + bundleName);
		}
		// Waits for the file load to finish so the null check below sees its result; a failed load
		// logs an error and destroys this component.
		yield return StartCoroutine(LoadBundleFile(bundleName));
		if (bundle == null)
		{
			UnityEngine.Debug.LogError("--Error:Loading Bundle " + bundleName + " failed!");
			UnityEngine.Object.Destroy(this);
		}
		else if (showDebugLog)
		{
			UnityEngine.Debug.Log("--Loading Asset-Bundle " + bundleName + " done!");
		}
	}

	public IEnumerable LoadObjectFromBundle(string objectName, System.Action<GameObject> onLoadComplete)
	{
		GameObject loadedObject = null;
		// A second request for a name already in the cache waits here, one frame at a time, until
		// the first request stores its object.
		if (allowCachingObjects && cache.ContainsKey(objectName))
		{
			while (cache[objectName] == null)
			{
				yield return null;
			}
			loadedObject = cache[objectName];
		}
		else
		{
			if (allowCachingObjects)
			{
				// A null placeholder is stored first so that concurrent requests for the same name
				// wait instead of starting a second load.
				cache.Add(objectName, null);
			}
			if (loadAsync)
			{
				AssetBundleRequest request = bundle.LoadAssetAsync<GameObject>(objectName);
				yield return request;
				loadedObject = (GameObject)request.asset;
			}
			else
			{
				loadedObject = bundle.LoadAsset<GameObject>(objectName);
			}
			if (allowCachingObjects)
			{
				cache[objectName] = loadedObject;
			}
		}
		// A missing object is logged and the callback is not called, so callers get no notice of
		// failure.
		if (loadedObject == null)
		{
			UnityEngine.Debug.LogError("Object not found in AssetBundle: " + objectName);
		}
		else if (onLoadComplete != null)
		{
			onLoadComplete(loadedObject);
		}
	}

	private IEnumerable LoadBundleFile(string bundleName)
	{
		try
		{
			if (loadAsync)
			{
				// The path is built by joining the three strings with nothing added between them,
				// so the loader's path string must carry its own separators.
				AssetBundleCreateRequest bundleLoadRequest = AssetBundle.LoadFromFileAsync(Application.streamingAssetsPath + AssetBundleLoader.assetBundlesPath + bundleName);
				yield return bundleLoadRequest;
				bundle = bundleLoadRequest.assetBundle;
			}
			else
			{
				bundle = AssetBundle.LoadFromFile(Application.streamingAssetsPath + AssetBundleLoader.assetBundlesPath + bundleName);
			}
		}
		finally
		{
		}
	}

	public void Unload()
	{
		if (bundle != null)
		{
			// Passing true also destroys every object already loaded from this bundle.
			bundle.Unload(unloadAllLoadedObjects: true);
		}
		AssetBundleLoader.bundles.Remove(this);
		UnityEngine.Object.Destroy(this);
	}
}
