// Stand-in for the Vungle ad SDK, which can't be had here: it has no ad, no banner and no offer wall.
namespace TordeRel.AdProvider
{
	public class AdProviderImplementation_Vungle : AdNetworkStandIn
	{
	}
}
