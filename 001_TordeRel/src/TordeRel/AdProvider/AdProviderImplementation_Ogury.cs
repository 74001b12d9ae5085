namespace TordeRel.AdProvider
{
	// The Ogury network is not reachable here: it caches no ad and shows none.
	public class AdProviderImplementation_Ogury : AdProviderImplementationBase
	{
	}
}
