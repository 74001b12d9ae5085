/*
 * On click, calls Pause on the LevelStateManager singleton.
 */
using TordeRel;

public class PauseButton : CSButton
{
	protected override void OnClicked()
	{
		SingletonInitializationBehaviour<LevelStateManager>.instance.Pause();
	}
}
