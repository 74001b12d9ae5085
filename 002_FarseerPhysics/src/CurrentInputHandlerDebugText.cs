/*
 * Shows IngameInputActions' current implementation debug text, refreshing it every frame through
 * UpdateText.
 */
using UnityEngine;

public class CurrentInputHandlerDebugText : UIText<IngameInputActions>
{
	protected override string GetText( IngameInputActions service ) {
		return service.CurrentImplementationDebugText();
	}
	void Update () {
		UpdateText();
	}
}
