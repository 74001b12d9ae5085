using System;
using System.Globalization;
using CsvHelper;

// Reads a configuration cell by its column name without throwing: a missing column, an empty
// cell (for any type but string) or text that does not convert gives false and the default value.
// Numbers are read with the invariant culture; bools also accept 1 and 0.
public static class CsvReaderExtensions
{
    public static bool SafeTryGetField<T>(this CsvReader csvReader, string name, out T value)
    {
        value = default(T);
        string text;
        if (!TryGetText(csvReader, name, out text))
        {
            return false;
        }
        if (typeof(T) == typeof(string))
        {
            value = (T)(object)text;
            return true;
        }
        text = text.Trim();
        if (typeof(T) == typeof(bool) && (text == "1" || text == "0"))
        {
            text = text == "1" ? bool.TrueString : bool.FalseString;
        }
        try
        {
            value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public static bool SafeTryGetEnum<TEnum>(this CsvReader csvReader, string name, out TEnum value) where TEnum : struct
    {
        value = default(TEnum);
        string text;
        return TryGetText(csvReader, name, out text) && Enum.TryParse(text.Trim(), true, out value);
    }

    private static bool TryGetText(CsvReader csvReader, string name, out string text)
    {
        try
        {
            return csvReader.TryGetField(name, out text) && text != null;
        }
        catch (CsvHelperException)
        {
            text = null;
            return false;
        }
    }
}
