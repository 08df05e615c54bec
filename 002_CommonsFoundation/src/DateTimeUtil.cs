/*
 * Formats a time for file names with the invariant culture as day-month-year and a 12-hour clock
 * with designator, so 14:07:09 ends in 02-07-09-PM; millisecond precision appends a -fff part.
 */
using System;
using System.Globalization;

namespace Commons.Foundation
{
    public class DateTimeUtil
    {
        public static string GetForFileName(DateTime dateTime, bool millsecondPrecision = false)
        {
            string format = "d-M-yyyy-hh-mm-ss-tt";
            if (millsecondPrecision)
                format += "-fff";
            string result = dateTime.ToString(format, CultureInfo.InvariantCulture);
            return result;
        }
    }
}
