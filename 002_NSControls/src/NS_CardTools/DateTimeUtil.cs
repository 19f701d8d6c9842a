/*
 * Converts DateTime values to Unix timestamps; ToUniversalTime treats an Unspecified kind as local
 * time.
 */
using System;

namespace NS_CardTools
{
    public class DateTimeUtil
    {
        /// <summary>
        /// Milliseconds since 1970-01-01 UTC.
        /// </summary>
        public static long DateTimeToLongTimeStamp(DateTime time)
        {
            return new DateTimeOffset(time.ToUniversalTime()).ToUnixTimeMilliseconds();
        }
    }
}
