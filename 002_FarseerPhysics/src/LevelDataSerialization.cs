/*
 * Rebuilds a level's object hierarchy at runtime from serialized level data, loading each prefab
 * asynchronously from an asset bundle. After AwakeEx resolves the services, the loading manager
 * runs Sync, which loads the full level data and checks its hash. A level whose hash is not Ok
 * reloads a scene instead. Otherwise the theme variant bundle is loaded and every serialized
 * prefab is loaded, placed under grouping objects taken from its path, given its reflected field
 * and property values, and searched for child prefabs. loadingObjects tracks pending loads, and
 * when it holds no non-null entry the deferred OnLevelDeserialized listeners run once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TordeRel;
using UnityEngine;

[ExecuteInEditMode]
public class LevelDataSerialization : LoadingManagerSyncIniBehaviour
{
    /// <summary>
    /// Used to find the previous root on reload and to name the new root.
    /// </summary>
    public const string levelObjectsRootName = "LevelObjectsRoot";
    public const string prefabBundleName = "prefabsbundle";

    public GameObject levelObjectsRoot;
    private AssetBundleLoader loader;

    public IBinding<LevelTargetInfo> selectedLevelBinding;

    /// <summary>
    /// Not resolved in AwakeEx, so it has to be assigned before Sync runs.
    /// </summary>
    public LevelHashes levelHashes;

    /// <summary>
    /// Collects OnLevelDeserialized handlers during instantiation; it is invoked once after every
    /// load finishes and then cleared.
    /// </summary>
    public static event Action OnAllDeserializationComplete;

    /// <summary>
    /// Holds serialized prefabs whose load has started but whose callback has not yet run.
    /// </summary>
    public List<SerializedLevelPrefab> loadingObjects = new List<SerializedLevelPrefab>();

    protected override IEnumerable AwakeEx()
    {
        // Services are resolved before base.AwakeEx, which registers with the loading manager and
        // can start Sync.
        yield return WaitAll(
            GetService(ref loader),
            GetService(ref selectedLevelBinding));
        yield return WaitAll(base.AwakeEx());
    }

    IEnumerable BuildLevelFromLeveldata()
    {
        bool loaded = false;
        // The callback only sets a flag, and the loop polls it once per frame; if the callback
        // never runs, the build waits forever.
        selectedLevelBinding.Data.LoadFullLevelData(false, () =>
        {
            loaded = true;
        });
        while (!loaded)
        {
            yield return null;
        }

        #region Hash-test
        LevelHashes.HashCheckResult res = levelHashes.CheckLevelHash(selectedLevelBinding.Data.name, selectedLevelBinding.Data.calculatedLevelHash);

        // Both NoMatch and NotDefined abort the build.
        if (res != LevelHashes.HashCheckResult.Ok)
        {
            Debug.LogError("Level hash does not match or is not defined!");
            SceneFader.instance.LoadScene("QuickLoadingScene", true);
            yield break;
        }
        #endregion

        Resources.UnloadUnusedAssets();

        yield return null;
        yield return LoadLevelObjectsFromAssetBundles();
    }

    public IEnumerable LoadLevelObjectsFromAssetBundles()
    {
        // The theme bundle finishes loading before any prefab load is started.
        yield return RefreshLoadedAssetBundles();

        // The lock stays held across every frame of the wait and through the completion event.
        using (TordeRel.Initializer.Lock())
        {
            StartLoadingObjects(selectedLevelBinding.Data.sLevelData, loader);

            // Entries are added synchronously before this check, so an empty level finishes at
            // once. A load whose callback never fires keeps this loop waiting.
            while (loadingObjects.Exists(x => !(x == null)))
            {
                yield return null;
            }
            if (OnAllDeserializationComplete != null)
            {
                OnAllDeserializationComplete();
                // Cleared so that handlers from this build are not called again by the next build.
                OnAllDeserializationComplete = null;
            }
        }
    }

    IEnumerable RefreshLoadedAssetBundles()
    {
        yield return loader.LoadVariantBundle("themesbundle." + selectedLevelBinding.Data.sLevelData.levelThemeVariant);
    }

    protected override void OnDestroyEx()
    {
        base.OnDestroyEx();
    }

    void StartLoadingObjects(SerializedLevelData levelData, AssetBundleLoader loader)
    {
        //Destroy level-object if level is reload
        levelObjectsRoot = GameObject.Find(levelObjectsRootName);
        // Destroyed immediately so the old hierarchy is gone before a new root with the same name
        // is created.
        if (levelObjectsRoot != null) DestroyImmediate(levelObjectsRoot);

        levelObjectsRoot = new GameObject(levelObjectsRootName);
        levelObjectsRoot.transform.position = new Vector3(0f, 0f, 3f);
        
        using (TordeRel.Initializer.Lock())
        {
            LoadLevelPrefabsRec(levelData.levelObjects, levelObjectsRoot.transform, loader);
        }
    }

    void LoadLevelPrefabsRec(List<SerializedLevelPrefab> prefs, Transform parent, AssetBundleLoader loader)
    {
        for (int i = 0; i < prefs.Count; i++)
        {
            // Added before the load starts, so a callback that runs at once still finds the entry
            // to remove.
            loadingObjects.Add(prefs[i]);
            LoadGameObject(prefs[i], (go, slp) =>
            {
                // A failed load still reaches OnLevelPrefabLoaded with a null object and an empty
                // name, so its entry is removed and the wait can end.
                OnLevelPrefabLoaded(go, new InstantiatedPrefab(go == null ? string.Empty : go.name, slp), parent, loader);
            }, loader);
        }
    }

    void OnLevelPrefabLoaded(GameObject go, InstantiatedPrefab pref, Transform parent, AssetBundleLoader loader)
    {
        if (go != null)
        {
            InstantiateLevelObject(go, pref, parent, loader);
        }

        loadingObjects.Remove(pref.slp);
    }

    public void LoadGameObject(SerializedLevelPrefab slp, Action<GameObject, SerializedLevelPrefab> OnLoaded, AssetBundleLoader loader)
    {
        // Only the segment after the last slash names the asset, so "Walls/Tiles/Brick" loads
        // "Brick". With no slash, LastIndexOf gives -1 and the whole name is used.
        StartCoroutine(loader.LoadGameObjectFromAssetBundle(prefabBundleName, slp.prefabName.Substring(slp.prefabName.LastIndexOf("/") + 1), go =>
        {
            if(OnLoaded != null) OnLoaded(go, slp);
        }));
    }

    public void InstantiateLevelObject(GameObject tmp, InstantiatedPrefab pref, Transform parent, AssetBundleLoader loader)
    {
        GameObject go = TordeRel.GameObjectHelper.Instantiate(tmp, parent, pref.slp.position, Quaternion.Euler(pref.slp.rotation), pref.slp.scale);

        // The folder part of the name becomes nested grouping objects, and existing children with
        // those names are reused. For example, "Walls/Tiles/Brick" ends under parent/Walls/Tiles.
        if (pref.slp.prefabName.Contains("/"))
        {
            string[] split = pref.slp.prefabName.Substring(0, pref.slp.prefabName.LastIndexOf("/")).Split('/');

            for (int i = 0; i < split.Length; i++)
            {
                Transform tr = parent.Find(split[i]);

                if (tr == null)
                {
                    GameObject obj = new GameObject(split[i]);
                    obj.transform.SetParent(parent, false);
                    tr = obj.transform;
                }

                parent = tr;
            }
        }

        // Passing false keeps the local transform values from instantiation, so they now apply
        // relative to the grouping object.
        go.transform.SetParent(parent, false);
        pref.instance = go;

        // Gathered before the child prefabs are requested, so each prefab notifies only its own
        // hierarchy; child prefabs gather their own listeners.
        ILevelDeserializationListener[] comps = go.GetComponentsInChildren<ILevelDeserializationListener>(true);

        //Deserialize Component-Values
        DeSerializeComponentValues(go, pref, loader);
        LoadLevelPrefabsRec(pref.slp.childPrefabs, go.transform, loader);

        for (int i = 0; i < comps.Length; i++)
        {
            // OnObjectDeserialized runs after this prefab's values are applied, while
            // OnLevelDeserialized waits until the whole level has loaded.
            comps[i].OnObjectDeserialized();
            OnAllDeserializationComplete += comps[i].OnLevelDeserialized;
        }
    }

    void DeSerializeComponentValues(GameObject go, InstantiatedPrefab pref, AssetBundleLoader loader, GameObject root = null)
    {
        if (root == null) root = go;

        // Null component entries are skipped, as are types without SerializeWithLevelAttribute
        // (which may be inherited).
        IEnumerable<Component> cmps = go.GetComponentsInChildren<Component>(true).Where(cmp => cmp != null && cmp.GetType().IsDefined(typeof(SerializeWithLevelAttribute), true));
        foreach (Component cmp in cmps)
        {
            // The lookup key is the path from root, then the full type name, then the value of
            // optPostFix if that field exists. For example, a Door on child "Hinge" of root gives
            // "/Hinge/Door". The first matching entry wins.
            SerializedLevelPrefabComponent slpComp = pref.slp.prefabComponentsWithSerializedSettings.Find(x => x.internalComponentPath.Equals(
                getPrefabComponentPath(cmp.gameObject, root) + cmp.GetType().ToString() + (cmp.GetType().GetField("optPostFix") != null ? cmp.GetType().GetField("optPostFix").GetValue(cmp) : string.Empty)));

            if (slpComp == null) continue;

            // Fields of any visibility are included, but private fields declared in base classes
            // are not returned.
            List<FieldInfo> cmpFields = cmp.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Where(field => field.IsDefined(typeof(SerializeFieldWithLevelAttribute), false)).ToList();
            List<PropertyInfo> cmpProps = cmp.GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Where(prop => prop.IsDefined(typeof(SerializeFieldWithLevelAttribute), false)).ToList();

            foreach (FieldInfo cmpField in cmpFields)
            {
                SerializeFieldWithLevelAttribute finfoAttr = Attribute.GetCustomAttribute(cmpField, typeof(SerializeFieldWithLevelAttribute)) as SerializeFieldWithLevelAttribute;

                if (finfoAttr.editorData) continue;

                SerializedLevelPrefabComponentSetting setting = slpComp.serializedComponentSettings.Find(x => x.internalFieldID == finfoAttr.internalID);
                if (setting == null)
                {
                    Debug.LogWarning("Field \"" + cmpField.Name + "\" of Component \"" + cmp + "\" is marked as \"SerializeFieldWithLevelAttribute\" but no data was found in level-file! Field will have default Value!", cmp);
                    continue;
                }

                // Each value is decoded from its own stored data as the member's declared type,
                // with the component passed along.
                UnitySerializer serializer = new UnitySerializer(setting.fieldData);
                cmpField.SetValue(cmp, serializer.Deserialize(cmpField.FieldType, cmp));
            }

            foreach (PropertyInfo cmpProp in cmpProps)
            {
                SerializeFieldWithLevelAttribute finfoAttr = Attribute.GetCustomAttribute(cmpProp, typeof(SerializeFieldWithLevelAttribute)) as SerializeFieldWithLevelAttribute;
                SerializedLevelPrefabComponentSetting setting = slpComp.serializedComponentSettings.Find(x => x.internalFieldID == finfoAttr.internalID);

                if (finfoAttr.editorData) continue;

                if (setting == null)
                {
                    Debug.LogWarning("Property \"" + cmpProp.Name + "\" of Component \"" + cmp + "\" is marked as \"SerializeFieldWithLevelAttribute\" but no data was found in level-file! Property wont be set!", cmp);
                    continue;
                }

                UnitySerializer serializer = new UnitySerializer(setting.fieldData);
                cmpProp.SetValue(cmp, serializer.Deserialize(cmpProp.PropertyType, cmp), null);
            }
        }
    }

    /// <summary>
    /// cur must be root or one of its descendants. The path is built from the top down and ends
    /// with "/".
    /// </summary>
    public static string getPrefabComponentPath(GameObject cur, GameObject root)
    {
        return root == cur ? "/" : getPrefabComponentPath(cur.transform.parent.gameObject, root) + cur.name + "/";
    }

    /// <summary>
    /// The mode is ignored. After one frame, the build runs as a nested coroutine.
    /// </summary>
    protected override IEnumerable Sync(TordeRel.Coroutines.CustomCoroutines.SyncMode mode)
    {
        yield return null;
        yield return StartCoroutine(BuildLevelFromLeveldata());
    }
}

/// <summary>
/// Pairs a serialized prefab entry with its spawned object, which is set only after reparenting.
/// </summary>
public class InstantiatedPrefab
{
    public GameObject instance;
    public string prefabName;
    public SerializedLevelPrefab slp;
    public SerializedLevelPrefab editorSlp;

    public InstantiatedPrefab(string prefabName, SerializedLevelPrefab slp = null, SerializedLevelPrefab editorSlp = null)
    {
        this.prefabName = prefabName;
        this.slp = slp;
        this.editorSlp = editorSlp;
    }
}
