/*
 * On click, calls SimulationMode(true) on the LevelStateManager singleton.
 */
using TordeRel;

public class SimulateButton : CSButton
{
    protected override void OnClicked()
    {
        SingletonInitializationBehaviour<LevelStateManager>.instance.SimulationMode(true);
    }
}
