/*
 * Base for sync behaviours that register with the LoadingManager once they are awake; the manager
 * then starts their Sync in Force mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TordeRel;
using CustomCoroutines = TordeRel.Coroutines.CustomCoroutines;

public abstract class LoadingManagerSyncIniBehaviour : SyncInitializationBehaviour
{
    protected LoadingManager loadingManager;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(
            base.AwakeEx(),
            WaitForServiceAlive<LoadingManager>());
        yield return GetService(ref loadingManager);
        // Registration comes last, so a subclass that resolves its services before calling this
        // base method has them ready before Sync can start.
        loadingManager.StartSyncBehaviourWithLoadingScreen(this);
    }

    protected abstract override IEnumerable Sync(CustomCoroutines.SyncMode mode);
}
