/*
 * Keeps a list of renderers on either the shared material or the per-entity instance for one
 * mapping name, as chosen by a manager on a parent. On enable it subscribes and applies the
 * current choice; on disable it unsubscribes and goes back to the shared material.
 */
using System.Collections.Generic;
using UnityEngine;

public class Portal2DEntityRendererBase : MonoBehaviour
{
    public string materialMapping = "main";
    public List<Renderer> renderers;

    private Portal2DEntityMaterialPropertyManager materialManager;

    private void OnEnable()
    {
        if (materialManager == null)
        {
            materialManager = GetComponentInParent<Portal2DEntityMaterialPropertyManager>();
        }

        materialManager.onUsedMaterialChanged += MaterialManager_usedMaterialChanged;
        MaterialManager_usedMaterialChanged(materialMapping, materialManager.GetUsedMaterialSet(materialMapping));
    }

    private void OnDisable()
    {
        materialManager.onUsedMaterialChanged -= MaterialManager_usedMaterialChanged;

        SetMaterial(materialManager.GetSharedMaterial(materialMapping));
    }

    private void MaterialManager_usedMaterialChanged(string materialName, MaterialContainer.UsedMaterial arg2)
    {
        // Changes for other mapping names are ignored.
        if (materialMapping != materialName)
        {
            return;
        }

        if (arg2 == MaterialContainer.UsedMaterial.Instance)
        {
            SetMaterial(materialManager.GetMaterialInstance(materialMapping));
        }
        else
        {
            SetMaterial(materialManager.GetSharedMaterial(materialMapping));
        }
    }

    private void SetMaterial(Material material)
    {
        for (int i = 0; i < renderers.Count; ++i)
        {
            // Empty list slots are skipped rather than throwing.
            if (renderers[i] == null)
            {
                continue;
            }

            // Assigning Renderer.material on each renderer; the same material is set on all of
            // them.
            renderers[i].material = material;
        }
    }
}
