using System.Collections;
using TordeRel;

/// <summary>
/// Hidden while the configuration disables GamersNetwork.
/// </summary>
public class IsGamersNetworkEnabledVisibility : Visibility
{
	private Configuration configuration;

	protected override IEnumerable AwakeEx()
	{
		// The configuration must resolve before OnServiceChanged reads it.
		return WaitAll(base.AwakeEx(), GetService(out configuration));
	}

	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();
		SetVisible(!configuration.disableGamersNetwork);
	}
}
