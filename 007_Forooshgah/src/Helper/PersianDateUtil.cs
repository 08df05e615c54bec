/*
 * Formats a DateTime as a Persian calendar date, with the year padded to four digits and the month
 * and day to two, optionally preceded by the weekday name.
 */
using System;
using System.Globalization;

namespace Forooshgah.Helper
{
    public static class PersianDateUtil
    {
        static readonly PersianCalendar Calendar = new PersianCalendar();
        /// <summary>
        /// Indexed by (int)DayOfWeek, so the first entry is Sunday's name and the last is
        /// Saturday's.
        /// </summary>
        static readonly string[] DayNames = { "یکشنبه", "دوشنبه", "سه شنبه", "چهارشنبه", "پنجشنبه", "جمعه", "شنبه" };

        /// <summary>The Persian date as "yyyy/MM/dd", after the day's name when withDayName.</summary>
        public static string GetPersianDate(DateTime date, bool withDayName = false)
        {
            var text = $"{Calendar.GetYear(date):0000}/{Calendar.GetMonth(date):00}/{Calendar.GetDayOfMonth(date):00}";
            return withDayName ? DayNames[(int)date.DayOfWeek] + " " + text : text;
        }
    }
}
