/*
 * Button that buys the package its bound configuration points to. Once the purchaser, layer
 * manager and binding services resolve, a click restores the "Windows" layer from its stack and
 * passes the package id to the purchaser.
 */
using System.Collections;
using TordeRel;
using UnityEngine;

public class BuyIAPPackageButton : CSButton
{
    private Purchaser purchaser;
    private LayerManager layerManager;
    private IBinding<IAPPackageConfiguration> coinPackageConfigurationBinding;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx(), GetService(out purchaser), GetService(out layerManager), GetService(out coinPackageConfigurationBinding));
    }

    protected override void OnClicked()
    {
        layerManager.SetFromStack("Windows");
        purchaser.Purchase(coinPackageConfigurationBinding.Data.id);
    }
}
