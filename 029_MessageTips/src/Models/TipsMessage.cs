/*
 * Holds a tip's id, guid and timestamp in seconds, and turns that time into a short label.
 * UpdateTimestampDescription converts the timestamp to a DateTime and compares it with
 * DateTime.Now. It writes the result through TimestampDescription's setter, so a bound label
 * updates. It reads the language from DllMessageView.messageLanguage and its texts from UI
 * resources, so both must be available before the method is called.
 */
using System;
using System.Globalization;
using MessageTips.Common;
using MessageTips.Views;

namespace MessageTips.Models
{
    /// <summary>
    /// Base for tip messages: id, guid and a timestamp in seconds, with a localized label for that time.
    /// </summary>
    public class TipsMessage : NotifyBase
    {
        private int id;
        private string guid = "";
        private long timestamp;
        /// <summary>
        /// Has no initializer, so it stays null until set, unlike guid, which starts empty.
        /// </summary>
        private string timestampDescription;

        public int ID
        {
            get { return id; }
            set { id = value; DoNotify("ID"); }
        }

        public string Guid
        {
            get { return guid; }
            set { guid = value; DoNotify("Guid"); }
        }

        public long Timestamp
        {
            get { return timestamp; }
            set { timestamp = value; DoNotify("Timestamp"); }
        }

        public string TimestampDescription
        {
            get { return timestampDescription; }
            set { timestampDescription = value; DoNotify("TimestampDescription"); }
        }

        /// <summary>
        /// 更新时间显示字符串
        /// </summary>
        public void UpdateTimestampDescription()
        {
            var dt = DateTimeTools.GetDateTimeFromSec(timestamp);
            var now_dt = DateTime.Now;
            var lang = DllMessageView.messageLanguage;

            // Any other calendar day shows MM/dd, including the same day number in another year.
            // In a custom format, "/" is replaced by the culture's date separator, so the output
            // follows lang.
            if (dt.DayOfYear != now_dt.DayOfYear || dt.Year != now_dt.Year)
            {
                TimestampDescription = dt.ToString(@"MM/dd", new CultureInfo(lang));
                return;
            }
            // A timestamp later than now on the same day gives a negative span, which falls into
            // the first case below.
            var ts = now_dt.Subtract(dt);
            // Both bounds use <=, so a gap exactly equal to a bound stays in the shorter bucket.
            if (ts.TotalSeconds <= DateTimeTools.TOTAL_SECOND_ONE_MINUTE)
            {
                TimestampDescription = UICommonTools.GetResourceValue("IDS_MESSAGE_TIPS_TIME_WITHIN_ONE_MINUTE").ToString();
            }
            else if (ts.TotalSeconds <= DateTimeTools.TOTAL_SECOND_ONE_HOUR)
            {
                string temp_str = UICommonTools.GetResourceValue("IDS_MESSAGE_TIPS_TIME_WITHIN_ONE_HOUR").ToString();
                // Minutes are rounded with Math.Round's default round-half-to-even. For example,
                // 150 seconds is 2.5 minutes and becomes 2, while 210 seconds is 3.5 and becomes
                // 4.
                int[] nums = new int[] { (int)Math.Round(ts.TotalMinutes) };
                // The 1024-byte buffer is decoded as UTF-16, so it holds at most 512 characters
                // including the terminator.
                byte[] outstr = new byte[1024];
                if (!CommonTools.GetMultiVarStrForDotnet(temp_str, nums, nums.Length, lang, outstr))
                {
                    LogTools.LOGGER_ERROR("GetMultiVarStrForDotnet returns false");
                    // On failure the previous TimestampDescription is kept unchanged.
                    return;
                }
                string out_str = System.Text.Encoding.Unicode.GetString(outstr);
                // The decoded text is cut at the first '\0'. Without the cut, the zero-filled tail
                // of the buffer would stay in the label.
                TimestampDescription = out_str.Substring(0, out_str.IndexOf('\0'));
            }
            else
            {
                // Same day and beyond the hour bound, the label shows the clock time in 24-hour
                // HH:mm.
                TimestampDescription = dt.ToString(@"HH:mm", new CultureInfo(lang));
            }
        }
    }
}
