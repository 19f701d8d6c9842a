/*
 * Shows one clipboard entry as a row in a list that supports selection for bulk clearing.
 * InsertIntoParent clamps the index, binds the ClipboardMessage and, when animated, sizes and
 * starts OpenAction itself; it does no visibility or divider layout. Clicking the operation area
 * toggles the message's ClearEnable flag and moves ClipBoardWindow.SelectCount with it.
 * CloseSelectItems later removes only flagged rows and lowers the count to match. Copy and close
 * send the message's Date to the ClipboardVM singleton, and releasing a click on the row opens
 * ClipSmallWindow with its message.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using RecentClipboard.Common;
using RecentClipboard.ViewModel;

namespace RecentClipboard.View.Controls
{
    /// <summary>
    /// TipsClipboardWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TipsClipboardWindow : UserControl, ITipsBase
    {
        private const int TEXT_CONTENT_WIDTH = 300;
        private const int TITLE_HEIGHT = 38;
        private const int BOTTOM_HEIGHT = 14;
        private const int TIPS_CLIPBOARD_POPUP_BTN_DESCRIPTION = 30;
        /// <summary>
        /// Null until UpdateContext receives a ClipboardMessage; the status setters and actions do
        /// nothing while it is null.
        /// </summary>
        private Model.ClipboardMessage data_context = null;
        private Panel parent_container = null;

        private bool effectAnimationTag = true;      //for check is the animation be added in back-end

        public TipsClipboardWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// attribute
        /// </summary>
        public bool EffectAnimationTag
        {
            set
            {
                effectAnimationTag = value;
            }
            get
            {
                return effectAnimationTag;
            }
        }

        public void UpdatePictureStatus(bool status)
        {
            if (data_context == null)
                return;

            // Sets ShowSlectClear on the bound message; this does nothing when no message is
            // bound.
            data_context.ShowSlectClear = status;
        }

        public void UpdateSelectStatus(bool status = true)
        {
            if (data_context == null)
                return;

            // Sets ClearEnable without touching SelectCount, so a caller that changes selection
            // this way must keep ClipBoardWindow.SelectCount in step itself.
            data_context.ClearEnable = status;
        }

        /// <summary>
        /// data
        /// </summary>
        public void UpdateContext(object context)
        {
            // Any object goes to DataContext, but anything that is not a ClipboardMessage leaves
            // data_context null.
            DataContext = context;
            data_context = context as Model.ClipboardMessage;
        }

        /// <summary>
        /// UI
        /// </summary>
        /// <param name="parent_container"></param>
        /// <param name="data_context"></param>
        /// <param name="animation"></param>
        /// <param name="index"></param>
        public void InsertIntoParent(Panel parent_container, object data_context, bool animation, int index = 0)
        {
            // Clamped rather than rejected: with three rows, 7 becomes 3 and -2 becomes 0.
            if (index < 0)
            {
                index = 0;
            }
            if (index > parent_container.Children.Count)
            {
                index = parent_container.Children.Count;
            }

            this.parent_container = parent_container;

            if (animation)
            {
                this.Height = 0;

                UpdateContext(data_context);
                parent_container.Children.Insert(index, this);

                // Requires a ClipboardMessage, since otherwise the Body access throws. The target
                // height is 38 plus the text height measured at width 300 plus 14, so a body
                // measuring 60 gives 112.
                FormattedText text = UICommonTools.GetNormalStringSize((data_context as Model.ClipboardMessage).Body, txtContent, TEXT_CONTENT_WIDTH);
                Storyboard open_storyboard = (Storyboard)this.Resources["OpenAction"];
                DoubleAnimationUsingKeyFrames double_animation = (DoubleAnimationUsingKeyFrames)open_storyboard.Children[0];
                EasingDoubleKeyFrame key_frame = (EasingDoubleKeyFrame)double_animation.KeyFrames[0];
                key_frame.Value = TITLE_HEIGHT + text.Height + BOTTOM_HEIGHT;

                // Begins against this control, so the storyboard's targets resolve within it.
                open_storyboard.Begin(this);
            }
            else
            {
                // NaN is WPF's Auto height, so the row sizes to its content at once.
                this.Height = Double.NaN;

                UpdateContext(data_context);
                parent_container.Children.Insert(index, this);

            }
        }

        public void RemoveTips(bool animation = true)
        {
            // Clicks are disabled before the row is detached from its parent.
            this.IsHitTestVisible = false;
            if (parent_container != null)
            {
                parent_container.Children.Remove(this);
            }
        }

        public ConstDefine.TIPS_LEVEL GetTipsLevel()
        {
            if (data_context == null)
            {
                return ConstDefine.TIPS_LEVEL.TIPS_LEVEL_NONE;
            }
            return data_context.Level;
        }

        public long GetTipsTimestamp()
        {
            // -1 marks a row with no bound message.
            if (data_context == null)
            {
                return -1;
            }

            return data_context.Timestamp;
        }

        public long GetClipboardTimestamp()
        {
            // -1 marks a row with no bound message.
            if (data_context == null)
            {
                return -1;
            }

            System.Globalization.CultureInfo enUs = new System.Globalization.CultureInfo("en-US");
            // Date must be 17 digits: year through millisecond. Anything else throws
            // FormatException, and en-US keeps parsing independent of the user's locale.
            DateTime dt = DateTime.ParseExact(data_context.Date, "yyyyMMddHHmmssfff", enUs);
            return DateTimeTools.GetTimestampWithMil(dt);
        }

        /// <summary>
        /// Removes the entry only if it is flagged, and each removal decrements SelectCount.
        /// Calling it on every row of a three-row selection takes the count from 3 to 0, while
        /// unflagged rows and rows without a message are left alone.
        /// </summary>
        public void CloseSelectItems()
        {
            if (data_context == null)
            {
                return;
            }
            if (data_context.ClearEnable)
            {
                ClipboardVM.GetInstance().SetUIReply(ConstDefine.CLIPBOARD_REPLY_EVENT.CLIPBOARD_REPLY_EVENT_REMOVE, data_context.Date);
                CommonTools.DataReport(ConstDefine.IGNORE_CLIPBOARD, "");
                ClipBoardWindow.GetInstance().SelectCount--;
            }

        }

        /// <summary>
        /// Removes this entry directly, whatever ClearEnable holds, and leaves SelectCount
        /// unchanged.
        /// </summary>
        private void btnClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (data_context == null)
            {
                return;
            }

            ClipboardVM.GetInstance().SetUIReply(ConstDefine.CLIPBOARD_REPLY_EVENT.CLIPBOARD_REPLY_EVENT_REMOVE, data_context.Date);
            CommonTools.DataReport(ConstDefine.IGNORE_CLIPBOARD, "");
        }
        
        /// <summary>
        /// Chooses the entry, keyed by Date, and asks ClipBoardWindow to show its toast.
        /// </summary>
        private void btnCopy_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (data_context == null)
            {
                return;
            }

            ClipboardVM.GetInstance().SetUIReply(ConstDefine.CLIPBOARD_REPLY_EVENT.CLIPBOARD_REPLY_EVENT_CHOOSE, data_context.Date);
            CommonTools.DataReport(ConstDefine.COPY_CLIPBOARD, "");
            ClipBoardWindow.GetInstance().ShowToast();
        }

        /// <summary>
        /// The toggle moves SelectCount with the flag: false to true adds one and true to false
        /// subtracts one. The count therefore tracks flagged rows as long as changes go through
        /// here or CloseSelectItems.
        /// </summary>
        private void GridOperation_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (data_context == null)
            {
                return;
            }

            data_context.ClearEnable = !data_context.ClearEnable;

            if (data_context.ClearEnable)
            {
                ClipBoardWindow.GetInstance().SelectCount++;
            }
            else
            {
                ClipBoardWindow.GetInstance().SelectCount--;
            }
            // borderChoose opacity is 0 outside, 0.1 on hover or after release, and 0.2 while
            // pressed.
            borderChoose.Opacity = 0.2;

        }

        private void TipsStack_MouseEnter(object sender, MouseEventArgs e)
        {
            // A new converter is made on every event. The row overlay is black at 0.05 on hover
            // and at 0 on leave, and press uses another colour at 0.1.
            var bc = new BrushConverter();   
            SolidColorBrush mySolidColorBrush = (SolidColorBrush)bc.ConvertFrom("#000000");
            borderOpacity.Opacity = 0.05;
            borderOpacity.Background = mySolidColorBrush;
        }

        private void TipsStack_MouseLeave(object sender, MouseEventArgs e)
        {
            var bc = new BrushConverter();
            SolidColorBrush mySolidColorBrush = (SolidColorBrush)bc.ConvertFrom("#000000");
            borderOpacity.Opacity = 0;
            borderOpacity.Background = mySolidColorBrush;
        }

        private void TipsStack_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var bc = new BrushConverter();
            SolidColorBrush mySolidColorBrush = (SolidColorBrush)bc.ConvertFrom("#0A59F7");
            borderOpacity.Opacity = 0.1;
            borderOpacity.Background = mySolidColorBrush;
        }
        private void TipsStack_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var bc = new BrushConverter();
            SolidColorBrush mySolidColorBrush = (SolidColorBrush)bc.ConvertFrom("#000000");
            borderOpacity.Opacity = 0.05;
            borderOpacity.Background = mySolidColorBrush;

            // The data context is set before Show, so the small window opens already showing this
            // row's message.
            ClipSmallWindow.GetInstance().SetDataContext(data_context);
            ClipSmallWindow.GetInstance().Show();
            ClipSmallWindow.GetInstance().Activate();
        }

        private void copyMouseEnter(object sender, MouseEventArgs e)
        {
            // popupRefreshDes stays open only while the pointer is over the element wired to these
            // handlers.
            popupRefreshDes.IsOpen = true;
        }

        private void copyMouseLeave(object sender, MouseEventArgs e)
        {
            popupRefreshDes.IsOpen = false;
        }

        private void GridOperation_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            borderChoose.Opacity = 0.1;
        }

        private void GridOperation_MouseLeave(object sender, MouseEventArgs e)
        {
            borderChoose.Opacity = 0;
        }

        private void GridOperation_MouseEnter(object sender, MouseEventArgs e)
        {
            borderChoose.Opacity = 0.1;
        }
    }
}
