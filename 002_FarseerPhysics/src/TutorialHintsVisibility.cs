using System.Collections;
using TordeRel;

/// <summary>
/// Visibility follows the tutorial's showHints flag each time a service changes.
/// </summary>
public class TutorialHintsVisibility : Visibility {
    protected Tutorial tutorial;

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(base.AwakeEx(), GetService(out tutorial));
    }

    protected override void OnServiceChanged() {
        base.OnServiceChanged();
        SetVisible(tutorial.showHints);
    }
}
