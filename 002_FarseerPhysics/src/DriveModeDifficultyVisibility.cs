/*
 * Shows its object only while the level controller's current difficulty equals the inspector-set
 * mode, re-checking whenever a service change is signalled.
 */
using System.Collections;
using TordeRel;

public class DriveModeDifficultyVisibility : Visibility
{
    public SerializedLevel.Mode mode;
    private LevelController levelController;

    protected override IEnumerable AwakeEx()
    {
        yield return InitializationBehaviour.WaitAll(
            base.AwakeEx(),
            this.GetService(out this.levelController));
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();

        this.SetVisible(this.levelController.currentDifficulty == this.mode);
    }
}
