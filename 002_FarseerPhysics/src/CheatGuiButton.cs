using TordeRel;
using TordeRel.CheatGui;
using System.Collections;
using UnityEngine;

/// <summary>
/// Button that enables the cheat gui if it is allowed.
/// </summary>
public class CheatGuiButton : CSButton
{
    private CheatGui cheatGui;
    private Cheat cheat;

    protected override IEnumerable AwakeEx()
    {
        yield return InitializationBehaviour.WaitAll(base.AwakeEx(), GetService(out cheatGui), GetService(out cheat));
    }

    protected override void OnClicked()
    {
        // Clicking enables the cheat GUI only when allowed; when not allowed, a click disables it.
        cheatGui.enabled = cheat.allowGui;
    }
}
