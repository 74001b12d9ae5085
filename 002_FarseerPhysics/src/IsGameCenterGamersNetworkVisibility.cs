using TordeRel;
using UnityEngine;

/// <summary>
/// Shows on iOS, or on Mac only for the AppStore link platform.
/// </summary>
public class IsGameCenterGamersNetworkVisibility : Visibility
{
	public bool showOnIOS = true;

	public bool showOnMac = true;

	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();
		// The Mac case also needs the AppStoreLink singleton to exist.
		SetVisible((PlatformHelper.GetPlatform(Application.platform) == PlatformHelper.Platform.Ios && showOnIOS) || (PlatformHelper.GetPlatform(Application.platform) == PlatformHelper.Platform.Mac && showOnMac && SingletonMonoBehaviour<AppStoreLink>.Instance.platform == AppStoreLink.Platform.AppStore));
	}
}
