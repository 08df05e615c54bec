// Stand-in for Arash.PersianDate (a Persian calendar date type): converts for real with
// System.Globalization.PersianCalendar, for the members the program calls.
using System;
using System.Globalization;

namespace Arash
{
    public class PersianDate
    {
        private static readonly PersianCalendar calendar = new PersianCalendar();
        private readonly DateTime date;

        public PersianDate(DateTime date)
        {
            this.date = date;
        }

        public static PersianDate Today => new PersianDate(DateTime.Today);

        /// <summary>The date as yyyy/MM/dd in the Persian calendar, e.g. 1402/01/01 for 2023-03-21.</summary>
        public string ToDateString()
        {
            return string.Format("{0:0000}/{1:00}/{2:00}", calendar.GetYear(date), calendar.GetMonth(date), calendar.GetDayOfMonth(date));
        }

        public override string ToString() => ToDateString();
    }
}
