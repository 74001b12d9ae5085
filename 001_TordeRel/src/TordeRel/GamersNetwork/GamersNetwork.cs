/*
 * Static calls reach the instance returned by DoesInstanceExist and forward to a single
 * IGamersNetworkImplementation, which an override of _AddImplementations supplies through
 * AddImplementation the first time Initialize runs. The implementation reports sign-in back
 * through a Callbacks object. _OnPlayerAuthenticated then sends the queued achievements, raises
 * OnPlayerAuthenticated and starts loading achievements, whose outcome is stored in
 * achievementsLoadStatus. The static calls return early while there is no instance or no
 * implementation, and error codes from the implementation are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TordeRel.GamersNetwork
{
	// Front end of the gamers network (sign-in, achievements, leaderboards) over the implementation the
	// game adds. Achievements reported before sign-in are kept and sent once the player is signed in.
	public class GamersNetwork : SingletonMonoBehaviour<GamersNetwork>
	{
		/// <summary>
		/// Goes from NotLoaded to Loading on sign-in, then to Completed or Failed through
		/// Callbacks.AchievementsLoaded; Logout sets it back to NotLoaded.
		/// </summary>
		public enum AchievementsLoadStatus
		{
			NotLoaded,
			Loading,
			Completed,
			Failed
		}

		// The implementation's way to report sign-in and loaded achievements back.
		public class Callbacks
		{
			private readonly GamersNetwork network;

			public Callbacks(GamersNetwork network)
			{
				this.network = network;
			}

			public void PlayerAuthenticated()
			{
				network._OnPlayerAuthenticated();
			}

			/// <summary>
			/// The status is set before the event is raised, so handlers read the final state. This
			/// can run synchronously from inside LoadAchievements, as the debug implementation
			/// does.
			/// </summary>
			public void AchievementsLoaded(bool success)
			{
				network.achievementsLoadStatus = success ? AchievementsLoadStatus.Completed : AchievementsLoadStatus.Failed;
				if (network.OnAchievementsLoadComplete != null)
				{
					network.OnAchievementsLoadComplete();
				}
			}
		}

		[SerializeField]
		protected bool useDebugImplementation;
		[SerializeField]
		protected bool disableDebugImplementation;

		public event Action OnPlayerAuthenticated;
		public event Action OnPlayerLoggedOut;
		public event Action OnAchievementsLoadComplete;

		private IGamersNetworkImplementation _implementation;
		/// <summary>
		/// Holds the highest percent per achievement id reported while signed out; it is emptied
		/// into the implementation on sign-in.
		/// </summary>
		private readonly Dictionary<string, float> _pendingAchievements = new Dictionary<string, float>();

		public AchievementsLoadStatus achievementsLoadStatus { get; private set; }

		public bool isPlayerAuthenticated
		{
			// False until an implementation is set, so the static calls can use it as a guard.
			get { return _implementation != null && _implementation.IsPlayerAuthenticated(); }
		}

		/// <summary>
		/// The base version adds nothing and answers NotAvailable. An override calls
		/// AddImplementation and must return Success, or _Initialize stops with a warning.
		/// </summary>
		protected virtual GamersNetworkError _AddImplementations()
		{
			return GamersNetworkError.NotAvailable;
		}

		/// <summary>
		/// Only one implementation is held; a second call replaces the first.
		/// </summary>
		protected void AddImplementation(IGamersNetworkImplementation implementation)
		{
			_implementation = implementation;
		}

		public static void Initialize()
		{
			GamersNetwork network = DoesInstanceExist();
			if (network == null)
			{
				Debug.LogWarning("No GamersNetwork to initialize");
				return;
			}
			network._Initialize();
		}

		/// <summary>
		/// The implementation is created only on the first call, and a player who is already signed
		/// in skips Initialize, so a repeated call does not report sign-in twice.
		/// </summary>
		private void _Initialize()
		{
			if (_implementation == null)
			{
				GamersNetworkError error = _AddImplementations();
				if (error != GamersNetworkError.Success || _implementation == null)
				{
					Debug.LogWarning("GamersNetwork has no implementation: " + error);
					return;
				}
			}
			if (isPlayerAuthenticated)
			{
				return;
			}
			// A new Callbacks is passed on each call, and the implementation may call
			// PlayerAuthenticated before this returns.
			GamersNetworkError result = _implementation.Initialize(this, new Callbacks(this));
			if (result != GamersNetworkError.Success)
			{
				Debug.Log("GamersNetwork " + _implementation.GetImplementationID() + " not signed in: " + result);
			}
		}

		private void _OnPlayerAuthenticated()
		{
			// Queued achievements are sent before listeners run or loading starts, and their
			// result codes are not checked.
			foreach (KeyValuePair<string, float> achievement in _pendingAchievements)
			{
				_implementation.ReportAchievement(new Achievement(achievement.Key), achievement.Value);
			}
			_pendingAchievements.Clear();
			if (OnPlayerAuthenticated != null)
			{
				OnPlayerAuthenticated();
			}
			// Loading is set before the call so that a synchronous AchievementsLoaded can
			// overwrite it. The status check keeps a failing return code from replacing a result
			// that was already reported: Completed followed by an error code stays Completed.
			achievementsLoadStatus = AchievementsLoadStatus.Loading;
			if (_implementation.LoadAchievements() != GamersNetworkError.Success && achievementsLoadStatus == AchievementsLoadStatus.Loading)
			{
				new Callbacks(this).AchievementsLoaded(false);
			}
		}

		public static void Logout()
		{
			GamersNetwork network = DoesInstanceExist();
			// Logging out a player who is not signed in raises no event.
			if (network == null || !network.isPlayerAuthenticated)
			{
				return;
			}
			network._implementation.Logout();
			network.achievementsLoadStatus = AchievementsLoadStatus.NotLoaded;
			if (network.OnPlayerLoggedOut != null)
			{
				network.OnPlayerLoggedOut();
			}
		}

		// Percent runs from 0 to 100.
		public static void ReportAchievement(string id, float percent)
		{
			GamersNetwork network = DoesInstanceExist();
			if (network == null || network._implementation == null)
			{
				return;
			}
			if (network.isPlayerAuthenticated)
			{
				Log(network._implementation.ReportAchievement(new Achievement(id), percent), "ReportAchievement " + id);
			}
			else if (network._implementation.allowReportLater)
			{
				// For a new id TryGetValue leaves reported at 0, so the first percent is kept;
				// after that only a higher value replaces it, so 40 then 25 keeps 40. An
				// implementation whose allowReportLater is false drops the report.
				float reported;
				network._pendingAchievements.TryGetValue(id, out reported);
				network._pendingAchievements[id] = Mathf.Max(reported, percent);
			}
		}

		public static void ShowAchievements()
		{
			GamersNetwork network = DoesInstanceExist();
			if (network != null && network._implementation != null)
			{
				Log(network._implementation.ShowAchievements(), "ShowAchievements");
			}
		}

		// A null leaderboard shows all of them.
		public static void ShowLeaderboard(Leaderboard leaderboard)
		{
			GamersNetwork network = DoesInstanceExist();
			if (network != null && network._implementation != null)
			{
				Log(network._implementation.ShowLeaderboard(leaderboard), "ShowLeaderboard");
			}
		}

		private static void Log(GamersNetworkError result, string call)
		{
			if (result != GamersNetworkError.Success)
			{
				Debug.Log("GamersNetwork " + call + ": " + result);
			}
		}
	}
}
