/*
 * Finds the IControllerSelectable on the assigned info button at Awake and logs an error if the
 * button or the component is missing.
 */
using UnityEngine;

public class OptionEntryInfoButtonProvider : MonoBehaviour {
	
	public GameObject InfoButton;
	
	private IControllerSelectable selectable;
	
	private void Awake()
	{
		if(InfoButton == null)
		{
			Debug.LogError("No info-Button found", this.gameObject);
			return;
		}
		
		// The non-generic lookup by type allows searching for an interface.
		selectable = InfoButton.GetComponent(typeof(IControllerSelectable)) as IControllerSelectable;
		
		if(selectable == null)
		{
			Debug.LogError("Assigned info Button is no IControllerSelectable", this.gameObject);
			return;
		}
	}
}
