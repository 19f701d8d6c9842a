/*
 * Code-behind for a WPF tool panel that starts screen captures, opens a notepad and the control
 * center, shows hover tooltips and a capture-mode popup, and lets an answer card expand and
 * collapse. The constructor sets visibility from a per-user registry value and application
 * properties, picks flow direction from the current language, and subscribes to the Prism
 * MessageSentEvent. On Loaded, a background thread hooks the CommonVM phone events and starts its
 * IPC monitor. A capture runs in two steps: a click stores the mode in snipperType and publishes
 * "SnipperUIHideFalse", and only when "SnipperUIHideFalseCompleted" arrives does
 * MessageReceivedSnipper start the capture and clear the field. Hover and press feedback comes
 * from translucent black backgrounds whose alpha rises from rest to hover to pressed.
 */
using QuickAccess.Common;
using DataStruct.BaseData;
using Prism.Events;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Uri = System.Uri;
using System.Windows.Controls.Primitives;
using UIControl.Controls.Button;
using UIControl.Common;
using Microsoft.Win32;
using LogTools = QuickAccess.Common.LogTools;

namespace QuickAccess.Views
{
    /// <summary>
    /// Tools.xaml 的交互逻辑
    /// </summary>
    public partial class Tools : UserControl
    {
        /// <summary>
        /// Used for every publish and subscribe with the rest of the application. It is assigned
        /// after InitSynergyWindow and InitSnipperWindow, which do not touch it.
        /// </summary>
        private readonly IEventAggregator eventAggregator;

        /// <summary>
        /// Pixel offset for the capture-mode popup, measured from the center of its target; the
        /// negative value moves it upward.
        /// </summary>
        private const int SNIPPER_TYPE_VERTICAL_OFFSET = -92;

        /// <summary>
        /// Token that marks where the image sits inside the localized answer string;
        /// SetQuestionAnswerText splits the text around it.
        /// </summary>
        private string placeholder = "{0}";

        /// <summary>
        /// Pixels added to or removed from each resized element on every expand or collapse in
        /// ExpandCollapseDown.
        /// </summary>
        private int openHeight = 20;

        /// <summary>
        /// True while the answer card is expanded; it flips after each toggle.
        /// </summary>
        private bool isOpen = false;

        /// <summary>
        /// Tracks which arrow image Image_MouseLeftButtonUp shows: while false, a click shows the
        /// up arrow and sets it true.
        /// </summary>
        private bool isUP = false;

        private const int MAX_BOTTOM_BUTTON_HEIGHT = 36;

        /// <summary>
        /// Capture mode waiting to run. It is non-null only between a capture request and the
        /// completed message, and while it is null MessageReceivedSnipper ignores messages.
        /// </summary>
        private UICommonTools.SNIPPER_TYPE? snipperType = null;
        public Tools(IEventAggregator eventAggregator)
        {
            LogTools.LOGGER_DEBUG("ViewSynergy ctor enter...");
            // Must run before the Init methods, because they set visibility on named elements that
            // the XAML creates.
            this.InitializeComponent();
            InitSynergyWindow();
            InitSnipperWindow();
            this.eventAggregator = eventAggregator;
            // 设置UI界面放置
            string language_code = UIControl.Common.CommonTools.GetCurrentLanguage().Replace('_', '-');
            // Underscores have been replaced with hyphens, e.g. "en_US" becomes "en-US", the form
            // CultureInfo accepts.
            LogTools.LOGGER_DEBUG("cultureName=[" + language_code + "]");
            if (null!=language_code)
            {
                // useUserOverride is false, so the user's regional overrides are ignored. A name
                // CultureInfo does not know throws here, in the constructor.
                System.Globalization.CultureInfo d = new System.Globalization.CultureInfo(language_code, false);
                if (d.TextInfo.IsRightToLeft)
                {
                    FlowDirection = System.Windows.FlowDirection.RightToLeft;
                }
                else
                {
                    FlowDirection = System.Windows.FlowDirection.LeftToRight;
                }
            }
            // PublisherThread runs the handler synchronously on whichever thread calls Publish.
            // Passing false keeps only a weak reference, so the subscription does not keep this
            // control alive. The filter passes only messages containing the completed marker.
            eventAggregator.GetEvent<MessageSentEvent>().Subscribe(MessageReceivedSnipper, ThreadOption.PublisherThread, false, (string filter) =>
            {
                return filter.Contains("SnipperUIHideFalseCompleted");
            });
            LogTools.LOGGER_DEBUG($"ViewSynergy ctor leave... this.ActuralHeight=[{this.ActualHeight}]");
        }

