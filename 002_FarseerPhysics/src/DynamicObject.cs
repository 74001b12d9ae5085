/*
 * Marks a game object to be rebuilt with the level. On awake it finds a DynamicObjectResetter
 * service, or creates a holder object with one plus a HierarchyServicesProvider. On each enable it
 * hands its game object to that resetter, which deactivates it and keeps it as a template.
 */
using System.Collections;
using TordeRel;
using UnityEngine;

public class DynamicObject : InitializationBehaviour
{
    private static readonly string dynamicObjectsParentName = GameObjectHelper.GetInstanceName("DynamicObjectInstances");

    private DynamicObjectResetter dynamicObjectResetter;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx(), TryGetService(ref dynamicObjectResetter));
        if (dynamicObjectResetter == null)
        {
            var dynamicObjectManager = new GameObject(dynamicObjectsParentName);
            dynamicObjectResetter = dynamicObjectManager.AddComponent<DynamicObjectResetter>();
            dynamicObjectManager.AddComponent<HierarchyServicesProvider>();
        }
    }

    protected override void OnEnableEx()
    {
        base.OnEnableEx();
        dynamicObjectResetter.RegisterDynamicObject(gameObject);
    }
}
