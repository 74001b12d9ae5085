/*
 * Builds a FarseerChainCollider from a serialized vertex list once the object is deserialized from
 * a level. It reuses an existing collider component or adds one, then copies the vertices,
 * material, trigger flag and loop flag into it.
 */
using TordeRel;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
[SerializeWithLevel]
public class ChainColliderCreator : MonoBehaviour, ILevelDeserializationListener
{
    [SerializeFieldWithLevel(0, false)]
    public List<Vector2> vertices;
    [SerializeFieldWithLevel(1, false)]
    public float yOffset;

    public bool isLoop;
    public bool isTrigger;
    public bool updateVerticesFromPath;
    public PhysicsMaterial2D physicsMaterial;

    private FarseerChainCollider coll;

    public void OnLevelDeserialized()
    {
    }

    public void OnObjectDeserialized()
    {
        CreateCollider();
    }

    public void CreateCollider()
    {
        // Fewer than two vertices leave any existing collider untouched.
        if(vertices.Count < 2)
            return;

        // The object stays inactive while the collider is being configured.
        gameObject.SetActive(false);

        coll = GetComponent<FarseerChainCollider>();
        if(coll == null)
        {
            coll = gameObject.AddComponent<FarseerChainCollider>();
        }
        
        coll.SetVertices(vertices);
        coll.material = physicsMaterial;
        coll.isTrigger = isTrigger;
        coll.loop = isLoop;

        gameObject.SetActive(true);
    }
}
