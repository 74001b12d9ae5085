/*
 * Shows the car count of the bound difficulty configuration as text, reusing one string builder
 * per instance.
 */
using TordeRel;

public class DriveConfigurationVehicleCount : UIText<IBinding<LevelTargetConfigEntry.LevelTargetDifficultyConfiguration>>
{
    GarbageFreeStringBuilder sb = new GarbageFreeStringBuilder(4);

    protected override string GetText(IBinding<LevelTargetConfigEntry.LevelTargetDifficultyConfiguration> service)
    {
        // Resetting the length lets the same builder be reused on every call.
        sb.Length = 0;
        sb.Append(service.Data.carCount);
        return sb.ToString();
    }
}
