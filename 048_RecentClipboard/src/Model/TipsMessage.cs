/*
 * Base model for tips that notifies WPF bindings of changes and turns a seconds timestamp into
 * display text. Setting Timestamp calls UpdateTimestampDescription, which picks text by age. An
 * earlier day shows month and day. Within a minute, it shows a localized resource string. Within
 * an hour, it shows native-formatted minutes. Otherwise it shows the hour and minute. Dates are
 * formatted with the UI language from UICommonTools.
 */
using System.ComponentModel;
using RecentClipboard.Common;
using System.Globalization;
using UIControl.Common;
using CommonTools = RecentClipboard.Common.CommonTools;
using System.Runtime.InteropServices;
using System.Text;
using System;

namespace RecentClipboard.Model
{
    public class TipsMessage : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name. Callers pass literal names, which must match
        /// the property names for bindings to refresh.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private long timestamp;
        private string timestampDescription;

        public string TimestampDescription
        {
            get
            {
                return timestampDescription;
            }
            set
            {
                // Raises the notification only when the text actually changes. Recomputing an
                // unchanged description does not cause a UI refresh.
                if (timestampDescription != value)
                {
                    timestampDescription = value;
                    this.OnPropertyChanged("TimestampDescription");
                }
            }
        }

        private string guid = "";
        public string Guid
        {
            get { return this.guid; }
            set
            {
                this.guid = value;
                this.OnPropertyChanged("Guid");
            }
        }

        public long Timestamp
        {
            get { return this.timestamp; }
            // The value is seconds since the local epoch. The description is recomputed before
            // Timestamp's own change notification is raised.
            set
            {
                this.timestamp = value;
                this.UpdateTimestampDescription();
                this.OnPropertyChanged("Timestamp");
            }
        }

        public void UpdateTimestampDescription()
        {
            DateTime target_date = DateTimeTools.GetDateTimeFromSec(this.timestamp);
            DateTime now_date = DateTime.Now;
            // The stored code uses an underscore, for example en_US, and CultureInfo needs en-US.
            var language = UICommonTools.GetCurrentLanguage().Replace('_', '-');
            // A different calendar day in the same year, or the same day number in another year,
            // shows MM/dd.
            if (target_date.DayOfYear != now_date.DayOfYear || target_date.Year != now_date.Year)
            {
                this.TimestampDescription = target_date.ToString("MM/dd", new CultureInfo(language));
            }
            else
            {
                // On the same day, a timestamp later than now gives a negative interval, which
                // takes the within-one-minute branch.
                TimeSpan ts = now_date.Subtract(target_date);
                double interval = ts.TotalSeconds;
                if (interval <= DateTimeTools.TOTAL_SECOND_ONE_MINUTE)
                {
                    this.TimestampDescription = CommonTools.GetResourceValue("IDS_MESSAGE_TIPS_TIME_WITHIN_ONE_MINUTE").ToString();
                }
                else if (interval > DateTimeTools.TOTAL_SECOND_ONE_MINUTE && interval <= DateTimeTools.TOTAL_SECOND_ONE_HOUR)
                {
                    string time_type = CommonTools.GetResourceValue("IDS_MESSAGE_TIPS_TIME_WITHIN_ONE_HOUR").ToString();
                    // Math.Round rounds halves to even. For example, 150 seconds is 2.5 minutes
                    // and rounds to 2, while 210 seconds is 3.5 minutes and rounds to 4.
                    Int32[] nums = new int[1] { (Int32)Math.Round(ts.TotalMinutes) };
                    byte[] target = new byte[1024];
                    bool result = CommonTools.GetMultiVarStrForDotnet(time_type, nums, nums.Length, UICommonTools.GetCurrentLanguage(), target);
                    // On failure, the previous description is kept unchanged.
                    if (!result)
                    {
                        UIControl.Common.LogTools.LOGGER_ERROR("GetMultiVarStrForDotnet returns false");
                        return;
                    }
                    // The buffer is decoded as UTF-16 and cut at the first NUL.
                    string tmpStr = Encoding.Unicode.GetString(target);
                    tmpStr = tmpStr.Substring(0, tmpStr.IndexOf('\0'));
                    this.TimestampDescription = tmpStr;
                }
                else
                {
                    this.TimestampDescription = target_date.ToString("HH:mm", new CultureInfo(language));
                }
            }
        }
    }
}
