/*
 * Shows its object whenever Cheat allows the GUI, evaluated each time OnServiceChanged runs; the
 * Cheat service is resolved during Awake.
 */
using TordeRel;
using System.Collections;

public class IsCheatGuiAllowedVisibility : Visibility
{
    private Cheat cheat;

    protected override IEnumerable AwakeEx()
    {
        yield return InitializationBehaviour.WaitAll(base.AwakeEx(), GetService(out cheat));
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();
        this.SetVisible(cheat.allowGui);
    }
}
