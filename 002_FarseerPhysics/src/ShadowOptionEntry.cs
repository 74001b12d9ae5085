/*
 * Lets the player pick a shadow preset from the ShadowOptionsManager list through a dropdown
 * labelled with each preset's localized display name. Moving the dropdown only raises a change.
 * ApplyOption writes the preset to the manager. SetValueFromProfile puts the dropdown back on the
 * manager's selected preset.
 */
using System.Collections;
using TordeRel;
using TordeRel.CheatGui;
using TMPro;
using UnityEngine.Events;

public class ShadowOptionEntry : AOptionEntry
{
    private ShadowOptionsManager shadowOptionsManager;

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
                GetService(ref shadowOptionsManager)
            );

        selectable.onValueChanged.AddListener(SelectionChanged);
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();
        // Rebuilding runs only when the localizer changed, which relabels the presets after a
        // language switch and reselects the manager's current preset.
        if (HasChanged(localizer))
        {
            selectable.options.Clear();
            for (int idx = 0; idx < shadowOptionsManager.shadowPresets.Count; idx++)
            {
                var preset = shadowOptionsManager.shadowPresets[idx];
                var option = localizer.Text(preset.presetDisplayNameLokaKey);
                selectable.options.Add(new TMP_Dropdown.OptionData(option));
            }
            selectable.value = shadowOptionsManager.shadowPresets.IndexOf(shadowOptionsManager.selectedShadowPreset);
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
        // The dropdown index addresses shadowPresets directly because the options were added in
        // the same order.
        shadowOptionsManager.selectedShadowPreset = shadowOptionsManager.shadowPresets[selectable.value];
    }

    protected override void CancelOption()
    {
    }

    protected override void SetValueFromProfile()
    {
        selectable.value = shadowOptionsManager.shadowPresets.IndexOf(shadowOptionsManager.selectedShadowPreset);
    }

    public override bool SomethingToApply()
    {
        if (shadowOptionsManager.shadowPresets == null) return false;
        // True whenever the dropdown index differs from the position of selectedShadowPreset in
        // the list; with no preset list there is nothing to apply.
        return !(shadowOptionsManager.shadowPresets.IndexOf(shadowOptionsManager.selectedShadowPreset) == selectable.value);
    }
}
