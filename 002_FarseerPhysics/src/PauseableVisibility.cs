/*
 * Shows its object only while the level controller's PauseFunctionEnabled returns true, re-checked
 * on every service change notification.
 */
using System.Collections;
using TordeRel;

public class PauseableVisibility : Visibility
{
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

        this.SetVisible(this.levelController.PauseFunctionEnabled());
    }
}
