using TordeRel;
using TordeRel.GamersNetwork;
using UnityEngine;

/// <summary>
/// Checked every frame, because no authentication event is used.
/// </summary>
public class IsGamersNetworkLoggedInVisibility : Visibility
{
	private void Update()
	{
		if (SingletonMonoBehaviour<GamersNetwork>.Instance != null)
		{
			SetVisible(SingletonMonoBehaviour<GamersNetwork>.Instance.isPlayerAuthenticated);
		}
		else
		{
			// Hidden when no GamersNetwork instance exists.
			SetVisible(false);
		}
	}
}
