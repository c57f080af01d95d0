using System;
using System.Globalization;

namespace Snails
{
    /// <summary>
    /// Parsing helpers for strings that come from the servers.
    /// </summary>
    public static class StringUtils
    {
        /// <summary>
        /// Reads a server timestamp as UTC: either milliseconds since 1970 (as the chat server's
        /// clock gives them) or a date text such as ISO 8601. Unreadable text gives
        /// DateTime.MinValue, which is always in the past.
        /// </summary>
        public static DateTime ParseTimeStamp(string timeStamp)
        {
            long milliseconds;
            if (long.TryParse(timeStamp, NumberStyles.Integer, CultureInfo.InvariantCulture, out milliseconds))
            {
                return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(milliseconds);
            }

            DateTime parsed;
            if (DateTime.TryParse(timeStamp, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out parsed))
            {
                return parsed;
            }

            return DateTime.MinValue;
        }
    }
}
