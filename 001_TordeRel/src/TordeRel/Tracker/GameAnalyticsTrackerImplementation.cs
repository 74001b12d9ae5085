/*
 * Passes tracking calls to the static GameAnalytics SDK once Initialize has set isInitialized;
 * before that, or after Deinitialize, every tracking call does nothing. ErrorSeverity and
 * ProgressionStatus are cast straight to the GameAnalytics enums, and because a cast keeps the
 * numeric value, their members must line up by value. Parameterized events are flattened into one
 * design event per dictionary entry. Unity log messages become GameAnalytics error events through
 * LogHook, filtered by logLevel, with the stack trace and optional device details appended.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using GameAnalyticsSDK;

namespace TordeRel.Tracker 
{
	public class GameAnalyticsTrackerImplementation : MonoBehaviour, ITrackerImplementation
	{

		/// <summary>
		/// Levels are ordered because the log handler compares them with &gt;=; for example,
		/// Warnings forwards warnings, errors and exceptions but not plain logs.
		/// </summary>
		public enum LogLevel
		{
		    None = 0,
		    Errors = 1,
		    Warnings = 2,
		    DebugInfos = 3
		}
		[SerializeField]
		public LogLevel logLevel = LogLevel.Errors;
		[SerializeField]
		[Tooltip("You must specify a ResourceItemType with this name in the GameAnylyics settings")]
		public string defaultResourceItemType = "default";
		[SerializeField]
		public bool logInternalGameAnalyticsErrors;
		[SerializeField]
		public bool addDeviceInfosToErrorLog;

		
		[SerializeField]
		public string gameKey = string.Empty;

		public string secretKey = string.Empty;

		private bool isInitialized = false;
		private bool logHookActive = false;


		private void OnEnable()
		{
			// With None at enable time the handler is never subscribed, so raising logLevel later
			// needs a re-enable.
			if(logLevel != LogLevel.None)
			{
				LogHook.OnUnityLog += _LogHandler;
				logHookActive = true;
			}
		}

		private void OnDisable()
		{
			if(logHookActive)
			{
				logHookActive = false;
				LogHook.OnUnityLog -= _LogHandler;
			}
		}


		void ITrackerImplementation.Initialize ()
		{
			// A gameKey of "disable" or "disabled" leaves isInitialized false, which silences
			// every tracking call and the log handler.
			if(gameKey == "disable" || gameKey == "disabled")
			{
				return;
			}
			var settings = GameAnalytics.SettingsGA;
			// A missing platform setup is only reported; initialization still continues.
			if(settings.GetAvailablePlatforms()==null)
			{
				Debug.LogError("Game Analytics not set up correctly");
			}
			
			// GameAnalytics.Initialize is called here only when the SDK is not set to initialize
			// itself on Awake.
			if(!GameAnalytics.SettingsGA.autoInitializeOnAwake) 
			{
				GameAnalytics.Initialize(gameKey, secretKey);
			}
			
			isInitialized = true;
			
			Debug.Log("GameAnalytics initialized with log level " +logLevel);
		}

		void ITrackerImplementation.Deinitialize ()
		{
			if(isInitialized)
			{
				// Manual session handling is switched on just long enough to end the session and
				// then switched off again.
				GameAnalytics.SetEnabledManualSessionHandling(true);
				GameAnalytics.EndSession();
				GameAnalytics.SetEnabledManualSessionHandling(false);
			}
			isInitialized = false;
		}

		void ITrackerImplementation.TrackError (string message, ErrorSeverity severity)
		{
			if(isInitialized)
			{
				GameAnalytics.NewErrorEvent((GAErrorSeverity)severity, message);
			}
		}

		void ITrackerImplementation.TrackEvent (string eventName)
		{
			if(isInitialized)
			{
				GameAnalytics.NewDesignEvent(eventName);
			}
		}

		void ITrackerImplementation.TrackEvent (string eventName, Dictionary<string, string> parameters)
		{
			if(!isInitialized)
			{
				return;
			}

			// A null dictionary throws at Count; for example, eventName "Shop" with
			// {"item":"sword"} sends the single design event "Shop:item:sword".
			int count = parameters.Count;
			for (int i = 0; i < count; ++i) {
				KeyValuePair<string, string> item = parameters.ElementAt(i);
				GameAnalytics.NewDesignEvent(eventName + ":" +item.Key + ":" +item.Value);
			}
		}

		void ITrackerImplementation.TrackResourceReceived (string resourceType, float amount, string sourceItemID)
		{
			if(!isInitialized)
			{
				return;
			}
			// Source marks a gain and Sink a spend; defaultResourceItemType fills the item-type
			// slot, and the item ID is passed as the item identifier.
			GameAnalytics.NewResourceEvent(GAResourceFlowType.Source,resourceType, amount, defaultResourceItemType, sourceItemID);
		}

		void ITrackerImplementation.TrackResourceSpent (string resourceType, float amount, string purchasedItemID)
		{
			if(!isInitialized)
			{
				return;
			}
			GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink,resourceType, amount, defaultResourceItemType, purchasedItemID);
		}

		void ITrackerImplementation.TrackProgress (ProgressionStatus status, string progressionContext1, string progressionContext2)
		{
			if(!isInitialized)
			{
				return;
			}
			GameAnalytics.NewProgressionEvent((GAProgressionStatus)status, progressionContext1, progressionContext2);
		}

		void ITrackerImplementation.TrackScore (int score, string progressionContext1, string progressionContext2)
		{
			if(!isInitialized)
			{
				return;
			}
			// A score is reported as a completed progression carrying only the first context and
			// the score; progressionContext2 is not sent.
			GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, progressionContext1, score);
		}

		#region Helper Functions
		/// <summary>
		/// Floors after scaling, so 1.999f becomes 199 cents.
		/// </summary>
		private static int GetAmountInCent(float purchaseCosts)
		{
			return Mathf.FloorToInt(purchaseCosts * 100f);
		}

		private void _LogHandler(string logString, string stackTrace, LogType type)
		{
			if(!isInitialized)
				return;

			// Filter logs comming from GameAnalytics
			if(!logInternalGameAnalyticsErrors && logString.StartsWith("GA Error"))
				return;


			// The stack trace is appended only when Unity supplies one.
			string message = logString;
			if(!string.IsNullOrEmpty(stackTrace))
				message += "\n--- Stack ---\n"+ stackTrace;

			if(addDeviceInfosToErrorLog)
			{
				// Example how to add additional Infos to the log (adds the device model, operating system name and language)
				message += "\nDevice: " + SystemInfo.deviceModel + " OS: " +SystemInfo.operatingSystem + " " +Application.systemLanguage;
			}


			// Exceptions map to Critical but share the Errors threshold with errors; log types
			// without a case, such as asserts, are dropped.
			switch(type)
			{
				case LogType.Log: 
				{
					if(logLevel >= LogLevel.DebugInfos)
					{
						GameAnalytics.NewErrorEvent(GAErrorSeverity.Info, message);
					}
					break;
				}
				case LogType.Warning: 
				{
					if(logLevel >= LogLevel.Warnings)
					{
						GameAnalytics.NewErrorEvent(GAErrorSeverity.Warning, message);
					}
					break;
				}
				case LogType.Error: 
				{
					if(logLevel >= LogLevel.Errors)
					{
						GameAnalytics.NewErrorEvent(GAErrorSeverity.Error, message);
					}
					break;
				}
				case LogType.Exception: 
				{
					if(logLevel >= LogLevel.Errors)
					{
						GameAnalytics.NewErrorEvent(GAErrorSeverity.Critical, message);
					}
					break;
				}
			}
		}
		#endregion


		#region ITrackerImplementaiton - Economy
		public void TrackPurchase (string currencyCode, int amountInCents, string itemType, string itemId, string cartType, Dictionary<string, string> additionalInfo) {
			if(!isInitialized)
			{
				return;
			}
			
			// additionalInfo is not sent; only the five business-event fields reach the SDK.
			GameAnalytics.NewBusinessEvent(currencyCode, amountInCents, itemType, itemId, cartType);
		}

		public void TrackPurchase_iOS (string currencyCode, int amountInCents, string itemType, string itemId, string cartType, string receipt, Dictionary<string, string> additionalInfo) {
			if(!isInitialized)
			{
				return;
			}

		}

		public void TrackPurchase_GooglePlay (string currencyCode, int amountInCents, string itemType, string itemId, string cartType, string receipt, string signature, Dictionary<string, string> additionalInfo) {
			if(!isInitialized)
			{
				return;
			}

		}
		#endregion
	}
}
