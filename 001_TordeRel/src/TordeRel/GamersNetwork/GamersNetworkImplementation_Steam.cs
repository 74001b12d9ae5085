using UnityEngine;

namespace TordeRel.GamersNetwork
{
	// Stand-in for the gamers network of the Steam client, reached through SteamManager: without a running client
	// nobody is signed in. Steam's stats and overlay are not reached through SteamManager, so those calls answer
	// NotAvailable even for a signed-in player.
	public class GamersNetworkImplementation_Steam : MonoBehaviour, IGamersNetworkImplementation
	{
		public bool allowReportLater
		{
			get { return true; }
		}

		public GamersNetworkError Initialize(GamersNetwork gamersNetwork, GamersNetwork.Callbacks callbacks)
		{
			if (!SteamManager.Initialized)
			{
				return GamersNetworkError.NotAvailable;
			}
			callbacks.PlayerAuthenticated();
			return GamersNetworkError.Success;
		}

		public bool IsPlayerAuthenticated()
		{
			return SteamManager.Initialized;
		}

		public string GetImplementationID()
		{
			return "Steam";
		}

		public string GetDisplayName()
		{
			return string.Empty;
		}

		private GamersNetworkError Unavailable()
		{
			return IsPlayerAuthenticated() ? GamersNetworkError.NotAvailable : GamersNetworkError.NotAuthenticated;
		}

		public GamersNetworkError LoadAchievements()
		{
			return Unavailable();
		}

		public GamersNetworkError ResetAchievements()
		{
			return Unavailable();
		}

		public GamersNetworkError ShowAchievements()
		{
			return Unavailable();
		}

		public GamersNetworkError ShowLeaderboard(Leaderboard leaderboard)
		{
			return Unavailable();
		}

		public GamersNetworkError ReportAchievement(Achievement achievement, float percent)
		{
			return Unavailable();
		}

		public GamersNetworkError ReportLeaderboardScore(Leaderboard leaderboard, long score)
		{
			return Unavailable();
		}

		public void DeInitialize()
		{
		}

		public void Logout()
		{
		}
	}
}
