/*
 * Works out a year-and-week pair for a date and formats the current one as a text key.
 * GetCalendarWeekString passes DateTime.Now to GetGermanCalendarWeek and joins year and week with
 * an underscore.
 */
using System;

public class CalendarWeek {
    public int Year;
    public int Week;

    public CalendarWeek(int year, int week) {
        Year = year;
        Week = week;
    }

    public static string GetCalendarWeekString() {
        var result = GetGermanCalendarWeek(DateTime.Now);
        // Weeks up to 9 get a leading zero, so year 2020 week 5 becomes "2020_05" and week 12
        // becomes "2020_12".
        var calendarWeekString = result.Year + (result.Week <= 9 ? "_0" : "_") + result.Week;
        return calendarWeekString;
    }

    public static CalendarWeek GetGermanCalendarWeek(DateTime date) {
        // For a given date, get the ISO 8601 week number

        var a = Math.Floor((14 - date.Month) / 12f);
        var y = (double) date.Year + 4800 - a;
        var m = (double) date.Month + 12 * a - 3;
        var p = date.Day + Math.Floor((153 * m + 2) / 5) + 365 * y + Math.Floor(y / 4) - Math.Floor(y / 100) + Math.Floor(y / 400) - 32045;

        var d4 = (p + 31741 - (p % 7)) % 146097 % 36524 % 1461;
        var L = Math.Floor(d4 / 1460);
        var d1 = ((d4 - L) % 365) + L;
        var weekNumber = (int) Math.Floor(d1 / 7) + 1;
        var year = date.Year;

        // A week 1 that falls in December counts toward the next year, and a week 52 or higher in
        // January counts toward the previous year.
        if (weekNumber == 1 && date.Month == 12) {
            year++;
        }

        if (weekNumber >= 52 && date.Month == 1) {
            year--;
        }

        return new CalendarWeek(year, weekNumber);
    }
}
