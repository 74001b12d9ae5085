/*
 * Picks the startup language and exposes a debug-menu list of languages. On awake it selects
 * fallbackLanguage as soon as the localizer is available, so text can resolve while the options
 * profile is still loading. It then tries, in order, a "lang" command-line value, the saved
 * profile choice and an automatic choice. The first one that names a loaded language wins. Every
 * attempt goes through _SelectLanguage, which normalises the id and reports whether the localizer
 * has it.
 */
using TordeRel;
using TordeRel.CheatGui;
using TordeRel.Coroutines.CustomCoroutines;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Cursor = TordeRel.CheatGui.Cursor;

public class LanguageSelector : InitializationBehaviour {
   public string fallbackLanguage = "English";
   private OptionsProfile optionsProfile;
   private ConfigurableLocalizer configurableLocalizer;

   protected override IEnumerable AwakeEx() {
      yield return InitializationBehaviour.WaitAll(base.AwakeEx() , GetService(ref configurableLocalizer));
      _SelectLanguage(fallbackLanguage);
      yield return GetService(ref optionsProfile);

      SetLanguage();
   }

   public void SetLanguage() {
      string cmdLang = string.Empty;
      string execString1 = string.Empty;
      string[] strArr = CommandLineHelper.commandLineArgs;
      foreach (var str in strArr) {
         execString1 += str;
         execString1 += " ";
      }
      Debug.Log("Command line args: " + execString1);

      if (CommandLineHelper.GetParam("lang" , ref cmdLang)) {
         Debug.Log("Set language from command line: " + cmdLang);
         if (_SelectLanguage(cmdLang))
            return;
      }

      // An empty saved value or "auto" means no explicit choice, so the automatic detection below
      // is used.
      if (!string.IsNullOrEmpty(optionsProfile.selectedLanguage) && optionsProfile.selectedLanguage != "auto") {
         if (_SelectLanguage(optionsProfile.selectedLanguage))
            return;
      }
      string langID = GetAutoLanguageID();
      _SelectLanguage(langID);
   }

   /// <summary>
   /// Tries the Steam client language when Steam is initialised, then the name of
   /// Application.systemLanguage, then fallbackLanguage. It returns the first that the localizer
   /// knows, matching case-insensitively. The check uses the id as given, before any normalisation
   /// by _SelectLanguage. If all three miss, it returns the literal "English" even if no such table
   /// is loaded.
   /// </summary>
   public string GetAutoLanguageID() {
      string langID = string.Empty;
      if (SteamManager.Initialized) {
         langID = SteamManager.Instance.getLanguage();
      }
      if (!string.IsNullOrEmpty(langID)
         && configurableLocalizer.GetLanguageImplementation(langID) != null) {
         return langID;
      } else {
         langID = Application.systemLanguage.ToString();
         if (!string.IsNullOrEmpty(langID)
            && configurableLocalizer.GetLanguageImplementation(langID) != null) {
            return langID;
         }

         langID = fallbackLanguage;
         if (!string.IsNullOrEmpty(langID)
            && configurableLocalizer.GetLanguageImplementation(langID) != null) {
            return langID;
         }

         return "English";
      }
   }

   private bool _SelectLanguage( string langID ) {
      // Underscores are removed so that, for example, "Chinese_Simplified" becomes
      // "ChineseSimplified". A bare "Chinese" is then treated as the simplified table.
      langID = langID.Replace("_" , string.Empty);

      if (langID == "Chinese") {
         langID = "ChineseSimplified";
      }

      if (configurableLocalizer.GetLanguageImplementation(langID) != null) {
         configurableLocalizer.SetLanguage(langID);
         return true;
      } else {
         Debug.Log("Language implementation not found: " + langID);
         return false;
      }
   }

   /// <summary>
   /// Returns the first two characters, which is the language part of codes such as "pt-br" or
   /// "pt".
   /// </summary>
   private string _GetLanguageWithoutDialect( string lang ) {
      if (lang.Length <= 2) {
         return lang;
      } else {
         return lang.Substring(0 , 2);
      }
   }

   /// <summary>
   /// Skips the two-letter code and its separator. For example, "zh-tw" gives "tw", and "zh-hant"
   /// gives "hant".
   /// </summary>
   private string _GetDialect( string lang ) {
      if (lang.Length <= 3) {
         return string.Empty;
      } else {
         return lang.Substring(3);
      }
   }

   /// <summary>
   /// Maps a lowercased locale code to a table name by its two-letter prefix. The iOS form marks
   /// traditional Chinese with dialect "hant", while other platforms use "tw". Unknown prefixes log
   /// and give "English", and an empty code is returned unchanged. Both "ko" and "kr" map to
   /// Korean.
   /// </summary>
   private string _Translate_Language_Code( string langID , bool iOS ) {
      langID = langID.ToLowerInvariant();
      if (langID.Length == 0)
      {
         return langID;
      }

      string langWithoutDialect = _GetLanguageWithoutDialect(langID);
      string dialect = _GetDialect(langID);

      switch (langWithoutDialect) {
         case "en":
            return "English";
         case "de":
            return "German";
         case "fr":
            return "French";
         case "zh":
            if (iOS) {
               if (dialect == "hant") {
                  return "ChineseTraditional";
               } else {
                  return "Chinese";
               }
            } else {
               if (dialect == "tw") {
                  return "ChineseTraditional";
               } else {
                  return "Chinese";
               }
            }
         case "it":
            return "Italian";
         case "ja":
            return "Japanese";
         case "ko":
            return "Korean";
         case "kr":
            return "Korean";
         case "ru":
            return "Russian";
         case "es":
            return "Spanish";
         case "pt":
            return "Portuguese";
         case "tr":
            return "Turkish";
         case "nl":
            return "Dutch";
         default:
            Debug.Log("Unknown language: " + langID);
            return "English";
      }
   }

   [CheatGuiCustomContent]
   private Cursor ChangeLanguage( Cursor cursor ) {
      // Lists only the tables that passed the Chinese filter, with one button per table, in
      // configuration order.
      var localizations = configurableLocalizer.GetAvailableLocalisations().Select(l => l.name);
      foreach (var name in localizations) {
         Rect rect = cursor.Allocate(CheatGui.buttonHeight);
         if (GUI.Button(rect , name)) {
            configurableLocalizer.SetLanguage(name);
         }

      }
      return cursor;
   }
}
