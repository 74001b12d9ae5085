/*
 * Holds a settable flag recording whether an option entry can be selected.
 */
using UnityEngine;
using TordeRel;
using UnityEngine.UI;

public class OptionEntrySelectableChecker : InitializationBehaviour {

	public bool IsSelectable {get; set;}
}
