/*
 * Holds one language's text table and picks which variant of a text id to return. Keys are trimmed
 * and lowercased when added and lowercased when looked up, so lookups ignore case. GetText tries a
 * desktop-prefixed key on non-touch platforms, then a no-store-prefixed key, then the plain key,
 * and falls back to an "ERR:" string. The prefixes come from the owning Localizer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LanguageImplementation {
   private string _languageID;
   private Localizer localizer;
   private Dictionary<string , string> _text = new Dictionary<string , string>();

   public LanguageImplementation( Localizer localizer , string languageID ) {
      this.localizer = localizer;
      this._languageID = languageID;
   }

   public string languageID {
      get {
         return _languageID;
      }
   }

   public Dictionary<string , string> textDictionary {
      get {
         return _text;
      }
   }

   public void AddText( string textID , string text ) {
      // A blank or whitespace-only id is skipped. A duplicate id after trimming and lowercasing
      // keeps the first text and only logs an error.
      if (string.IsNullOrEmpty(textID.Trim())) {
         return;
      }

      try {
         string trimmedKey = textID.Trim();
         _text.Add(trimmedKey.ToLowerInvariant() , text);
         if (textID.Length != trimmedKey.Length) {
            Debug.LogWarning(string.Format("TextID with spaces in language {0}: '{1}'" , languageID , textID));
         }
      } catch (ArgumentException) {

         Debug.LogError(string.Format("Duplicate entry in language {0} with textID '{1}'" , languageID , textID));
      }
   }

   public string GetText( string textID ) {
      if (string.IsNullOrEmpty(textID)) {
         Debug.LogError("Unknown textID: '" + textID + "'");
         return string.Empty;
      }
      bool isDesktop = !DeviceInput.IsPlatformWithTouchInput();

      if (isDesktop) {
         string desktopPrefix = localizer.prefix_Desktop;
         // The first identifierPrefix.Length characters are replaced without checking what they
         // are. With the default prefixes, "LC_PLAY" becomes "LC_DESKTOP_PLAY" and is looked up as
         // "lc_desktop_play".
         string modifiedTextID = desktopPrefix + textID.Substring(localizer.identifierPrefix.Length);
         string desktopValue;
         if (_text.TryGetValue(modifiedTextID.ToLowerInvariant() , out desktopValue)) {
            return desktopValue;
         }
      }

      string noStorePrefix = localizer.prefix_noStore;
      // Applies on every platform and is tried after the desktop variant. For example, "LC_PLAY"
      // becomes "lc_nostore_play".
      string modifiedNoStoreTextID = noStorePrefix + textID.Substring(localizer.identifierPrefix.Length);
      string noStoreValue;
      if (_text.TryGetValue(modifiedNoStoreTextID.ToLowerInvariant() , out noStoreValue)) {
         return noStoreValue;
      }

      string defaultValue;
      if (!_text.TryGetValue(textID.ToLowerInvariant() , out defaultValue)) {
         defaultValue = "ERR:" + textID;
         Debug.LogError("Unknown textID: '" + textID + "'");
      }
      return defaultValue;
   }

   public void ClearTexts() {
      _text.Clear();
   }

   /// <summary>
   /// Column 0 of each row is the key and column 1 is the text. Extra columns are ignored, and rows
   /// with fewer than two cells, such as a trailing empty line, are skipped.
   /// </summary>
   internal void LoadTextsFromTabDelimitedTable( string text ) {
      var tableReader = new TabDelimitedTableReader(text);
      var rowCount = tableReader.rowCount;
      for (int row = 0 ; row < rowCount ; row++) {
         var rowArray = tableReader.GetRow(row);
         var rowCount2 = rowArray.Length;
         if (rowCount2 >= 2) {
            var first = rowArray[0];
            var last = rowArray[1];
            AddText(first , last);
         }
      }
   }
}
