/*
 * Waits for the LoadingManager service during awake. During sync it then yields once per frame
 * until the loader reports Loaded, whatever the sync mode is.
 */
using TordeRel;
using TordeRel.Coroutines.CustomCoroutines;
using System.Collections;

public class WaitForLoadingManager : SyncInitializationBehaviour {
   private LoadingManager loader;

   protected override IEnumerable AwakeEx() {
      yield return InitializationBehaviour.WaitAll(base.AwakeEx() , GetService(ref loader));
   }

   protected override IEnumerable Sync(SyncMode mode) {
      while (loader.State != LoadingManager.LoadingState.Loaded) {
         yield return null;
      }
   }
}
