/*
 * Converts an eight-digit Persian calendar date, written as year, month and day, into whole days
 * since the Unix epoch, and also into that count as uppercase hex padded to five digits.
 */
using System;
using System.Globalization;

namespace SaleTaxUtility
{
    public static class SaleTaxDateUtility
    {
        public static string HexUnixDate(string persianDate)
        {
            // For example, 19437 days gives 04BED.
            return UnixDate(persianDate).ToString("X5");
        }
      
        public static long UnixDate(string persianDate)
        {
           var yearStr = Convert.ToInt32(persianDate.Substring(0, 4));
            var monthStr = Convert.ToInt32(persianDate.Substring(4, 2));
            var dayStr = Convert.ToInt32(persianDate.Substring(6, 2));
            PersianCalendar pc = new PersianCalendar();
            DateTime d = new DateTime(yearStr, monthStr, dayStr, pc);
            return UnixDate(d);
        }

        public static long UnixDate(DateTime date)
        {
            var nows = new DateTime(1970, 1, 1);
            // TotalDays is fractional, and Convert.ToInt64 rounds it to the nearest whole day.
            return Convert.ToInt64(date.Subtract(nows).TotalDays);
        }
    }
}
