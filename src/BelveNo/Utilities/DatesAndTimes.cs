/*
 * Computes local-time bounds for the current calendar month and week from DateTime.Now.
 */
using System;

namespace BelveNo.Utilities {
    public static class DatesAndTimes {
        public static DateTime MonthStart() {
            DateTime currentTime = DateTime.Now;
            return new DateTime(currentTime.Year, currentTime.Month, 1);
        }
        public static DateTime MonthEnd() {
            DateTime currentTime = DateTime.Now;
            DateTime firstDayOfTheMonth = new DateTime(currentTime.Year, currentTime.Month, 1);
            firstDayOfTheMonth = firstDayOfTheMonth.AddMonths(1);
            // Stepping one second back from the next month's first day gives the month's last
            // whole second, e.g. day 30 at 23:59:59 in a 30-day month.
            return firstDayOfTheMonth.AddSeconds(-1);
        }
        public static DateTime WeekStart() {
            DateTime currentTime = DateTime.Now;
            // DayOfWeek counts Sunday as 0, so weeks start Sunday at midnight; on a Wednesday (3)
            // this steps back three days.
            return currentTime.Date.AddDays(-(int)DateTime.Now.DayOfWeek);
        }
        public static DateTime WeekEnd() {
            // Saturday 23:59:59, one second before the next Sunday.
            return WeekStart().AddDays(7).AddSeconds(-1);
        }
    }
}
