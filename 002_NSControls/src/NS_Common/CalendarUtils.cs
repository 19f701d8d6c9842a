/*
 * Converts dates between the Gregorian calendar and the Chinese lunisolar calendar through one
 * shared ChineseLunisolarCalendar instance. In a leap year that calendar numbers months 1 to 13,
 * giving the leap month its own slot, while callers here use 1 to 12. Both conversion methods read
 * the leap slot through GetLeapMonth and IsLeapMonth and shift month numbers across it.
 */
using System;
using System.Globalization;

namespace NS_Common
{
    public class CalendarUtils
    {
        static System.Globalization.ChineseLunisolarCalendar lunarCalendar = new ChineseLunisolarCalendar();

        public static DateTime LunarConvertToSolar(int lunarYear, int lunarMonth, int lunarDay)
        {
            DateTime dateTime;

            // Example: if GetLeapMonth returns 5, the first two branches send input months 5 to 12
            // to the calendar as 6 to 13, and months 1 to 4 pass through unchanged.
            int leapMonth = GetLeapMonth(lunarYear);
            if (IsLeapMonth(lunarYear, lunarMonth))
            {
                dateTime = lunarCalendar.ToDateTime(lunarYear, lunarMonth + 1, lunarDay, 0, 0, 0, 0);
            }
            else if (leapMonth > 0 && lunarMonth > leapMonth)
            {
                dateTime = lunarCalendar.ToDateTime(lunarYear, lunarMonth + 1, lunarDay, 0, 0, 0, 0);
            }
            else
            {
                dateTime = lunarCalendar.ToDateTime(lunarYear, lunarMonth, lunarDay, 0, 0, 0, 0);
            }

            return dateTime;
        }

        // 通过日期获取对应的农历日期
        public static string SolarConvertToLunar(DateTime dateTime)
        {
            // 如果时间不在范围之内，直接返回
            if (dateTime > lunarCalendar.MaxSupportedDateTime || dateTime < lunarCalendar.MinSupportedDateTime)
            {
                // Outside the supported span the Gregorian date itself comes back in the same
                // year-month-day text form.
                return string.Format("{0}-{1}-{2}", dateTime.Year, dateTime.Month, dateTime.Day);
            }

            string lunarDate = "";
            // 农历日期
            int lunarYear = lunarCalendar.GetYear(dateTime);
            int lunarMonth = lunarCalendar.GetMonth(dateTime);
            int lunarDay = lunarCalendar.GetDayOfMonth(dateTime);

            // 农历闰月
            int leapMonth = GetLeapMonth(lunarYear);

            // In a leap year every month at or after the leap slot is lowered by one. With a slot
            // of 5, calendar months 4 and 5 both print as 4, and 13 prints as 12.
            if (IsLeapMonth(lunarYear, lunarMonth) || (lunarCalendar.IsLeapYear(lunarYear) && lunarMonth >= leapMonth))
            {
                lunarDate = string.Format("{0}-{1}-{2}", lunarYear, lunarMonth - 1, lunarDay);
            }
            else
            {
                lunarDate = string.Format("{0}-{1}-{2}", lunarYear, lunarMonth, lunarDay);
            }

            return lunarDate;
        }

        private static bool IsLeapMonth(int lunarYear, int lunarMonth)
        {
            // 农历闰月
            int leapMonth = GetLeapMonth(lunarYear);
            // GetLeapMonth yields 0 for a year without a leap month, so no month matches then.
            return leapMonth > 0 && leapMonth == lunarMonth;
        }

        private static int GetLeapMonth(int lunarYear)
        {
            return lunarCalendar.GetLeapMonth(lunarYear);
        }
    }
}
