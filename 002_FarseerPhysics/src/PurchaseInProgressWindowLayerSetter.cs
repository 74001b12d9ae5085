/*
 * Ties the "PurchaseInProgressWindow" in the "Windows" layer to the purchaser's isPurchasing flag.
 * On each change of either service, the window is set while a purchase runs. Once the purchase
 * ends with that window still set, the layer is restored from its stack.
 */
using System.Collections;
using TordeRel;
using UnityEngine;

public class PurchaseInProgressWindowLayerSetter : InitializationBehaviour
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
            if (purchaser.isPurchasing)
            {
                layerManager.Set("Windows", "PurchaseInProgressWindow", true, true);
            }
            else if (layerManager.IsSet("Windows", "PurchaseInProgressWindow") && !purchaser.isPurchasing)
            {
                layerManager.SetFromStack("Windows");
            }
        }
    }
}
