/*
 * Loads every configured language table the first time any language is needed, leaving out Chinese
 * tables when supportChinese is off. Loading is guarded by a one-shot flag and happens on the
 * first of AwakeEx, Initialize, SetLanguage or GetLanguageImplementation. So a lookup made before
 * this component has awakened still sees the languages. Each kept entry's name becomes the
 * language id registered with the base Localizer.
 */
using TordeRel;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class ConfigurableLocalizer : Localizer {
   [SerializeField]
   private LanguageNameAndTextFile[] localisations;
   private LanguageNameAndTextFile[] localisationsFiltered;
   public bool supportChinese = true;

   bool _languagesLoaded = false;

   public LanguageNameAndTextFile[] GetAvailableLocalisations() {
      return localisationsFiltered;
   }

   public bool IsInitialized() { return _languagesLoaded; }

   public void Initialize() {
      _ValidateLanguagesLoaded();
   }

   protected override IEnumerable AwakeEx() {
      yield return InitializationBehaviour.WaitAll(base.AwakeEx());

      Initialize();
   }

   void _ValidateLanguagesLoaded() {
      if (_languagesLoaded)
         return;

      // The flag is set before the empty check, so an empty list logs its error only once and is
      // never retried. Changing supportChinese after this point has no effect.
      _languagesLoaded = true;
      if (localisations.Length == 0) {
         Debug.LogError("No languages implemented");
         return;
      }
      FilterLocalisations();
      var localisations2 = GetAvailableLocalisations();
      foreach (var availLocalisation in localisations2) {
         LoadLocalisationTexts(availLocalisation.name , availLocalisation.textFile);
      }
   }

   private void FilterLocalisations() {
      localisationsFiltered = localisations.Where(l => IsLanguageSupported(l.name)).ToArray();
   }

   public bool IsLanguageSupported( string name ) {
      // The match ignores case and only checks the start of the name, so "ChineseSimplified" and
      // "chinese_tw" are both dropped.
      if (!supportChinese && name.ToLowerInvariant().StartsWith("chinese")) {
         return false;
      }

      return true;
   }

   public void LoadLocalisationTexts( string languageID , TextAsset textTabTable ) {
      var li = new LanguageImplementation(this , languageID);
      li.LoadTextsFromTabDelimitedTable(textTabTable.text);
      AddLanguageImplementation(li);
   }

   public override bool SetLanguage( string languageID ) {
      _ValidateLanguagesLoaded();
      if (base.SetLanguage(languageID)) {
         return true;
      }
      return false;
   }

   public override LanguageImplementation GetLanguageImplementation( string languageID ) {
      _ValidateLanguagesLoaded();
      return base.GetLanguageImplementation(languageID);
   }

   [Serializable]
   public class LanguageNameAndTextFile {
      public string name;
      public string localizedLanguageName;
      public TextAsset textFile;
      public Sprite flag;
   }
}
