/*
 * Base for level-state-listening behaviours whose serialized state needs a key that stays unique
 * per object.
 */
using UnityEngine.Events;
using TordeRel;
using UnityEngine;

public abstract class ASerializeWithLevelBase : LevelStateListeningInitializationBehaviour
{
	/// <summary>
	/// Appended to the serialization key so two copies of the same script on one object get
	/// separate entries.
	/// </summary>
	[Tooltip("This field is for a postfix for serialization if there is the same script on the same object a second time!")]
	public string optPostFix = string.Empty;
}
