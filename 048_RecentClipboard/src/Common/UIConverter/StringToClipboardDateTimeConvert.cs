/*
 * Formats a clipboard item's stored time string for display. The value is parsed with the pattern
 * yyyyMMddHHmmssfff, turned into seconds and compared with the reference from
 * GetNowZeroTimestampWithSec. The result is the time alone, a localized yesterday prefix plus the
 * time, or month-day plus the time. ConvertBack writes a DateTime back in the same pattern.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace RecentClipboard.Common.UIConverter
{
    [ValueConversion(typeof(string), typeof(DateTime))]
    class StringToClipboardDateTimeConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            CultureInfo en_us = new CultureInfo("en-US");
            long now_zero_timestamp = DateTimeTools.GetNowZeroTimestampWithSec();
            // Parsing with en-US keeps the result independent of the user's culture; input that
            // does not match all 17 digits of the pattern throws FormatException.
            DateTime item_datetime = DateTime.ParseExact((string)value, "yyyyMMddHHmmssfff", en_us);
            long item_zero_timestamp = DateTimeTools.GetTimestampWithSec(item_datetime);
            
            // today
            if (item_zero_timestamp - now_zero_timestamp >= 0)
            {
                return item_datetime.ToString("HH:mm");
            }

            // yesterday.
            if (now_zero_timestamp - item_zero_timestamp > 0 &&
                (now_zero_timestamp - item_zero_timestamp <= DateTimeTools.TOTAL_SECOND_PER_DAY))
            {
                return (CommonTools.GetResourceValue("IDS_MESSAGE_TIPS_YESTERDAY")).ToString() + " " + item_datetime.ToString("HH:mm");
            }

            return item_datetime.ToString("MM-dd HH:mm");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((DateTime)value).ToString("yyyyMMddHHmmssfff");
        }
    }
}
