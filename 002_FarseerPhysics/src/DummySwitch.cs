using UnityEngine;
using TordeRel;

/// <summary>
/// Fake switch for testing purposes.
/// Use when testing a Switch-System-Entity without actually placing a switch.
/// </summary>
[SerializeWithLevel]
public class DummySwitch : LevelStateListeningInitializationBehaviour
{
	/// <summary>
	/// Serialized name that stands in for a real switch's name where a hierarchy switch is looked
	/// up.
	/// </summary>
	[SerializeFieldWithLevel(22)] public SwitchSystem.SwitchName switchName;
}
