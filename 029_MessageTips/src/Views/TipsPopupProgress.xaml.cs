/*
 * Shows a popup notification with a percentage progress bar, optional description text and up to
 * three bottom buttons, and sends clicks and link activations to the message view model singleton.
 * InsertIntoParent stores the panel and the original message, then calls UpdateContext, which
 * normalizes button texts, binds the data context and runs InitUI to format the percentage, size
 * the buttons and bar, and measure text. RemoveTips either removes the control from the stored
 * panel at once or plays the CloseAction storyboard, whose Completed handler does the removal.
 * Height changes are reported through RenderCompleted together with the original message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MessageTips.Common;
using MessageTips.Models;

namespace MessageTips.Views
{
    /// <summary>
    /// TipsPopupProgress.xaml 的交互逻辑
    /// </summary>
    public partial class TipsPopupProgress : UserControl, ITipsBase
    {
        const int CONTENT_PADDING_TOP = 8; // **新UI** 通知内容padding上下均为8
        const int TITLE_HEIGHT = 46; // 高度
        const int CONTENT_SINGLE_HEIGHT = 20; // 高度
        const int CONTENT_SPLIT_HEIGHT = 4; // 高度
        const int BOTTOM_BTN_HEIGHT = 33; // 高度
        const int SPLIT_HEIGHT = 5; // 高度
        /// <summary>
        /// Pixel width of the bar at 100%; for example, a ProgressValue of 45 gives 0.45 * 280 =
        /// 126.
        /// </summary>
        const int MAX_PROGRESS = 280; // 进度条最长距离
        /// <summary>
        /// Total width shared by the bottom buttons, split in CalculateBottomButtonMaxWidth.
        /// </summary>
        const int AVAILABLE_WIDTH = 280; // 宽度
        const int MARGIN_BOTTOM_BUTTON = 32; // 间距
        const int COUNT_DOWN_HEIGHT = 22; // 高度
        const int MAX_BOTTOM_BUTTON_HEIGHT = 36; // 高度
        const int CHILDREN_NUM = 2; // 子控件数量

        /// <summary>
        /// Stays null until UpdateContext runs, so the getters below return sentinel values until
        /// then.
        /// </summary>
        Models.PopupMessage dataContext = null;
        /// <summary>
        /// Kept only so RenderCompleted can pass the original message back with the height change.
        /// </summary>
        Models.Message oriMessage = null;
        /// <summary>
        /// Set by InsertIntoParent; while it is null, removal requests leave the control where it
        /// is.
        /// </summary>
        Panel parent_container = null;
        FormattedText txtContentFormatted = null;
        FormattedText txtProgressFormatted = null;
        public TipsPopupProgress()
        {
            this.InitializeComponent();
            ((System.Windows.Media.Animation.Storyboard)this.Resources["OpenAction"]).Completed += OpenAction_Completed;
            ((System.Windows.Media.Animation.Storyboard)this.Resources["CloseAction"]).Completed += CloseAction_Completed;
            // Exposes the clip geometry declared in XAML through the ClipRect property.
            this.ClipRect = this.clipRect;
        }

        private void OpenAction_Completed(object sender, EventArgs e)
        {
            ((System.Windows.Media.Animation.Storyboard)this.Resources["OpenAction"]).Stop();
            // Stop releases the storyboard's hold on Height, and NaN returns the control to auto
            // height so later content changes can resize it.
            this.Height = double.NaN;
        }

        #region

        public bool IsAutoRender { get; set; } = true;

        public void UpdateContext(object context, bool isAuto = true, Action action = null)
        {
            // The context must be a PopupMessage, because the lines below use the result without a
            // null check.
            dataContext = context as Models.PopupMessage;

            // Null texts become empty strings, so the later IsNullOrEmpty checks and concatenation
            // treat a missing button the same way; for example, "ok" becomes "OK".
            dataContext.FirstBtnText = dataContext.FirstBtnText?.ToUpper() ?? string.Empty;
            dataContext.SecondBtnText = dataContext.SecondBtnText?.ToUpper() ?? string.Empty;
            dataContext.ThirdBtnText = dataContext.ThirdBtnText?.ToUpper() ?? string.Empty;

            this.DataContext = dataContext;

            // 初始化UI布局
            InitUI(action);
        }

        public void InsertIntoParent(Panel parent_container, Models.Message data_context, bool animation, int index = 0)
        {
            if (data_context == null)
            {
                return;
            }

            if (index < 0)
            {
                index = 0;
            }

            // Clamps index into 0..Children.Count; for example, -3 becomes 0, and 10 with 4
            // children becomes 4.
            if (index > parent_container.Children.Count)
            {
                index = parent_container.Children.Count;
            }
            this.parent_container = parent_container;

            oriMessage = data_context;
            // UpdateContext casts this Message to PopupMessage, so only that subtype can be
            // displayed.
            UpdateContext(data_context);
        }

        public void RemoveTips(bool animation = true)
        {
            // 进行动画，需要持有元素
            // 根据当前折叠状态，直接从父亲节点删除
            this.IsHitTestVisible = false;
            // Hit testing is turned off first, so the control takes no clicks while it is closing.
            if (animation)
            {
                // When TipsPanel.isFold is set, the shrink animation is skipped and the control is
                // removed at once.
                if (parent_container != null && TipsPanel.isFold)
                {
                    parent_container.Children.Remove(this);
                    return;
                }
                // 减高度动画
                System.Windows.Media.Animation.DoubleAnimationUsingKeyFrames da = (System.Windows.Media.Animation.DoubleAnimationUsingKeyFrames)((System.Windows.Media.Animation.Storyboard)this.Resources["CloseAction"]).Children[2];
                // Assumes the third child of CloseAction is a keyframe animation; its first
                // keyframe is set to gridContent's current height so the shrink starts from the
                // displayed size.
                System.Windows.Media.Animation.EasingDoubleKeyFrame e = (System.Windows.Media.Animation.EasingDoubleKeyFrame)da.KeyFrames[0];
                e.Value = this.gridContent.Height;
                ((System.Windows.Media.Animation.Storyboard)this.Resources["CloseAction"]).Begin();
            }
            else
            {
                if (parent_container != null)
                {
                    parent_container.Children.Remove(this);
                }
            }
        }

        public ConstDefine.TIPS_LEVEL GetTipsLevel()
        {
            return dataContext == null ? ConstDefine.TIPS_LEVEL.TIPS_LEVEL_NONE : dataContext.Level;
        }

        public long GetTipsTimestamp()
        {
            return dataContext == null ? -1 : dataContext.Timestamp;
        }
        #endregion

        #region 折叠面板时候代理方法

        /// <summary>
        /// 按钮之间可用区域总长减去按钮间距
        /// 除以总按钮个数有效的个数得到最大宽度
        /// 的界面处理
        /// </summary>
        /// <param name="extraMinus"></param>
        private void CalculateBottomButtonMaxWidth(double extraMinus)
        {
            // 判断按钮个数
            int btnCount = 0;
            // Only non-empty texts count as buttons, which works because UpdateContext turned null
            // texts into empty strings.
            if (!String.IsNullOrEmpty(dataContext.FirstBtnText))
            {
                btnCount++;
            }
            if (!String.IsNullOrEmpty(dataContext.SecondBtnText))
            {
                btnCount++;
            }
            if (!String.IsNullOrEmpty(dataContext.ThirdBtnText))
            {
                btnCount++;
            }

            // With no buttons this returns early, which also avoids dividing by zero; with 3
            // buttons and extraMinus 32, each share is (280 - 32*2)/3 = 72, and a single button
            // gets 280.
            if (btnCount == 0)
            {
                return;
            }

            // 按钮可用区域长度
            double raw_btn_width = (AVAILABLE_WIDTH - extraMinus * (btnCount - 1)) / btnCount; 

            // 按钮宽度没有超过最大按钮长度则维持原状
            // 超过则需要记录当前的文字长度并最终保持
            FormattedText formattedText1 = UICommonTools.GetNormalStringWidth(dataContext.FirstBtnText, this.txtFirstButton, MAX_BOTTOM_BUTTON_HEIGHT);
            FormattedText formattedText2 = UICommonTools.GetNormalStringWidth(dataContext.SecondBtnText, this.txtSecondButton, MAX_BOTTOM_BUTTON_HEIGHT);
            FormattedText formattedText3 = UICommonTools.GetNormalStringWidth(dataContext.ThirdBtnText, this.txtThirdButton, MAX_BOTTOM_BUTTON_HEIGHT);

            if (String.IsNullOrEmpty(dataContext.FirstBtnText))
            {
                // When a button before this one is absent, this button gets its own left margin of
                // 8.
                this.secondBtn.Margin = new Thickness(8, 8, 0, 8);
            }
            if (String.IsNullOrEmpty(dataContext.SecondBtnText))
            {
                this.thirdBtn.Margin = new Thickness(8, 8, 0, 8);
            }

            // Each text keeps its measured width unless that exceeds the share; for example, a
            // measured width of 90 against a share of 72 becomes 72.
            txtFirstButton.Width = Math.Min(formattedText1.Width, raw_btn_width);
            txtSecondButton.Width = Math.Min(formattedText2.Width, raw_btn_width);
            txtThirdButton.Width = Math.Min(formattedText3.Width, raw_btn_width);

            SetButtonTextMaxWidth();
        }

        private void SetButtonTextMaxWidth()
        {
            // Copying Width into MaxWidth keeps the text from growing past the computed width.
            this.txtFirstButton.MaxWidth = this.txtFirstButton.Width;
            this.txtSecondButton.MaxWidth = this.txtSecondButton.Width;
            this.txtThirdButton.MaxWidth = this.txtThirdButton.Width;
        }

        private void InitUI(Action action=null)
        {
            if (dataContext == null)
            {
                return;
            }

            // 进度值
            double progress = dataContext.ProgressValue / 100.0;
            // Underscores become hyphens to form a culture name; CreateSpecificCulture throws for
            // a name it does not recognize.
            string name = DllMessage.messageLanguage.Replace('_', '-');
            // The percent format multiplies by 100 and keeps up to two decimals; for example, a
            // ProgressValue of 45.5 becomes 0.455 and displays as "45.5%".
            txtProgress.Text = $"{progress.ToString("#0.##%", System.Globalization.CultureInfo.CreateSpecificCulture(name))}";

            // 处理底部按钮的宽度
            CalculateBottomButtonMaxWidth(MARGIN_BOTTOM_BUTTON);

            // 处理progressBar的宽度
            progressBar.Width = progress * MAX_PROGRESS;
            // The button row collapses only when all three texts are empty.
            gridBottomBtn.Visibility = string.IsNullOrEmpty(dataContext.FirstBtnText + dataContext.SecondBtnText + dataContext.ThirdBtnText) ? Visibility.Collapsed : Visibility.Visible;
            // Without a description, txtContent keeps whatever text and visibility it already had.
            if (!string.IsNullOrEmpty(dataContext.ProgressDescription))
            {
                this.txtContent.Text = dataContext.ProgressDescription;
                this.txtContentFormatted = UICommonTools.GetNormalStringSize(dataContext.ProgressDescription, this.txtContent, this.txtContent.MaxWidth);
                this.txtContent.Visibility = Visibility.Visible;
            }

            this.txtProgressFormatted = UICommonTools.GetNormalStringSize(this.txtProgress.Text, this.txtProgress, this.txtProgress.Width);

            if (action != null)
            {
                // The callback runs last, after every layout value and measurement has been set.
                action();
            }
        }
        #endregion

        private void CloseAction_Completed(object sender, EventArgs e)
        {
            if (this.parent_container != null)
            {
                // This removal ends the animated path started in RemoveTips.
                this.parent_container.Children.Remove(this);
            }
        }

        #region
        private void HypeLinkClickEvent(object sender, RoutedEventArgs e)
        {
            if (dataContext == null)
            {
                return;
            }
            // The hyperlink's Tag must be non-null, because its string is sent as the reply
            // payload; Handled stops the click from bubbling to parent handlers.
            Models.MessageVM.GetInstance().SetUIReply(dataContext.Guid, ConstDefine.REPLY_EVENT.REPLY_EVENT_CLICK_CONTENT_LINK, (sender as Hyperlink).Tag.ToString());
            e.Handled = true;
        }

        private void btnCloseMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (dataContext == null)
            {
                return;
            }
            // This only reports the reply; the control does not remove itself here.
            Models.MessageVM.GetInstance().SetUIReply(dataContext.Guid, ConstDefine.REPLY_EVENT.REPLY_EVENT_CLICK_CLOSE_BTN, "");
        }

        public void UpdateTimestampDescription()
        {
            dataContext?.UpdateTimestampDescription();
        }

        private void ButtonClick(object sender, RoutedEventArgs e)
        {
            FrameworkElement btn = sender as FrameworkElement;
            if (btn == null)
            {
                return;
            }

            // The sender's element Name is the payload, so the XAML names tell the receiver which
            // button was pressed.
            Models.MessageVM.GetInstance().SetUIReply(dataContext.Guid, ConstDefine.REPLY_EVENT.REPLY_EVENT_CLICK_POPUP_BTN, btn.Name);
        }
        #endregion

        private void GridCloseMouseEnter(object sender, MouseEventArgs e)
        {
            ImageBrush imageBrush2 = new ImageBrush();
            // A new brush and bitmap are built on every hover to swap the close icon.
            imageBrush2.ImageSource = new BitmapImage(new Uri("pack://application:,,,/MessageTips;component/Resource/Images/ic_notification_close_hover.png"));
            this.btnClose.Fill = imageBrush2;
        }

        private void GridCloseMouseLeave(object sender, MouseEventArgs e)
        {
            ImageBrush imageBrush2 = new ImageBrush();
            imageBrush2.ImageSource = new BitmapImage(new Uri("pack://application:,,,/MessageTips;component/Resource/Images/ic_notification_close_normal.png"));
            this.btnClose.Fill = imageBrush2;
        }

        public void SetTipsVisibilityStatus(Visibility visible)
        {
            // Only the inner grid is hidden; the control itself stays in the panel.
            gridContent.Visibility = visible;
        }

        public bool CanRenderCallBack { get; set; }
        public RectangleGeometry ClipRect { get; set; }
        public Action<ITipsBase, Message, double, double> RenderCompleted { get; set; }
        protected override void OnRenderSizeChanged(SizeChangedInfo e)
        {
            // 涉及到只有宽度改变的时候也会来这里
            if (e.NewSize.Height != e.PreviousSize.Height)
            {
                // Width-only changes are ignored; listeners get the new height and then the
                // previous height.
                RenderCompleted?.Invoke(this, oriMessage, e.NewSize.Height, e.PreviousSize.Height);
            }
        }
    }
}
