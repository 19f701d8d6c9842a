/*
 * Converts between local DateTime values and Unix-style timestamps in seconds or milliseconds,
 * measured from the Unix epoch converted to local time. It also defines second counts for a minute
 * (60), an hour (3600) and a day (86400), plus 86,400,000 milliseconds per day.
 */
using System;

namespace RecentClipboard.Common
{
    public class DateTimeTools
    {
        public static readonly Int64 TOTAL_SECOND_ONE_MINUTE = 60;
        public static readonly Int64 TOTAL_SECOND_ONE_HOUR = TOTAL_SECOND_ONE_MINUTE * 60;
        public static readonly Int64 TOTAL_SECOND_PER_DAY = TOTAL_SECOND_ONE_HOUR * 24;
        public static readonly Int64 TOTAL_MILLION_SECOND_PER_DAY = TOTAL_SECOND_PER_DAY * 1000;

        public static DateTime GetDateTimeFromSec(Int64 timeStamp)
        {
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            // One second is 10,000,000 ticks, so a timestamp of 90 becomes 900,000,000 ticks,
            // which is 90 seconds after the local epoch.
            long lTime = timeStamp * 10000000;
            TimeSpan toNow = new TimeSpan(lTime);
            return dtStart.Add(toNow);
        }

        /// <summary>
        /// Seconds from the local epoch to today's local midnight. Integer division drops any
        /// fraction of a second.
        /// </summary>
        public static Int64 GetNowZeroTimestampWithSec()
        {
            DateTime start = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);

            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            TimeSpan toNow = start.Subtract(dtStart);

            return toNow.Ticks / 10000000;
        }

        public static Int64 GetTimestampWithMil(DateTime dt)
        {
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            TimeSpan toNow = dt.Subtract(dtStart);

            // 10,000 ticks make one millisecond. The result is truncated, not rounded.
            return toNow.Ticks / 10000;
        }

        public static Int64 GetTimestampWithSec(DateTime dt)
        {
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            TimeSpan toNow = dt.Subtract(dtStart);

            return toNow.Ticks / 10000000;
        }
    }
}
