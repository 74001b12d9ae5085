/*
 * Subscribes to the purchaser's package-purchased event once the purchaser service resolves, and
 * unsubscribes when destroyed. The handler branches on the purchased package's type.
 */
using UnityEngine;
using TordeRel;
using System.Collections;

public class PelvevioInAppStoreListener : InitializationBehaviour
{
    private Purchaser purchaser;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx(), GetService(out purchaser));

        purchaser.IAPPackagePurchased += OnIAPPackagePurchased;
    }

    protected override void OnDestroyEx()
    {
        // If the object is destroyed before AwakeEx got the purchaser, no handler was ever added,
        // so there is nothing to remove.
        if (purchaser != null)
        {
            purchaser.IAPPackagePurchased -= OnIAPPackagePurchased;
        }

        base.OnDestroyEx();
    }

    void OnIAPPackagePurchased(IAPPackageConfiguration iAPPackageConfiguration, int revenueInCents, string itemId, string receipt, string signature)
    {
        switch (iAPPackageConfiguration.iapPackageType)
        {
            case IAPPackageConfiguration.IAPPackageType.COINS:
                break;
            case IAPPackageConfiguration.IAPPackageType.MENERGYBOOST:
                break;
            case IAPPackageConfiguration.IAPPackageType.UNLIMITED_CHECKPOINTS:
                break;
        }
    }
}
