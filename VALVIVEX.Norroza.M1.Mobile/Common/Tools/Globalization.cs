using System;
using System.Globalization;
using System.Linq;

namespace VALVIVEX.Norroza.M1.Mobile.Common.Tools
{
    /// <summary>
    /// Class that handles globalization-specific tasks.
    /// </summary>
    public class Globalization
    {
        /// <summary>
        /// Determines if a text contains a substring using different comparison techniques. 
        /// </summary>
        /// <remarks>
        /// Note that this code does not make culture known for String.Contains(substring) method "string.Compare(text, culture, textInfo, options) > -1;" 
        /// is equivalent to call "String.Contains(text, substring)". In order to pass values to '(bool)Contains(...)' we have to use the infamous 'x > -1' hack
        /// OnWindows Phone String.Compare doesn't support CompareOptions. Try to run this code on WP. You will get runtime exception:
        /// "InvalidOperationException: InvalidOperation_WinRTErrorFromLastResult(-2147024809)"
        /// </remarks>
        /// <param name="text">Source text to search against</param>
        /// <param name="pattern">Pattern to look for</param>
        /// <param name="options">Comparison method to use</param>
        /// <returns>True if a match was found, False if not.</returns>
        public static bool StringContains(string text, string pattern, CompareOptions options)
        {
            // The search is culture-aware with the given options. An empty pattern matches at
            // index 0 and so returns true.
            if (CultureInfo.CurrentCulture.CompareInfo.IndexOf(text, pattern, options) < 0)
                return false;
            else
                return true;
        }
        /// <summary>
        /// Convert a specific quarter of year into Start and End dates.
        /// </summary>
        /// <param name="quarter">Needs to be 1 - 4 (inclusive). 1 is Winter, 2 is Spring, 3 is Summer, 4 is Fall</param>
        /// <param name="year">Needs to be a year that is represented on your local calendar.</param>
        /// <param name="start">Start date of the given quarter.</param>
        /// <param name="end">End date of the given quarter.</param>
        public static void GetBeginAndEndOfQuarterOfYear(short quarter, int year, out DateTime start, out DateTime end)
        {
            // A quarter outside 1 to 4 throws before any DateTime is built. A year outside the
            // DateTime range makes the DateTime calls below throw.
            if (quarter > 4 || quarter < 1)
                throw new IndexOutOfRangeException("Parameter: quarter. This value must be between 1 and 4");

            // The last month of the quarter: quarter 2 gives month 6, so the span runs from day 1
            // of month 4 to day 30 of month 6.
            int month=quarter*3;
            var days = DateTime.DaysInMonth(year, month);
            start = new DateTime(year, (month - 2), 1);
            end = new DateTime(year, month, days);
        }

        /// <summary>
        /// Determines which quarter of the year a date is in.
        /// </summary>
        /// <param name="date">Any date.</param>
        /// <returns>1 is Winter, 2 is Spring, 3 is Summer, 4 is Fall</returns>
        public static short GetQuarterOfYear(DateTime date)
        {
            // Months 1-3 give 1 and months 10-12 give 4. Month 8 gives (7 / 3) + 1 = 3.
            return (short)(((date.Month-1) / 3) + 1);
        }

        /// <summary>
        /// String formating data
        /// </summary>
        private static bool MonthBeforeDay(CultureInfo ci)
        {
            // A null culture falls back to the current culture. The first 'M' and the first 'd'
            // are compared, and if neither appears both are -1, which counts as day first.
            var dt = (ci ?? CultureInfo.CurrentCulture).DateTimeFormat.MonthDayPattern;
            int i = dt.IndexOf('M');
            int j = dt.IndexOf('d');
            return i < j;
        }

        /// <summary>
        /// Returns a two-lined pattern, returning the culture specific short date format in the first line
        /// and the cultur specific year in the second line. That way, all possible formats can be included. (like dd/mm/yyyy -> dd/mm / yyyy)
        ///  -ALSO- it returns month before day. So without a date, it cannot tell you directly which format was used, but
        /// it does tell you which part of the string represents the month and which part is the day, based
        /// on the cultural date format.
        /// </summary>        
        public static string GetTwoLineShortDatePattern(CultureInfo cultureInfo)
        {
            // With "/" as separator and month first, this gives "MM/dd/", a line break, then
            // "yyyy".
            return string.Format((MonthBeforeDay(cultureInfo) ? "MM{0}dd{0}" : "dd{0}MM{0}") + Environment.NewLine + "yyyy", GetDateSeperator(cultureInfo));
        }

        /// <summary>
        /// Returns the culture specific day and month pattern, each part followed by the date separator.
        /// It tells you which part of the string represents the month and which part is the day, based
        /// on the cultural date format.
        /// </summary>        
        public static string GetShortDayMonthPattern(CultureInfo cultureInfo)
        {
            return string.Format(MonthBeforeDay(cultureInfo) ? "MM{0}dd{0}" : "dd{0}MM{0}", GetDateSeperator(cultureInfo));
        }

        /// <summary>
        /// Returns the patterns that represent the dateseperator and the timeseperator
        /// </summary>
        /// <returns></returns>
        private static string GetDateSeperator(CultureInfo cultureInfo)
        {
            // A lone "/" would be read as a standard format specifier. The "%" prefix forces the
            // custom specifier, which prints the culture's date separator, so the DateTime value
            // itself is irrelevant.
            return DateTime.Now.ToString(@"%/", cultureInfo);
        }

        private static string GetTimeSeperator(CultureInfo cultureInfo)
        {
            return DateTime.Now.ToString(@"%:", cultureInfo);
        }
    }
}
