using TordeRel;
using TordeRel.GamersNetwork;
using UnityEngine;

/// <summary>
/// Visible only when this Android implementation is active, on Android or when forced.
/// </summary>
public class IsAndroidGamersNetworkVisibility : Visibility
{
	[SerializeField]
	private GameGamersNetwork.AndroidGamersNetworkImplementation androidGamersNetworkImplementation;

	public bool forceAndroidPlatform;

	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();
		// The cast throws if the singleton is not a GameGamersNetwork.
		GameGamersNetwork gameGamersNetwork = (GameGamersNetwork)SingletonMonoBehaviour<GamersNetwork>.Instance;
		bool flag = gameGamersNetwork.androidImplementation == androidGamersNetworkImplementation;
		bool flag2 = PlatformHelper.GetPlatform(Application.platform) == PlatformHelper.Platform.Android;
		// A matching implementation alone is not enough; a platform check or forceAndroidPlatform
		// is also needed.
		SetVisible(flag && (flag2 || forceAndroidPlatform));
	}
}
