using System;

namespace Dranolio.Plugins.Utility
{
    /// <summary>
    /// Unix timestamps in whole seconds since 1970-01-01 UTC.
    /// </summary>
    public static class DateTimeExtensions
    {
        public static DateTime FromUnixTimestamp(this long timestamp)
        {
            return DateTimeOffset.FromUnixTimeSeconds(timestamp).UtcDateTime;
        }

        /// <summary>
        /// A DateTime of unspecified kind is taken as local time.
        /// </summary>
        public static long ToUnixTimestamp(this DateTime dateTime)
        {
            return new DateTimeOffset(dateTime.ToUniversalTime()).ToUnixTimeSeconds();
        }
    }
}
