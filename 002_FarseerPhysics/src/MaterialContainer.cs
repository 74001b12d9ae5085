/*
 * Holds a serialized material and a lazily cloned copy of it, and tracks which of the two is in
 * use. Components call RequestMaterialInstanceSet to switch to Instance. Usage goes back to Shared
 * only once every requestor has released through RequestSharedMaterialSet or has been destroyed.
 * Each real switch raises usedMaterialChanged once. The clone is created on the first read of
 * materialInstance, whatever the mode, and is freed by DestroyInstance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MaterialContainer
{
    public enum UsedMaterial
    {
        Shared, Instance
    }

    public string name;
    public Material materialToSet;

    private Material _materialInstance;

    private UsedMaterial _usedMaterial;

    /// <summary>
    /// Requestors that currently want the instance; a component is added once, so a single release
    /// removes it.
    /// </summary>
    private List<MonoBehaviour> InstanceRequestors = new List<MonoBehaviour>(4);

    public Material materialInstance
    {
        get
        {
            // The clone is made on first read; hasMaterialInstance checks for it without creating
            // it.
            if (_materialInstance == null)
            {
                _materialInstance = GameObject.Instantiate(materialToSet);
            }
            return _materialInstance;
        }
        private set
        {
            if (_materialInstance == value)
                return;
            _materialInstance = value;
        }
    }

    public bool hasMaterialInstance
    {
        get
        {
            return _materialInstance != null;
        }
    }

    public Material sharedMaterial
    {
        get
        {
            return materialToSet;
        }
    }

    public UsedMaterial usedMaterial
    {
        get
        {
            return _usedMaterial;
        }
        private set
        {
            // The equality guard means listeners hear only real transitions, not repeated
            // requests.
            if (_usedMaterial == value)
                return;
            _usedMaterial = value;
            if (usedMaterialChanged != null)
            {
                usedMaterialChanged(this);
            }
        }
    }

    public event Action<MaterialContainer> usedMaterialChanged;

    public void RequestMaterialInstanceSet(MonoBehaviour requestor)
    {
        if (!InstanceRequestors.Contains(requestor))
        {
            InstanceRequestors.Add(requestor);
        }
        usedMaterial = UsedMaterial.Instance;
    }

    public void RequestSharedMaterialSet(MonoBehaviour requestor)
    {
        InstanceRequestors.Remove(requestor);

        //Clean Up old Instance References
        for (int i = 0; i < InstanceRequestors.Count; i++)
        {
            // A destroyed MonoBehaviour compares equal to null through Unity's operator, so
            // requestors destroyed without releasing are dropped; i-- keeps the index on the
            // element shifted into the removed slot.
            if (InstanceRequestors[i] == null)
            {
                InstanceRequestors.RemoveAt(i);
                i--;
            }
        }

        // For example, if A and B both requested and only A releases, the mode stays Instance.
        if (InstanceRequestors.Count == 0)
        {
            usedMaterial = UsedMaterial.Shared;
        }
    }

    public void DestroyInstance()
    {
        // Reads the backing field, because the property would create a clone only to destroy it.
        if (_materialInstance == null)
            return;

        UnityEngine.Object.Destroy(materialInstance);
    }
}
