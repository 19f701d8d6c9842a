/*
 * Shows a popup tip card for a PopupMessage. UpdateContext upper-cases the button captions, binds
 * the message and has InitUI fill in the content text and size up to three bottom buttons so they
 * share a fixed 280-unit row. InsertIntoParent records the hosting panel and the original Message,
 * which later removal and size-change notifications rely on. Clicks on links, buttons and the
 * close icon are reported through MessageVM.GetInstance().SetUIReply, keyed by the message Guid.
 * RemoveTips either drops the card from its panel at once or plays CloseAction, whose Completed
 * handler does the removal, and height changes are reported through RenderCompleted.
 */
namespace MessageTips.Views {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using MessageTips.Common;
    using System.Collections.Generic;
    using MessageTips.Models;
    using System.Windows.Media.Imaging;
    
    
    public partial class TipsPopupPicture : UserControl, ITipsBase {
        
        public bool IsAutoRender {
            get;
            set;
        } = true;
        private const int CONTENT_PADDING_TOP = 8;
        private const int TITLE_HEIGHT = 46;
        private const int CONTENT_SINGLE_HEIGHT = 20;
        private const int CONTENT_SPLIT_HEIGHT = 4;
        private const int BOTTOM_BTN_HEIGHT = 33;
        private const int SPLIT_HEIGHT = 5;
        private const int MAX_PROGRESS = 268;
        private const int AVAILABLE_WIDTH = 280;
        private const int MARGIN_BOTTOM_BUTTON = 32;
        private const int COUNT_DOWN_HEIGHT = 22;
        private const int MAX_BOTTOM_BUTTON_HEIGHT = 36;
        private const int CHILDREN_NUM = 2;
        /// <summary>
        /// Set by UpdateContext and null until then, which is why the getters and most click
        /// handlers check it first.
        /// </summary>
        private PopupMessage dataContext;
        /// <summary>
        /// The Message given to InsertIntoParent, handed back to RenderCompleted listeners on each
        /// height change.
        /// </summary>
        private Message oriMessage;
        /// <summary>
        /// Panel hosting this card; it stays null until InsertIntoParent runs, and the removal
        /// paths skip removal while it is null.
        /// </summary>
        private Panel parent_container;
        private FormattedText txtContentFormatted;
        public TipsPopupPicture() {
            // The Completed handlers are attached once per instance, so both storyboards must
            // exist in Resources as Storyboard objects or the casts throw.
            this.InitializeComponent();
            ((System.Windows.Media.Animation.Storyboard)(this.Resources["OpenAction"])).Completed += new System.EventHandler(this.OpenAction_Completed);
            ((System.Windows.Media.Animation.Storyboard)(this.Resources["CloseAction"])).Completed += new System.EventHandler(this.CloseAction_Completed);
            // Exposes the markup-defined clipRect through the public ClipRect property.
            ClipRect = clipRect;
        }
    
        private void OpenAction_Completed(object sender, EventArgs e) {
            ((System.Windows.Media.Animation.Storyboard)(this.Resources["OpenAction"])).Stop();
            // Stopping the storyboard releases its hold on the animated values, and NaN puts
            // Height back to automatic sizing so the card follows its content after opening.
            this.Height = double.NaN;
        }
    
        /// <summary>
        /// The context is read with an as-cast and then dereferenced without a check, so it has to
        /// be a PopupMessage; action is forwarded to InitUI.
        /// </summary>
        public void UpdateContext(object context, bool isAuto = true, Action action = null) {
            this.dataContext = context as PopupMessage;
            // Button texts are upper-cased before binding; a null text becomes empty.
            this.dataContext.FirstBtnText = this.dataContext.FirstBtnText?.ToUpper() ?? string.Empty;
            this.dataContext.SecondBtnText = this.dataContext.SecondBtnText?.ToUpper() ?? string.Empty;
            this.dataContext.ThirdBtnText = this.dataContext.ThirdBtnText?.ToUpper() ?? string.Empty;
            this.DataContext = this.dataContext;
            this.InitUI(action);
        }
    
        /// <summary>
        /// Returns with no effect on a null message; otherwise it records the host panel and binds
        /// the message through UpdateContext.
        /// </summary>
        public void InsertIntoParent(Panel parent_container, Message data_context, bool animation, int index = 0) {
            if (data_context == null) {
                return;
            }
            if (index < 0) {
                index = 0;
            }
            if (index > parent_container.Children.Count) {
                index = parent_container.Children.Count;
            }
            this.parent_container = parent_container;
            this.UpdateContext(data_context);
            this.oriMessage = data_context;
        }
    
