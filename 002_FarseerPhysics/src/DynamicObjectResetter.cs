/*
 * Keeps registered dynamic objects as inactive templates and replaces their live copies with fresh
 * ones whenever the level state resets, and on enable while in Build or Drive state. Each reset
 * destroys the current copies, instantiates one per template under this transform, copies lightmap
 * settings, and activates them.
 */
using System.Collections.Generic;
using TordeRel;
using UnityEngine;

public class DynamicObjectResetter : LevelStateListeningInitializationBehaviour
{
	
    private List<GameObject> dynamicObjects = new List<GameObject>();
    private List<GameObject> dynamicObjectInstances = new List<GameObject>();

    protected override void OnLevelStateReset(LS lastState, LS state)
    {
        base.OnLevelStateReset(lastState, state);
        ResetObjects();
    }

    protected override void OnEnableEx()
    {
        base.OnEnableEx();
        if (levelStateManager.state == LS.Build)
        {
            ResetObjects();
        }
        else if (levelStateManager.state == LS.Drive)
        {
            ResetObjects();
        }
    }


    private void ResetObjects()
    {
        RemoveInstances();
        CreateInstances();

        //both lines are needed for correct lightmap assignment!
        RemoveInstances();
        CreateInstances();
    }

    private void RemoveInstances()
    {
        foreach (GameObject dynamicObjectInstance in dynamicObjectInstances)
        {
            // Copies already destroyed elsewhere compare equal to null and are skipped.
            if (dynamicObjectInstance != null)
            {
                DestroyImmediate(dynamicObjectInstance);
            }
        }
        dynamicObjectInstances.Clear();
    }

    private void CreateInstances()
    {
        for (int i = 0; i < dynamicObjects.Count; i++)
        {
            var dynamicObject = dynamicObjects[i];
            var instance = GameObjectHelper.Instantiate(dynamicObject, transform, dynamicObject.transform.position, dynamicObject.transform.rotation);
            // The DynamicObject component is removed before the copy is activated, so the copy
            // does not register itself as another template.
            DestroyImmediate(instance.GetComponent<DynamicObject>());
            CopyLightmapParameters(dynamicObject, instance);
            instance.SetActive(true);
            dynamicObjectInstances.Add(instance);
        }
    }

    void CopyLightmapParameters(GameObject prefab, GameObject instance)
    {
        var prefabRenderers = prefab.GetComponentsInChildren<Renderer>();
        var destinationRenderers = instance.GetComponentsInChildren<Renderer>();
        for (int i = 0; i<prefabRenderers.Length; i++) 
        {
            var renderer = prefabRenderers[i];
            var destinationRenderer = destinationRenderers[i];
            destinationRenderer.lightmapIndex = renderer.lightmapIndex;
            destinationRenderer.lightmapScaleOffset = renderer.lightmapScaleOffset;
        }
    }

    /// <summary>
    /// Nothing in this class removes a template from the list once it is registered.
    /// </summary>
    public void RegisterDynamicObject(GameObject dynamicObject)
    {
        dynamicObject.SetActive(false); // This is necessary because it must be deactivated at the next scene load if it is just created now
        dynamicObjects.Add(dynamicObject);
    }
}
