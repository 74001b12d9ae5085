/*
 * Sends tracking calls to an IFlurryImplementation held in a field. Plain events pass through
 * directly, while resource, progress, score and purchase calls are rebuilt as named events with
 * string parameters and routed through the interface's own TrackEvent. Resource amounts are
 * rounded and replaced by the string from Tracker.DiscreteLogarithmicDistributionRange, using the
 * serialized maximum and segment count. Unity error and exception logs reach the backend through
 * LogHook.OnUnityLog when logUnityErrors is set at enable time. Every tracking call returns early
 * while flurryImplementation is null, and the log handler also requires isInitialized.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TordeRel.Tracker
{
	public class FlurryTrackerImplementation : MonoBehaviour, ITrackerImplementation
	{
		[SerializeField]
		public string appId;
		[SerializeField]
		private bool crashReport;
		/// <summary>
		/// These two values are read on every resource call and handed to
		/// Tracker.DiscreteLogarithmicDistributionRange, so changing them changes how later amounts
		/// are reported.
		/// </summary>
		[SerializeField]
		private int resourceMaxValue = 10000000;
		[SerializeField]
		private int resourceSegmentCount = 30;
		[SerializeField]
		private bool logUnityErrors = true;


		private IFlurryImplementation flurryImplementation = null;

		private bool isInitialized = false;
		/// <summary>
		/// Records whether OnEnable actually subscribed, so OnDisable only removes a handler that
		/// was added, even if logUnityErrors changed in between.
		/// </summary>
		private bool logHookActive = false;



		private void OnEnable()
		{
			// The subscription is decided once per enable, so toggling logUnityErrors while the
			// component is enabled takes effect only on the next enable.
			if(logUnityErrors)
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
			// A null or empty appId stops here with isInitialized left false, which keeps
			// _LogHandler from forwarding anything.
			if(string.IsNullOrEmpty(appId))
			{
				Debug.Log("No Flurry AppID specified, tracking disabled.");
				return;
			}

			if(flurryImplementation == null)
			{
				if(flurryImplementation != null)
				{
					flurryImplementation.Start(appId, crashReport);
				}
				isInitialized = true;
			}
		}

		void ITrackerImplementation.Deinitialize ()
		{
			// End is called before the reference is dropped, and isInitialized is cleared so the
			// log handler stops forwarding.
			if(flurryImplementation != null)
			{
				flurryImplementation.End();
			}
			flurryImplementation = null;

			isInitialized = false;
		}

		void ITrackerImplementation.TrackError (string message, ErrorSeverity severity)
		{
			if(flurryImplementation == null)
				return;

			// The enum member's name becomes the error identifier string and the message is passed
			// unchanged.
			flurryImplementation.LogError(severity.ToString(), message);
		}

		void ITrackerImplementation.TrackEvent (string eventName)
		{
			if(flurryImplementation == null)
				return;
			flurryImplementation.LogEvent(eventName, null, false);
		}

		void ITrackerImplementation.TrackEvent (string eventName, Dictionary<string, string> parameters)
		{
			if(flurryImplementation == null)
				return;

			flurryImplementation.LogEvent(eventName, parameters, false);
		}

		/// <summary>
		/// Routing through the interface's TrackEvent reuses its null check and LogEvent call; the
		/// amount is rounded to the nearest int first, so 7.6 is reported as the range for 8.
		/// </summary>
		void ITrackerImplementation.TrackResourceReceived (string resourceType, float amount, string sourceItemID)
		{
			if(flurryImplementation == null)
				return;

			((ITrackerImplementation)this).TrackEvent("ResourceReceived",
				new Dictionary<string, string>()
				{
					{"resourceType", resourceType},
					{"amount", Tracker.DiscreteLogarithmicDistributionRange(Mathf.RoundToInt(amount), resourceMaxValue, resourceSegmentCount)},
					{"sourceItemID", sourceItemID}
				});
		}

		/// <summary>
		/// The purchased item is stored under the key "sourceItemID", so received and spent events
		/// share one parameter layout.
		/// </summary>
		void ITrackerImplementation.TrackResourceSpent (string resourceType, float amount, string purchasedItemID)
		{
			if(flurryImplementation == null)
				return;

			((ITrackerImplementation)this).TrackEvent("ResourceSpent",
				new Dictionary<string, string>()
				{
					{"resourceType", resourceType},
					{"amount", Tracker.DiscreteLogarithmicDistributionRange(Mathf.RoundToInt(amount), resourceMaxValue, resourceSegmentCount)},
					{"sourceItemID", purchasedItemID}
				});
		}

		/// <summary>
		/// The status name is appended to "Progress", so each ProgressionStatus value produces its
		/// own event name.
		/// </summary>
		void ITrackerImplementation.TrackProgress (ProgressionStatus status, string progressionContext1, string progressionContext2)
		{
			if(flurryImplementation == null)
				return;

			((ITrackerImplementation)this).TrackEvent("Progress" + status.ToString(),
				new Dictionary<string, string>()
				{
					{"context1", progressionContext1},
					{"context2", progressionContext2}
				});
		}

		/// <summary>
		/// Unlike resource amounts, the score is sent exactly as its decimal string.
		/// </summary>
		void ITrackerImplementation.TrackScore (int score, string progressionContext1, string progressionContext2)
		{
			if(flurryImplementation == null)
				return;

			((ITrackerImplementation)this).TrackEvent("Score",
				new Dictionary<string, string>()
				{
					{"score", score.ToString()},
					{"context1", progressionContext1},
					{"context2", progressionContext2}
				});
		}


		#region Helper Functions
		private void _LogHandler(string logString, string stackTrace, LogType type)
		{
			if(flurryImplementation == null || !isInitialized)
				return;

			string mappedType = null;
			// Only Error and Exception are mapped; every other log type leaves mappedType null and
			// is dropped below.
			switch(type)
			{
				case LogType.Error:
				{
					mappedType = "UNITY_ERROR";
					break;
				}
				case LogType.Exception:
				{
					mappedType = "UNITY_EXCEPTION";
					break;
				}
			}

			if(mappedType != null)
			{
				// Message and stack trace are joined with a newline into a single error entry.
				flurryImplementation.LogError(mappedType, logString +"\n" +stackTrace);
			}
		}
		#endregion

		#region ITrackerImplementaiton - Economy
		public void TrackPurchase (string currencyCode, int amountInCents, string itemType, string itemId, string cartType, Dictionary<string, string> additionalInfo) {
			if(flurryImplementation == null)
				return;

			// Capacity covers the three fixed keys plus every extra entry; currencyCode and
			// amountInCents are not placed in the dictionary.
			int dictSize = 3 + (additionalInfo != null ? additionalInfo.Count : 0);
			Dictionary<string, string> dict = new Dictionary<string, string>(dictSize) {
					{"itemType", itemType},
					{"itemId", itemId},
					{"cartType", cartType}
			};

			if(additionalInfo != null)
			{
				foreach(KeyValuePair<string, string> pair in additionalInfo)
				{
					// Dictionary.Add throws ArgumentException if additionalInfo repeats
					// "itemType", "itemId" or "cartType".
					dict.Add(pair.Key, pair.Value);
				}
			}

            // Each parameter is written to the Unity console before the event is sent.
            foreach (KeyValuePair<string,string> pair in dict)
            {
                Debug.Log(pair.Key + " " + pair.Value);
            }

			((ITrackerImplementation)this).TrackEvent("Purchase", dict);
		}

		public void TrackPurchase_iOS (string currencyCode, int amountInCents, string itemType, string itemId, string cartType, string receipt, Dictionary<string, string> additionalInfo) {
			// The receipt is not used; the call is reported like an ordinary purchase.
			TrackPurchase(currencyCode, amountInCents, itemType, itemId, cartType, additionalInfo);
		}

		public void TrackPurchase_GooglePlay (string currencyCode, int amountInCents, string itemType, string itemId, string cartType, string receipt, string signature, Dictionary<string, string> additionalInfo) {
			// Receipt and signature are both dropped before forwarding.
			TrackPurchase(currencyCode, amountInCents, itemType, itemId, cartType, additionalInfo);
		}
		#endregion
	}
}
