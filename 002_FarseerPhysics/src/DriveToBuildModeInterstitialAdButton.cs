/*
 * A button that shows the Custom1 fullscreen ad when clicked.
 */
using TordeRel.AdProvider;

public class DriveToBuildModeInterstitialAdButton : CSButton
{
    protected override void OnClicked()
    {
        AdProvider.ShowFullscreenAd(AdLocation.Custom1);
    }
}
