/*
 * Holds bindable state for the message tip window. Its visibility, text, width, image, brush and
 * flow-direction properties raise change notifications through DoNotify; the flags, counter, tip
 * queue, view dictionary and fold command are plain properties. The constructor first resolves the
 * display language into the static DllMessageView.messageLanguage and then derives the flow
 * direction from it. It then creates the empty queue and dictionary and sets the starting layout:
 * one visible notice text and no width cap.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media.Imaging;
using MessageTips.Common;
using MessageTips.Messages;
using MessageTips.Views;
using UIControl.Common;
using LogTools = MessageTips.Common.LogTools;


namespace MessageTips.Models
{
    public class DllMessageModel : NotifyBase
    {
        #region Property
        /// <summary>
        /// These auto-properties raise no change notification, so bindings to them do not refresh
        /// when they are set; only the properties with backing fields call DoNotify.
        /// </summary>
        public string MovedGuid { get; set; }

        public bool WndActive { get; set; }

        public bool NewMessage { get; set; }

        public bool IsFoldCompleted { get; set; } = true;

        public bool IsTipsCompleted { get; set; } = true;

        public int CurrentCount { get; set; }

        /// <summary>
        /// A concurrent queue lets messages be enqueued and dequeued from different threads without
        /// extra locking; the dictionary below has no such guarantee.
        /// </summary>
        public ConcurrentQueue<Message> TipsQueue { get; set; }

        public Dictionary<string, TipsLayoutView> TipsItems { get; set; }

        public CommandBase BtnFoldCommand { get; set; }


        private Visibility gridTipsNumVisible;
        public Visibility GridTipsNumVisible
        {
            get { return gridTipsNumVisible; }
            // The string passed to DoNotify must match the property name exactly, or bindings on
            // this property stay stale; the same holds for every setter in this class.
            set { gridTipsNumVisible = value; DoNotify("GridTipsNumVisible"); }
        }

        private Visibility gridFoldVisible;
        public Visibility GridFoldVisible
        {
            get { return gridFoldVisible; }
            set { gridFoldVisible = value; DoNotify("GridFoldVisible"); }
        }

        private Visibility textNoticeVisible;
        public Visibility TextNoticeVisible
        {
            get { return textNoticeVisible; }
            set { textNoticeVisible = value; DoNotify("TextNoticeVisible"); }
        }

        private Visibility stackpanelNoticeVisible;
        public Visibility StackpanelNoticeVisible
        {
            get { return stackpanelNoticeVisible; }
            set { stackpanelNoticeVisible = value; DoNotify("StackpanelNoticeVisible"); }
        }

        private string textTipsNum;

        public string TextTipsNum
        {
            get { return textTipsNum; }
            set { textTipsNum = value; DoNotify("TextTipsNum"); }
        }

        private double textNoticeMaxWidth;

        public double TextNoticeMaxWidth
        {
            get { return textNoticeMaxWidth; }
            set { textNoticeMaxWidth = value; DoNotify("TextNoticeMaxWidth"); }
        }

        private string textFold;
        public string TextFold
        {
            get { return textFold; }
            set { textFold = value; DoNotify("TextFold"); }
        }

        private BitmapImage imgTextFoldSource;

        public BitmapImage ImgTextFoldSource
        {
            get { return imgTextFoldSource; }
            set { imgTextFoldSource = value; DoNotify("ImgTextFoldSource"); }
        }

        private FlowDirection currentDirection;
        public FlowDirection CurrentDirection
        {
            get { return currentDirection; }
            set { currentDirection = value; DoNotify("CurrentDirection"); }
        }

        #endregion

        public DllMessageModel()
        {
            //language
            GetLanguage();
            // SetFlowDirection reads DllMessageView.messageLanguage, which GetLanguage writes, so
            // these two calls must stay in this order.
            SetFlowDirection();

            TipsQueue = new ConcurrentQueue<Message>();
            TipsItems = new Dictionary<string, TipsLayoutView>();

            //only support show one message
            StackpanelNoticeVisible = Visibility.Collapsed;
            TextNoticeVisible = Visibility.Visible;
            GridTipsNumVisible = Visibility.Collapsed;
            // double.MaxValue on both widths puts no practical limit on the notice and fold text
            // until a smaller width is set.
            TextNoticeMaxWidth = double.MaxValue;
            TextFoldMaxWidth = double.MaxValue;
        }

        public void GetLanguage()
        {
            try
            {
                string currentLanguage = UICommonTools.GetLanguage();
                string languageFormat = UICommonTools.FormatLanguage(currentLanguage);
                // An unsupported language falls back to en_US, and the underscore is then
                // replaced, so en_US becomes en-US, the culture-name form that SetFlowDirection
                // passes to CultureInfo.
                if (UICommonTools.IsSupportLanguage(languageFormat) == false)
                {
                    //if not support, then set language to default
                    languageFormat = "en_US";
                }

                /* dll display language, en-US, zh-CN */
                DllMessageView.messageLanguage = languageFormat.Replace('_', '-');
            }
            catch (System.Exception ex)
            {
                // A failure is only logged; messageLanguage then keeps the value it held before,
                // and SetFlowDirection still runs on it.
                LogTools.LOGGER_DEBUG("GetLanguage exception =[" + ex.Message + "]");
            }
        }

        public void SetFlowDirection()
        {
            // Passing false for useUserOverride makes the culture use its default settings, not
            // the user's customizations; only IsRightToLeft is read, so he-IL gives RightToLeft
            // and en-US gives LeftToRight.
            var cultureInfo = new CultureInfo(DllMessageView.messageLanguage, false);
            var IsRightToLeft = cultureInfo.TextInfo.IsRightToLeft;

            if (IsRightToLeft)
            {
                CurrentDirection = System.Windows.FlowDirection.RightToLeft;
            }
            else
            {
                CurrentDirection = System.Windows.FlowDirection.LeftToRight;
            }
        }






        #region Fold   
        private double textFoldMaxWidth;
        /// <summary>
        /// Declared with the fold properties but first assigned in the constructor, together with
        /// TextNoticeMaxWidth.
        /// </summary>
        public double TextFoldMaxWidth
        {
            get { return textFoldMaxWidth; }
            set { textFoldMaxWidth = value; DoNotify("TextFoldMaxWidth"); }
        }
        private System.Windows.Media.SolidColorBrush borFoldBackground;
        public System.Windows.Media.SolidColorBrush BorFoldBackground
        {
            get { return borFoldBackground; }
            set { borFoldBackground = value; DoNotify("BorFoldBackground"); }
        }
        #endregion


    }
}
