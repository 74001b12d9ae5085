/*
 * Each time it is enabled, assigns the mesh stored under meshMapping in the parent
 * Portal2DEntityMeshPropertyManager to every listed MeshFilter.
 */
using UnityEngine;
using System.Collections.Generic;

public class Portal2DEntityMeshFilterBase : MonoBehaviour
{
    public string meshMapping = "main";

    public List<MeshFilter> filter;

    private Portal2DEntityMeshPropertyManager meshManager;

    private void OnEnable()
    {
        if (meshManager == null)
        {
            meshManager = GetComponentInParent<Portal2DEntityMeshPropertyManager>();
        }
        Mesh mesh = meshManager.GetMesh(meshMapping);
        for (int i = 0; i < filter.Count; i++)
        {
            filter[i].mesh = mesh;
        }
    }
}
