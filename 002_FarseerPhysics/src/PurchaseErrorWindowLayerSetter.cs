/*
 * Keeps the "PurchaseErrorWindow" in the "Windows" layer in step with the purchaser's error. On
 * each change of either service, a non-empty error shows the window. When the error is empty while
 * that window is still set, the layer returns to its stacked state.
 */
using System.Collections;
using TordeRel;
using UnityEngine;

public class PurchaseErrorWindowLayerSetter : InitializationBehaviour
{
    private LayerManager layerManager;
    private Purchaser purchaser;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx(), GetService(out layerManager), GetService(out purchaser));
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();
        if (HasChanged(purchaser, layerManager))
        {
            if (!string.IsNullOrEmpty(purchaser.error))
            {
                layerManager.Set("Windows", "PurchaseErrorWindow", false, true);
            }
            else if (layerManager.IsSet("Windows", "PurchaseErrorWindow") && string.IsNullOrEmpty(purchaser.error))
            {
                layerManager.SetFromStack("Windows");
            }
        }
    }
}
