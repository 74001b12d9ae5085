/*
 * Shows this object only while the post-FX manager's selected preset name is in visibleOnPresets,
 * and checks again on every service change.
 */
using System.Collections.Generic;
using TordeRel;

public class FXSettingsVisibility : Visibility
{
    private PostFXOptionsManager postFxManager;

    public List<string> visibleOnPresets = new List<string>
    {
        "Medium",
        "High"
    };

    protected override System.Collections.IEnumerable AwakeEx()
    {
        yield return InitializationBehaviour.WaitAll(
            base.AwakeEx(),
            GetService(ref postFxManager));
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();
        // List.Contains matches whole names and is case-sensitive, so a preset named "Low" or
        // "high" hides the object.
        SetVisible(visibleOnPresets.Contains(postFxManager.selectedPreset.presetName));
    }
}
