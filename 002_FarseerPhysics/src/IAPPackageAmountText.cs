/*
 * Shows the bound package's amount as text, using the default integer formatting.
 */
using TordeRel;

public class IAPPackageAmountText : UIText<IBinding<IAPPackageConfiguration>>
{
    protected override string GetText(IBinding<IAPPackageConfiguration> coinPackageConfigurationBinding)
    {
        return coinPackageConfigurationBinding.Data.amount.ToString();
    }
}
