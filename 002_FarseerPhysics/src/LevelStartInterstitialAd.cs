using TordeRel;
using TordeRel.AdProvider;

/// <summary>
/// Specific interstitial ad that gets shown when the scene is loaded.
/// </summary>
public class LevelStartInterstitialAd : InitializationBehaviour
{
    /// <summary>
    /// Stops the ad from showing again when the object is re-enabled.
    /// </summary>
    bool hasShown;

    protected override void OnEnableEx()
    {
        base.OnEnableEx();

        if (!hasShown)
        {
            AdProvider.ShowFullscreenAd(AdLocation.LevelStart);

            hasShown = true;
        }
    }
}
