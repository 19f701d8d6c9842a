/*
 * Converts Unix seconds into local time using the zone's standard offset plus daylight time.
 */
using System;

namespace MessageTips.Common
{
    public class DateTimeTools
    {
        public static readonly long TOTAL_SECOND_ONE_MINUTE = 60;
        public static readonly long TOTAL_SECOND_ONE_HOUR = 60 * TOTAL_SECOND_ONE_MINUTE;
       
        public static DateTime GetDateTimeFromSec(long timeStamp)
        {
            // Refreshes Local so a recent zone change is seen.
            TimeZoneInfo.ClearCachedData();
            DateTime startTime = new DateTime(1970, 1, 1) + TimeZoneInfo.Local.BaseUtcOffset;
            // One hour is added when timeStamp falls in daylight time.
            if (TimeZoneInfo.Local.IsDaylightSavingTime(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(timeStamp)))
            {
                timeStamp += TOTAL_SECOND_ONE_HOUR;
            }
            // Ten million 100 ns ticks per second; 0 at UTC+8 yields 1970-01-01 08:00.
            long lTime = timeStamp * 10000000L;
            TimeSpan toNow = new TimeSpan(lTime);

            return startTime.Add(toNow);
        }

    }
}
