/*
 * Lets the player choose a post-processing preset from a dropdown listing the localized names of
 * the PostFXOptionsManager presets in list order. Changing the dropdown only marks the entry as
 * changed. ApplyOption writes the chosen preset to the manager. SomethingToApply compares the
 * dropdown index with the index of the manager's selected preset.
 */
using System.Collections;
using TordeRel;
using TordeRel.CheatGui;
using TMPro;
using UnityEngine.Events;

public class PostFXOptionEntry : AOptionEntry
{
    private PostFXOptionsManager postFXManager;

    public TMP_Dropdown selectable;
    
    [CheatGuiDisplayable(showGetter = true, showSetter = true)]
    public bool SomethingToApply_
    {
        get { return SomethingToApply(); }
    }

    protected override IEnumerable AwakeEx()
    {
        yield return base.AwakeEx();
        yield return InitializationBehaviour.WaitAll(
                GetService(ref postFXManager)
            );

        selectable.onValueChanged.AddListener(SelectionChanged);
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();
        // The options are rebuilt only when the localizer has changed, so labels follow a language
        // switch; the selection is then reset to the manager's current preset.
        if (HasChanged(localizer))
        {
            selectable.options.Clear();
            for(int idx = 0; idx < postFXManager.fxPresets.Count; idx++)
            {
                var fXPreset = postFXManager.fxPresets[idx];
                var option = localizer.Text(fXPreset.presetDisplayNameLokaKey);
                selectable.options.Add(new TMP_Dropdown.OptionData(option));
            }
            // The dropdown index equals the preset index because options were added in fxPresets
            // order.
            selectable.value = postFXManager.fxPresets.IndexOf(postFXManager.selectedPreset);
            selectable.RefreshShownValue();
        }
    }

    protected override void OnDestroyEx()
    {
        base.OnDestroyEx();
        selectable.onValueChanged.RemoveListener(SelectionChanged);
    }

    void SelectionChanged(int arg0)
    {
        SetChanged();
    }

    protected override void OnDisableEx()
    {
        base.OnDisableEx();
    }

    protected override void ApplyOption()
    {
        postFXManager.selectedPreset = postFXManager.fxPresets[selectable.value];
    }

    protected override void CancelOption()
    {
    }

    protected override void SetValueFromProfile()
    {
        selectable.value = postFXManager.fxPresets.IndexOf(postFXManager.selectedPreset);
        selectable.RefreshShownValue();
    }

    public override bool SomethingToApply()
    {
        if (postFXManager.fxPresets == null) return false;
        // For example, with three presets and the second one selected the index is 1, so a
        // dropdown value of 2 returns true.
        return !(postFXManager.fxPresets.IndexOf(postFXManager.selectedPreset) == selectable.value);
    }
}
