using TordeRel;
using TordeRel.GamersNetwork;

/// <summary>
/// Opens the GamersNetwork leaderboard, passing null as the argument.
/// </summary>
public class LeaderboardsButton : CSButton
{
	protected override void OnClicked()
	{
		GamersNetwork.ShowLeaderboard(null);
	}
}
