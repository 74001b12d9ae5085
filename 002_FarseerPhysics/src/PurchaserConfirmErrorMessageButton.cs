/*
 * Button that clears the purchaser's error on click, once the purchaser service resolves, which
 * lets the error window close.
 */
using System.Collections;
using TordeRel;
using UnityEngine;

public class PurchaserConfirmErrorMessageButton : CSButton
{
    private Purchaser purchaser;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx(), GetService(out purchaser));
    }

    protected override void OnClicked()
    {
        purchaser.ConfirmErrorMessage();
    }
}
