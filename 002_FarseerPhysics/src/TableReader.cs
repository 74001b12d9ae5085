/*
 * Parses text into rows and cells. Rows are split only on "\r\n" and cells on tabs. A cell that
 * starts with a quote loses its first and last character, and then every doubled quote becomes
 * one. For example, "a""b" in quotes becomes a"b. Text using bare "\n" line ends comes out as a
 * single row.
 */
using System;
using UnityEngine;

public class TableReader {

   protected string[][] _table;

   public string[] GetRow( int row ) {
      return _table[row];
   }

   public int rowCount {
      get { return _table.Length; }
   }
}

public class TabDelimitedTableReader : TableReader {
   public TabDelimitedTableReader( string txt ) {
      _ParseTabDelimited(txt);
   }

   void _ParseTabDelimited( string txt ) {
      string[] splitLines = txt.Split(new string[] { "\r\n" } , System.StringSplitOptions.None);
      int rowCount = splitLines.Length;
      _table = new string[rowCount][];
      for (int row = 0 ; row < rowCount ; row++) {
         var columns = splitLines[row];
         _table[row] = columns.Split('\t');
         for (int col = 0 ; col < _table[row].Length ; col ++) {
            var text = _table[row][col];
            if (text.StartsWith("\"")) 
            {
               text = text.Substring(1 , text.Length - 2);
            }
            text = text.Replace("\"\"" , "\"");
            _table[row][col] = text;
         }
      }
   }
}
