/*
 * Code-behind for a compact device-list panel that sizes itself to its list and mirrors its layout
 * for right-to-left languages. Its button clicks become Prism events that ask other parts of the
 * program to start a feature or open a page. A tips button and a 'phone not found' popup share one
 * rule: the button shows while the pointer is over the panel or the popup is open, and hides only
 * once both are false. mouseHover and the popup's Opened and Closed handlers carry that state
 * between events.
 */
using EltaVel.Common;
using EltaVel.ViewModels;
using VelveNia.Core;
using BelvaRel;
using BelvaRel.Util;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace EltaVel.Views
{
    /// <summary>
    /// FirstClassDevListPage.xaml 的交互逻辑
    /// </summary>
    public partial class FirstClassDevListPage : UserControl
    {

        private static string dllName = "EltaVel";
        /// <summary>
        /// True while the pointer is over the main border; PopupClosed reads it to decide whether
        /// to hide the tips button.
        /// </summary>
        private bool mouseHover = false;
        public FirstClassDevListPage()
        {
            InitializeComponent();

            searchTip.Content = LanguageHelper.GetNodeName(dllName, "IDS_MCU_MDC_HYPER_TERMINAL");
            popupNotFoundPhone.Opened += new EventHandler(PopupOpened);
            popupNotFoundPhone.Closed += new EventHandler(PopupClosed);

            //文化反转
            var cc = new CultureInfo(CommonTools.GetCurrentLanguage().Replace('_', '-'), false);
            // cc is built from the language code with underscores turned into hyphens, e.g. ar_SA
            // to ar-SA, the form CultureInfo accepts; a name it does not know makes the
            // constructor throw.
            bool isRightToLeft = cc.TextInfo.IsRightToLeft;
            if (isRightToLeft)
            {
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                helpTipsImage.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
            else
            {
                this.FlowDirection = System.Windows.FlowDirection.LeftToRight;
                helpTipsImage.FlowDirection = System.Windows.FlowDirection.LeftToRight;
            }
        }

        private void LbDevlistSourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            // More than four items switches to the taller 248 height, so four items stay at 148
            // and a fifth grows the panel.
            if (lbDevlist.Items.Count > 4)
            {
                this.Height = 248;
            }
            else
            {
                this.Height = 148;
            }
        }

        private void PlanetsStartClick(object sender, RoutedEventArgs e)
        {
            EltaVel.Common.DataReporter.StartFunc("Planets");
            // Publishes through the shared event aggregator singleton; subscribers elsewhere start
            // the planets form.
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<StartPlanetsFormEvent>().Publish(false);
        }

        private void LbDevlistPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marking the tunneling wheel event handled stops the list from scrolling its items
            // with the wheel.
            e.Handled = true;
        }

        private void SuperDevMainBorderMouseEnter(object sender, MouseEventArgs e)
        {
            buttonShowTips.Visibility = System.Windows.Visibility.Visible;
            mouseHover = true;
        }

        private void SuperDevMainBorderMouseLeave(object sender, MouseEventArgs e)
        {
            mouseHover = false;
            // An open popup keeps the button; PopupClosed hides it later if the pointer has gone.
            if (popupNotFoundPhone.IsOpen == false)
            {
                buttonShowTips.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void ConnectNowClick(object sender, RoutedEventArgs e)
        {
            popupNotFoundPhone.IsOpen = false;
            OpenPCmanagerMyphone();
        }

        private void ShowTipsPopup(object sender, MouseEventArgs e)
        {
            Logger.Debug("FirstClass ShowTipsClickOpen");
            popupNotFoundPhone.IsOpen = true;
        }

        private void CloseTipsPopup(object sender, MouseEventArgs e)
        {
            Logger.Debug("FirstClass ShowTipsClickClose");
            popupNotFoundPhone.IsOpen = false;
        }

        private void UseMachineSkillClick(object sender, RoutedEventArgs e)
        {
            EltaVel.Common.DataReporter.StartFunc("MachineSkill");
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<LaunchEvent>().Publish(new LaunchCmd
            {
                type = ClientCmdType.OPEN_URL,
                param = "para / useTips>>card>>|SF-10317322_f2734"
            });
            Logger.Debug("FirstClass LaunchHwPcMgrPage useTips card");
        }

        private void PopupClosed(object sender, EventArgs e)
        {
            // A pointer still over the panel keeps the button, matching the hover rule.
            if (!mouseHover)
            {
                buttonShowTips.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void PopupOpened(object sender, EventArgs e)
        {
            buttonShowTips.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// 界面发生切换事件，隐藏桌面提示
        /// </summary>
        public void SwitchPageHideTipsButton()
        {
            // Unlike PopupClosed, hides the button regardless of mouseHover.
            popupNotFoundPhone.IsOpen = false;
            buttonShowTips.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// 关闭弹出框
        /// </summary>
        public void TipHidden()
        {
            if (popupNotFoundPhone.IsOpen == true)
                popupNotFoundPhone.IsOpen = false;
        }

        /// <summary>
        /// 打开pc小助手连接手机的页面
        /// </summary>
        private void OpenPCmanagerMyphone()
        {
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<LaunchEvent>().Publish(new LaunchCmd
            {
                type = ClientCmdType.OPEN_URL,
                param = "para /phone /connect"
            });
            Logger.Debug("SuperDevMainPage LaunchHwPcMgrPage MyPhoneConnectPage");
        }
    }
}
