using System;

namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    /// <summary>
    /// Conversion of date/time values between the client (device) and the server.
    /// </summary>

    public static class Time
    {
        /// <summary>
        /// Converts a date/time according to the given handling:
        /// Local keeps the local time; Server converts the (local) time into the
        /// server's time zone if one is available; UnspezifiedServerTime does the
        /// same and marks the result as unspecified server time.
        /// A null time zone is handled like "keep local time".
        /// </summary>

        public static DateTime ConvertTime(DateTime value, TimeZoneInfo serverTimeZone, DateTimeHandling handling)
        {
            // A missing server zone or Local handling returns the value unchanged, Kind included.
            if (serverTimeZone == null || handling == DateTimeHandling.Local)
            {
                return value;
            }
            // Unspecified values are taken as device time, e.g. 10:00 on a +01:00 device becomes
            // 09:00 for a UTC server.
            DateTime source = value.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(value, DateTimeKind.Local) : value;
            DateTime result = TimeZoneInfo.ConvertTime(source, serverTimeZone);
            if (handling == DateTimeHandling.UnspezifiedServerTime)
            {
                // Only the Kind changes; the clock value stays in server time.
                result = DateTime.SpecifyKind(result, DateTimeKind.Unspecified);
            }
            return result;
        }
    }
}
