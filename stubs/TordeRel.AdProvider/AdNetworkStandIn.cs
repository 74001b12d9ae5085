// Stand-in for an ad SDK's network (base of the Chartboost, Ogury and Vungle stand-ins): it answers "no ad" to every
// request and logs the requests it answers.
using UnityEngine;

namespace TordeRel.AdProvider
{
	public abstract class AdNetworkStandIn : AdProviderImplementationBase
	{
		public override bool HasCachedFullscreenAd(AdLocation location)
		{
			Answer("no ad at " + location);
			return false;
		}

		public override bool IsOfferwallAvailable()
		{
			Answer("no offer wall");
			return false;
		}

		public override void ShowBanner()
		{
			Answer("no banner");
		}

		private void Answer(string answer)
		{
			Debug.Log(GetType().Name.Replace("AdProviderImplementation_", "") + ": " + answer);
		}
	}
}
