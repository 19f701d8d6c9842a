/*
 * Shows one recent-clipboard entry as a card inside a shared Panel and keeps that panel's cards
 * laid out. InsertIntoParent clamps the index, binds a ClipboardMessage through UpdateContext,
 * inserts the card and then reruns UpdateParentLayout. That layout shows only the first three
 * cards and hides the divider line under the last visible one. RemoveTips, and the close
 * storyboard's Completed handler, detach the card and rerun the same layout. The copy and clear
 * actions send the message's Date to the ClipboardVM singleton and record a data report; the
 * action popup opened by btnShow is closed by a 300 ms timer once the leave handlers collapse
 * gridOperation.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using RecentClipboard.Common;
using System.Globalization;
using RecentClipboard.ViewModel;

namespace RecentClipboard.View.Controls
{
    /// <summary>
    /// TipsClipboard.xaml 的交互逻辑
    /// </summary>
    public partial class TipsClipboard : UserControl, ITipsBase
    {
        private const int TEXT_CONTENT_WIDTH = 228;
        private const int TITLE_HEIGHT = 38;
        private const int BOTTOM_HEIGHT = 14;
        private const int TIPS_CLIPBOARD_POPUP_BTN_DESCRIPTION = 30;
        private const int MAX_ITEM_COUNT = 3;
        private const int ITEM_INDEX_FOR_FIRST = 0;
        private const int ITEM_INDEX_FOR_SECOND = 1;
        private const int ITEM_INDEX_FOR_THIRD = 2;

        /// <summary>
        /// Typed view of DataContext, null until UpdateContext receives a ClipboardMessage; the
        /// getters and the copy and clear actions check it before use.
        /// </summary>
        private Model.ClipboardMessage data_context = null;
        /// <summary>
        /// Panel the card was last inserted into; layout and removal work on it and do nothing
        /// while it is null.
        /// </summary>
        private Panel parent_container = null;
        /// <summary>
        /// Polls every TIME_INTEERVAL ms while the action popup is open; btnShow_MouseLeftButtonUp
        /// starts it and its own Elapsed handler stops it.
        /// </summary>
        public System.Timers.Timer main_ui_timer = new System.Timers.Timer();

        private const int TIME_INTEERVAL = 300;
        private bool effectAnimationTag = true;      //for check is the animation be added in back-end
        public TipsClipboard()
        {
            InitializeComponent();
            ((Storyboard)Resources["CloseAction"]).Completed += new EventHandler(CloseAction_Completed);
            main_ui_timer.Interval = TIME_INTEERVAL;
            main_ui_timer.Elapsed += MainUITimer_Elapsed;
        }

        /// <summary>
        /// Elapsed is raised on a thread-pool thread, so the check is posted to the UI Dispatcher,
        /// because touching gridOperation or CopyPopup from that thread would throw. Once
        /// gridOperation is collapsed the popup closes and polling stops; otherwise the timer
        /// checks again 300 ms later.
        /// </summary>
        private void MainUITimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Action method = () =>
            {
                if (gridOperation.Visibility == Visibility.Collapsed)
                {
                    CopyPopup.IsOpen = false;
                    this.main_ui_timer.Stop();
                }
            };
            this.Dispatcher.BeginInvoke(method);
        }

        void CloseAction_Completed(object sender, EventArgs e)
        {
            // Removing the card and relaying out lets the cards below it move up into the three
            // visible slots.
            if(parent_container != null)
            {
                parent_container.Children.Remove(this);
                UpdateParentLayout();
            }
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

        /// <summary>
        /// data
        /// </summary>
        public void UpdateContext(object context)
        {
            // DataContext takes any object for bindings, but the as cast leaves data_context null
            // for anything that is not a ClipboardMessage, so the getters then return their
            // defaults.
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
            // Out-of-range indexes are clamped rather than rejected: with two children, -1 becomes
            // 0 (top) and 5 becomes 2 (append).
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
                // Starting at height 0 lets the OpenAction key frame grow the card to its measured
                // height.
                this.Height = 0;
                UpdateContext(data_context);
                parent_container.Children.Insert(index, this);

                // This path requires a ClipboardMessage, since any other object makes the Body
                // access throw. The text is measured at TEXT_CONTENT_WIDTH so wrapping matches the
                // content area, and the title and bottom bands are added: a body measuring 40
                // gives 38 + 40 + 14 = 92.
                FormattedText text = UICommonTools.GetNormalStringSize((data_context as Model.ClipboardMessage).Body, txtContent, TEXT_CONTENT_WIDTH);
                Storyboard open_storyboard = (Storyboard)this.Resources["OpenAction"];
                DoubleAnimationUsingKeyFrames double_animation = (DoubleAnimationUsingKeyFrames)open_storyboard.Children[0];
                EasingDoubleKeyFrame key_frame = (EasingDoubleKeyFrame)double_animation.KeyFrames[0];
                key_frame.Value = TITLE_HEIGHT + text.Height + BOTTOM_HEIGHT;
            }
            else
            {
                // NaN is WPF's Auto height, so without animation the card sizes to its content at
                // once.
                this.Height = Double.NaN;
                UpdateContext(data_context);
                parent_container.Children.Insert(index, this);
            }

            // Runs after every insert so the visible set and the divider line follow the new
            // order.
            UpdateParentLayout();
        }

        /// <summary>
        /// Keeps the shared panel's rules: at most three cards are visible, and the divider line is
        /// hidden only on the last visible card. Every child must be a TipsClipboard, because the
        /// loop casts directly and would throw on any other element.
        /// </summary>
        private void UpdateParentLayout()
        {
            if (parent_container == null)
                return;

            if (parent_container.Children.Count <= 0)
                return;

            // set visibility
            for (int i = 0; i < parent_container.Children.Count; i++)
            {
                TipsClipboard item = (TipsClipboard)parent_container.Children[i];
                item.Visibility = Visibility.Visible;
                item.IsHideLine(false);
                if (i >= 3)
                {
                    item.Visibility = Visibility.Collapsed;
                }
            }

            //set board-line visibility
            if (parent_container.Children.Count > MAX_ITEM_COUNT)
            {
                TipsClipboard item = parent_container.Children[2] as TipsClipboard;
                if (item != null)
                {
                    item.IsHideLine(true);
                    return;
                }

            }
            else
            {
                TipsClipboard item = parent_container.Children[parent_container.Children.Count - 1] as TipsClipboard;
                if (item != null)
                {
                    item.IsHideLine(true);
                }

            }
        }
        public void RemoveTips(bool animation = true)
        {
            // Hit testing is turned off first so the card ignores clicks while it leaves. With
            // animation, removal waits for CloseAction_Completed; without it, the card is detached
            // and the layout rerun at once.
            this.IsHitTestVisible = false;
            if (animation)
            {
                Storyboard open_storyboard = (Storyboard)this.Resources["CloseAction"];
                open_storyboard.Begin();
            }
            else
            {
                if (parent_container != null)
                {
                    parent_container.Children.Remove(this);
                    UpdateParentLayout();
                }
            }
        }

        public ConstDefine.TIPS_LEVEL GetTipsLevel()
        {
            // Falls back to TIPS_LEVEL_NONE when no message is bound.
            if (data_context == null)
            {
                return ConstDefine.TIPS_LEVEL.TIPS_LEVEL_NONE;
            }
            return data_context.Level;
        }

        public long GetTipsTimestamp()
        {
            // -1 marks a card with no bound message.
            if(data_context == null)
            {
                return -1;
            }

            return data_context.Timestamp;
        }

        public long GetClipboardTimestamp()
        {
            // -1 marks a card with no bound message; otherwise Date is parsed and converted.
            if (data_context == null)
            {
                return -1;
            }

            // Date must be 17 digits: year, month, day, hour, minute, second and millisecond.
            // ParseExact throws FormatException on anything else, and the fixed en-US culture
            // keeps parsing independent of the user's locale.
            CultureInfo en_us = new CultureInfo("en-US");

            DateTime dt = DateTime.ParseExact(data_context.Date, "yyyyMMddHHmmssfff", en_us);
            return DateTimeTools.GetTimestampWithMil(dt);
        }

        private void ClearClipBoard()
        {
            if (data_context == null)
            {
                return;
            }

            // Asks the view model to remove the entry, keyed by its Date string, then closes the
            // action popup.
            ClipboardVM.GetInstance().SetUIReply(ConstDefine.CLIPBOARD_REPLY_EVENT.CLIPBOARD_REPLY_EVENT_REMOVE, data_context.Date);
            CommonTools.DataReport(ConstDefine.IGNORE_CLIPBOARD, "");
            CopyPopup.IsOpen = false;
        }

        private void CopyClipBoard()
        {
            if (data_context == null)
            {
                return;
            }

            // Asks the view model to choose the entry, keyed by Date, then plays CopyInfoShow and
            // closes the popup.
            ClipboardVM.GetInstance().SetUIReply(ConstDefine.CLIPBOARD_REPLY_EVENT.CLIPBOARD_REPLY_EVENT_CHOOSE, data_context.Date);
            CommonTools.DataReport(ConstDefine.COPY_CLIPBOARD, "");
            Storyboard open_storyboard = (Storyboard)Resources["CopyInfoShow"];
            open_storyboard.Begin();
            CopyPopup.IsOpen = false;
        }

        private void btnClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ClearClipBoard();
            // Sends a second CLIPBOARD report with an option payload, after ClearClipBoard's own
            // report.
            var str = "{\"option\":\"7\"}";
            CommonTools.DataReport(ConstDefine.CLIPBOARD, str);
            return;

        }
        
        private void btnShow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Marked handled so the click stops bubbling; the timer started below closes the popup
            // once gridOperation is collapsed.
            e.Handled = true;
            CopyPopup.IsOpen = true;
            this.main_ui_timer.Start();
            return;

        }

        private void btnCopy_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CopyClipBoard();
            var str = "{\"option\":\"8\"}";
            CommonTools.DataReport(ConstDefine.CLIPBOARD, str);
        }

        /// <summary>
        /// With the default true the divider is hidden; false shows it again.
        /// </summary>
        public void IsHideLine(bool hide = true)
        {
            if (hide)
            {
                boardLine.Visibility = Visibility.Collapsed;
            }
            else
            {
                boardLine.Visibility = Visibility.Visible;
            }
        }

        private void CopyPopup_MouseLeave(object sender, MouseEventArgs e)
        {
            // The timer detects this collapse, and the popup is also closed directly here.
            gridOperation.Visibility = Visibility.Collapsed;
            CopyPopup.IsOpen = false;
        }

        private void CopyPopup_MouseEnter(object sender, MouseEventArgs e)
        {
            gridOperation.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// userEnter and userLeave show gridOperation only while the pointer is over the element
        /// wired to them.
        /// </summary>
        private void userEnter(object sender, MouseEventArgs e)
        {
            gridOperation.Visibility = Visibility.Visible;
        }

        private void userLeave(object sender, MouseEventArgs e)
        {
            gridOperation.Visibility = Visibility.Collapsed;
        }

        private void gridCopyEnter(object sender, MouseEventArgs e)
        {
            // Hover brush for the copy button; the pressed handler swaps in a second brush.
            borderCopy.Background = ((SolidColorBrush)(new BrushConverter().ConvertFrom("#0C000000")));
            borderCopy.Visibility = Visibility.Visible;
        }

        private void gridCopyLeave(object sender, MouseEventArgs e)
        {
            borderCopy.Visibility = Visibility.Collapsed;
        }
        private void gridCopyPressed(object sender, MouseButtonEventArgs e)
        {
            borderCopy.Background = ((SolidColorBrush)(new BrushConverter().ConvertFrom("#19000000")));
            borderCopy.Visibility = Visibility.Visible;
            // Handled so pressing copy does not bubble further up the tree.
            e.Handled = true;
        }

        private void gridClearEnter(object sender, MouseEventArgs e)
        {
            borderClear.Background = ((SolidColorBrush)(new BrushConverter().ConvertFrom("#0C000000")));
            borderClear.Visibility = Visibility.Visible;
        }

        private void gridClearLeave(object sender, MouseEventArgs e)
        {
            borderClear.Visibility = Visibility.Collapsed;
        }
        private void gridClearPressed(object sender, MouseButtonEventArgs e)
        {
            borderClear.Background = ((SolidColorBrush)(new BrushConverter().ConvertFrom("#19000000")));
            borderClear.Visibility = Visibility.Visible;
            // Handled so pressing clear does not bubble further up the tree.
            e.Handled = true;
        }

        private void GridOperationMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Stops presses inside the operation area from bubbling to ancestor elements.
            e.Handled = true;
        }

        private void TipGridEnter(object sender, MouseEventArgs e)
        {
            // borderTip's opacity marks state: 0 idle, 0.05 hover, 0.1 pressed.
            borderTip.Opacity = 0.05;
        }

        private void TipGridLeave(object sender, MouseEventArgs e)
        {
            borderTip.Opacity = 0;
        }

        private void TipGridDown(object sender, MouseButtonEventArgs e)
        {
            borderTip.Opacity = 0.1;
        }

        private void TipGridUp(object sender, MouseButtonEventArgs e)
        {
            // Release restores the hover shade and opens the shared ClipSmallWindow. Its data
            // context is set before Show, so it opens already showing this card's message.
            borderTip.Opacity = 0.05;
            ClipSmallWindow.GetInstance().SetDataContext(data_context);
            ClipSmallWindow.GetInstance().Show();
            ClipSmallWindow.GetInstance().Activate();
        }

    }
}