        private void ViewSynergyLoaded(object sender, RoutedEventArgs e)
        {
            LogTools.LOGGER_DEBUG("Quick Access dll Loaded.");
            // The event hookup runs off the UI thread. IsBackground keeps this thread from holding
            // the process open. Handlers then run on the thread that raises them, which is why the
            // ToView methods marshal through the Dispatcher.
            System.Threading.Thread view_model_thread = new System.Threading.Thread(ViewModelIntThreadFunc);
            view_model_thread.IsBackground = true;
            view_model_thread.Start();
            // Runs on the UI thread right away without waiting for the background thread.
            SetQuestionAnswerText();
        }

        private void ViewModelIntThreadFunc()
        {
            // All three handlers are registered before the monitor starts, so events raised once
            // it runs reach them.
            QuickAccess.Common.CommonVM.GetInstance().OnRecvPhoneDisconnectedEvent += new QuickAccess.Common.CommonVM.OnRecvPhoneDisconnectedEventHandler(this.OnRecvPhoneDisconnectedEventToView);
            QuickAccess.Common.CommonVM.GetInstance().OnRecvPhoneStatusEvent += new QuickAccess.Common.CommonVM.OnRecvPhoneStatusEventHandler(this.OnRecvPhoneStatusEventToView);
            QuickAccess.Common.CommonVM.GetInstance().OnRecvPhoneAuthorizeResultEvent += new QuickAccess.Common.CommonVM.OnRecvPhoneAuthorizeResultEventHandler(this.OnRecvPhoneAuthorizeResultEventToView);
            QuickAccess.Common.CommonVM.GetInstance().StartIPCMonitor();
        }

        public void SetQuestionAnswerText()
        {
            // The -1 and +1 drop one character on each side of the token. Example: "Tap {0} to
            // open" has the token at index 4, so the front text is Substring(0, 3) = "Tap" and the
            // after text starts at 4+3+1 = 8, giving "to open".
            string answer_text = UICommonTools.GetResourceValue("IDS_MESSAGE_TEXT_ANSWER").ToString();
            this.textAnswerFront.Text = answer_text.Substring(0, answer_text.IndexOf(this.placeholder) - 1);
            this.textAnswerAfter.Text = answer_text.Substring(answer_text.IndexOf(this.placeholder) + this.placeholder.Length + 1);


            // Both halves are measured at size 36 against textAnswer. If either measurement
            // returns null, the method exits and the expand arrow keeps its state.
            FormattedText text_answer_width_f = UITools.GetNormalStringWidth(this.textAnswerFront.Text, this.textAnswer, 36);
            FormattedText text_answer_width_a = UITools.GetNormalStringWidth(this.textAnswerAfter.Text, this.textAnswer, 36);
            if(null==text_answer_width_f||null== text_answer_width_a)
            {
                return;
            }
            // If both halves plus the image fit within two widths of textAnswer, no expansion is
            // needed. For a width of 200, a total under 400 hides the arrow, and NaN lets
            // questionText size itself automatically.
            if (text_answer_width_f.Width + text_answer_width_a.Width + imgAnswer.Width < this.textAnswer.Width * 2)
            {
                expandCollapseImg.Visibility = Visibility.Hidden;
                this.questionText.Width = Double.NaN;
            }
        }

