/*
 * When clicked, stores its inspector-set drive type as the level controller's current difficulty
 * and calls DriveMode(true) on the LevelStateManager singleton, but only if the selected level
 * reports that type as unlocked.
 */
using System.Collections;
using TordeRel;

public class DriveButton : CSButton
{
    public SerializedLevel.Mode driveType;  // given in the inspector

    private IBinding<LevelTargetInfo> selectedLevelBinding;
    private LevelController levelController;

    protected override IEnumerable AwakeEx()
    {
        // Waits for the base setup and both service lookups together before the button can use
        // them.
        yield return InitializationBehaviour.WaitAll(
            base.AwakeEx(),
            this.GetService(out selectedLevelBinding),
            this.GetService(out levelController));
    }

    protected override void OnClicked()
    {
        if(selectedLevelBinding.Data.DifficultyUnlocked(this.driveType))
        {
            this.levelController.currentDifficulty = this.driveType;
            SingletonInitializationBehaviour<LevelStateManager>.instance.DriveMode(true);
        }
    }
}
