/*
 * Shows the frame-rate presets as dropdown entries and, when options are applied, copies the
 * chosen preset into the FPS manager's selectedFPSPreset. It waits for the base services and the
 * FPS manager before it hooks the dropdown, and each pick is only marked with SetChanged. The
 * position of a preset in fpsPresets is its dropdown index, and every read and write below depends
 * on that.
 */
using TordeRel;
using TMPro;
using UnityEngine;

public class FPSOptionEntry : AOptionEntry
{
    private FPSOptionsManager fPSOptionManager;

    public TMP_Dropdown selectable;

    [TordeRel.CheatGui.CheatGuiDisplayable(true, true)]
    public bool SomethingToApply_
    {
        get { return SomethingToApply(); }
    }

    protected override System.Collections.IEnumerable AwakeEx()
    {
        yield return InitializationBehaviour.WaitAll(
            base.AwakeEx(),
            GetService(ref fPSOptionManager));

        selectable.onValueChanged.AddListener(SelectionChanged);
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();

        if (HasChanged(localizer))
        {
            // This selectable is special!
            // We have to update the options for every change of localization

            selectable.options.Clear();
            // Localized names are added in fpsPresets order, which keeps dropdown index and list
            // index equal.
            for (int i = 0; i < fPSOptionManager.fpsPresets.Count; i++)
            {
                var fpsPreset = fPSOptionManager.fpsPresets[i];
                var displayName = localizer.Text(fpsPreset.presetDisplayNameLokaKey);
                selectable.options.Add(new TMP_Dropdown.OptionData(displayName));
            }

            // Puts the current preset back on screen after the rebuild, because clearing the
            // options does not keep the shown entry.
            selectable.value = fPSOptionManager.fpsPresets.IndexOf(fPSOptionManager.selectedFPSPreset);
            selectable.RefreshShownValue();
        }
    }

    protected override void OnDestroyEx()
    {
        base.OnDestroyEx();
        selectable.onValueChanged.RemoveListener(SelectionChanged);
    }

    private void SelectionChanged(int arg0)
    {
        SetChanged();
    }

    protected override void OnDisableEx()
    {
        base.OnDisableEx();
    }

    protected override void ApplyOption()
    {
        // For example, with presets at indices 0 to 3 and the user on 1, this stores
        // fpsPresets[1], so SomethingToApply then compares 1 with 1 and gives false.
        fPSOptionManager.selectedFPSPreset = fPSOptionManager.fpsPresets[selectable.value];
    }

    protected override void CancelOption()
    {
        // Do nothing
    }

    protected override void SetValueFromProfile()
    {
        selectable.value = fPSOptionManager.fpsPresets.IndexOf(fPSOptionManager.selectedFPSPreset);
        selectable.RefreshShownValue();
    }

    /// <summary>
    /// This is true only when the dropdown differs from the stored preset's index; a null preset
    /// list gives false.
    /// </summary>
    public override bool SomethingToApply()
    {
        if (fPSOptionManager.fpsPresets == null)
            return false;

        return fPSOptionManager.fpsPresets.IndexOf(fPSOptionManager.selectedFPSPreset) != selectable.value;
    }
}
