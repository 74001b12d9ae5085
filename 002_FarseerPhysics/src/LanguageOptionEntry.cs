/*
 * Fills a TMP dropdown with every localisation the localizer reports, showing each one's localized
 * name and flag, with an asterisk on the auto-detected language. Picking an entry switches the
 * language at once through the language selector and raises a change. Because of that, ApplyOption
 * and CancelOption have nothing to do and SomethingToApply stays false.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TordeRel;
using TordeRel.CheatGui;
using TMPro;
using UnityEngine.Events;

public class LanguageOptionEntry : AOptionEntry
{
    /// <summary>
    /// Loads all available languages and shows them in the drop down
    /// </summary>

    private LanguageSelector languageSelector;

    public TMP_Dropdown selectable;

    /// <summary>
    /// Pairs each localisation name with the exact text shown for it, so a dropdown label can be
    /// mapped back to its language.
    /// </summary>
    private List<LangMapping> languageMapping = new List<LangMapping>();

    struct LangMapping
    {
        public string locaName;
        public string shownText;
    }

    [CheatGuiDisplayable(showGetter = true, showSetter = true)]
    public bool SomethingToApply_
    {
        get { return SomethingToApply(); }
    }

    protected override IEnumerable AwakeEx()
    {
        yield return base.AwakeEx();
        yield return InitializationBehaviour.WaitAll(
                GetService(ref languageSelector)
            );

        selectable.onValueChanged.AddListener(SelectionChanged);

        selectable.options.Clear();
        
        string autoId = languageSelector.GetAutoLanguageID();
        TMP_Dropdown.OptionData currentLocaOption = null;
        var locaNames = localizer.GetAvailableLocalisations();
        for(int idx = 0; idx < locaNames.Length; idx++)
        {
            var localisation = locaNames[idx];
            // When the name equals the auto ID, the entry's label gets a trailing asterisk. The
            // mapping stores the same starred text, so label lookups still match.
            var option = localisation.localizedLanguageName + (localisation.name == autoId ? "*" : string.Empty);
            languageMapping.Add(new LangMapping() { locaName  = localisation.name, shownText = option});
            var optionData = new TMP_Dropdown.OptionData(option);
            optionData.image = localisation.flag;
            selectable.options.Add(optionData);
            if (localisation.name == localizer.currentLanguage)
               currentLocaOption = optionData;
        }
        selectable.value = selectable.options.IndexOf(currentLocaOption);
        selectable.RefreshShownValue();
    }

    void SelectionChanged(int arg0)
    {
        // Maps the selected option's label back to its localisation name through languageMapping
        // instead of using the dropdown index.
        string language = languageMapping.First(x => x.shownText == selectable.options[selectable.value].text).locaName;
        string autoId = languageSelector.GetAutoLanguageID();
        // Picking the auto-detected language stores the literal "auto" instead of its name; any
        // other pick stores the localisation name.
        optionsManager.selectedLanguage = language == autoId ? "auto" : language;
        languageSelector.SetLanguage();
        SetChanged();
    }

    protected override void OnDestroyEx()
    {
        base.OnDestroyEx();
        selectable.onValueChanged.RemoveListener(SelectionChanged);
    }

    protected override void OnDisableEx()
    {
        base.OnDisableEx();
    }

    protected override void ApplyOption()
    {
    }

    protected override void CancelOption()
    {
    }

    protected override void SetValueFromProfile()
    {
    }

    /// <summary>
    /// Language changes take effect in SelectionChanged, so nothing is ever left pending.
    /// </summary>
    public override bool SomethingToApply()
    {
        return false;
    }
}
