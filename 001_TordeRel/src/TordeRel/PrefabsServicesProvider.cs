/*
 * Top-down provider that spawns a configured set of prefabs under itself and then serves
 * components from them. On awake, after the base AwakeEx, it waits in list order for each listed
 * service to sync, then starts its own synchronization. Sync walks providerItems in order. It
 * skips null entries, prefabs excluded on the current platform, and prefabs whose instance name
 * already names an object in the scene. Each remaining prefab is instantiated as a child and
 * activated, and its syncing components are waited on if the item asks for it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TordeRel.Coroutines.CustomCoroutines;
using UnityEngine;

namespace TordeRel
{
    /// <summary>
    /// PrefabsServiceProvider that enables instantiation of a Prefab in Sync with other Services inside scene paralel to
    /// other Gameplay Logic
    /// </summary>
    public class PrefabsServicesProvider : ATopDownServicesProvider
    {
        /// <summary>
        /// If true, will print debug messages to Debug.Log
        /// </summary>
        public bool LogDebug;

        /// <summary>
        /// Original field to store all serviceProviders, to allow backwards compatible updating
        /// </summary>
        [SerializeField, HideInInspector]
        public GameObject[] prefabs;
        /// <summary>
        /// Filled by Sync at the same index as providerItems; entries stay null for skipped items
        /// and for prefabs already present in the scene.
        /// </summary>
        private Component[] instances;

        /// <summary>
        /// continuum of <see cref="prefabs"/> and platforms saved in a central Item
        /// </summary>
        [SerializeField, HideInInspector]
        public PrefabsServicesProviderItem[] providerItems = new PrefabsServicesProviderItem[0];
        /// <summary>
        /// Services waited on, one after another, before this provider starts its own
        /// synchronization.
        /// </summary>
        [SerializeField]
        private List<SyncInitializationBehaviour> servicesToWaitFor = new List<SyncInitializationBehaviour>();

        protected override IEnumerable AwakeEx()
        {
            // A non-empty legacy prefabs array means serialized data in the older layout; the
            // added updater converts it into providerItems and removes itself.
            if (prefabs != null && prefabs.Length > 0)
            {
                Debug.Log("Using old Version of \"PrefabsServicesProvider\"! Updating it temporarily! Fix it in Editor with the \"FIX IT!\" Button on the Component!", this);
                gameObject.AddComponent<PrefabsServicesProviderUpdater>();
            }
            yield return base.AwakeEx();

            yield return WaitForOtherServices();
            // Starts with SyncMode.Auto on this behaviour; if the behaviour is not yet
            // initialized, the start is deferred until it is.
            StartSyncronization();
        }

        IEnumerable WaitForOtherServices()
        {
            for (int i = 0; i < servicesToWaitFor.Count; i++)
                yield return InitializationBehaviour.WaitForServiceSync(servicesToWaitFor[i]);
        }

        protected override IEnumerable Sync(SyncMode mode)
        {
            // Reallocated on every sync, so the results of an earlier sync are dropped.
            instances = new Transform[providerItems.Length];
            using (Initializer.Lock())
            {
                for (int i = 0; i < providerItems.Length; ++i)
                {
                    var prefab = providerItems[i];
                    if (prefab == null)
                    {
                        Debug.LogWarning("Prefab = null in PrefabServiceProvide " + name, this);
                        continue;
                    }
                    // A prefab without a PrefabsServicesProviderPlatform component is spawned on
                    // every platform.
                    if (prefab.Platform != null && !prefab.Platform.value.isEnabledOnPlatform())
                        continue;
                    if (instances[i] == null)
                    {
                        if (prefab.prefab == null)
                        {
                            Debug.LogWarning("Null value in PrefabServiceProvide " + name, this);
                            continue;
                        }
                        // An object already in the scene under the prefab's instance name counts
                        // as present: nothing is spawned and its slot in instances stays null.
                        var instanceName = GameObjectHelper.GetInstanceName(prefab.prefab);
                        var sceneInstance = GameObject.Find(instanceName);
                        if (sceneInstance == null)
                        {
                            if (LogDebug)
                            {
                                Debug.Log(">> Instantiating " + prefab.prefab.name);
                            }

                            // Spawned under this transform, so this provider's top-down search
                            // reaches the new components.
                            sceneInstance = GameObjectHelper.Instantiate(prefab.prefab, transform, null, null, null, null, ActivationType.AlwaysActivate);
                            instances[i] = sceneInstance.transform;
                            sceneInstance.SetActive(true);

                            // With WAIT, each SyncInitializationBehaviour in the new instance is
                            // waited on until it reports Done or Error, before the next item is
                            // handled. DONTWAIT and NONSYNCABLE continue immediately.
                            if (prefab.waitForSync == PrefabsServicesProviderItem.WaitForSyncState.WAIT)
                            {
                                var syncComponents = sceneInstance.GetComponentsInChildren<SyncInitializationBehaviour>();
                                for (int sc = 0; sc < syncComponents.Length; sc++)
                                    while (syncComponents[sc].SyncState != SyncState.Done && syncComponents[sc].SyncState != SyncState.Error)
                                        yield return InitializationBehaviour.WaitForServiceSync(syncComponents[sc]);
                            }
                        }
                    }
                }
            }

            if (LogDebug)
            {
                Debug.Log(gameObject + " finished initialization!");
            }
        }

        IEnumerable<Component> GetSearchRoots()
        {
            return instances;
        }
    }

    [System.Serializable]
    public class PrefabsServicesProviderItem
    {
        public enum WaitForSyncState
        {
            /// <summary>
            /// for GameObjects without Component deriving from SyncInitialization
            /// </summary>
            NONSYNCABLE,
            /// <summary>
            /// Wait until current Service is synchronised
            /// </summary>
            WAIT,
            /// <summary>
            /// LoadingScreen does not wait until current Service is done with sync.
            /// </summary>
            DONTWAIT,
        }

        public PrefabsServicesProviderItem() {}
        public PrefabsServicesProviderItem(GameObject prefab)
        {
            this.prefab = prefab;
        }

        /// <summary>
        /// Defaults to NONSYNCABLE, the first enum value, so new items do not wait.
        /// </summary>
        public WaitForSyncState waitForSync;
        public GameObject prefab;
        [SerializeField, HideInInspector]
        PrefabsServicesProviderPlatform _platform;

        /// <summary>
        /// Pairs three runtime platforms with short labels.
        /// </summary>
        public static List<PrefabsServicesProviderRuntimePlatformShorts> customPlatformShorts = new List<PrefabsServicesProviderRuntimePlatformShorts>()
        {
            new PrefabsServicesProviderRuntimePlatformShorts(RuntimePlatform.WindowsEditor, "ED"),
            new PrefabsServicesProviderRuntimePlatformShorts(RuntimePlatform.IPhonePlayer, "iOS"),
            new PrefabsServicesProviderRuntimePlatformShorts(RuntimePlatform.XboxOne, "XB1")
        };

        /// <summary>
        /// Looks up the platform component on the prefab and caches it in the serialized _platform
        /// field. Returns null when there is no prefab, and keeps looking it up as long as the
        /// prefab has none.
        /// </summary>
        public PrefabsServicesProviderPlatform Platform
        {
            get
            {
                if (prefab == null)
                    return null;

                if (_platform == null)
                {
                    _platform = prefab.GetComponent<PrefabsServicesProviderPlatform>();
                }
                return _platform;
            }
        }
    }

    public class PrefabsServicesProviderRuntimePlatformShorts
    {
        public string shortName = string.Empty;
        public RuntimePlatform platform;

        public PrefabsServicesProviderRuntimePlatformShorts(RuntimePlatform platform, string shortName)
        {
            this.platform = platform;
            this.shortName = shortName;
        }
    }
}
