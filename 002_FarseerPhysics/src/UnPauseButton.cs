/*
 * On click, calls UnPause(false) on the LevelStateManager singleton.
 */
using TordeRel;

public class UnPauseButton : CSButton
{
    protected override void OnClicked()
    {
        SingletonInitializationBehaviour<LevelStateManager>.instance.UnPause(false);
    }
}
