/*
 * When clicked, makes the bound target the selected one, then loads the quick loading scene only
 * if both the selected level package and that target are unlocked, logging an error otherwise.
 */
using System.Collections;
using TordeRel;

public class CanvasEnterLevelButton : CSButton
{

    private IBinding<TargetInfo> targetRootBinding;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx(), GetService(out targetRootBinding));

    }

    protected override void OnClicked()
    {
        // Selection happens before the unlock checks, so a locked target still ends up selected
        // even when no scene loads.
        SingletonInitializationBehaviour<TargetManager>.instance.SetSelectedTarget(targetRootBinding.Data, 0f);

        if (!SingletonInitializationBehaviour<LevelPackages>.instance.SelectedLevelPackage.IsUnlocked())
        {
            UnityEngine.Debug.LogError("LevelPackage is not unlocked!");
            return;
        }

        if (!SingletonInitializationBehaviour<TargetManager>.instance.SelectedTarget.IsTargetUnlocked())
        {
            UnityEngine.Debug.LogError("Level is not Unlocked!");
            return;
        }

        SingletonInitializationBehaviour<SceneFader>.instance.LoadScene("QuickLoadingScene", true);
    }
}
