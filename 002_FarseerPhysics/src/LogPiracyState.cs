/*
 * Waits until the piracy detector and the game tracker services are available. It then logs the
 * detected piracy state once and reports it to the tracker.
 */
using System.Collections;
using TordeRel;
using UnityEngine;

public class LogPiracyState : InitializationBehaviour
{
	PiracyDetector piracyDetector;
	GameTracker tracker;

	protected override IEnumerable AwakeEx ()
	{
		yield return WaitAll (
			base.AwakeEx (), 
			GetService (ref piracyDetector), 
			GetService (ref tracker));

		Debug.Log ("Piracy State: " + piracyDetector.state);
		tracker.TrackPiracy (piracyDetector.state);
	}
}
