/*
 * Types for a game-services back end: an error enum in which Success is 0, achievement and
 * leaderboard wrappers that hold only an id, and the implementation interface. Most of that
 * interface's calls return the error enum.
 */
namespace TordeRel.GamersNetwork
{
	public enum GamersNetworkError
	{
		Success,
		NotAvailable,
		PlayerNotAuthenticated,
		UnsupportedPlatform,
		NotAuthenticated
	}

	public class Achievement
	{
		/// <summary>
		/// Readonly and set only in the constructor, so the id never changes after creation.
		/// </summary>
		public readonly string id;

		public Achievement(string id)
		{
			this.id = id;
		}
	}

	public class Leaderboard
	{
		public readonly string id;

		public Leaderboard(string id)
		{
			this.id = id;
		}
	}

	public interface IGamersNetworkImplementation
	{
		GamersNetworkError Initialize(GamersNetwork gamersNetwork, GamersNetwork.Callbacks callbacks);
		bool allowReportLater { get; }
		bool IsPlayerAuthenticated();
		string GetImplementationID();
		string GetDisplayName();
		GamersNetworkError LoadAchievements();
		GamersNetworkError ResetAchievements();
		GamersNetworkError ShowAchievements();
		GamersNetworkError ShowLeaderboard(Leaderboard leaderboard);
		GamersNetworkError ReportAchievement(Achievement achievement, float percent);
		GamersNetworkError ReportLeaderboardScore(Leaderboard leaderboard, long score);
		void DeInitialize();
		void Logout();
	}
}