        private void InitSynergyWindow()
        {
            int value = 0;
            // value starts at 0, so unless this call writes 1, the center tools are shown when
            // phone support is on.
            UIControl.Common.CommonTools.GetCurUserRegistInt("\\SOFTWARE\\Galvorio\\PCManager\\ControlCenter\\setting", "MessageCenterUIShow", ref value);
            // Support counts only when the application property "is_support_phone" is exactly
            // "on". Hidden keeps an element's layout space; Collapsed frees it.
            if (IsSupportSpecificFun("is_support_phone"))
            {
                centerTools.Visibility = value == 1 ? Visibility.Collapsed : Visibility.Visible;
                this.borderTools.Visibility = value == 1 ? Visibility.Visible : Visibility.Hidden;
            }
            else
            {
                centerTools.Visibility = Visibility.Hidden;
                this.borderTools.Visibility = Visibility.Visible;
            }

        }

        private void InitSnipperWindow()
        {
            // When the platform capture tool is supported, this panel's own capture button and
            // mode selector are hidden.
            if (UICommonTools.IsSupportMicrosoftSnipper())
            {
                GalvorioSnipper.Visibility = Visibility.Hidden;
                btnSnipperType.Visibility = Visibility.Hidden;
            }
        }

        #region button选中效果
        private void btnTools_MouseLeave(object sender, MouseEventArgs e)
        {
            Border btn = sender as Border;
            if (null == btn)
            {
                return;
            }
            // Alpha 0x0D is the resting shade; hover uses 0x1A and press uses 0x33.
            btn.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0x0D, 0x00, 0x00, 0x00));
            string name = btn.Name;
            switch (name)
            {
                case "btnNoteBook":
                    {
                        // Closes the notepad tooltip opened in btnTools_MouseEnter.
                        this.popupTooltips.IsOpen = false;
                    }
                    break;
            }
        }

        private void btnTools_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string name = string.Empty;
            // The sender is either a Border or a ToolsButton. For a ToolsButton, the resting shade
            // goes on the Border that holds its parent StackPanel.
            if (sender is Border)
            {
                Border btn = sender as Border;
                if (null == btn)
                {
                    return;
                }
                name = btn.Name;
                btn.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0x0D, 0x00, 0x00, 0x00));
            }
            else
            {
                UIControl.Controls.Button.ToolsButton btn = sender as UIControl.Controls.Button.ToolsButton;
                if (null == btn)
                {
                    return;
                }
                name = btn.Name;
                StackPanel btn_parent = btn.Parent as StackPanel;
                if (null != btn_parent)
                {
                    Border btn_parent_parent = btn_parent.Parent as Border;
                    if (null != btn_parent_parent)
                    {
                        btn_parent_parent.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0x0D, 0x00, 0x00, 0x00));
                    }
                }
            }
            var frameworkElement = sender as UIElement;
            if (null == frameworkElement)
            {
                return;
            }

            // The element's name picks the action in SetStyle; names SetStyle does not list do
            // nothing.
            SetStyle(name, frameworkElement);
        }

        private void SetStyle(string name, UIElement uIElement)
        {
            switch (name)
            {
                case "btnSnipper":
                    {
                        // The mode is read now and held until the completed message arrives;
                        // publishing only asks other views to hide first.
                        snipperType = UICommonTools.GetSnipperType();
                        this.eventAggregator.GetEvent<MessageSentEvent>().Publish("SnipperUIHideFalse");
                        //必须通过世界消息机制发送截图命令，否则会在截图界面显示综合控制中心界面
                    }
                    break;
                case "btnSnipperType":
                    {
                        ShowSnipperTypeMenu(uIElement);
                    }
                    break;
                case "btnNoteBook":
                    {
                        UICommonTools.OpenNotepad();
                    }
                    break;
            }
        }

        private void btnTools_MouseEnter(object sender, MouseEventArgs e)
        {
            Border btn = sender as Border;
            if (null == btn)
            {
                return;
            }
            btn.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0x1A, 0x00, 0x00, 0x00));
            string name = btn.Name;

            switch (name)
            {
                case "btnNoteBook":
                    {
                        ShowTooltips(btn, UICommonTools.GetResourceValue("IDS_MESSAGE_TIPS_NOTEPAD").ToString());
                    }
                    break;
            }
        }
        private void ShowTooltips(UIElement element, string tooltips)
        {
            if (null == element)
            {
                return;
            }
            this.txtTooltips.Text = tooltips;
            // Forces a layout pass after the text changes, before the popup is placed and opened.
            this.UpdateLayout();
            this.popupTooltips.PlacementTarget = element;
            this.popupTooltips.Placement = PlacementMode.Center; 
            // Moves the tooltip 45 pixels above the center of its target.
            this.popupTooltips.VerticalOffset = -45;
            this.popupTooltips.IsOpen = true; 
        }

        private void ShowSnipperTypeMenu(UIElement uIElement)
        {
            if (null == uIElement)
            {
                return;
            }
            // The widest of the four options' widths is applied to all of them, so the menu
            // entries share one width.
            double selected_width = Math.Max(Math.Max(Math.Max(this.snipperRect.GetOptionWidth(), this.snipperWnd.GetOptionWidth()), this.snipperScreen.GetOptionWidth()), this.snipperArbitary.GetOptionWidth());
            this.snipperRect.Width = selected_width;
            this.snipperWnd.Width = selected_width;
            this.snipperScreen.Width = selected_width;
            this.snipperArbitary.Width = selected_width;
            this.popupSnipper.PlacementTarget = uIElement;
            this.popupSnipper.Placement = PlacementMode.Center;
            this.popupSnipper.VerticalOffset = SNIPPER_TYPE_VERTICAL_OFFSET;
            this.popupSnipper.PopupAnimation = PopupAnimation.None;
            this.popupSnipper.IsOpen = true;
            // With StaysOpen false, a click outside the popup closes it.
            this.popupSnipper.StaysOpen = false;
        }

        private void btnTools_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A Border gets the pressed shade and returns. A ToolsButton darkens the Border above
            // its parent StackPanel instead.
            Border btn = sender as Border;
            if (null != btn)
            {
                btn.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0x33, 0x00, 0x00, 0x00));
                return;
            }
            UIControl.Controls.Button.ToolsButton tool_button = sender as UIControl.Controls.Button.ToolsButton;
            if (null != tool_button)
            {
                StackPanel tool_parent = tool_button.Parent as StackPanel;
                if (null != tool_parent)
                {
                    Border tool_parent_parent = tool_parent.Parent as Border;
                    if (null != tool_parent_parent)
                    {
                        tool_parent_parent.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0x33, 0x00, 0x00, 0x00));
                    }
                }
            }
        }
        #endregion

        #region snipper操作

        private void gridSnipper_MouseEnter(object sender, MouseEventArgs e)
        {
            // With the platform capture tool, this button gets no hover shade or tooltip.
            if (UICommonTools.IsSupportMicrosoftSnipper())
            {
                return;
            }
            Border btn = sender as Border;
            if (null != btn)
            {
                btn.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0x1A, 0x00, 0x00, 0x00));
            }
            // The tooltip matches the currently stored mode, and any other mode shows none. If the
            // sender is not a Border, ShowTooltips returns at once.
            UICommonTools.SNIPPER_TYPE snipper_type = UICommonTools.GetSnipperType();
            if (UICommonTools.SNIPPER_TYPE.SNIPPER_TYPE_RECT == snipper_type)
            {
                ShowTooltips(btn, UICommonTools.GetResourceValue("IDS_MESSAGE_TIPS_SNIPER_RECT").ToString());
            }
            else if (UICommonTools.SNIPPER_TYPE.SNIPPER_TYPE_WND == snipper_type)
            {
                ShowTooltips(btn, UICommonTools.GetResourceValue("IDS_MESSAGE_TIPS_SNIPER_WND").ToString());
            }
            else if (UICommonTools.SNIPPER_TYPE.SNIPPER_TYPE_SCREEN == snipper_type)
            {
                ShowTooltips(btn, UICommonTools.GetResourceValue("IDS_MESSAGE_TIPS_SNIPER_SCREEN").ToString());
            }
            else if (UICommonTools.SNIPPER_TYPE.SNIPPER_TYPE_ARBITARY == snipper_type)
            {
                ShowTooltips(btn, UICommonTools.GetResourceValue("IDS_MESSAGE_TIPS_SNIPER_ARBITARY").ToString());
            }
        }

        private void gridSnipper_MouseLeave(object sender, MouseEventArgs e)
        {
            Border btn = sender as Border;
            if (null != btn)
            {
                btn.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0x0D, 0x00, 0x00, 0x00));
            }
            // The tooltip closes even when the sender is not a Border.
            popupTooltips.IsOpen = false;
        }

        private void snipper_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            UIControl.Controls.Button.CloseOptionButton button = sender as CloseOptionButton;
            // Both popups close before the capture request is published.
            popupSnipper.IsOpen = false;
            this.popupTooltips.IsOpen = false;
            // A name outside the four options leaves snipperType unchanged.
            SetSnipperType(button.Name);
            this.eventAggregator.GetEvent<MessageSentEvent>().Publish("SnipperUIHideFalse");
        }

        private void MessageReceivedSnipper(string message)
        {
            LogTools.LOGGER_DEBUG("MessageReceivedSnipper=>message=[" + message + "]");
            // With no pending mode, a completed message from another source starts nothing.
            if (null == snipperType)
            {
                return;
            }
            if (message == "SnipperUIHideFalseCompleted")
            {
                // The mode is cleared after the capture starts, so a repeated completed message
                // does not capture twice.
                UICommonTools.Snipper(snipperType.Value);
                snipperType = null;
            }
        }

        private void SetSnipperType(string type)
        {
            switch (type)
            {
                case "snipperRect":
                    snipperType = UICommonTools.SNIPPER_TYPE.SNIPPER_TYPE_RECT;
                    break;
                case "snipperWnd":
                    snipperType = UICommonTools.SNIPPER_TYPE.SNIPPER_TYPE_WND;
                    break;
                case "snipperScreen":
                    snipperType = UICommonTools.SNIPPER_TYPE.SNIPPER_TYPE_SCREEN;
                    break;
                case "snipperArbitary":
                    snipperType = UICommonTools.SNIPPER_TYPE.SNIPPER_TYPE_ARBITARY;
                    break;
            }
        }
        #endregion 

        #region UI是否显示 先简单实现
        #region CardSkin操作
        private string GetValueFromAppKey(string key)
        {
            // A missing key yields null, which becomes an empty string below.
            object value = Application.Current.Properties[key];
            LogTools.LOGGER_DEBUG($"ViewSynergy=>GetValueFromAppKey=>key=[{key}],value=[{value}]");
            if (null==value)
            {
                return "";
            }
            return value.ToString();
        }

        private bool IsSupportSpecificFun(string key)
        {
            string strValue = GetValueFromAppKey(key);
            // The comparison is exact and case-sensitive, so "On" or "ON" count as unsupported.
            return "on" == strValue;
        }

        private void Experience_Now_LeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            borderExperienceNow.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0x1A, 0x00, 0x00, 0x00));
        }

        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Other views are told about the click before the arrow image swaps.
            this.eventAggregator.GetEvent<MessageSentEvent>().Publish("ToolButtonClick");
            if (isUP)
            {
                downImage.Source = new BitmapImage(new Uri("pack://application:,,,/QuickAccess;component/Resource/Image/ic_down.png"));
            }
            else
            {

                downImage.Source = new BitmapImage(new Uri("pack://application:,,,/QuickAccess;component/Resource/Image/ic_up@2x.png"));
            }
            isUP = !isUP;
        }

        private void ExpandCollapseDown(object sender, MouseButtonEventArgs e)
        {
            // Rect is a struct, so this copy is changed and then assigned back at the end; without
            // that assignment the clip would not change.
            Rect int_rect = rectTextAnswer.Rect;
            int nHeight = openHeight;
            if (isOpen)
            {
                // Collapsing subtracts the same 20 pixels that expanding added; e.g. an expanded
                // cardBorder of 120 returns to 100.
                nHeight = -nHeight;
                expandCollapseImg.Source = new BitmapImage(new Uri("pack://application:,,,/QuickAccess;component/Resource/Image/ic_arrow_down_grey@2x.png"));
            }
            else
            {
                expandCollapseImg.Source = new BitmapImage(new Uri("pack://application:,,,/QuickAccess;component/Resource/Image/ic_arrow_up_grey@2x.png"));
            }
            cardBorder.Height += nHeight;
            textAnswer.Height += nHeight;
            int_rect.Height += nHeight;
            centerTools.Height += nHeight;
            rectTextAnswer.Rect = int_rect;
            isOpen = !isOpen;
            // Tells listeners the panel height changed so they can relayout.
            this.eventAggregator.GetEvent<MessageSentEvent>().Publish("ToolsHeightChange");
        }

        private void Experience_Now_ButtonLeave(object sender, MouseEventArgs e)
        {
            borderExperienceNow.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0x00, 0x00, 0x00, 0x00));
        }

        private void Experience_Now_ButtonEnter(object sender, MouseEventArgs e)
        {
            borderExperienceNow.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0x0D, 0x00, 0x00, 0x00));
        }

        #endregion
      
        #endregion

        private void Experience_Now_LeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Writes the 1 that InitSynergyWindow reads later to show borderTools instead of the
            // center tools. Registry key names are case-insensitive, so the different casing still
            // names the same key.
            UIControl.Common.CommonTools.SetCurUserRegistInt("\\Software\\Galvorio\\PCManager\\ControlCenter\\setting", "MessageCenterUIShow", 1);
            eventAggregator.GetEvent<MessageSentEvent>().Publish("UIToolsHide");
            UICommonTools.OpenControlCenter();
            borderExperienceNow.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0x00, 0x00, 0x00, 0x00));
        }

        #region OnRecvPhoneDisconnectedEventToView OnRecvPhoneStatusEventToView OnRecvPhoneAuthorizeResultEventToView
        private void OnRecvPhoneDisconnectedEventToView()
        {
            // The queued action only logs. CloseDocAuthorizeTips runs directly on the event's
            // thread, not through the Dispatcher.
            System.Action view_action = () =>
            {
                UIControl.Common.LogTools.LOGGER_DEBUG("Init phone authorize status.");
            };
            this.Dispatcher.BeginInvoke(view_action);
            QuickAccess.Common.CommonTools.CloseDocAuthorizeTips();
        }

        private void OnRecvPhoneStatusEventToView(QuickAccess.Model.PhoneStatusMessage phone_status)
        {
            System.Action<QuickAccess.Model.PhoneStatusMessage> view_action = (QuickAccess.Model.PhoneStatusMessage message) =>
            {
                UIControl.Common.LogTools.LOGGER_DEBUG("Recv Phone Status is: " + message.Status.ToString());
            };
            // BeginInvoke queues the log on the UI thread and returns without waiting.
            this.Dispatcher.BeginInvoke(view_action, phone_status);
        }
        private void OnRecvPhoneAuthorizeResultEventToView(QuickAccess.Model.PhoneAuthorizeResult result, bool ui_sync)
        {
            System.Action<QuickAccess.Model.PhoneAuthorizeResult, bool> view_action = (QuickAccess.Model.PhoneAuthorizeResult message, bool is_ui_sync) =>
            {
                UIControl.Common.LogTools.LOGGER_DEBUG("Recv Phone Authorize Result: " + message.SyncType.ToString());
            };
            // Both arguments are passed to the queued action, which logs only the sync type.
            this.Dispatcher.BeginInvoke(view_action, result, ui_sync);
        }
        #endregion
    }
}
