/// <summary>
/// Button that asks the in-app store to restore earlier transactions when clicked.
/// </summary>
public class RestorePurchasesButton : CSButton
{
    protected override void OnClicked()
    {
        TordeRel.InAppStore.InAppStore.RestoreTransactions();
    }
}
