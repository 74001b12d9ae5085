/*
 * Analytics tracking contract covering errors with a severity and events with optional parameters.
 * It also covers purchases in three forms (generic, with an iOS receipt, and with a Google Play
 * receipt and signature), resource flows, progression and scores.
 */
using System.Collections.Generic;

namespace TordeRel.Tracker
{
	public enum ErrorSeverity
	{
		Undefined,
		Debug,
		Info,
		Warning,
		Error,
		Critical
	}

	public interface ITrackerImplementation
	{
		void Initialize();
		void Deinitialize();
		/// <summary>
		/// Severity is Error when the caller omits it; the default comes from this declaration when
		/// the call is made through the interface.
		/// </summary>
		void TrackError(string message, ErrorSeverity severity = ErrorSeverity.Error);
		void TrackEvent(string eventName);
		void TrackEvent(string eventName, Dictionary<string, string> parameters);
		/// <summary>
		/// amountInCents is an int in minor units, e.g. 4.99 in a currency with cents is passed as
		/// 499.
		/// </summary>
		void TrackPurchase(string currencyCode, int amountInCents, string itemType, string itemId, string cartType, Dictionary<string, string> additionalInfo = null);
		void TrackPurchase_iOS(string currencyCode, int amountInCents, string itemType, string itemId, string cartType, string receipt, Dictionary<string, string> additionalInfo = null);
		void TrackPurchase_GooglePlay(string currencyCode, int amountInCents, string itemType, string itemId, string cartType, string receipt, string signature, Dictionary<string, string> additionalInfo = null);
		void TrackResourceReceived(string resourceType, float amount, string sourceItemID);
		void TrackResourceSpent(string resourceType, float amount, string purchasedItemID);
		void TrackProgress(ProgressionStatus status, string progressionContext1, string progressionContext2);
		void TrackScore(int score, string progressionContext1, string progressionContext2);
	}

	public enum ProgressionStatus
	{
		Undefined,
		Start,
		Complete,
		Fail
	}
}
