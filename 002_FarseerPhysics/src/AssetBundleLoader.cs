/*
 * Loads asset bundles by name, keeping one AssetBundleContainer component per name in a static
 * list shared by all loaders, and loads game objects from a bundle once its container has
 * synchronized. When this behaviour syncs, it preloads the names in persistentBundles. Names with
 * a dot are treated as variants: loading one unloads any other loaded variant of the same base
 * bundle. Sync ends once every listed container reaches Done or Error.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using TordeRel;
using TordeRel.Coroutines;
using System;
using SyncMode = TordeRel.Coroutines.CustomCoroutines.SyncMode;
using SyncState = TordeRel.Coroutines.CustomCoroutines.SyncState;

public class AssetBundleLoader : SyncInitializationBehaviour {

	public bool loadAsync;

	[HideInInspector]
	public bool allowCache;

	public static string assetBundlesPath = "/Project/AssetBundles/";

	public static List<AssetBundleContainer> bundles = new List<AssetBundleContainer>();

	public List<string> persistentBundles = new List<string>();

	public bool showDebugLog = true;

	public bool allowCachingObjects = true;

	protected override System.Collections.IEnumerable AwakeEx() {
		yield return base.AwakeEx();
		
		StartSyncronization(SyncMode.Auto, null);
	}

	public System.Collections.IEnumerable LoadVariantBundle(string bundleName, Action OnComplete = null) {
		// The last two characters are left out of the dot check, so "ui.hd" counts as a variant
		// while "ui.x" does not.
		if(!bundleName.Substring(0, bundleName.Length - 2).Contains(".")) {
			if(showDebugLog)
				Debug.Log("No bundle variant found in " + bundleName);
			yield break;
		}

		// For "ui.hd", bundle is "ui" and variant is "hd".
		string bundle = bundleName.Substring(0, bundleName.LastIndexOf('.'));
		string variant = bundleName.Substring(bundleName.LastIndexOf('.') + 1, bundleName.Length - (bundleName.LastIndexOf('.') + 1));

		if (showDebugLog)
			Debug.Log("Loading Bundle-Variant " + bundleName);

		// Matches any loaded container with the same base name, whatever its variant, for example
		// "ui.sd" when "ui.hd" is requested.
		AssetBundleContainer currentlyLoadedVariantOfBundle = bundles.FirstOrDefault(x => x.bundleName.Contains(".") && x.bundleName.Substring(0, x.bundleName.LastIndexOf('.')).Equals(bundle));

		if (currentlyLoadedVariantOfBundle != null) {
			if (!currentlyLoadedVariantOfBundle.bundleName.Substring(currentlyLoadedVariantOfBundle.bundleName.LastIndexOf('.') + 1, currentlyLoadedVariantOfBundle.bundleName.Length - (currentlyLoadedVariantOfBundle.bundleName.LastIndexOf('.') + 1)).Equals(variant)) {
				if (showDebugLog)
					Debug.Log("Unloading Bundle-Variant " + currentlyLoadedVariantOfBundle.bundleName);
				// The old variant is unloaded before the new one is loaded.
				currentlyLoadedVariantOfBundle.Unload();
			} else {
				if (showDebugLog)
					Debug.Log("Same Variant already loaded!");
				if (OnComplete != null)
					OnComplete();
				yield break;
			}
		}


		var container = LoadAssetBundle(bundleName);
		yield return WaitForServiceSync(container);

		if (OnComplete != null)
			OnComplete();
	}

	public void UnloadBundle(string bundleName) {
		var foundBundle = bundles.FirstOrDefault(x => x.bundleName.Equals(bundleName));

		if(foundBundle != null)
			foundBundle.Unload();
	}

	public void LoadGameObjectFromAssetBundleExtern(string bundleName, string objectName, System.Action<GameObject> onLoadComplete) {
		StartCoroutine(LoadGameObjectFromAssetBundle(bundleName, objectName, onLoadComplete));
	}

	public System.Collections.IEnumerable LoadGameObjectFromAssetBundle(string bundleName, string objectName, System.Action<GameObject> onLoadComplete) {
		var container = LoadAssetBundle(bundleName);
		yield return WaitForServiceSync(container);
	
		// This runs only after the container has synchronized, so the bundle is available before
		// the object is requested.
		yield return container.LoadObjectFromBundle(objectName, onLoadComplete);
	}

	private AssetBundleContainer LoadAssetBundle(string bundleName) {
		// Reuses a container with the exact same name, so a repeated request never adds a second
		// component.
		var foundContainer = bundles.FirstOrDefault(x => x.bundleName.Equals(bundleName));
		if (foundContainer == null)
		{
			// The container is configured and listed while the lock is held, and initialization
			// and auto sync start only after that.
			using (Initializer.Lock())
			{
				foundContainer = gameObject.AddComponent<AssetBundleContainer>();
				foundContainer.bundleName = bundleName;
				foundContainer.allowCache = allowCache;
				foundContainer.loadAsync = loadAsync;
				foundContainer.showDebugLog = showDebugLog;
				foundContainer.allowCachingObjects = allowCachingObjects;
				bundles.Add(foundContainer);
			}
			Initializer.StartInitialization(foundContainer, true);
			foundContainer.StartSyncronization(SyncMode.Auto, null);
		}

		return foundContainer;
	}

	protected override System.Collections.IEnumerable Sync(SyncMode mode) {
		for(int i = 0; i < persistentBundles.Count; ++i) {
			if(showDebugLog)
				Debug.Log("Preloading Bundle " + persistentBundles[i]);

			// Variant loads run as coroutines that are not awaited here; the wait loop below
			// covers them once their containers are listed.
			if(persistentBundles[i].Contains("."))
				StartCoroutine(LoadVariantBundle(persistentBundles[i]));
			else
				LoadAssetBundle(persistentBundles[i]);
		}

		// Waits on every container in the shared list, not only the persistent ones.
		while(bundles.Exists(x => x.SyncState != SyncState.Done && x.SyncState != SyncState.Error)) {
			yield return null;
		}
	}


}
