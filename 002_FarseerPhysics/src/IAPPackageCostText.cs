/*
 * Shows the bound package's cost as text, which RealMoney renders as its formatted price string.
 */
using TordeRel;

public class IAPPackageCostText : UIText<IBinding<IAPPackageConfiguration>>
{
    protected override string GetText(IBinding<IAPPackageConfiguration> coinPackageConfigurationBinding)
    {
        return coinPackageConfigurationBinding.Data.cost.ToString();
    }
}
