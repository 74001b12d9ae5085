using System.Collections;
using TordeRel;
using Coroutines = TordeRel.Coroutines;
using UnityEngine;

//Batches Level Geometry at Runtime
//Batching and combining meshes is done because combining at the cost of memory is cheaper in terms of performance.
//It prevents MeshRenderers which render on the same level from generating separate batches.
public class LevelGeometryBatcher : LoadingManagerSyncIniBehaviour
{
    private bool waiting = true;
    public string tag = "batch_at_runtime";

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx());

        // If the deserialization event fired before this subscription, waiting never clears and
        // Sync never finishes.
        LevelDataSerialization.OnAllDeserializationComplete += LevelDataSerialization_OnAllDeserializationComplete;
    }

    protected override void OnDestroyEx()
    {
        base.OnDestroyEx();

        LevelDataSerialization.OnAllDeserializationComplete -= LevelDataSerialization_OnAllDeserializationComplete;
    }

    private void LevelDataSerialization_OnAllDeserializationComplete()
    {
        waiting = false;
    }

    protected override IEnumerable Sync(Coroutines.CustomCoroutines.SyncMode mode)
    {
        // Combining before every level object is deserialized would bake meshes at their pre-load
        // positions, so the sync step waits for the deserialization event.
        while (waiting)
        {
            yield return null;
        }

        // Only objects carrying this tag are combined; combined meshes can no longer be moved
        // individually.
        StaticBatchingUtilityExtensions.CombineEntireScene(tag);
    }

}
