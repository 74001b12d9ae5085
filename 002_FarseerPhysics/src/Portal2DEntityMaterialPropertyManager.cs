/*
 * Gives name-keyed access to a list of MaterialContainers and forwards their mode changes as
 * onUsedMaterialChanged(name, mode). The dictionary is built once, in AwakeEx or by whichever
 * public method runs first, so lookups work before AwakeEx. The Get and Has methods log and return
 * null or false for unknown names. The Request methods and GetUsedMaterialSet index the dictionary
 * directly and throw KeyNotFoundException instead. Destroying the manager destroys each
 * container's instance and unsubscribes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TordeRel;

public class Portal2DEntityMaterialPropertyManager : InitializationBehaviour
{
    public List<MaterialContainer> materials = new List<MaterialContainer>();

    private Dictionary<string, MaterialContainer> mapping;

    private bool initialized;

    public event Action<string, MaterialContainer.UsedMaterial> onUsedMaterialChanged;

    protected override IEnumerable AwakeEx()
    {
        yield return base.AwakeEx();
        Initialize();
    }

    private void Initialize()
    {
        if (initialized)
            return;
        
        initialized = true;
        mapping = new Dictionary<string, MaterialContainer>(materials.Count);
        for (int i = 0; i < materials.Count; i++)
        {
            MaterialContainer container = materials[i];
            // Names must be unique: Dictionary.Add throws on a duplicate.
            this.mapping.Add(container.name, container);
            container.usedMaterialChanged += Mat_usedMaterialChanged;
        }
    }

    protected override void OnDestroyEx()
    {
        base.OnDestroyEx();
        for (int i = 0; i < materials.Count; i++)
        {
            MaterialContainer m = materials[i];
            m.DestroyInstance();
            m.usedMaterialChanged -= Mat_usedMaterialChanged;
        }
    }

    private void Mat_usedMaterialChanged(MaterialContainer obj)
    {
        if (onUsedMaterialChanged != null)
        {
            // Sends the container's name with the mode it has just switched to.
            onUsedMaterialChanged(obj.name, obj.usedMaterial);
        }
    }

    public Material GetSharedMaterial(string name)
    {
        Initialize();
        MaterialContainer m;
        if (mapping.TryGetValue(name, out m))
        {
            return m.sharedMaterial;
        }

        Debug.LogError("Material mapping not found: " + name, this);
        return null;
    }

    public bool HasMaterialInstance(string name)
    {
        Initialize();
        MaterialContainer m;
        if (mapping.TryGetValue(name, out m))
        {
            // Does not create the clone, unlike GetMaterialInstance, which creates it on first
            // call.
            return m.hasMaterialInstance;
        }
        return false;
    }

    public Material GetMaterialInstance(string name)
    {
        Initialize();
        MaterialContainer m;
        if (mapping.TryGetValue(name, out m))
        {
            return m.materialInstance;
        }

        Debug.LogError("Material mapping not found: " + name, this);
        return null;
    }

    public void RequestMaterialInstanceSet(string name, MonoBehaviour requestor)
    {
        Initialize();
        MaterialContainer m = mapping[name];
        // onUsedMaterialChanged is raised only if this request actually changes the mode.
        m.RequestMaterialInstanceSet(requestor);
    }

    public void RequestSharedMaterialSet(string name, MonoBehaviour requestor)
    {
        Initialize();
        MaterialContainer m = mapping[name];
        m.RequestSharedMaterialSet(requestor);
    }

    public MaterialContainer.UsedMaterial GetUsedMaterialSet(string name)
    {
        Initialize();
        MaterialContainer m = mapping[name];
        return m.usedMaterial;
    }
}