        /// <summary>
        /// Hit testing is turned off first so the card ignores clicks while it goes away. With
        /// animation, a folded TipsPanel removes the card at once; otherwise CloseAction plays and
        /// CloseAction_Completed removes it.
        /// </summary>
        public void RemoveTips(bool animation = true) {
            this.IsHitTestVisible = false;
            if (animation) {
                if (parent_container!=null&&TipsPanel.isFold)
                {
                    parent_container.Children.Remove(this);
                }
                else
                {
                    System.Windows.Media.Animation.DoubleAnimationUsingKeyFrames aa = ((System.Windows.Media.Animation.DoubleAnimationUsingKeyFrames)(((System.Windows.Media.Animation.Storyboard)(this.Resources["CloseAction"])).Children[2]));
                    System.Windows.Media.Animation.EasingDoubleKeyFrame easingDoubleKeyFrame = ((System.Windows.Media.Animation.EasingDoubleKeyFrame)(aa.KeyFrames[0]));
                    // The first key frame of CloseAction's third animation is set to the current
                    // gridContent height, so the collapse starts from the card's real height; the
                    // casts require that child and frame to have these types.
                    easingDoubleKeyFrame.Value = this.gridContent.Height;
                    ((System.Windows.Media.Animation.Storyboard)(this.Resources["CloseAction"])).Begin();
                }
            }
            else if (this.parent_container != null) {
                this.parent_container.Children.Remove(this);
            }
        }
    
        /// <summary>
        /// Falls back to TIPS_LEVEL_NONE, as GetTipsTimestamp falls back to -1, while no context is
        /// bound.
        /// </summary>
        public ConstDefine.TIPS_LEVEL GetTipsLevel() {
            if (dataContext != null) {
                return dataContext.Level;
            }
            return ConstDefine.TIPS_LEVEL.TIPS_LEVEL_NONE;
        }
    
        public long GetTipsTimestamp() {
            if (dataContext != null) {
                return dataContext.Timestamp;
            }
            return -1;
        }
    
        /// <summary>
        /// Splits AVAILABLE_WIDTH among the non-empty buttons after taking off extraMinus for each
        /// gap between them, then caps each caption at that share. With the 32 passed by InitUI,
        /// three buttons get (280 - 32*2) / 3 = 72, two get (280 - 32) / 2 = 124 and one gets 280.
        /// </summary>
        private void CalculateBottomButtonMaxWidth(double extraMinus) {
            int validBtnCount = 0;
            if (!string.IsNullOrEmpty(dataContext.FirstBtnText)) {
                validBtnCount++;
            }
            if (!string.IsNullOrEmpty(dataContext.SecondBtnText)) {
                validBtnCount++;
            }
            if (!string.IsNullOrEmpty(dataContext.ThirdBtnText)) {
                validBtnCount++;
            }
            // With no captions nothing is sized, which also keeps the division below from dividing
            // by zero.
            if (validBtnCount == 0) {
                return;
            }
            double MAX_WIDTH = (AVAILABLE_WIDTH - extraMinus * (validBtnCount - 1)) / validBtnCount;
            FormattedText firstFormattedText = UICommonTools.GetNormalStringWidth(dataContext.FirstBtnText, this.txtFirstButton, MAX_BOTTOM_BUTTON_HEIGHT);
            FormattedText secondFormattedText = UICommonTools.GetNormalStringWidth(dataContext.SecondBtnText, this.txtSecondButton, MAX_BOTTOM_BUTTON_HEIGHT);
            FormattedText thirdFormattedText = UICommonTools.GetNormalStringWidth(dataContext.ThirdBtnText, this.txtThirdButton, MAX_BOTTOM_BUTTON_HEIGHT);
            // When the button before it has no caption, the next button gets an 8-unit left margin
            // and a 0 right margin instead.
            if (string.IsNullOrEmpty(dataContext.FirstBtnText)) {
                this.secondBtn.Margin = new Thickness(8, 8, 0, 8);
            }
            if (string.IsNullOrEmpty(dataContext.SecondBtnText)) {
                this.thirdBtn.Margin = new Thickness(8, 8, 0, 8);
            }
            // Each caption keeps its measured width unless that exceeds the share; for example, a
            // 90-wide caption among three buttons is cut to 72.
            this.txtFirstButton.Width = Math.Min(firstFormattedText.Width, MAX_WIDTH);
            this.txtSecondButton.Width = Math.Min(secondFormattedText.Width, MAX_WIDTH);
            this.txtThirdButton.Width = Math.Min(thirdFormattedText.Width, MAX_WIDTH);
            SetButtonTextMaxWidth();
        }
    
        /// <summary>
        /// Pins MaxWidth to the widths just computed so the text blocks cannot grow past them
        /// later.
        /// </summary>
        private void SetButtonTextMaxWidth() {
            this.txtFirstButton.MaxWidth = txtFirstButton.Width;
            this.txtSecondButton.MaxWidth = txtSecondButton.Width;
            this.txtThirdButton.MaxWidth = txtThirdButton.Width;
        }
    
