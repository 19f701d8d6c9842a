/*
 * Turns a message's progress value into a percentage label and a bar width, and shows an optional
 * description. The constructor applies the first message itself. It then hands its private
 * UpdateContext back through the out parameter, so the owner can push later messages into the same
 * instance.
 */
using MessageTips.Common;
using MessageTips.Messages;
using MessageTips.Views;
using System;
using System.Globalization;
using System.Windows;

namespace MessageTips.ViewModels.Content.ProgressContent
{
    public class ProgressContentViewModel : NotifyBase
    {
        private string progressDescription;
        public string ProgressDescription
        {
            get
            {
                return progressDescription;
            }
            set
            {
                progressDescription = value;
                DoNotify("ProgressDescription");
            }
        }

        private Visibility progressContentVisibility;
        public Visibility ProgressContentVisibility
        {
            get
            {
                return progressContentVisibility;
            }
            set
            {
                progressContentVisibility = value;
                DoNotify("ProgressContentVisibility");
            }
        }

        private string progressText;
        public string ProgressText
        {
            get
            {
                return progressText;
            }
            set
            {
                progressText = value;
                DoNotify("ProgressText");
            }
        }

        /// <summary>
        /// The bar width, in ProgressBarWidth's units, that corresponds to 100 percent.
        /// </summary>
        private const int MAX_PROGRESS = 280;

        private double progressBarWidth;
        public double ProgressBarWidth
        {
            get
            {
                return progressBarWidth;
            }
            set
            {
                progressBarWidth = value;
                DoNotify("ProgressBarWidth");
            }
        }

        public ProgressContentViewModel(Message tips, out Action<Message> action)
        {
            ProgressContentVisibility = Visibility.Collapsed;
            ProgressBarWidth = 1;

            UpdateContext(tips);
            action = UpdateContext;
        }

        private void UpdateContext(Message tips)
        {
            // ProgressValue is read as a percentage. For example, 45 becomes 0.45, which formats
            // as 45 with the culture's percent symbol and gives a bar width of 0.45 × 280 = 126.
            double val = tips.ProgressValue / 100.0;
            // Underscores in the language name are replaced by hyphens, the separator culture
            // names use, so zh_CN would become zh-CN.
            string messageLanguage = DllMessageView.messageLanguage.Replace('_', '-');
            ProgressText = val.ToString("#0.##%", CultureInfo.CreateSpecificCulture(messageLanguage));
            ProgressBarWidth = val * MAX_PROGRESS;
            // An empty description leaves the previous text and visibility as they were, so a
            // description, once shown, is not hidden by a later update.
            if (!string.IsNullOrEmpty(tips.ProgressDescription))
            {
                ProgressDescription = tips.ProgressDescription;
                ProgressContentVisibility = Visibility.Visible;
            }
        }
    }
}
