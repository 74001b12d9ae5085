namespace TordeRel.AdProvider
{
	// The Vungle network is not reachable here: it caches no ad and shows none.
	public class AdProviderImplementation_Vungle : AdProviderImplementationBase
	{
	}
}
