/*
 * Binds a slider to one OptionsManager value chosen by soundType: music, effects or voice volume,
 * or controller cursor sensitivity. Values are written to the manager on every slider move rather
 * than on Apply. So ApplyOption and CancelOption do nothing, and SomethingToApply always returns
 * false.
 */
using TordeRel;
using TordeRel.CheatGui;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SliderOptionEntry : AOptionEntry
{
    public enum OptionType
    {
        Music, Fx, Voice,Sensitivity
    }
    public OptionType soundType;

    public Slider slider;

    
    [CheatGuiDisplayable(showGetter = true, showSetter = true)]
    public bool SomethingToApply_
    {
        get { return SomethingToApply(); }
    }

    protected override void CancelOption()
    { //volume change is applied directly, no need to act
    }

    protected override void ApplyOption()
    { //volume change is applied directly, no need to act
    }

    protected override void SetValueFromProfile()
    {
        switch (soundType)
        {
            case OptionType.Music:
                slider.value = optionsManager.musicVolume;
                break;
            case OptionType.Fx:
                slider.value = optionsManager.effectVolume;
                break;
            case OptionType.Voice:
                slider.value = optionsManager.voiceVolume;
                break;
            case OptionType.Sensitivity:
                slider.value = optionsManager.controllerCursorSensitivity;
                break;
        }
        // The slider is set from the profile before the listener is attached, so loading the
        // stored value is not written back. The listener stays attached until OnDisableEx removes
        // it.
        slider.onValueChanged.AddListener(SaveValue);
    }

    /// <summary>
    /// Writes the slider value straight to the same manager field that SetValueFromProfile reads
    /// for this soundType.
    /// </summary>
    void SaveValue(float value)
    {
        switch (soundType)
        {
            case OptionType.Music:
            optionsManager.musicVolume = value;
                break;
            case OptionType.Fx:
            optionsManager.effectVolume = value;
                break;
            case OptionType.Voice:
            optionsManager.voiceVolume = value;
                break;
            case OptionType.Sensitivity:
            optionsManager.controllerCursorSensitivity = value;
                break;
        }
    }

    protected override void OnDisableEx()
    {
        base.OnDisableEx();
        slider.onValueChanged.RemoveListener(SaveValue);
    }

    public override bool SomethingToApply()
    {
        return false;
    }
}
