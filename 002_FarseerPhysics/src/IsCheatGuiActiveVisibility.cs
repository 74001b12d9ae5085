/*
 * Polls every frame and shows its object while the cheat GUI is enabled.
 */
using TordeRel;
using TordeRel.CheatGui;

public class IsCheatGuiActiveVisibility : Visibility
{
    private void Update()
    {
        this.SetVisible(CheatGui.Instance.enabled);
    }
}
