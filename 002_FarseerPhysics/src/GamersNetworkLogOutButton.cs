using TordeRel;
using TordeRel.GamersNetwork;

/// <summary>
/// Logs the player out through the static GamersNetwork call.
/// </summary>
public class GamersNetworkLogOutButton : CSButton
{
	protected override void OnClicked()
	{
		GamersNetwork.Logout();
	}
}
