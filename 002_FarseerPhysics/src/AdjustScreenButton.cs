/*
 * Clicking the button loads the AdjustScreen scene through the shared SceneFader instance.
 */
using UnityEngine;
public class AdjustScreenButton : CSButton {

	protected override void OnClicked () {
		TordeRel.SingletonInitializationBehaviour<SceneFader>.instance.LoadScene( "AdjustScreen", false, -1f );
	}
}
