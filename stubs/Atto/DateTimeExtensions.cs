// Stand-in for the Atto library (Atto.DateTimeExtensions): dates as file names, readable text and Unix time.
using System;
using System.Globalization;

namespace Atto
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// A time stamp for file and folder names, e.g. "2024-05-01_13-45-07". Names sort in time
        /// order; two stamps within the same second are equal.
        /// </summary>
        public static string ToFileFriendlyFormat(this DateTime date)
        {
            return date.ToString("yyyy-MM-dd_HH-mm-ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A short readable date and time, e.g. "2024-05-01 13.45.07". It holds no character that a
        /// file name can't (it is also used inside backup file names) and sorts in time order.
        /// </summary>
        public static string ToCompactReadableFormat(this DateTime date)
        {
            return date.ToString("yyyy-MM-dd HH.mm.ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Whole seconds since 1970-01-01 00:00 UTC. A local or unspecified date is read as local
        /// time. DateTimeOffset.FromUnixTimeSeconds(value) gives it back.
        /// </summary>
        public static long ToUnixTimeStamp(this DateTime date)
        {
            DateTime utc = date.Kind == DateTimeKind.Utc ? date : date.ToUniversalTime();
            return new DateTimeOffset(utc).ToUnixTimeSeconds();
        }
    }
}
