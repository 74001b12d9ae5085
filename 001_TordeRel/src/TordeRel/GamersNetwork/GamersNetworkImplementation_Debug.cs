/*
 * Serves as an IGamersNetworkImplementation with no server behind it. Initialize signs the player
 * in at once and calls PlayerAuthenticated synchronously, so GamersNetwork flushes its queued
 * achievements and loads achievements within that same call. Achievement percents and leaderboard
 * scores live in the two public dictionaries, each keeping the best value per id. Logout and
 * DeInitialize only clear the sign-in flag, so the stored values survive.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TordeRel.GamersNetwork
{
	// Local gamers network for development: the player is signed in at once, progress and scores are kept
	// in memory.
	public class GamersNetworkImplementation_Debug : MonoBehaviour, IGamersNetworkImplementation
	{
		public readonly Dictionary<string, float> achievements = new Dictionary<string, float>();
		public readonly Dictionary<string, long> scores = new Dictionary<string, long>();

		/// <summary>
		/// Kept from Initialize so that LoadAchievements can answer; it stays null until Initialize
		/// runs.
		/// </summary>
		private GamersNetwork.Callbacks _callbacks;
		private bool _authenticated;

		public bool allowReportLater
		{
			get { return true; }
		}

		public GamersNetworkError Initialize(GamersNetwork gamersNetwork, GamersNetwork.Callbacks callbacks)
		{
			_callbacks = callbacks;
			_authenticated = true;
			callbacks.PlayerAuthenticated();
			return GamersNetworkError.Success;
		}

		public bool IsPlayerAuthenticated()
		{
			return _authenticated;
		}

		public string GetImplementationID()
		{
			return "Debug";
		}

		public string GetDisplayName()
		{
			return "Debug Player";
		}

		public GamersNetworkError LoadAchievements()
		{
			if (!_authenticated)
			{
				return GamersNetworkError.NotAuthenticated;
			}
			// Reports success before returning, so GamersNetwork sees Completed and keeps it.
			_callbacks.AchievementsLoaded(true);
			return GamersNetworkError.Success;
		}

		public GamersNetworkError ResetAchievements()
		{
			achievements.Clear();
			return GamersNetworkError.Success;
		}

		public GamersNetworkError ShowAchievements()
		{
			foreach (KeyValuePair<string, float> achievement in achievements)
			{
				Debug.Log("Achievement " + achievement.Key + ": " + achievement.Value + "%");
			}
			return GamersNetworkError.Success;
		}

		public GamersNetworkError ShowLeaderboard(Leaderboard leaderboard)
		{
			foreach (KeyValuePair<string, long> score in scores)
			{
				// A null leaderboard logs every stored score.
				if (leaderboard == null || leaderboard.id == score.Key)
				{
					Debug.Log("Leaderboard " + score.Key + ": " + score.Value);
				}
			}
			return GamersNetworkError.Success;
		}

		public GamersNetworkError ReportAchievement(Achievement achievement, float percent)
		{
			if (!_authenticated)
			{
				return GamersNetworkError.NotAuthenticated;
			}
			float reported;
			achievements.TryGetValue(achievement.id, out reported);
			achievements[achievement.id] = Mathf.Max(reported, percent);
			return GamersNetworkError.Success;
		}

		public GamersNetworkError ReportLeaderboardScore(Leaderboard leaderboard, long score)
		{
			if (!_authenticated)
			{
				return GamersNetworkError.NotAuthenticated;
			}
			long best;
			// Keeps the higher score, so 500 then 300 leaves 500; a new id takes the score as
			// given.
			scores[leaderboard.id] = scores.TryGetValue(leaderboard.id, out best) ? System.Math.Max(best, score) : score;
			return GamersNetworkError.Success;
		}

		public void DeInitialize()
		{
			_authenticated = false;
		}

		public void Logout()
		{
			_authenticated = false;
		}
	}
}
