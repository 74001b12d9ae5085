namespace TordeRel.AdProvider
{
	// The Chartboost network is not reachable here: it caches no ad and shows none.
	public class AdProviderImplementation_Chartboost : AdProviderImplementationBase
	{
	}
}
