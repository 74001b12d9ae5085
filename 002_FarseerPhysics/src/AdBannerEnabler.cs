using UnityEngine;
using System.Collections;
using TordeRel;
using TordeRel.AdProvider;
using TordeRel.Coroutines.CustomCoroutines;

/// <summary>
/// Reference-counts banner requests from AdBanner instances and shows the banner only after a
/// startup delay and only for non-premium profiles.
/// </summary>
public class AdBannerEnabler : InitializationBehaviour
{
    /// <summary>
    /// Number of outstanding requests; RequestBanner and ReleaseBanner must stay paired or the
    /// banner sticks on or off.
    /// </summary>
    private int count;
    private Profile profile;
    private CoroutineEx delayBanner;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(
            base.AwakeEx(),
            GetService(out profile));

        if (profile.premiumUpgradePurchased)
        {
            AdProvider.HideBanner();
        }
        else
        {
            // Hides the banner as soon as premium is bought mid-session; unsubscribed in
            // OnDestroyEx.
            profile.PremiumVersionUnlocked += AdProvider.HideBanner;
        }

        //Without the delay causes problems so that if a level is loaded
        //there gets an interstitial and banner visible at the same time.
        //Especially happens with go directly to build mode that activated
        //AdBanner and so RequestBanner is called as builtmode gets activated
        //but the interstitial overlay for levelscene is not deactivated at the same frame
        delayBanner = StartCoroutine(DelayBanner());
    }

    private IEnumerable DelayBanner()
    {
        yield return new WaitForSeconds(3f);

        // Clearing the handle before the check is what lets CheckShowBanner pass its delay guard.
        delayBanner = null;

        // Shows requests that arrived during the 3 second delay, since RequestBanner was blocked
        // then.
        CheckShowBanner();
    }

    protected override void OnDestroyEx()
    {
        if (profile != null)
        {
            profile.PremiumVersionUnlocked -= AdProvider.HideBanner;
        }

        base.OnDestroyEx();
    }

    public void RequestBanner()
    {
        count++;
        CheckShowBanner();
    }

    private void CheckShowBanner()
    {
        if (delayBanner == null)
        {
            if (count > 0)
            {
                // Premium is rechecked here because the unlock event only hides once and later
                // requests would show again.
                if (AdProvider.DoesInstanceExist() && !profile.premiumUpgradePurchased)
                {
                    AdProvider.ShowBanner();
                }
            }
        }
    }

    public void ReleaseBanner()
    {
        count--;
        CheckHideBanner();
    }

    private void CheckHideBanner()
    {
        if (count <= 0)
        {
            if (AdProvider.DoesInstanceExist())
            {
                AdProvider.HideBanner();
            }
        }
    }

    private void Update()
    {
        // Polled every frame so a banner shown elsewhere is hidden again whenever no request is
        // outstanding.
        CheckHideBanner();
    }
}
