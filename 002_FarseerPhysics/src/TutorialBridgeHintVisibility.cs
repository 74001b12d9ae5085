using System.Collections;
using System.Linq;
using TordeRel;

/// <summary>
/// Shows a hint only for bridges that the tutorial lists by name while hints are on.
/// </summary>
public class TutorialBridgeHintVisibility : Visibility {
    private Tutorial tutorial;
    private BridgeSaveDataRootBinding bridgeSaveRootBinding;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx(),
                       GetService(out tutorial),
                       GetService(out bridgeSaveRootBinding));
    }

    protected override void OnServiceChanged() {
        base.OnServiceChanged();
        // The bridge name must match an entry in hintNames exactly.
        SetVisible(this.tutorial.showHints && this.tutorial.hintNames.Contains(this.bridgeSaveRootBinding.bridgeName));
    }
}
