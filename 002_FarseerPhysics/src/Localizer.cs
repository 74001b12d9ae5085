/*
 * Base class that stores loaded languages by lowercased id and answers text requests through the
 * current language. Subclasses fill the table through AddLanguageImplementation and may override
 * lookup and selection. The three prefix fields define the id scheme that
 * LanguageImplementation.GetText uses to find desktop and no-store variants.
 */
using TordeRel;
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class Localizer : InitializationBehaviour {
   public const string errorPrefix = "ERR";

   LanguageImplementation _currentLanguage;
   string _currentLanguageID;
   public string prefix_Desktop = "LC_DESKTOP_";
   public string prefix_noStore = "LC_NOSTORE_";
   public string identifierPrefix = "LC_";

   public LanguageImplementation currentLanguageImplementation {
      get {
         return _currentLanguage;
      }
   }

   public string currentLanguage {
      get {
         return _currentLanguageID;
      }

      set {
         this.SetLanguage(value);
      }
   }

   private Dictionary<string , LanguageImplementation> _languages = new Dictionary<string , LanguageImplementation>();

   public virtual bool SetLanguage( string languageID ) {
      // The current language is overwritten before the null check. An unknown id therefore leaves
      // no current language while currentLanguage still reports the previous id, and Text then
      // returns the no-language error.
      this._currentLanguage = GetLanguageImplementation(languageID);
      if (_currentLanguage == null) {
         Debug.LogError("Language with ID '" + languageID + "' does not exist");
         return false;
      }

      this._currentLanguageID = languageID;
      // Notification is sent only after both fields are updated, and only on success.
      base.SetChanged();
      return true;
   }

   public virtual LanguageImplementation GetLanguageImplementation( string languageID ) {
      LanguageImplementation result;
      if (!_languages.TryGetValue(languageID.ToLowerInvariant() , out result)) {
         return null;
      } else {
         return result;
      }
   }

   /// <summary>
   /// Ids differing only in case collide. The first one added is kept and the later one is only
   /// logged.
   /// </summary>
   public void AddLanguageImplementation( LanguageImplementation language ) {
      var langID = language.languageID;
      try {
         this._languages.Add(langID.ToLowerInvariant() , language);
      } catch (ArgumentException) {
         Debug.LogError("Language with ID '" + langID + "' exists already");
      }
   }

   public string Text( string textID ) {
      return _LocalizeText(textID);
   }

   protected virtual string _LocalizeText( string textID ) {
      string result;
      if (this._currentLanguage != null) {
         result = this._currentLanguage.GetText(textID);
      } else {
        
         Debug.LogError("No localizer language set");
         result =  "ERR: No language set";
      }
      return result;
   }

   public bool IsIdentifier( string text ) {
      // Unlike text lookups, this check is case-sensitive against identifierPrefix.
      return text.StartsWith(this.identifierPrefix);
   }
}
