/*
 * Formats numbers and durations as short display strings. Each method shares one static
 * StringBuilder and one TimeSpan, clearing the builder at its start. Concurrent callers would
 * therefore share state. HMSMsTimeString relies on HMSTimeString leaving its result in the
 * builder.
 */
using System;
using System.Text;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public static class StringFormatFunctions
{
    static TimeSpan t;
    static StringBuilder builder;
    /// <summary>
    /// Multiplies by 10^fract and floors, so digits are cut rather than rounded. It then strips
    /// trailing zero decimals, keeping forceFract of them. Example: 1234.5 with fract 2 gives xi
    /// 123450, then 12345 with one decimal, integer part 1234, and the result "1.234,5".
    /// </summary>
    public static string getValueString(float x, int fract = 2, int forceFract = 0)
    {
        if (builder == null)
            builder = new StringBuilder();
        else
            builder.Length = 0;

        for (int i = 0; i < fract; i++) x = x * 10f;
        int xi = Mathf.FloorToInt(x);

        int fractEffective = fract;
        for (int i = 0; i < (fract - forceFract); i++)
        {
            if (xi % 10 == 0)
            {
                xi /= 10;
                --fractEffective;
            }
            else
                break;
        }

        int unrounded = xi;
        if (fractEffective > 0)
            unrounded /= ((int)Mathf.Pow(10f, fractEffective));


        // Only the lowest thousand group gets a separator, so 1234567 prints as "1234.567".
        if (unrounded >= 1000)
        {
            builder.Append(unrounded / 1000);
            builder.Append(".");
            unrounded %= 1000;
            // Zero-pads the lower group, so 1005 prints as "1.005".
            if ((unrounded / 100) == 0)
            {
                builder.Append("0");
                unrounded %= 100;
                if ((unrounded / 10) == 0)
                {
                    builder.Append("0");
                    builder.Append(unrounded % 10);
                }
                else
                {
                    builder.Append(unrounded);
                }
            }
            else
            {
                builder.Append(unrounded);
            }
        }
        else
        {
            builder.Append(unrounded);
        }

        if (fractEffective > 0)
        {
            builder.Append(",");
            // Pads the decimals to their kept count, so xi 1205 with two decimals gives "05".
            builder.Append(((int)(xi % Mathf.Pow(10f, fractEffective))).ToString().PadLeft(fractEffective, '0'));
        }

        return builder.ToString();
    }

    /// <summary>
    /// Shows up to sectorsToShow consecutive units, starting from the largest enabled unit that is
    /// non-zero. The show array runs from days down to milliseconds. The checks below enable a unit
    /// lying between a larger and a smaller enabled unit.
    /// </summary>
    public static string getTimeStringForce0Values(double _ms, int sectorsToShow = 2, bool milliseconds = true, bool seconds = true, bool minutes = true, bool hours = true, bool days = true, bool removeEmptySectors = true)
    {
        if (builder == null)
            builder = new StringBuilder();
        else
            builder.Length = 0;

        bool[] show = new bool[] { days, hours, minutes, seconds, milliseconds };

        //fix configuration mistakes
        if((seconds != true) && milliseconds == true)
        {
            if (minutes == true || hours == true || days  == true)
                show[3] = true;
        }
        if (minutes != true)
        {
            if (hours == true || days == true)
                if (seconds == true || milliseconds == true)
                    show[2] = true;
        }
        if (hours != true)
        {
            if (days == true)
                if (minutes == true || seconds == true || milliseconds == true)
                    show[1] = true;
        }


        t = TimeSpan.FromMilliseconds(_ms);

        // A unit is shown if it is enabled, non-zero or below a shown unit, and budget remains.
        // Example: 3,723,450 ms with 2 sectors gives hours then minutes: "01h02m".
        show[0] = show[0] && ((int)t.TotalDays > 0 && sectorsToShow > 0);
        if (show[0]) sectorsToShow--;

        show[1] = show[1] && ((t.Hours > 0 || show[0])  && sectorsToShow > 0);
        if (show[1]) sectorsToShow--;

        show[2] = show[2] && ((t.Minutes > 0 || show[1]) && sectorsToShow > 0);
        if (show[2]) sectorsToShow--;

        show[3] = show[3] && ((t.Seconds > 0 || show[2]) && sectorsToShow > 0);
        if (show[3]) sectorsToShow--;

        show[4] = show[4] && ((t.Milliseconds > 0 || show[3]) && sectorsToShow > 0);
        if (show[4]) sectorsToShow--;

        // Leftover budget switches on hidden units from milliseconds upward. Days are never
        // forced.
        if (sectorsToShow > 0 && !removeEmptySectors)
        {
            for (int i = (show.Length -1); i > 0; i-- )
            {
                if (show[i])
                    continue;

                show[i] = true; //force that field
                sectorsToShow--;
                if (sectorsToShow == 0)
                    break;
            }
        }

        if (show[0])
        {
            builder.Append(t.Days < 10 ? "0" : string.Empty);
            builder.Append(t.Days);
            builder.Append("d");
        }
        if (show[1])
        {
            // When the larger unit is hidden, the total is used, so 90 minutes without hours
            // prints "90m".
            int val = show[0] ? t.Hours : (int)t.TotalHours;
            builder.Append(val < 10 ? "0" : string.Empty);
            builder.Append(val);
            builder.Append("h");
        }
        if (show[2])
        {
            int val = show[1] ? t.Minutes : (int)t.TotalMinutes;
            builder.Append(val < 10 ? "0" : string.Empty);
            builder.Append(val);
            builder.Append("m");
        }
        if (show[3])
        {
            int val = show[2] ? t.Seconds : (int)t.TotalSeconds;
            builder.Append(val < 10 ? "0" : string.Empty);
            builder.Append(val);

            // Ends in "." when milliseconds follow, making them a decimal of the seconds.
            builder.Append((!show[4]) ? "s" : ".");
        }
        if (show[4])
        {
            int val = show[3] ? t.Milliseconds : (int)t.TotalMilliseconds;
            // Example: 450 ms alone becomes 45 and prints "0.45s".
            val = val / 10; //reduce to semantic two fractals
            if (!show[3]) builder.Append("0.");
            builder.Append(val < 10 ? "0" : string.Empty);
            builder.Append(val);
            builder.Append("s");
        }

        return builder.ToString();
    }

    /// <summary>
    /// Hours and minutes appear only when non-zero, and seconds always appear, each with two
    /// digits. Days are dropped because only component values are used. Example: 3,605,000 ms gives
    /// "01h05s".
    /// </summary>
    public static string HMSTimeString(float ms)
    {
        if (builder == null)
            builder = new StringBuilder();
        else
            builder.Length = 0;

        t = TimeSpan.FromMilliseconds(ms);

        //TIME:
        //hh
        if (t.Hours > 0)
        {
            builder.Append(t.Hours < 10 ? "0" : string.Empty);
            builder.Append(t.Hours);
            builder.Append("h");
        }

        //mm
        if (t.Minutes > 0)
        {
            builder.Append(t.Minutes < 10 ? "0" : string.Empty);
            builder.Append(t.Minutes);
            builder.Append("m");
        }

        //ss
        builder.Append(t.Seconds < 10 ? "0" : string.Empty);
        builder.Append(t.Seconds);
        builder.Append("s");

        return builder.ToString();
    }

    /// <summary>
    /// Replaces the trailing "s" from HMSTimeString with "." and appends hundredths, so 3,450 ms
    /// gives "03.45s".
    /// </summary>
    public static string HMSMsTimeString(float ms)
    {
        t = TimeSpan.FromMilliseconds(ms);
        HMSTimeString(ms);
        builder.Remove(builder.Length - 1, 1);
        builder.Append(".");
        builder.Append(t.Milliseconds / 10 < 10 ? "0" : string.Empty);
        builder.Append(t.Milliseconds / 10);
        builder.Append("s");

        return builder.ToString();
    }
}
