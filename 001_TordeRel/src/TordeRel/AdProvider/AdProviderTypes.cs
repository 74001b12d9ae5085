/*
 * Types for a pluggable advertising back end: enums for location, ad type and banner placement, an
 * empty feature descriptor, and the implementation interface. That interface covers fullscreen
 * ads, more-apps, banners, offerwall, rewarded video and purchase reporting.
 */
using System;

namespace TordeRel.AdProvider
{
	/// <summary>
	/// Values are explicit. Unknown is -1, which keeps it apart from Default, which is 0 and is
	/// therefore what an unset field holds.
	/// </summary>
	[Serializable]
	public enum AdLocation
	{
		Default = 0,
		GameStart = 1,
		LevelStart = 2,
		LevelFinished = 3,
		Custom1 = 4,
		Custom2 = 5,
		Custom3 = 6,
		Unknown = -1
	}

	public enum BannerPlacement
	{
		Bottom,
		Top
	}

	public class AdProviderImplementationFeatures
	{
	}

	[Serializable]
	public enum AdType
	{
		FullscreenAd,
		Promotion
	}

	public interface IAdProviderImplementation
	{
		void Init();
		void DeInit();
		bool ShowFullscreenAd(AdLocation location, AdType type);
		void CacheFullscreenAd(AdLocation location);
		bool HasCachedFullscreenAd(AdLocation location);
		void ShowMoreApps();
		void CacheMoreApps();
		bool HasCachedMoreApps();
		void CacheBanner(BannerPlacement placement);
		void ShowBanner();
		void HideBanner();
		void RefreshBanner();
		void ShowOfferwall();
		bool IsOfferwallAvailable();
		bool ShowRewardedVideo(AdLocation location);
		void CacheRewardedVideo(AdLocation location);
		bool HasCachedRewardedVideo(AdLocation location);
		void ReportIAPState(AdProvider.InAppPurchase iap, AdProvider.InAppPurchaseState state);
		AdProviderImplementationFeatures GetSupportedFeatures();
	}
}
