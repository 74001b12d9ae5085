/*
 * Holds a per-prefab list of excluded runtime platforms: a prefab counts as enabled everywhere
 * except on platforms in that list, which PrefabsServicesProvider checks before spawning it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[ExecuteInEditMode]
public class PrefabsServicesProviderPlatform : MonoBehaviour {

	[HideInInspector]
	public PrefabsServicesProviderPlatformItem value = new PrefabsServicesProviderPlatformItem();

}

[Serializable]
public class PrefabsServicesProviderPlatformItem
{
    public List<RuntimePlatform> excludedPlatforms = new List<RuntimePlatform>();

    public bool isEnabledOnPlatform()
    {
        return !excludedPlatforms.Exists(x => x == Application.platform);
    }

    public void AddPlatform(RuntimePlatform pf)
    {
        // Duplicates are skipped, so for entries added here one RemovePlatform call re-enables the
        // platform.
        if (!excludedPlatforms.Exists(x => x == pf))
            excludedPlatforms.Add(pf);
    }

    public void RemovePlatform(RuntimePlatform pf)
    {
        excludedPlatforms.Remove(pf);
    }
}
