using System;

namespace VALVIVEX.Norroza.M1.Mobile.Common.UI.ViewModels
{
    public class PeriodCalculator
    {
        public static DateTime Substract(DateTime source, Period timespan)
        {
            var year = -1 * Convert.ToInt32(((long)timespan & 0x00FFFF0000000000) >> 40);
            var month = -1 * Convert.ToInt32(((long)timespan & 0x000000FF00000000) >> 32);
            var day = -1 * Convert.ToInt32(((long)timespan & 0x00000000FF000000) >> 24);
            var hour = -1 * Convert.ToInt32(((long)timespan & 0x0000000000FF0000) >> 16);
            var minute = -1 * Convert.ToInt32(((long)timespan & 0x000000000000FF00) >> 8);
            var second = -1 * Convert.ToInt32(((long)timespan & 0x00000000000000FF));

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
            if(!Enum.TryParse(period,out timeSpan))
            {
                timeSpan = Period.ThreeMonth;
            }
            return Substract(source, timeSpan);
        }
    }
}
