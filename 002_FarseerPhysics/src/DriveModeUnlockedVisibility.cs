/*
 * Shows its object only when a level is bound and that level reports the inspector-set mode as
 * unlocked; re-evaluated on each service change.
 */
using System.Collections;
using TordeRel;

public class DriveModeUnlockedVisibility : Visibility
{
    public SerializedLevel.Mode mode;
    private IBinding<LevelTargetInfo> serializedLevelBinding;

    protected override IEnumerable AwakeEx()
    {
        yield return InitializationBehaviour.WaitAll(
            base.AwakeEx(),
            this.GetService(out this.serializedLevelBinding));
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();

        // With no level bound, the object is hidden instead of the null being dereferenced.
        this.SetVisible(serializedLevelBinding.Data != null && serializedLevelBinding.Data.DifficultyUnlocked(this.mode));
    }
}
