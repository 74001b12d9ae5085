/*
 * Derives the difficulty configuration for the inspector-set mode from the bound level target
 * info, exposing it as its own binding.
 */
using TordeRel;

public class DriveConfigurationBinding : BindingToBinding<LevelTargetInfo, LevelTargetConfigEntry.LevelTargetDifficultyConfiguration>
{
    public SerializedLevel.Mode mode;

    protected override LevelTargetConfigEntry.LevelTargetDifficultyConfiguration GetData(LevelTargetInfo source)
    {
        return source.GetConfiguration(mode);
    }
}
