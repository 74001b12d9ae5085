/*
 * Shows a toggle for a screen setting chosen by toggleOption, where Fullscreen is the only case.
 * SetValueFromProfile sets the toggle from Screen.fullScreen. Flipping the toggle only raises a
 * change. ApplyOption copies the toggle state to Screen.fullScreen.
 */
using System.Collections;
using TordeRel;
using TordeRel.CheatGui;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ToggleOptionEntry : AOptionEntry
{

    public enum ToggleOption
    {
        Fullscreen
    }
    public ToggleOption toggleOption = ToggleOption.Fullscreen;
    public Toggle toggle;

    [CheatGuiDisplayable(showGetter = true, showSetter = true)]
    public bool SomethingToApply_
    {
        get { return SomethingToApply(); }
    }

    protected override IEnumerable AwakeEx()
    {
        yield return base.AwakeEx();
        toggle.onValueChanged.AddListener(ToggleChanged);
    }

    protected override void OnDestroyEx()
    {
        base.OnDestroyEx();
        toggle.onValueChanged.RemoveListener(ToggleChanged);
    }

    void ToggleChanged(bool arg0)
    {
        SetChanged();
    }

    protected override void CancelOption()
    {
    }

    protected override void ApplyOption()
    {
        switch (toggleOption)
        {
            case ToggleOption.Fullscreen:
                Screen.fullScreen = toggle.isOn;
                break;
        }
    }

    protected override void SetValueFromProfile()
    {
        switch (toggleOption)
        {
            case ToggleOption.Fullscreen:
                toggle.isOn = Screen.fullScreen;
                break;
        }
    }

    public override bool SomethingToApply()
    {
        // Reports a pending change whenever the toggle disagrees with the screen mode; for
        // example, the toggle on while windowed returns true.
        return !(Screen.fullScreen == toggle.isOn);
    }
}
