/*
 * Every method is an empty virtual or returns false, so a derived network component overrides only
 * the calls it supports. The rest stay defaults that AdProvider's loops pass over.
 */
using UnityEngine;

namespace TordeRel.AdProvider
{
	// Base of the ad network components: an ad is shown only where the network has one cached, and
	// without a network behind it nothing is ever cached.
	public abstract class AdProviderImplementationBase : MonoBehaviour, IAdProviderImplementation
	{
		public virtual void Init()
		{
		}

		public virtual void DeInit()
		{
		}

		/// <summary>
		/// Goes over every AdLocation value and calls the virtual cache methods, so it caches
		/// through whatever the derived class overrides. Rewarded videos are requested only when
		/// includeRewardedVideos is true.
		/// </summary>
		public void CacheAllFullscreenAds(bool includeRewardedVideos)
		{
			foreach (AdLocation location in System.Enum.GetValues(typeof(AdLocation)))
			{
				CacheFullscreenAd(location);
				if (includeRewardedVideos)
				{
					CacheRewardedVideo(location);
				}
			}
		}

		public virtual bool ShowFullscreenAd(AdLocation location, AdType type)
		{
			return false;
		}

		public virtual void CacheFullscreenAd(AdLocation location)
		{
		}

		public virtual bool HasCachedFullscreenAd(AdLocation location)
		{
			return false;
		}

		public virtual void ShowMoreApps()
		{
		}

		public virtual void CacheMoreApps()
		{
		}

		public virtual bool HasCachedMoreApps()
		{
			return false;
		}

		public virtual void CacheBanner(BannerPlacement placement)
		{
		}

		public virtual void ShowBanner()
		{
		}

		public virtual void HideBanner()
		{
		}

		public virtual void RefreshBanner()
		{
		}

		public virtual void ShowOfferwall()
		{
		}

		public virtual bool IsOfferwallAvailable()
		{
			return false;
		}

		public virtual bool ShowRewardedVideo(AdLocation location)
		{
			return false;
		}

		public virtual void CacheRewardedVideo(AdLocation location)
		{
		}

		public virtual bool HasCachedRewardedVideo(AdLocation location)
		{
			return false;
		}

		public virtual void ReportIAPState(AdProvider.InAppPurchase iap, AdProvider.InAppPurchaseState state)
		{
		}

		/// <summary>
		/// A new features object on each call, left with its defaults.
		/// </summary>
		public virtual AdProviderImplementationFeatures GetSupportedFeatures()
		{
			return new AdProviderImplementationFeatures();
		}
	}
}
