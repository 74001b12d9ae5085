/*
 * Analytics back-end contract: Start with an app ID, log events or errors, end timed events by
 * name, then End.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("TordeRel/IFlurryImplementation")]
internal interface IFlurryImplementation
{
	void Start(string flurryAppID, bool crashReport);
	void End();
	void LogEvent(string eventName, Dictionary<string, string> parameters, bool isTimed);
	void EndTimedEvent(string eventName);
	void LogError(string errorId, string message);
}
