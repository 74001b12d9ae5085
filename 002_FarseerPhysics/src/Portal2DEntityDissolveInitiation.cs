/*
 * When the dissolver starts a dissolve, spawns the prefabs configured for the destruction reason
 * and makes the dissolver wait for the longest of their delays. Each matching mapping runs its own
 * coroutine, started on GlobalEntityInstantiator.Instance: an optional sound, an optional wait,
 * then an instantiation at the hit point or at the parent's master position. Child spawns are
 * recorded so Abort can destroy them. Abort also bumps abortGeneration, so child spawns still
 * waiting are cancelled. Abort runs on every new dissolve, on level reset and on disable.
 */
using TordeRel;
using System;
using System.Collections.Generic;
using UnityEngine;

public class Portal2DEntityDissolveInitiation : MonoBehaviour
{
    [Serializable]
    public struct DestructionReasonDissolveInstantiationPrefab
    {
        public enum InstantiationPosition
        {
            HitPoint,
            LocalCenter
        }
        public Portal2DEntityDestructionMeta.DestructionReason reason;
        public string audioItemBeforeDelay;
        public float delay;
        public GameObject prefab;
        public bool asChild;
        public InstantiationPosition position;
        public bool onlyEntityMaster;
    }

    public List<Portal2DEntityDissolveInitiation.DestructionReasonDissolveInstantiationPrefab> destructionPrefabMapping = new List<DestructionReasonDissolveInstantiationPrefab>();

    private Portal2DEntityParent entityParent;
    private Portal2DEntity entity;
    private Portal2DEntityDissolver entityDissolver;
    private LevelStateManager levelStateManager;
    private List<GameObject> instantiatedObjects = new List<GameObject>();
    /// <summary>
    /// Incremented by every Abort; a coroutine captures it at start and compares after its wait.
    /// </summary>
    private int abortGeneration;


    private void Awake()
    {
        entity = GetComponentInParent<Portal2DEntity>();
        entityParent = GetComponentInParent<Portal2DEntityParent>();
        // Looked up once; OnEnable subscribes to the dissolver and so requires one to exist in the
        // parents.
        entityDissolver = GetComponentInParent<Portal2DEntityDissolver>();
    }

    private void OnEnable()
    {
        entityDissolver.DissolveInitiated += EntityDissolver_dissolveInitiated;
        this.levelStateManager = TordeRel.SingletonInitializationBehaviour<LevelStateManager>.instance;
        // Paired with RemoveResetAction in OnDisable.
        this.levelStateManager.AddResetAction(OnLevelResetted);
    }

    private void OnDisable()
    {
        Abort();
        entityDissolver.DissolveInitiated -= EntityDissolver_dissolveInitiated;
        this.levelStateManager.RemoveResetAction(OnLevelResetted);
    }

    private void EntityDissolver_dissolveInitiated(Portal2DEntityDestructionMeta meta, ref float delay)
    {
        // Clears children left from an earlier dissolve before spawning new ones.
        Abort();

        // The dissolver keeps the larger delay; for example, mappings with delays 0.5 and 2
        // against an incoming 0 give 2.
        delay = Mathf.Max(delay, InstantiateDestructionPrefabs(meta));
    }

    private void OnLevelResetted(LS arg1, LS arg2)
    {
        Abort();
    }

    private float InstantiateDestructionPrefabs(Portal2DEntityDestructionMeta meta)
    {
        float maxDelay = 0f;
        for (int i = 0; i < destructionPrefabMapping.Count; i++)
        {
            DestructionReasonDissolveInstantiationPrefab prefabMapping = destructionPrefabMapping[i];
            if (prefabMapping.reason != meta.reason)
                continue;

            // With onlyEntityMaster set, only the master entity spawns this prefab.
            if (prefabMapping.onlyEntityMaster && !entity.isMaster)
                continue;
            
            PortalExtensions.StartFarseerCoroutine(GlobalEntityInstantiator.Instance, InstantiateDestructionPrefab(prefabMapping, meta));

            maxDelay = Mathf.Max(maxDelay, prefabMapping.delay);
        }

        return maxDelay;
    }

    private System.Collections.IEnumerator InstantiateDestructionPrefab(DestructionReasonDissolveInstantiationPrefab prefabMapping, Portal2DEntityDestructionMeta meta)
    {
        // Captured before the wait, so an Abort during the delay is detected.
        int generation = abortGeneration;
        if (!string.IsNullOrEmpty(prefabMapping.audioItemBeforeDelay)) {
            AudioController.Play(prefabMapping.audioItemBeforeDelay, transform);
        }

        // With a delay of 0 there is no wait step at all.
        if (prefabMapping.delay != 0)
        {
            yield return new FarseerWaitForSeconds(prefabMapping.delay);

        }

        // Only child spawns are cancelled; world-space spawns still appear after an Abort.
        if (prefabMapping.asChild && generation != abortGeneration)
            yield break;

        Vector2 instantiationPosition = Vector2.zero;
        switch (prefabMapping.position)
        {
            case DestructionReasonDissolveInstantiationPrefab.InstantiationPosition.HitPoint:
                instantiationPosition = meta.hitPoint;
                break;
            case DestructionReasonDissolveInstantiationPrefab.InstantiationPosition.LocalCenter:
                instantiationPosition = entityParent.masterPosition;
                break;
        }

        if (prefabMapping.asChild)
        {
            // For a child spawn the world position is converted into this transform's local space.
            instantiationPosition = transform.InverseTransformPoint(instantiationPosition);
        }

        GameObject obj = GameObjectHelper.Instantiate(prefabMapping.prefab, prefabMapping.asChild ? transform : null, instantiationPosition, null, null, null, ActivationType.AlwaysActivate);
        if (prefabMapping.asChild)
        {
            // Only children are tracked, so Abort never destroys free spawns.
            instantiatedObjects.Add(obj);
        }
    }

    private void Abort()
    {
        abortGeneration++;
        for (int i = 0; i < instantiatedObjects.Count; i++)
        {
            GameObject obj = instantiatedObjects[i];
            // Entries already destroyed elsewhere compare equal to null and are skipped.
            if (obj == null)
                continue;

            DestroyImmediate(obj);
        }
        instantiatedObjects.Clear();
    }
}
