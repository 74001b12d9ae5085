/*
 * On click, asks the SceneFader singleton to load QuickLoadingScene.
 */
using TordeRel;

public class ExitLevelButton : CSButton
{
    protected override void OnClicked()
    {
        SingletonInitializationBehaviour<SceneFader>.instance.LoadScene("QuickLoadingScene", true, -1f);
    }
}
