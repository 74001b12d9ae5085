/*
 * Shows an element only when the in-app store needs purchases restored by hand.
 */
using System.Collections;
using TordeRel;
using TordeRel.InAppStore;

public class RequiresRestorePurchasesVisibility : Visibility
{
    protected override IEnumerable AwakeEx()
    {
        return WaitAll(base.AwakeEx());
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();

        IInAppStoreImplementation implementation = InAppStore.GetImplementation();
        // The element stays hidden when no store implementation exists or when the implementation
        // restores transactions automatically. Visibility is recomputed on every service change.
        bool visible = false;
        if (implementation != null)
        {
            InAppStoreImplementationFeatures supportedFeatures = implementation.GetSupportedFeatures();
            visible = !supportedFeatures.automaticallyRestoresTransactions;
        }

        SetVisible(visible);
    }
}
