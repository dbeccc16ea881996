/*
 * Moves a date back by a period packed into the long value of a Period enum, one field per byte
 * range, each read through its PeriodFilter mask.
 */
using System;

namespace VALVIVEX.Norroza.M1.Mobile.Common.UI.ViewModels
{
    public class PeriodCalculator
    {
        public static DateTime Substract(DateTime source, Period timespan)
        {
            // Fields sit at bit 40 for years, 32 months, 24 days, 16 hours, 8 minutes and 0
            // seconds; a value of 1 << 32 gives month = -1.
            var year = -1 * Convert.ToInt32(((long)timespan & (long)PeriodFilter.Year) >> 40);
            var month = -1 * Convert.ToInt32(((long)timespan & (long)PeriodFilter.Month) >> 32);
            var day = -1 * Convert.ToInt32(((long)timespan & (long)PeriodFilter.Day) >> 24);
            var hour = -1 * Convert.ToInt32(((long)timespan & (long)PeriodFilter.Hour) >> 16);
            var minute = -1 * Convert.ToInt32(((long)timespan & (long)PeriodFilter.Minute) >> 8);
            var second = -1 * Convert.ToInt32(((long)timespan & (long)PeriodFilter.Second));

            // Applied from years down to seconds; AddMonths clamps the day, so the 31st minus one
            // month lands on a shorter month's last day.
            var result = source;
            result = result.AddYears(year);
            result = result.AddMonths(month);
            result = result.AddDays(day);
            result = result.AddHours(hour);
            result = result.AddMinutes(minute);
            result = result.AddSeconds(second);
            return result;
        }

        public static DateTime Substract(DateTime source, string period)
        {
            var timeSpan = Period.ThreeMonth;
            // A string that does not parse as a Period name falls back to ThreeMonth.
            if(!Enum.TryParse(period,out timeSpan))
            {
                timeSpan = Period.ThreeMonth;
            }
            return Substract(source, timeSpan);
        }
    }
}
