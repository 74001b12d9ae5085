/*
 * Asks the ad provider to show its offer wall on click.
 */
using UnityEngine;
using TordeRel.AdProvider;

public class OfferWallButton : CSButton
{
    protected override void OnClicked()
    {
        AdProvider.ShowOfferwall();
    }
}
