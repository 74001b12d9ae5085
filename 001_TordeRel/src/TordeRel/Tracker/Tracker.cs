/*
 * Forwards analytics calls (errors, events, purchases, resource flows, progress and scores) to
 * every enabled tracker implementation found under the singleton's game object, and supplies
 * helpers that sort integers into logarithmic or linear buckets. Initialize runs from Awake when
 * initializeOnAwake is set, or can be called directly, and it collects and initializes the
 * implementations. Each static Track method checks isTracking and, if it holds, runs the same call
 * on each implementation in order through _Execute. Calls made before initialization, or while
 * tracking is switched off, are dropped without notice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TordeRel.Tracker
{
	public class Tracker : SingletonMonoBehaviour<Tracker>
	{
		public bool initializeOnAwake;

		public bool isInitialized { get; private set; }

		public static bool isTracking
		{
			get
			{
				// All four conditions must hold. The isInitialized check also ensures
				// _trackerImplementations has been filled before _Execute walks it. Because
				// _disableTracking is unsigned, <= 0 means exactly zero.
				return SingletonMonoBehaviour<Tracker>.DoesInstanceExist() &&
					   SingletonMonoBehaviour<Tracker>.Instance.isInitialized == true &&
					   _disableTracking <= 0 &&
					   _isTracking == true;
			}
		}

		private static bool _isTracking = true;

		private static uint _disableTracking = 0;

		private ITrackerImplementation[] _trackerImplementations;

		protected override void Awake()
		{
			base.Awake();

			if (this.initializeOnAwake)
			{
				Initialize();
			}
		}

		public static void Initialize()
		{
			SingletonMonoBehaviour<Tracker>.Instance._Initialize();
		}

		private void _Initialize()
		{
			// Searches this object and its children and keeps only enabled components. It casts
			// each one to MonoBehaviour for that check, so every implementation must be one.
			// Calling Initialize again rebuilds the list and initializes each implementation found
			// again.
			_trackerImplementations = GameObjectHelper.FindComponentsRecursive<ITrackerImplementation>(gameObject, false).Where(t => ((MonoBehaviour)t).enabled).ToArray();

			for (int i = 0; i < _trackerImplementations.Length; i++)
			{
				var t = _trackerImplementations[i];
				Debug.Log("Initializing Tracker Implementation " + t.GetType(), gameObject);
				t.Initialize();
			}

			// This is set only after every implementation's Initialize has returned, so tracking
			// stays off if one of them throws.
			isInitialized = true;
		}

		private void _Execute(Action<ITrackerImplementation> action)
		{
			for (int i = 0; i < _trackerImplementations.Length; i++)
			{
				action(_trackerImplementations[i]);
			}
		}

		public static void TrackError(string message, ErrorSeverity severity = ErrorSeverity.Error)
		{
			if (isTracking == false) return;
			
			SingletonMonoBehaviour<Tracker>.Instance._Execute(t => t.TrackError(message, severity));
		}

		public static void TrackEvent(string eventName)
		{
			if (isTracking == false) return;

			SingletonMonoBehaviour<Tracker>.Instance._Execute(t => t.TrackEvent(eventName));
		}

		public static void TrackEvent(string eventName, Dictionary<string, string> parameters)
		{
			if (isTracking == false) return;

			SingletonMonoBehaviour<Tracker>.Instance._Execute(t => t.TrackEvent(eventName, parameters));
		}

		public static void TrackPurchase(string currencyCode, int amountInCents, string itemType, string itemId, string cartType, Dictionary<string, string> additionalInfo = null)
		{
			if (isTracking == false) return;

			SingletonMonoBehaviour<Tracker>.Instance._Execute(t => t.TrackPurchase(currencyCode, amountInCents, itemType, itemId, cartType, additionalInfo));
		}

		public static void TrackPurchase_iOS(string currencyCode, int amountInCents, string itemType, string itemId, string cartType, string receipt, Dictionary<string, string> additionalInfo = null)
		{
			if (isTracking == false) return;

			SingletonMonoBehaviour<Tracker>.Instance._Execute(t => t.TrackPurchase_iOS(currencyCode, amountInCents, itemType, itemId, cartType, receipt, additionalInfo));
		}

		public static void TrackPurchase_GooglePlay(string currencyCode, int amountInCents, string itemType, string itemId, string cartType, string receipt, string signature, Dictionary<string, string> additionalInfo = null)
		{
			if (isTracking == false) return;

			SingletonMonoBehaviour<Tracker>.Instance._Execute(t => t.TrackPurchase_GooglePlay(currencyCode, amountInCents, itemType, itemId, cartType, receipt, signature, additionalInfo));
		}

		public static void TrackResourceReceived(string resourceType, float amount, string sourceItemID)
		{
			if (isTracking == false) return;

			SingletonMonoBehaviour<Tracker>.Instance._Execute(t => t.TrackResourceReceived(resourceType, amount, sourceItemID));
		}

		public static void TrackResourceSpent(string resourceType, float amount, string purchasedItemID)
		{
			if (isTracking == false) return;

			SingletonMonoBehaviour<Tracker>.Instance._Execute(t => t.TrackResourceSpent(resourceType, amount, purchasedItemID));
		}

		public static void TrackProgress(ProgressionStatus status, string progressionContext1, string progressionContext2)
		{
			if (isTracking == false) return;

			SingletonMonoBehaviour<Tracker>.Instance._Execute(t => t.TrackProgress(status, progressionContext1, progressionContext2));
		}

		public static void TrackScore(int score, string progressionContext1, string progressionContext2)
		{
			if (isTracking == false) return;

			SingletonMonoBehaviour<Tracker>.Instance._Execute(t => t.TrackScore(score, progressionContext1, progressionContext2));
		}

		// -------------------------------------------------------------
		// Distribution Helpers
		// -------------------------------------------------------------

		public static int DiscreteLogarithmicDistribution(int v, int vMax, int nrSegments)
		{
			return _DiscreteLogarithmicDistribution(v, vMax, nrSegments, false);
		}

		private static int _DiscreteLogarithmicDistribution(int v, int vMax, int nrSegments, bool roundUp = false)
		{
			if (v >= vMax) return vMax;
			if (v <= 0) return 0;

			// Scaling vMax by 0.999999 keeps the rebuilt bounds just under whole powers, so
			// CeilToInt lands on them. With v=50, vMax=1000 and 3 segments, log(50)/log(999.999)
			// is about 0.566, and times 3 that is 1.70, giving floor 1 and ceil 2. That gives
			// bounds 999.999^(1/3)→10 and 999.999^(2/3)→100.
			float fullLog = Mathf.Log(vMax * 0.999999f);
			float fullLogT = Mathf.Log(v) / fullLog;

			int t;
			int roundUpT = Mathf.CeilToInt(fullLogT * nrSegments);
			int roundDownT = Mathf.FloorToInt(fullLogT * nrSegments);
			// When v sits exactly on a segment edge the two roundings agree, so the upper bound
			// moves one segment on to keep the bucket non-empty. For example, v=1 gives t values 0
			// and 1, which are bounds 1 and 10 in the example above.
			if (roundDownT == roundUpT)
			{
				roundUpT++;
			}

			if (roundUp)
			{
				t = roundUpT;
			}
			else
			{
				t = roundDownT;
			}

			float tt = (float)t / (float)nrSegments;
			float exp = Mathf.Exp(tt * fullLog);
			return Mathf.CeilToInt(exp);
		}

		public static string DiscreteLogarithmicDistributionRange(int v, int vMax, int nrSegments)
		{
			if (v >= vMax) return ">=" + vMax;
			if (v < 0) return "<0";

			int low = _DiscreteLogarithmicDistribution(v, vMax, nrSegments);
			// The upper bound is the next bucket's start minus one, so v=50 above reports "10-99".
			// v=0 yields low 0 and high -1, so it reports just "0".
			int high = _DiscreteLogarithmicDistribution(v, vMax, nrSegments, true) - 1;

			if (low >= high)
			{
				return low.ToString();
			}

			return low.ToString() + "-" + high.ToString();
		}

		public static int DiscreteLinearDistribution(int v, int vMin, int vMax, int nrSegments)
		{
			return _DiscreteLinearDistribution(v, vMin, vMax, nrSegments, false);
		}

		private static int _DiscreteLinearDistribution(int v, int vMin, int vMax, int nrSegments, bool roundUp = false)
		{
			if (v > vMax) return vMax;
			if (v < vMin) return vMin;

			int v2 = v - vMin;
			int vMax_v = vMax - vMin;

			// Segments are equal float widths over vMin..vMax. For example, v=37 over 0..100 with
			// 10 segments gives size 10, floor 3 and ceil 4, so the bounds are 30 and 40.
			float size = (float)vMax_v / (float)nrSegments;

			int t;
			int roundUpT = Mathf.CeilToInt((float)v2 / size);
			int roundDownT = Mathf.FloorToInt((float)v2 / size);
			if (roundDownT == roundUpT)
			{
				roundUpT++;
			}

			if (roundUp)
			{
				t = roundUpT;
			}
			else
			{
				t = roundDownT;
			}

			// Rounding t*size lets fractional segment widths land on whole numbers, e.g. size 3.33
			// with t=2 gives vMin+7.
			return vMin + Mathf.RoundToInt(t * size);
		}

		public static string DiscreteLinearDistributionRange(int v, int vMin, int vMax, int nrSegments)
		{
			// This uses >= where _DiscreteLinearDistribution uses >, so a v equal to vMax is
			// reported as ">=vMax" and not as a bucket.
			if (v >= vMax) return ">=" + vMax;
			if (v < vMin) return "<" + vMin;

			int low = _DiscreteLinearDistribution(v, vMin, vMax, nrSegments);
			// The upper end is the next bucket's start minus one, so v=37 above reports "30-39".
			int high = _DiscreteLinearDistribution(v, vMin, vMax, nrSegments, true) - 1;

			if (low >= high)
			{
				return low.ToString();
			}

			return low.ToString() + "-" + high.ToString();
		}
	}
}
