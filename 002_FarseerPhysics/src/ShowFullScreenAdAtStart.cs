/*
 * Shows a fullscreen ad or a promotion once, while this behaviour awakes. It waits for the
 * PiracyAds service and, if an enabled AdProvider exists, polls until the provider reports that it
 * is initialized.
 */
using UnityEngine;
using System.Collections;
using TordeRel;
using TordeRel.AdProvider;

public class ShowFullScreenAdAtStart : InitializationBehaviour
{
    public AdLocation location;
    public bool isPromo;
    public bool onlyInFreeVersion;

    PiracyAds piracyAds;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(
            base.AwakeEx(),
            GetService(out piracyAds));

        if (piracyAds)
        {
            if (AdProvider.DoesInstanceExist() && !AdProvider.Instance.disabled)
            {
                // Polls every 0.1 seconds for at most 100 passes, about 10 seconds, then warns and
                // gives up without showing anything.
                int timeoutInLoops = 0;
                while (!AdProvider.isInitialized)
                {
                    yield return new WaitForSeconds(0.1f);

                    ++timeoutInLoops;
                    if (timeoutInLoops >= 100)
                    {
                        Debug.LogWarning("Can not show FullscreenAd at Start because AdProvider is not initialized");
                        yield break;
                    }
                }

                {
                    // When onlyInFreeVersion is set, nothing is shown here.
                    if (!onlyInFreeVersion)
                    {
                        Debug.Log("ShowFullScreenAdAtStart: " + location);

                        // isPromo sends the same location to ShowPromotion instead of
                        // ShowFullscreenAd.
                        if (isPromo)
                        {
                            AdProvider.ShowPromotion(location);
                        }
                        else
                        {
                            AdProvider.ShowFullscreenAd(location);
                        }
                    }
                }
            }
        }
    }
}
