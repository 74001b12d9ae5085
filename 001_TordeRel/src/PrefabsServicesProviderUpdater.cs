/*
 * Moves a PrefabsServicesProvider on the same object from its legacy prefabs array to
 * providerItems, then removes itself. PrefabsServicesProvider adds it when that array is
 * non-empty, and [ExecuteInEditMode] lets it run in the editor too.
 */
using UnityEngine;
using TordeRel;

[ExecuteInEditMode]
public class PrefabsServicesProviderUpdater : MonoBehaviour {

	private PrefabsServicesProvider provider;

	void Awake () {
		Debug.Log("Updating PrefabsServicesProvider");
		provider = GetComponent<PrefabsServicesProvider>();
        if (provider.prefabs != null)
        {
            // When the item array already matches the prefab count, nothing is rebuilt and prefabs
            // stays set.
            if (provider.providerItems == null || provider.providerItems.Length != provider.prefabs.Length)
            {
                provider.providerItems = new PrefabsServicesProviderItem[provider.prefabs.Length];
                for (int i = 0; i < provider.prefabs.Length; i++)
                    provider.providerItems[i] = new PrefabsServicesProviderItem(provider.prefabs[i]);
                provider.prefabs = null;
            }
        }
        DestroyImmediate(this);
    }		
}
