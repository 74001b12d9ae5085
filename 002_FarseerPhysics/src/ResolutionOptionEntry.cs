/*
 * Offers a dropdown of the screen's supported resolutions, with duplicates dropped and any below
 * minWidth by minHeigth left out. The current window size is matched against this list to
 * preselect an entry and to tell whether the selection differs. ApplyOption changes width and
 * height while keeping the present fullscreen state.
 */
using System.Collections;
using System.Collections.Generic;
using TordeRel;
using TordeRel.CheatGui;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;

public class ResolutionOptionEntry : AOptionEntry
{
    /// <summary>
    /// Loads all available resolutions
    /// </summary>
    public TMP_Dropdown selectable;

    private List<Resolution> resolutions;

    public float minWidth = 1024;
    public float minHeigth = 768;

    [CheatGuiDisplayable(showGetter = true, showSetter = true)]
    public bool SomethingToApply_
    {
        get { return SomethingToApply(); }
    }

    protected override IEnumerable AwakeEx()
    {
        yield return base.AwakeEx();
        resolutions = Screen.resolutions.Distinct().Where(x => x.width >= minWidth && x.height >= minHeigth).ToList();
        // Orders by width and then height, both descending, then by refresh rate ascending. For
        // example, 1920x1080 comes before 1600x900, and 1920x1080 at 60 Hz comes before 1920x1080
        // at 144 Hz.
        resolutions.Sort((x, y) =>
        {
            if (x.width < y.width) return 1;
            if (x.width > y.width) return -1;
            if (x.height < y.height) return 1;
            if (x.height > y.height) return -1;
            if (x.refreshRate > y.refreshRate) return 1;
            if (x.refreshRate < y.refreshRate) return -1;
            return 0;
        });

        selectable.options.Clear();
        // If the filtered list is empty, it falls back to the current screen resolution, so the
        // dropdown always has at least one entry.
        if (resolutions.Count == 0) resolutions.Add(Screen.currentResolution);//might not happen
        for(int idx = 0; idx < resolutions.Count; idx++)
            selectable.options.Add(new TMP_Dropdown.OptionData(resolutions[idx].ToString()));
        selectable.value = resolutions.IndexOf(GetCurrentWindowResolution());
        selectable.RefreshShownValue();

        // The listener is attached after the initial value is set, so filling the dropdown does
        // not mark the entry as changed.
        selectable.onValueChanged.AddListener(SelectionChanged);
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
        var selection = resolutions[selectable.value];
        Screen.SetResolution(selection.width, selection.height, Screen.fullScreen);
    }

    protected override void CancelOption()
    {
    }

    protected override void SetValueFromProfile()
    {
        selectable.value = resolutions.IndexOf(GetCurrentWindowResolution());
        selectable.RefreshShownValue();
    }

    public override bool SomethingToApply()
    {
        if (resolutions == null) return false;
        var res = GetCurrentWindowResolution();
        return !res.Equals(resolutions[selectable.value]);
    }

    public Resolution GetCurrentWindowResolution()
    {
        int width = Screen.width;
        int height = Screen.height;
        // Matches on width and height only, so the first entry of that size wins; under the sort
        // order that is the one with the lowest refresh rate. With no match it returns a default
        // Resolution.
        Resolution res = resolutions.Where(x => x.width == width).Where(x => x.height == height).FirstOrDefault();
        return res;
    }
}
