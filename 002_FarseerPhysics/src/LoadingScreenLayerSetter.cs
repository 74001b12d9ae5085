/*
 * Applies configured layer states when the loading manager reports a change: the setWhenLoaded
 * list once its state is Loaded, and the setWhenLoading list otherwise. Entries are passed to the
 * layer manager in list order.
 */
using System.Collections;
using System.Collections.Generic;
using TordeRel;

public class LoadingScreenLayerSetter : InitializationBehaviour
{
    private LayerManager layerManager;
    private LoadingManager loadingManager;

    public List<LayerState> setWhenLoading;
    public List<LayerState> setWhenLoaded;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx(), GetService(out layerManager), GetService(out loadingManager));
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();

        // Changes to other services, such as the layer manager, do not reapply either list.
        if (HasChanged(loadingManager))
        {
            // Every state other than Loaded counts as loading here.
            if (loadingManager.State == LoadingManager.LoadingState.Loaded)
            {
                for (int i = 0; i < setWhenLoaded.Count; i++)
                {
                    LayerState layerState = setWhenLoaded[i];
                    layerManager.Set(layerState.layer, layerState.state);
                }
            }
            else
            {
                for (int i = 0; i < setWhenLoading.Count; i++)
                {
                    LayerState layerState = setWhenLoading[i];
                    layerManager.Set(layerState.layer, layerState.state);
                }
            }
        }
    }
}
