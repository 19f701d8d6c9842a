/*
 * Shows one popup notification built from a PopupMessage and sizes its height with a fold/unfold
 * animation. InsertIntoParent or a direct UpdateContext call stores the message in dataContext.
 * InitUI then builds the list rows, measures the content text and fixes the button widths. After
 * that, SetFoldTagStatus adds up the target height into the first key frame of the "FoldAction"
 * storyboard and plays it. Clicks on buttons, droplist items, links, the fold, close and checkbox
 * controls, and the countdown timer, all report back through MessageVM.GetInstance().SetUIReply,
 * keyed by the message Guid. Height changes go out through RenderCompleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using MessageTips.Common;
using MessageTips.Models;
using System.Timers;
using Timer = System.Timers.Timer;

namespace MessageTips.Views
{
    /// <summary>
    /// TipsPopup.xaml 的交互逻辑
    /// </summary>
    public partial class TipsPopup : UserControl, ITipsBase
    {
        /// <summary>
        /// Layout sizes in WPF units. They are added together to get animation heights and split to
        /// get button widths.
        /// </summary>
        private const int CONTAINER_TOP_BOTTOM_MARGIN = 20;
        private const int TITLE_HEIGHT = 32;
        private const int TITLE_CONTENT_GAP = 4;
        private const int CONTENT_MARGIN_TOP = 4;
        private const int LIST_MARGIN_TOP = 4;
        private const int NO_BUTTON_MARGIN_BOTTOM = 16;
        private const int CHECKBOX_CONTAINER_HEIGHT = 32;
        private const int TXTCONTENT_TWO_LINES_HEIGHT = 36;
        private const int TXTCONTENT_MAX_HEIGHT = 54;
        private const int TXTCONTENT_SINGLE_HEIGHT = 18;
        private const int TXTCONTENT_ELLIPSIS_WIDTH = 252;
        private const int CONTENT_SINGLE_HEIGHT = 24;
        /// <summary>
        /// Countdown timer period in milliseconds. It is also the amount taken off CloseDelay on
        /// each tick.
        /// </summary>
        private const int INTERVAL = 1000;
        private const int ITEM_TYPE2_HEIGHT = 28;
        private const int DROPLIST_VERTICAL_OFFSET = -4;
        private const int DROPLIST_HORIZONTAL_OFFSET = -10;
        private const int MARGIN_BOTTOM_DROP_BUTTON = 10;
        private const int MARGIN_COUNT_DOWN = 4;
        private const int AVAILABLE_WIDTH = 280;
        private const int MARGIN_BOTTOM_BUTTON = 40;
        private const int COUNT_DOWN_HEIGHT = 22;
        private const int MAX_BOTTOM_BUTTON_HEIGHT = 36;
        private const int NO_BUTTON_MARGIN_LEFT = 8;
        private const int CHILDREN_NUM = 2;

        /// <summary>
        /// Arrow icons: the expand image is shown while the popup is folded, the fold image while
        /// it is unfolded.
        /// </summary>
        private const string expand = @"pack://application:,,,/MessageTips;component/Resource/Images/ic_Public_arrow_expend_grey.png";
        private const string fold = @"pack://application:,,,/MessageTips;component/Resource/Images/ic_Public_arrow_pack up_grey.png";
        /// <summary>
        /// Close-button images for the hover and normal states, swapped by the mouse enter and
        /// leave handlers.
        /// </summary>
        private const string closeHover = @"pack://application:,,,/MessageTips;component/Resource/Images/ic_notification_close_hover.png";
        private const string closeNormal = @"pack://application:,,,/MessageTips;component/Resource/Images/ic_notification_close_normal.png";


        /// <summary>
        /// The message currently shown, assigned by UpdateContext. Every handler and layout step
        /// reads it.
        /// </summary>
        private PopupMessage dataContext;

        /// <summary>
        /// The message given to InsertIntoParent. It is passed back to the host through
        /// RenderCompleted.
        /// </summary>
        private Message oriMessage;

        /// <summary>
        /// Measured size of the content text, or null until InitUI measures plain or hyperlink
        /// content. Its Height decides whether the fold buttons appear and how much height the
        /// animation adds.
        /// </summary>
        private FormattedText txtContentFormattedText;

        /// <summary>
        /// Panel that this popup removes itself from. It is set by InsertIntoParent.
        /// </summary>
        private Panel parent_container;

        /// <summary>
        /// Created only in PopUpLoaded, and only when a countdown is shown.
        /// </summary>
        private Timer autoCloseTimer;

        public bool CanRenderCallBack { get; set; }

        /// <summary>
        /// True means folded; the default is true. The property callback only runs when the value
        /// actually changes, and each change starts an animated fold pass through SetFoldTagStatus.
        /// </summary>
        public bool FoldTag
        {
            get { return (bool)GetValue(FoldTagProperty); }
            set { SetValue(FoldTagProperty, value); }
        }

        public static readonly DependencyProperty FoldTagProperty =
            DependencyProperty.Register("FoldTag", typeof(bool),
               typeof(TipsPopup),
               new PropertyMetadata(true, new PropertyChangedCallback(OnFoldTagChangedCallback)));

        /// <summary>
        /// Exposes the clipRect geometry declared in the XAML. The constructor assigns it.
        /// </summary>
        public RectangleGeometry ClipRect { get; set; }

        /// <summary>
        /// Called with this popup, the original message, the new height and the previous height
        /// whenever the rendered height changes.
        /// </summary>
        public Action<ITipsBase, Message, double, double> RenderCompleted { get; set; }

        private static void OnFoldTagChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as TipsPopup).SetFoldTagStatus((bool)(e.NewValue));
        }

        /// <summary>
        /// Rebuilds the first key frame of FoldAction's first animation and plays the storyboard.
        /// The frame value starts at 0 (or 24 when there is a title), FrameFoldUI or FrameUnFoldUI
        /// adds to it, and the optional action runs when the storyboard completes.
        /// </summary>
        private void SetFoldTagStatus(bool fold_tag, bool isAuto = true, Action action = null)
        {
            // EasingDoubleKeyFrame:缓动
            DoubleAnimationUsingKeyFrames doubleAnimUsingKeyFrames = (DoubleAnimationUsingKeyFrames)((Storyboard)(this.Resources["FoldAction"])).Children[0];
            EasingDoubleKeyFrame keyFrame = (EasingDoubleKeyFrame)doubleAnimUsingKeyFrames.KeyFrames[0];
            // With isAuto false the key time is zero, so the height jumps straight to its final
            // value instead of easing over 0.3 s.
            keyFrame.KeyTime = isAuto ? TimeSpan.FromSeconds(0.3) : TimeSpan.FromSeconds(0);
            keyFrame.Value = 0;
            // Records whether this pass was instant (true) or animated (false).
            IsAutoRender = !isAuto;
            // 一行
            if (!string.IsNullOrEmpty(dataContext.ContentTitle))
            {
                // With a content title the base height is 24 and the inline fold button keeps
                // whatever visibility it already had.
                keyFrame.Value = 24;
            }
            else if ((txtContentFormattedText != null) && (txtContentFormattedText.Height > 36))
            {
                txtContentBtnFold.Visibility = Visibility.Visible;
            }
            else
            {
                txtContentBtnFold.Visibility = Visibility.Collapsed;
            }
            if (fold_tag)
            {
                FrameFoldUI((EasingDoubleKeyFrame)keyFrame);
            }
            else
            {
                FrameUnFoldUI((EasingDoubleKeyFrame)keyFrame);
            }
            // 播放
            Storyboard sb = (Storyboard)this.Resources["FoldAction"];
            // A new handler is attached on every call, so the caller's action runs when this play
            // finishes.
            sb.Completed += (sender, e) =>
            {
                action?.Invoke();
            };
            sb.Begin();
        }

        /// <summary>
        /// Folded height is the title base, plus 28 if there is measured content, plus 32 if there
        /// are list rows. For example, title with content and rows gives 24 + 28 + 32 = 84. Content
        /// is cut to one unwrapped line.
        /// </summary>
        private void FrameFoldUI(EasingDoubleKeyFrame frame)
        {
            // 图标变更
            this.btnFold.Fill = new ImageBrush(new BitmapImage(new Uri(expand, UriKind.Absolute)));
            this.txtContentBtnFold.Fill = new ImageBrush(new BitmapImage(new Uri(expand, UriKind.Absolute)));
            if ((txtContentFormattedText != null) && (txtContentFormattedText.Height > 0))
            {
                frame.Value += ITEM_TYPE2_HEIGHT;
            }
            if (this.stackpanelItemType2.Children.Count > 0)
            {
                frame.Value += CHECKBOX_CONTAINER_HEIGHT;
            }
            txtContent.TextWrapping = TextWrapping.NoWrap;
            // When a total text exists, the folded view shows the total panel in place of the row
            // list.
            if (!string.IsNullOrEmpty(dataContext.TotalText))
            {
                this.totalTextPanel.Visibility = Visibility.Visible;
                this.stackpanelItemType2.Visibility = Visibility.Collapsed;
            }
            if (txtContentBtnFold.Visibility == Visibility.Visible)
            {
                txtContent.MaxWidth = TXTCONTENT_ELLIPSIS_WIDTH;
                txtContent.Height = TXTCONTENT_SINGLE_HEIGHT;
                DockPanel.SetDock(txtContent, Dock.Left);
            }
        }

        /// <summary>
        /// Unfolded height adds the wrapped content plus a 4 gap. For example, no title, content
        /// measured 50 (capped to 54 → 58), inline button 24, three rows with top margin 4 (4 +
        /// 84), and no buttons (16) give 58 + 24 + 88 + 16 = 186.
        /// </summary>
        private void FrameUnFoldUI(EasingDoubleKeyFrame frame)
        {
            // 图标变更
            this.btnFold.Fill = new ImageBrush(new BitmapImage(new Uri(fold, UriKind.Absolute)));
            this.txtContentBtnFold.Fill = new ImageBrush(new BitmapImage(new Uri(fold, UriKind.Absolute)));
            if ((txtContentFormattedText != null) && (txtContentFormattedText.Height > 0))
            {
                txtContent.TextWrapping = TextWrapping.Wrap;
                // Text taller than two lines is capped at 54 high and 280 wide. Shorter text
                // counts at least 24, so a single line measured 18 adds 24 + 4 = 28.
                if (txtContentFormattedText.Height > TXTCONTENT_TWO_LINES_HEIGHT)
                {
                    frame.Value += TXTCONTENT_MAX_HEIGHT + TITLE_CONTENT_GAP;
                    txtContent.MaxWidth = AVAILABLE_WIDTH;
                    txtContent.Height = TXTCONTENT_MAX_HEIGHT;
                }
                else
                {
                    frame.Value += Math.Max(txtContentFormattedText.Height, CONTENT_SINGLE_HEIGHT) + TITLE_CONTENT_GAP;
                    txtContent.Height = txtContentFormattedText.Height;
                }
            }
            if (txtContentBtnFold.Visibility == Visibility.Visible)
            {
                frame.Value += CONTENT_SINGLE_HEIGHT;
                // Docking the content to the top moves the inline fold button below it, which is
                // why 24 more is added.
                DockPanel.SetDock(txtContent, Dock.Top);
            }
            if (this.stackpanelItemType2.Children.Count > 0)
            {
                frame.Value += this.stackpanelItemType2.Margin.Top
                    + this.stackpanelItemType2.Children.Count * ITEM_TYPE2_HEIGHT;
            }
            // A popup without bottom buttons gets a 16 bottom margin instead.
            if (gridBottomBtn.Visibility == Visibility.Collapsed)
            {
                frame.Value += NO_BUTTON_MARGIN_BOTTOM;
            }
            if (!string.IsNullOrEmpty(dataContext.CheckboxText))
            {
                frame.Value += CHECKBOX_CONTAINER_HEIGHT;
            }
            // Unfolded, the full row list is shown and the total summary is hidden.
            this.totalTextPanel.Visibility = Visibility.Collapsed;
            this.stackpanelItemType2.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Localized countdown template read from resources once per instance. The current seconds
        /// are formatted into it.
        /// </summary>
        private string countDownDesc = string.Empty;

        public TipsPopup()
        {
            InitializeComponent();
            (Resources["OpenAction"] as Storyboard).Completed += OpenAction_Completed;
            countDownDesc = UICommonTools.GetResourceValue("IDS_MESSAGE_TIPS_COUNT_DOWN").ToString();
            ClipRect = clipRect;
        }

        /// <summary>
        /// Stopping the open storyboard releases the height it animated. Setting Height to NaN then
        /// lets the control size to its content again.
        /// </summary>
        private void OpenAction_Completed(object sender, EventArgs e)
        {
            Storyboard sb = (Storyboard)this.Resources["OpenAction"];
            sb.Stop();
            this.Height = Double.NaN;
        }

        public bool IsAutoRender { get; set; } = true;

        /// <summary>
        /// The context must be a PopupMessage. Button texts are changed on that object itself, so
        /// later readers see the upper-cased values. InitUI has to run before the fold pass,
        /// because the pass reads the measurement and rows InitUI produces.
        /// </summary>
        public void UpdateContext(object context, bool isAuto = true, Action action = null)
        {
            dataContext = context as PopupMessage;
            // Each button text is upper-cased; a null text becomes empty.
            dataContext.FirstBtnText = dataContext.FirstBtnText?.ToUpper() ?? string.Empty;
            dataContext.SecondBtnText = dataContext.SecondBtnText?.ToUpper() ?? string.Empty;
            dataContext.ThirdBtnText = dataContext.ThirdBtnText?.ToUpper() ?? string.Empty;
            DataContext = dataContext;
            this.InitUI();
            // 初始状态为折叠
            if (dataContext.FoldStatus == ConstDefine.FOLD_STATUS.FOLD_STATUS_FOLD)    
            {
                FoldTag = true;
            }
            else if ((dataContext.FoldStatus == ConstDefine.FOLD_STATUS.FOLD_STATUS_UNFOLD)
                || (dataContext.FoldStatus == ConstDefine.FOLD_STATUS.FOLD_STATUS_NONE))
            {
                FoldTag = false;
            }
            // Called explicitly because setting FoldTag to its current value raises no callback.
            // This guarantees one pass with the caller's isAuto and action; when the value did
            // change, the callback's animated pass has already run before this one.
            SetFoldTagStatus(FoldTag, isAuto, action);
        }


        /// <summary>
        /// A null message leaves the control untouched. Otherwise the container is remembered for
        /// later removal, and the message is applied instantly (isAuto false) rather than animated.
        /// The message must be a PopupMessage, because UpdateContext casts it.
        /// </summary>
        public void InsertIntoParent(Panel parent_container, Message dataContext, bool animation, int index = 0)
        {
            if (dataContext == null)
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
            this.parent_container = parent_container;
            UpdateContext(dataContext, false);
            oriMessage = dataContext;
        }

        /// <summary>
        /// Hit testing is turned off first so the popup takes no clicks while closing.
        /// </summary>
        public void RemoveTips(bool animation = true)
        {   
            this.IsHitTestVisible = false;
            if (animation)
            {
                // When the tips panel is folded, removal is immediate. Otherwise the close
                // animation starts from the current gridContent height; that value goes into the
                // first key frame of CloseAction's third child. CloseActionCompleted, when raised,
                // does the removal.
                if ((parent_container != null) && (TipsPanel.isFold))
                {
                    parent_container.Children.Remove(this);
                }
                else
                {
                    DoubleAnimationUsingKeyFrames doubleAnimUsingKeyFrames =
                        (DoubleAnimationUsingKeyFrames)((Storyboard)(this.Resources["CloseAction"])).Children[2];
                    EasingDoubleKeyFrame keyFrame = (EasingDoubleKeyFrame)doubleAnimUsingKeyFrames.KeyFrames[0];
                    keyFrame.Value = this.gridContent.Height;
                    ((Storyboard)this.Resources["CloseAction"]).Begin();
                }
            }
            else
            {
                if (parent_container != null)
                {
                    parent_container.Children.Remove(this);
                }
            }
        }

        /// <summary>
        /// Returns TIPS_LEVEL_NONE before any message is assigned.
        /// </summary>
        public ConstDefine.TIPS_LEVEL GetTipsLevel()
        {
            if (dataContext != null)
            {
                return dataContext.Level;
            }
            return ConstDefine.TIPS_LEVEL.TIPS_LEVEL_NONE;
        }

        /// <summary>
        /// Returns -1 before any message is assigned.
        /// </summary>
        public long GetTipsTimestamp()
        {
            if (dataContext != null)
            {
                return dataContext.Timestamp;
            }
            return -1;
        }

        /// <summary>
        /// Formats the template with one integer argument into a 1024-byte buffer for the current
        /// message language. The result is decoded as UTF-16, cut at the first NUL character and
        /// upper-cased. On failure it logs an error and returns an empty string.
        /// </summary>
        private string GetTranslatedCountdownText(string rawString, int seconds)
        {
            int[] multVal = new int[1] { seconds };
            var neededSize = 1024;
            Byte[] outStr = new Byte[neededSize];
            String userStr = String.Empty;

            bool flag = CommonTools.GetMultiVarStrForDotnet(rawString, multVal, multVal.Length,
                DllMessage.messageLanguage, outStr, neededSize);
            if (!flag)
            {
                LogTools.LOGGER_ERROR("GetTranslatedCountdownText GetMultiVarStrForDotnet  returns false");
                return userStr;
            }
            userStr = Encoding.Unicode.GetString(outStr);
            userStr = userStr.Substring(0, userStr.IndexOf('\0'));
            return userStr.ToUpper();
        }

        /// <summary>
        /// Splits the bottom row among the buttons that have text. Usable width is 280 − extraMinus
        /// × count + 24. For example, two buttons with extraMinus 40 give 280 − 80 + 24 = 224, so
        /// 112 each.
        /// </summary>
        private void AverageDivideMaxWidth(int extraMinus, bool isCountDown = false)
        {
            int btnCount = 0;    // 存在的显示btn个数
            btnCount = string.IsNullOrEmpty(dataContext.FirstBtnText) ? btnCount : ++btnCount;
            btnCount = string.IsNullOrEmpty(dataContext.SecondBtnText) ? btnCount : ++btnCount;
            btnCount = string.IsNullOrEmpty(dataContext.ThirdBtnText) ? btnCount : ++btnCount;
            if (btnCount == 0)
            {
                return;
            }
            int availableWidth = AVAILABLE_WIDTH - (extraMinus * btnCount) + NO_BUTTON_MARGIN_BOTTOM
                + NO_BUTTON_MARGIN_LEFT;    // 可用宽度
            // Integer division happens before the result is widened to double, so three buttons
            // sharing 224 get 74 each, not 74.67.
            double avaBtnWidth = availableWidth / btnCount;
            double countDownBtnWidth = 0;
            if (isCountDown)
            {
                // CloseDelay in milliseconds becomes whole seconds, rounding halves up; 2500 ms
                // shows as 3.
                double spanSecond = TimeSpan.FromMilliseconds(dataContext.CloseDelay).TotalSeconds;
                int intSpan = (int)Math.Round(spanSecond, MidpointRounding.AwayFromZero);
                txtCountdown.Text = GetTranslatedCountdownText(countDownDesc, intSpan);
                FormattedText countDownSize = UICommonTools.GetNormalStringWidth(txtCountdown.Text, txtCountdown, COUNT_DOWN_HEIGHT);
                if (countDownSize != null)
                {
                    // The countdown text width plus 4 is charged equally to each button. For
                    // example, a 60-wide countdown with two buttons takes 32 from each share,
                    // leaving 80.
                    countDownBtnWidth = (countDownSize.Width + MARGIN_COUNT_DOWN) / btnCount;
                    txtCountdown.Width = countDownSize.Width;
                }
            }
            var txtFirstBtnSize = UICommonTools.GetNormalStringWidth(dataContext.FirstBtnText, txtFirstButton, MAX_BOTTOM_BUTTON_HEIGHT);
            var txtSecondBtnSize = UICommonTools.GetNormalStringWidth(dataContext.SecondBtnText, txtSecondButton, MAX_BOTTOM_BUTTON_HEIGHT);
            var txtThirdBtnSize = UICommonTools.GetNormalStringWidth(dataContext.ThirdBtnText, txtThirdButton, MAX_BOTTOM_BUTTON_HEIGHT);
            // A missing first button pulls the second one left by 16. If the second is also
            // missing, the third is pulled left instead.
            if (string.IsNullOrEmpty(dataContext.FirstBtnText))
            {
                secondBtn.Margin = new Thickness(-NO_BUTTON_MARGIN_BOTTOM, 4, 0, 8);
                if (string.IsNullOrEmpty(dataContext.SecondBtnText))
                {
                    thirdBtn.Margin = new Thickness(-NO_BUTTON_MARGIN_BOTTOM, 4, 0, 8);
                }
            }

            // 判断字符串总长度大于btn总长度
            if ((txtFirstBtnSize.Width + txtSecondBtnSize.Width + txtThirdBtnSize.Width) > availableWidth)
            {
                txtFirstButton.Width = Math.Min(txtFirstBtnSize.Width, avaBtnWidth - countDownBtnWidth);
                txtSecondButton.Width = Math.Min(txtSecondBtnSize.Width, avaBtnWidth - countDownBtnWidth);
                txtThirdButton.Width = Math.Min(txtThirdBtnSize.Width, avaBtnWidth - countDownBtnWidth);
            }
            else
            {
                txtFirstButton.Width = txtFirstBtnSize.Width;
                txtSecondButton.Width = txtSecondBtnSize.Width;
                txtThirdButton.Width = txtThirdBtnSize.Width;
            }
            SetButtonTextMaxWidth();
        }

        /// <summary>
        /// Fixes each button's MaxWidth to the width just chosen, so the text cannot grow past it.
        /// </summary>
        private void SetButtonTextMaxWidth()
        {
            txtFirstButton.MaxWidth = txtFirstButton.Width;
            txtSecondButton.MaxWidth = txtSecondButton.Width;
            txtThirdButton.MaxWidth = txtThirdButton.Width;
        }

        /// <summary>
        /// Chooses the per-button reservation by popup type. Common popups reserve countdown space
        /// only under the same condition that makes PopUpLoaded show the countdown. Droplist popups
        /// reserve 50, list popups 40, and picture popups and other types change nothing.
        /// </summary>
        private void CalculateBottomButtonMaxWidth()
        {
            switch (dataContext.Type)
            {
                // TIPS_TYPE.TIPS_TYPE_POPUP_WND_TYPE_COMMON
                case ConstDefine.TIPS_TYPE.TIPS_TYPE_POPUP_WND_TYPE_COMMON:
                    {
                        if ((dataContext.CloseDelay > 0) && (!dataContext.AutoClose))
                        {
                            AverageDivideMaxWidth(MARGIN_BOTTOM_BUTTON, true);
                        }
                        else
                        {
                            AverageDivideMaxWidth(MARGIN_BOTTOM_BUTTON);
                        }
                    }
                    break;
                case ConstDefine.TIPS_TYPE.TIPS_TYPE_POPUP_WND_TYPE_DROPLIST:
                    {
                        AverageDivideMaxWidth(50);
                    }
                    break;
                case ConstDefine.TIPS_TYPE.TIPS_TYPE_POPUP_WND_TYPE_LIST:
                    {
                        AverageDivideMaxWidth(MARGIN_BOTTOM_BUTTON);
                    }
                    break;
                case ConstDefine.TIPS_TYPE.TIPS_TYPE_POPUP_WND_TYPE_PICTURE:
                    break;
            }
        }

        /// <summary>
        /// Rebuilds everything that depends on the message; this has to happen before the fold pass
        /// measures heights. Each ItemsTxt entry becomes one row, and its Index is what ButtonClick
        /// reports for selected rows.
        /// </summary>
        private void InitUI()
        {
            if (dataContext == null)
            {
                return;
            }
            this.stackpanelItemType2.Children.Clear();
            for (int i = 0; i < dataContext.ItemsTxt.Count; ++i)
            {
                DataItemType2 dataItemType2 = new DataItemType2();
                this.stackpanelItemType2.Children.Add(dataItemType2);
                dataItemType2.Tag = dataContext;
                dataItemType2.Index = i;
                dataItemType2.DataBinding(dataContext.ItemsTxt[i]);
            }
            // Without a title, the content itself acts as the heading: bold and almost black
            // (alpha 230).
            if (string.IsNullOrEmpty(dataContext.ContentTitle))
            {
                txtContent.FontWeight = FontWeights.Bold;
                this.txtContent.Foreground = new SolidColorBrush(Color.FromArgb(230, 0, 0, 0));
            }
            // 结构化语言
            if (!string.IsNullOrEmpty(dataContext.HyperlinkContent))
            {
                UICommonTools.SetHTMLLanguage(txtContent, dataContext.HyperlinkContent,
                    HypeLinkClickEvent, txtContent.Width, out txtContentFormattedText);
                txtContent.Visibility = Visibility.Visible;
            }
            if (!string.IsNullOrEmpty(dataContext.Content))
            {
                txtContent.Text = dataContext.Content;
                txtContentFormattedText = UICommonTools.GetNormalStringSize(dataContext.Content, txtContent, txtContent.Width);
                txtContent.Visibility = Visibility.Visible;
            }
            if (!string.IsNullOrEmpty(dataContext.CheckboxText))
            {
                // Sets the initial checkbox image; the null arguments are not read by the handler.
                CheckboxContainerMouseLeave(null, null);
            }
            // Button widths are computed before the bottom grid visibility is decided from whether
            // any button text is present.
            CalculateBottomButtonMaxWidth();
            string stringTemp = dataContext.FirstBtnText + dataContext.SecondBtnText + dataContext.ThirdBtnText;
            bool isEmptyString = string.IsNullOrEmpty(stringTemp);
            gridBottomBtn.Visibility = isEmptyString ? Visibility.Collapsed : Visibility.Visible;
            // The main fold button appears when the content is taller than one 24-high line or
            // there is more than one row.
            btnFold.Visibility = ((txtContentFormattedText?.Height > CONTENT_SINGLE_HEIGHT)
                || (this.stackpanelItemType2.Children.Count > 1))
                ? Visibility.Visible : Visibility.Collapsed;
            // 单项时，不显示合计统计
            if ((stackpanelItemType2.Children.Count == 1) || string.IsNullOrEmpty(dataContext.TotalText))
            {
                totalTextPanel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Removes the popup once the close animation ends, if a container is known.
        /// </summary>
        private void CloseActionCompleted(object sender, EventArgs e)
        {
            if (parent_container != null)
            {
                parent_container.Children.Remove(this);
            }
        }

        /// <summary>
        /// Sends the clicked Hyperlink's Tag as the link reply. Marking the event handled keeps it
        /// from routing further.
        /// </summary>
        private void HypeLinkClickEvent(object sender, RoutedEventArgs e)
        {
            if (dataContext == null)
            {
                return;
            }
            MessageVM.GetInstance().SetUIReply(dataContext.Guid, ConstDefine.REPLY_EVENT.REPLY_EVENT_CLICK_CONTENT_LINK,
                (sender as Hyperlink).Tag.ToString());
            e.Handled = true;
        }

        /// <summary>
        /// The item's Tag has the form "&lt;buttonName&gt;_&lt;optionIndex&gt;", set in
        /// ButtonClick, and is sent as the droplist reply.
        /// </summary>
        private void DroplistItemMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DroplistItem dropListItem = sender as DroplistItem;
            if ((dropListItem != null) && (dropListItem.Tag != null))
            {
                MessageVM.GetInstance().SetUIReply(dataContext.Guid, ConstDefine.REPLY_EVENT.REPLY_EVENT_CLICK_DROPLIST_BTN,
                    dropListItem.Tag.ToString());
            }
        }

        /// <summary>
        /// Toggling FoldTag plays the animated fold through the property callback even when no
        /// message is set. The reply then reports "1" for folded and "0" for unfolded.
        /// </summary>
        private void btnFoldMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FoldTag = !FoldTag;
            if (dataContext == null)
            {
                return;
            }
            IsAutoRender = false;
            MessageVM.GetInstance().SetUIReply(dataContext.Guid, ConstDefine.REPLY_EVENT.REPLY_EVENT_CLICK_FOLD_BTN,
                FoldTag ? "1" : "0");

            e.Handled = true;
        }

        /// <summary>
        /// Only reports the close request; the popup does not remove itself here.
        /// </summary>
        private void btnCloseMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (dataContext == null)
            {
                return;
            }
            MessageVM.GetInstance().SetUIReply(dataContext.Guid, ConstDefine.REPLY_EVENT.REPLY_EVENT_CLICK_CLOSE_BTN,
                "");
        }

        /// <summary>
        /// Runs on a timer thread, not the UI thread. Each tick removes 1000 ms and clamps at 0, so
        /// 2500 becomes 1500, then 500, then 0. At 0 the timer is stopped and closed, and the same
        /// reply as the close button is sent.
        /// </summary>
        private void AutoCloseTimerElapsed(object sender, ElapsedEventArgs e)
        {
            dataContext.CloseDelay = (dataContext.CloseDelay > INTERVAL) ? (dataContext.CloseDelay - INTERVAL) : 0;
            if (dataContext.CloseDelay <= 0)
            {
                autoCloseTimer?.Stop();
                autoCloseTimer?.Close();
                MessageVM.GetInstance().SetUIReply(dataContext.Guid, ConstDefine.REPLY_EVENT.REPLY_EVENT_CLICK_CLOSE_BTN, "");
            }
            else
            {
                double spanSecond = TimeSpan.FromMilliseconds(dataContext.CloseDelay).TotalSeconds;
                // 1500 ms left rounds to 2 s on the display.
                int intSpan = (int)Math.Round(spanSecond, MidpointRounding.AwayFromZero);
                //由于文本控件只能在UI线程上操作，必须同步到主线程上
                this.Dispatcher.BeginInvoke(new Action(() =>
                    txtCountdown.Text = GetTranslatedCountdownText(countDownDesc,
                    intSpan)));
            }
        }

        /// <summary>
        /// Does nothing when no message is assigned.
        /// </summary>
        public void UpdateTimestampDescription()
        {
            dataContext?.UpdateTimestampDescription();
        }

        private void GridCloseMouseEnter(object sender, MouseEventArgs e)
        {
            this.btnClose.Fill = new ImageBrush()
            {
                ImageSource = new BitmapImage(new Uri(closeHover, UriKind.Absolute))
            };
        }

        private void GridCloseMouseLeave(object sender, MouseEventArgs e)
        {
            this.btnClose.Fill = new ImageBrush()
            {
                ImageSource = new BitmapImage(new Uri(closeNormal, UriKind.Absolute))
            };
        }

        /// <summary>
        /// A button whose Tag is a non-empty string list opens a drop list instead of replying
        /// directly. Otherwise the reply is sent at once.
        /// </summary>
        private void ButtonClick(object sender, RoutedEventArgs e)
        {
            LogTools.LOGGER_DEBUG("TipsPopup=>ButtonClick is enter");
            FrameworkElement btn = sender as FrameworkElement;
            if (btn == null)
            {
                return;
            }
            List<string> options = btn.Tag as List<string>;
            if ((options != null) && (options.Count > 0))
            {
                LogTools.LOGGER_DEBUG(string.Format("TipsPopup=>ButtonClick=>options.Count=[{0}]", options.Count));
                droplistContainer.Children.Clear();
                foreach (string item in options)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        DroplistItem droplist_item = new DroplistItem();
                        // IndexOf searches the whole list, so empty entries still count toward
                        // positions. Duplicate option texts all get the index of their first
                        // occurrence.
                        droplist_item.Tag = string.Format("{0}_{1}", btn.Name, options.IndexOf(item));
                        droplist_item.MouseLeftButtonUp += DroplistItemMouseLeftButtonUp;
                        droplist_item.optionText.Text = item;
                        droplistContainer.Children.Add(droplist_item);
                    }
                }
                droplist.PlacementTarget = btn;
                droplist.Placement = PlacementMode.Bottom;
                droplist.VerticalOffset = DROPLIST_VERTICAL_OFFSET;
                droplist.HorizontalOffset = DROPLIST_HORIZONTAL_OFFSET;
                droplist.IsOpen = true;
                // Placed below the button with the fixed offsets. StaysOpen false lets an outside
                // click close it.
                droplist.StaysOpen = false;
            }
            else
            {
                LogTools.LOGGER_DEBUG(string.Format("TipsPopup=>ButtonClick=>data_context.IsCheckboxListEnabled=[{0}]",
                    dataContext.IsCheckboxListEnabled));
                string param = string.Empty;
                // In checkbox-list mode the reply lists the indices of selected rows, for example
                // "0,2", or is empty when none are selected. Otherwise it is the clicked element's
                // Name.
                if (dataContext.IsCheckboxListEnabled)
                {
                    foreach (var item in this.stackpanelItemType2.Children)
                    {
                        DataItemType2 item_type_2 = item as DataItemType2;
                        if ((item_type_2 != null) && item_type_2.Data.Selected)
                        {
                            param += $"{item_type_2.Index},";
                        }
                    }
                    param = param.TrimEnd(',');
                }
                else
                {
                    param = btn.Name;
                }
                LogTools.LOGGER_DEBUG("TipsPopup=>ButtonClick=>param=[" + param + "]");
                MessageVM.GetInstance().SetUIReply(dataContext.Guid,
                ConstDefine.REPLY_EVENT.REPLY_EVENT_CLICK_POPUP_BTN,
                param);
            }
        }

        /// <summary>
        /// Hover image that matches the current checked state.
        /// </summary>
        private void CheckboxContainerMouseEnter(object sender, MouseEventArgs e)
        {
            string imgfilename = dataContext.IsChecked ?
                "Checkbox_Selected_Hover@1.5x.png" : "Checkbox_Unselected_Hover@1.5x.png";
            imgfilename = @"pack://application:,,,/MessageTips;component/Resource/Images/" + imgfilename;
            BitmapImage checkimg = new BitmapImage(new Uri(imgfilename));
            checkboxImage.Source = checkimg;
        }

        /// <summary>
        /// Resting image that matches the current checked state; InitUI also calls this to set the
        /// first image.
        /// </summary>
        private void CheckboxContainerMouseLeave(object sender, MouseEventArgs e)
        {
            string imgfilename = dataContext.IsChecked ?
                "Checkbox_selected_Enabled@1.5x.png" : "Checkbox_Unselected_Enabled@1.5x.png";
            imgfilename = @"pack://application:,,,/MessageTips;component/Resource/Images/" + imgfilename;
            BitmapImage checkimg = new BitmapImage(new Uri(imgfilename));
            checkboxImage.Source = checkimg;
        }

        /// <summary>
        /// Flips the checked state first, so the pressed image and the "1"/"0" reply both reflect
        /// the new value.
        /// </summary>
        private void CheckboxContainerMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            dataContext.IsChecked = !dataContext.IsChecked;
            string imgfilename = dataContext.IsChecked ?
                "Checkbox_Selected_Pressed@1.5x.png" : "Checkbox_Unselected_Pressed@1.5x.png";
            imgfilename = @"pack://application:,,,/MessageTips;component/Resource/Images/" + imgfilename;
            BitmapImage checkimg = new BitmapImage(new Uri(imgfilename));
            checkboxImage.Source = checkimg;
            MessageVM.GetInstance().SetUIReply(dataContext.Guid, ConstDefine.REPLY_EVENT.REPLY_EVENT_CLICK_CHECKBOX,
                dataContext.IsChecked ? "1" : "0");
        }

        /// <summary>
        /// Hides or shows only the inner content grid; the control itself keeps its layout slot.
        /// </summary>
        public void SetTipsVisibilityStatus(Visibility visible)
        {
            gridContent.Visibility = visible;
        }

        /// <summary>
        /// The countdown appears only when a delay is set and AutoClose is off. The first text is
        /// set here, and the timer then counts down in 1000 ms steps.
        /// </summary>
        private void PopUpLoaded(object sender, RoutedEventArgs e)
        {
            // 倒计时
            if ((dataContext.CloseDelay > 0) && !dataContext.AutoClose)
            {
                txtCountdown.Visibility = Visibility.Visible;
                double spanSecond = TimeSpan.FromMilliseconds(dataContext.CloseDelay).TotalSeconds;
                int intSpan = (int)Math.Round(spanSecond, MidpointRounding.AwayFromZero);
                txtCountdown.Text = GetTranslatedCountdownText(countDownDesc, intSpan);
                autoCloseTimer = new Timer(INTERVAL);
                autoCloseTimer.Elapsed += AutoCloseTimerElapsed;
                autoCloseTimer.Start();
            }
        }

        /// <summary>
        /// Only height changes are reported; a change in width alone raises nothing.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo e)
        {
            //高度改变，重新渲染，议题单将自动加大或缩小
            if (e.NewSize.Height != e.PreviousSize.Height)
            {
                RenderCompleted?.Invoke(this, oriMessage, e.NewSize.Height, e.PreviousSize.Height);
            }
        }
    }
}
