/*
 * Base model for a tip: an id, a guid, a timestamp and a display text for that timestamp. Setting
 * Timestamp recomputes TimestampDescription at once. Depending on how far back the time lies, the
 * text is a month/day date, a within-a-minute phrase, a localized minute count or an hour:minute
 * time. The minute count is formatted by a native call through IPCDoc.
 */
using System;
using System.ComponentModel;
using System.Globalization;

using DllCardDoc.IPC;
using DllCardDoc.Common;

namespace DllCardDoc.Model
{
    public class TipsMessage : INotifyPropertyChanged
    {
        private int id;
        private string guid = "";
        private long timestamp;
        private string timestampDescription;


        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string TimestampDescription
        {
            get
            {
                return timestampDescription;
            }
            set
            {
                // ID and TimestampDescription notify only when the value changes, while Guid and
                // Timestamp notify on every set.
                if (timestampDescription != value)
                {
                    timestampDescription = value;
                    OnPropertyChanged("TimestampDescription");
                }
            }
        }

        public int ID
        {
            get
            {
                return id;
            }
            set
            {
                if (id != value)
                {
                    id = value;
                    OnPropertyChanged("ID");
                }
            }
        }

        public string Guid
        {
            get
            {
                return guid;
            }
            set
            {
                guid = value;
                OnPropertyChanged("Guid");
            }
        }

        public long Timestamp
        {
            get
            {
                return timestamp;
            }
            set
            {
                timestamp = value;
                // The description is recomputed before Timestamp is announced, so a listener on
                // Timestamp already sees the new text.
                UpdateTimestampDescription();
                OnPropertyChanged("Timestamp");
            }
        }
        /// <summary>
        /// 更新时间显示字符串
        /// </summary>
        public void UpdateTimestampDescription()
        {
            var dt = Common.DateTimeTools.GetDateTimeFromSec(timestamp);
            var now_dt = DateTime.Now;
            // CultureInfo expects hyphens, so an underscore name such as zh_CN becomes zh-CN; the
            // native call below receives the unchanged form.
            var lang = Common.CommonTools.GetCurrentLanguage().Replace('_', '-');

            // A different calendar day always shows as month/day, even when only minutes have
            // passed across midnight, for example 23:59 viewed at 00:01.
            if (dt.DayOfYear != now_dt.DayOfYear || dt.Year != now_dt.Year)
            {
                // In a custom format the / is replaced by the culture's date separator.
                TimestampDescription = dt.ToString(@"MM/dd", new CultureInfo(lang));
            }
            else
            {
                var ts = now_dt.Subtract(dt);
                var total_seconds = ts.TotalSeconds;

                // A timestamp later than now on the same day gives a negative span and lands in
                // this branch too.
                if (total_seconds <= Common.DateTimeTools.TOTAL_SECOND_ONE_MINUTE)
                {                    
                    TimestampDescription = Common.CommonTools.GetResourceValue("IDS_MESSAGE_TIPS_TIME_WITHIN_ONE_MINUTE").ToString();
                }
                else if (total_seconds > Common.DateTimeTools.TOTAL_SECOND_ONE_MINUTE && total_seconds <= Common.DateTimeTools.TOTAL_SECOND_ONE_HOUR)
                {
                    string temp_str = Common.CommonTools.GetResourceValue("IDS_MESSAGE_TIPS_TIME_WITHIN_ONE_HOUR").ToString();
                    // Math.Round rounds halves to even, so 2.5 minutes becomes 2 and 3.5 becomes
                    // 4.
                    int[] nums = new int[] { (int)Math.Round(ts.TotalMinutes) };
                    byte[] outstr = new byte[1024];
                    bool get_multistr_ret = IPCDoc.GetMultiVarStrForDotnet(temp_str, nums, nums.Length, CommonTools.GetCurrentLanguage(), outstr);

                    // On failure the method returns early and the previous description stays in
                    // place.
                    if (!get_multistr_ret)
                    {
                        UIControl.Common.LogTools.LOGGER_ERROR("GetMultiVarStrForDotnet returns false");
                        return;
                    }

                    // The whole buffer, 512 UTF-16 characters, is decoded and then cut at the
                    // first null character, which drops the unused zero bytes.
                    string out_str = System.Text.Encoding.Unicode.GetString(outstr);
                    out_str = out_str.Substring(0, out_str.IndexOf('\0'));
                    TimestampDescription = out_str;
                }
                else
                {
                    TimestampDescription = dt.ToString(@"HH:mm", new CultureInfo(lang));
                }
            }
        }
    }
}
