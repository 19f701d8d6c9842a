/*
 * Shows one chat-style popup notification bound to a PopupMessage and sends the user's clicks back
 * through MessageVM, tagged with the message Guid. UpdateContext, which InsertIntoParent also
 * calls, turns the button captions to upper case, binds the data, and lets InitUI lay out the
 * content text and fit up to three bottom buttons into a fixed shared width. InsertIntoParent
 * records a parent panel, and RemoveTips and the close storyboard's completion handler later
 * remove the control from that panel. Open and close storyboards from the control's resources
 * animate showing and hiding. Height changes are forwarded to RenderCompleted together with the
 * original Message.
 */
using MessageTips.Common;
using MessageTips.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace MessageTips.Views
{
    public partial class TipsPopupChat : UserControl, ITipsBase
    {
        private const int CONTENT_PADDING_TOP = 8;
        private const int TITLE_HEIGHT = 46;
        private const int CONTENT_SINGLE_HEIGHT = 20;
        private const int CONTENT_SPLIT_HEIGHT = 4;
        private const int BOTTOM_BTN_HEIGHT = 33;
        private const int SPLIT_HEIGHT = 5;
        private const int MAX_PROGRESS = 268;
        /// <summary>
        /// Total width shared by the visible bottom buttons; CalculateBottomButtonMaxWidth
        /// subtracts a per-button margin from it and divides the rest evenly.
        /// </summary>
        private const int AVAILABLE_WIDTH = 274;

        public bool IsAutoRender { get; set; } = true;
        public TipsPopupChat()
        {
            // The storyboards are looked up in Resources, so they can only be reached once
            // InitializeComponent has loaded the XAML.
            InitializeComponent();
            (Resources["OpenAction"] as Storyboard).Completed += OpenAction_Completed;
            (Resources["CloseAction"] as Storyboard).Completed += CloseAction_Completed;
            // Exposes the clipRect geometry declared in XAML through the ClipRect property.
            ClipRect = clipRect;
        }

        private void OpenAction_Completed(object sender, EventArgs e)
        {
            ((Storyboard)Resources["OpenAction"]).Stop();
            // Stopping the storyboard releases the values it animated, and setting Height to NaN
            // puts the control back on automatic sizing, so later content changes can resize it.
            Height = Double.NaN;
        }

        private PopupMessage dataContext;
        public void UpdateContext(object context, bool isAuto = true, Action action = null)
        {
            dataContext = context as PopupMessage;
            // A null caption becomes an empty string, so the later IsNullOrEmpty checks and the
            // string concatenation in InitUI see empty rather than null.
            dataContext.FirstBtnText = dataContext.FirstBtnText?.ToUpper() ?? string.Empty;
            dataContext.SecondBtnText = dataContext.SecondBtnText?.ToUpper() ?? string.Empty;
            dataContext.ThirdBtnText = dataContext.ThirdBtnText?.ToUpper() ?? string.Empty;
            DataContext = dataContext;
            InitUI(action);
        }

        private Message oriMessage;
        private Panel parent_container = null;
        public void InsertIntoParent(Panel parent_container, Message data_context, bool animation, int index = 0)
        {
            if (data_context == null)
            {
                return;
            }

            if (index < 0)
            {
                index = 0;
            }

            if (index > parent_container.Children.Count)
            {
                index = parent_container.Children.Count;
            }
            // The stored panel is what RemoveTips and CloseAction_Completed remove this control
            // from; while it is null, those removals do nothing.
            this.parent_container = parent_container;
            UpdateContext(data_context);
            // The original Message is kept separately from the bound PopupMessage so that
            // OnRenderSizeChanged can pass it to RenderCompleted.
            oriMessage = data_context;
        }

        /// <summary>
        /// 移除通知条
        /// </summary>
        /// <param name="animation"></param>
        public void RemoveTips(bool animation = true)
        {
            // Turning off hit testing first stops the popup from taking further clicks while it is
            // removed or the close animation runs.
            IsHitTestVisible = false;

            if (animation)
            {
                // When the tips panel is folded, the control skips the close animation and leaves
                // its parent at once.
                if (parent_container != null && TipsPanel.isFold)
                {
                    parent_container.Children.Remove(this);
                    return;
                }

                DoubleAnimationUsingKeyFrames animation2 = (DoubleAnimationUsingKeyFrames)(
                    (Storyboard)Resources["CloseAction"]).Children[2];
                EasingDoubleKeyFrame keyFrame3 = (EasingDoubleKeyFrame)animation2.KeyFrames[0];
                // Starts the collapse keyframe at the content's current height, so the close
                // animation shrinks from the real size; actual removal happens in
                // CloseAction_Completed.
                keyFrame3.Value = gridContent.Height;
                ((Storyboard)Resources["CloseAction"]).Begin();
            }
            else
            {
                // Without animation the control is removed at once, but only if a parent was
                // recorded by InsertIntoParent.
                if (parent_container != null)
                    parent_container.Children.Remove(this);
            }
        }

        public bool CanRenderCallBack { get; set; }
        public RectangleGeometry ClipRect { get; set; }
        public Action<ITipsBase, Message, double, double> RenderCompleted { get; set; }

        public ConstDefine.TIPS_LEVEL GetTipsLevel()
        {
            if (dataContext != null) return dataContext.Level;

            return ConstDefine.TIPS_LEVEL.TIPS_LEVEL_NONE;
        }

        public long GetTipsTimestamp()
        {
            if (dataContext != null) return dataContext.Timestamp;

            // -1 marks a popup that has no bound message yet.
            return -1;
        }

        private void CalculateBottomButtonMaxWidth(double extraMinus)
        {
            int count = 0;
            count += String.IsNullOrEmpty(dataContext.FirstBtnText) ? 0 : 1;
            count += String.IsNullOrEmpty(dataContext.SecondBtnText) ? 0 : 1;
            count += String.IsNullOrEmpty(dataContext.ThirdBtnText) ? 0 : 1;
            // With no captions there is nothing to size, and returning here also avoids dividing
            // by a count of zero below.
            if (count == 0)
            {
                return;
            }

            // For example, with extraMinus 40: two buttons get (274 - 80) / 2 = 97 each, three get
            // (274 - 120) / 3 ≈ 51.3, and one gets 234.
            double available_width = (AVAILABLE_WIDTH - extraMinus * count) / count;
            FormattedText firstDT = UICommonTools.GetNormalStringWidth(dataContext.FirstBtnText, txtFirstButton, MAX_BOTTOM_BUTTON_HEIGHT);
            FormattedText secondDT = UICommonTools.GetNormalStringWidth(dataContext.SecondBtnText, txtSecondButton, MAX_BOTTOM_BUTTON_HEIGHT);
            FormattedText thirdDT = UICommonTools.GetNormalStringWidth(dataContext.ThirdBtnText, txtThirdButton, MAX_BOTTOM_BUTTON_HEIGHT);
            if (String.IsNullOrEmpty(dataContext.FirstBtnText))
            {
                // When the first caption is empty, the second button gets a negative left margin,
                // pulling it left into the gap.
                secondBtn.Margin = new Thickness(-12, 8, 0, 8);
            }

            if (String.IsNullOrEmpty(dataContext.SecondBtnText))
            {
                // In the same way, an empty second caption pulls the third button left.
                thirdBtn.Margin = new Thickness(-12, 8, 0, 8);
            }

            // Each caption keeps its measured width unless that is larger than its share, so short
            // captions stay narrow and long ones are capped.
            txtFirstButton.Width = Math.Min(firstDT.Width, available_width);
            txtSecondButton.Width = Math.Min(secondDT.Width, available_width);
            txtThirdButton.Width = Math.Min(thirdDT.Width, available_width);
            SetButtonTextMaxWidth();
        }

        private void SetButtonTextMaxWidth()
        {
            // Copying Width into MaxWidth keeps the text blocks from growing past the computed
            // share.
            txtFirstButton.MaxWidth = txtFirstButton.Width;
            txtSecondButton.MaxWidth = txtSecondButton.Width;
            txtThirdButton.MaxWidth = txtThirdButton.Width;
        }

        private const int MARGIN_BOTTOM_BUTTON = 40;
        private const int COUNT_DOWN_HEIGHT = 22;
        private const int MAX_BOTTOM_BUTTON_HEIGHT = 36;
        private const int CHILDREN_NUM = 2;

        private FormattedText txtContentFormattedText;

        private void InitUI(Action action = null)
        {
            if (dataContext == null)
            {
                return;
            }

            // Content text is filled in, measured against the text block's width, and made visible
            // only when the message has content.
            if (!String.IsNullOrEmpty(dataContext.Content))
            {
                txtContent.Text = dataContext.Content;
                txtContentFormattedText = UICommonTools.GetNormalStringSize(dataContext.Content, txtContent, txtContent.Width);
                txtContent.Visibility = Visibility.Visible;
            }

            CalculateBottomButtonMaxWidth(MARGIN_BOTTOM_BUTTON);
            // The bottom button row is collapsed only when all three captions are empty; their
            // concatenation is empty in exactly that case.
            gridBottomBtn.Visibility = string.IsNullOrEmpty(dataContext.FirstBtnText +
                            dataContext.SecondBtnText +
                            dataContext.ThirdBtnText) ? Visibility.Collapsed : Visibility.Visible;
            // The caller's callback runs last, after the content and buttons have been laid out.
            action?.Invoke();
        }

        private void CloseAction_Completed(object sender, EventArgs e)
        {
            if (parent_container != null)
                parent_container.Children.Remove(this);
        }

        private void HypeLinkClickEvent(object sender, RoutedEventArgs e)
        {
            if (dataContext == null)
            {
                return;
            }

            // The hyperlink's Tag is sent as the reply payload, and marking the event handled
            // keeps it from bubbling further.
            MessageVM.GetInstance().SetUIReply(dataContext.Guid, ConstDefine.REPLY_EVENT.REPLY_EVENT_CLICK_CONTENT_LINK,
                        (sender as System.Windows.Documents.Hyperlink).Tag.ToString());
            e.Handled = true;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement uIElement = sender as FrameworkElement;
            if (uIElement == null)
            {
                return;
            }
            // The clicked element's Name is sent as the payload, so the XAML button names identify
            // which button was pressed.
            MessageVM.GetInstance().SetUIReply(dataContext.Guid, ConstDefine.REPLY_EVENT.REPLY_EVENT_CLICK_POPUP_BTN,
                uIElement.Name);
        }

        private void btnClose_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (dataContext == null)
            {
                return;
            }
            // The close reply carries an empty payload; it reports the click and does not remove
            // the popup itself.
            MessageVM.GetInstance().SetUIReply(dataContext.Guid, ConstDefine.REPLY_EVENT.REPLY_EVENT_CLICK_CLOSE_BTN, "");
        }

        private void GridClose_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Hovering swaps the close icon to its hover image, and GridClose_MouseLeave restores
            // the normal one.
            btnClose.Fill = new ImageBrush()
            {
                ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(
                    "pack://application:,,,/MessageTips;component/Resource/Images/ic_notification_close_hover.png"))
            };
        }

        private void GridClose_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            btnClose.Fill = new ImageBrush()
            {
                ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(
                    "pack://application:,,,/MessageTips;component/Resource/Images/ic_notification_close_normal.png"))
            };
        }

        public void UpdateTimestampDescription()
        {
            // Does nothing until a message has been bound.
            dataContext?.UpdateTimestampDescription();
        }

        #region Visibility
        /// <summary>
        /// used to do updatetips, remove a delay.
        /// </summary>
        /// <param name="visible"></param>
        public void SetTipsVisibilityStatus(Visibility visible)
        {
            // Hides or shows only the inner content grid; the control itself keeps its visibility
            // and its place in the parent.
            gridContent.Visibility = visible;
        }
        #endregion

        protected override void OnRenderSizeChanged(SizeChangedInfo e)
        {
            // Only height changes are reported, with both the new and previous heights; a change
            // in width alone raises no callback.
            if (e.NewSize.Height != e.PreviousSize.Height)
            {
                RenderCompleted?.Invoke(this, oriMessage, e.NewSize.Height, e.PreviousSize.Height);
            }
        }
    }
}