        private void InitUI(Action action = null) {
            if (dataContext == null) {
                return;
            }
            // 初始化内容
            if (!string.IsNullOrEmpty(dataContext.Content)) {
                // An empty Content leaves txtContent's text and visibility as they were; otherwise
                // the text is measured against txtContent.Width and kept in txtContentFormatted.
                this.txtContent.Text = dataContext.Content;
                txtContentFormatted = UICommonTools.GetNormalStringSize(dataContext.Content, this.txtContent, txtContent.Width);
                this.txtContent.Visibility = Visibility.Visible;
            }
            // 3. 初始化底部按钮
            this.CalculateBottomButtonMaxWidth(MARGIN_BOTTOM_BUTTON);
            // The joined captions are empty only when all three are empty, so the button row shows
            // if any caption exists, and gridFills shows in exactly the opposite case.
            this.gridBottomBtn.Visibility = (string.IsNullOrEmpty(dataContext.FirstBtnText + dataContext.SecondBtnText + dataContext.ThirdBtnText)) ? Visibility.Collapsed : Visibility.Visible;
            this.gridFills.Visibility = this.gridBottomBtn.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            // The caller's action runs last, after the content and buttons are laid out.
            if (action != null) {
                action();
            }
        }
    
        /// <summary>
        /// Removes the card once the close animation ends; a card that was never inserted into a
        /// panel simply stays.
        /// </summary>
        private void CloseAction_Completed(object sender, EventArgs e) {
            if (this.parent_container != null) {
                this.parent_container.Children.Remove(this);
            }
        }
    
        /// <summary>
        /// The hyperlink's Tag text is sent as the reply payload, and marking the event handled
        /// stops the routed click from bubbling to outer handlers.
        /// </summary>
        private void HypeLinkClickEvent(object sender, RoutedEventArgs e) {
            if (dataContext == null) {
                return;
            }
            MessageVM.GetInstance().SetUIReply(dataContext.Guid, ConstDefine.REPLY_EVENT.REPLY_EVENT_CLICK_CONTENT_LINK, (sender as Hyperlink).Tag.ToString());
            e.Handled = true;
        }
    
        /// <summary>
        /// The clicked element's Name is the payload, so the receiver tells the buttons apart by
        /// their markup names.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e) {
            FrameworkElement senderControl = sender as FrameworkElement;
            if (senderControl == null) {
                return;
            }
            MessageVM.GetInstance().SetUIReply(dataContext.Guid, ConstDefine.REPLY_EVENT.REPLY_EVENT_CLICK_POPUP_BTN, senderControl.Name);
        }
    
        /// <summary>
        /// Only reports the close click, with an empty payload; the card is not removed here.
        /// </summary>
        private void btnClose_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            if (dataContext == null) {
                return;
            }
            // 修复 NPE 导致通知中心崩溃问题
            MessageVM.GetInstance().SetUIReply(dataContext.Guid, ConstDefine.REPLY_EVENT.REPLY_EVENT_CLICK_CLOSE_BTN,"");
        }
    
        /// <summary>
        /// Swaps the close icon to its hover image, and GridClose_MouseLeave restores the normal
        /// one; a new brush and bitmap are created on each event.
        /// </summary>
        private void GridClose_MouseEnter(object sender, MouseEventArgs e) {
            System.Windows.Media.ImageBrush imageBrush = new System.Windows.Media.ImageBrush();
            imageBrush.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/MessageTips;component/Resource/Images/ic_notification_close_hover.png"));
            this.btnClose.Fill = imageBrush;
        }
    
        private void GridClose_MouseLeave(object sender, MouseEventArgs e) {
            System.Windows.Media.ImageBrush imageBrush = new System.Windows.Media.ImageBrush();
            imageBrush.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/MessageTips;component/Resource/Images/ic_notification_close_normal.png"));
            this.btnClose.Fill = imageBrush;
        }
    
        /// <summary>
        /// Asks the bound message to refresh its timestamp description and does nothing before
        /// binding.
        /// </summary>
        public void UpdateTimestampDescription() {
            if (dataContext != null) {
                dataContext.UpdateTimestampDescription();
            }
        }
    
        /// <summary>
        /// Only gridContent changes, so the card stays in its panel; Collapsed frees the content's
        /// layout space, while Hidden keeps it.
        /// </summary>
        public void SetTipsVisibilityStatus(System.Windows.Visibility visible) {
            this.gridContent.Visibility = visible;
        }
    
        public bool CanRenderCallBack {
            get;
            set;
        }
    
        public System.Windows.Media.RectangleGeometry ClipRect {
            get;
            set;
        }
    
        public Action<ITipsBase, Message,double,double> RenderCompleted {
            get;
            set;
        }
    
        /// <summary>
        /// Only height changes are reported, passing the card, its original Message and the new and
        /// previous heights; width-only changes raise nothing.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo e) {
            if (e.NewSize.Height != e.PreviousSize.Height) {
                RenderCompleted?.Invoke(this, oriMessage, e.NewSize.Height, e.PreviousSize.Height);
            }
        }
    }
}
