/*
 * Keeps the shared ad banner requested while this object is enabled. It asks the AdBannerEnabler
 * service for the banner on enable and releases it on disable.
 */
using UnityEngine;
using System.Collections;
using TordeRel;
using TordeRel.AdProvider;

/// <summary>
/// Manages the ad banner provided by the AdProvider.
/// </summary>
public class AdBanner : InitializationBehaviour
{
    private AdBannerEnabler adBannerEnabler;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(
            base.AwakeEx(),
            TryGetService(out adBannerEnabler));
    }

    protected override void OnEnableEx()
    {
        base.OnEnableEx();

        // TryGetService can leave the field null, so both enable and disable skip the call when
        // the service is missing.
        if (adBannerEnabler != null)
        {
            adBannerEnabler.RequestBanner();
        }
    }

    protected override void OnDisableEx()
    {
        if (adBannerEnabler != null)
        {
            adBannerEnabler.ReleaseBanner();
        }

        base.OnDisableEx();
    }
}
