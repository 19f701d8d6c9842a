/*
 * Code-behind for the device search panel: one button either opens the account UI, starts or stops
 * a device search, or asks to turn on Wi-Fi and Bluetooth, depending on the last status received
 * over LocalStatusChangedEvent. Search state lives in beginFoundDev and is mirrored by a
 * storyboard animation, the animation canvas and the button's DisableTag. It changes from a click,
 * from DevFindManager's ability-changed callback, or from FoundDevRefresh. Status changes go out
 * as SuperDevSetLocalStatusEvent and MainWindowRefreshLocalStatusEvent rather than being written
 * locally. The tips button shows on hover only during a search and stays while its popup is open.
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
using System.Windows.Input;
using System.Windows.Markup;

namespace EltaVel.Views
{
    /// <summary>
    /// SuperDevLoginSearchPage.xaml 的交互逻辑
    /// </summary>
    public partial class SuperDevLoginSearchPage : UserControl
    {
        /// <summary>
        /// True while a search is running; DevFoundClicked reads it to choose between starting and
        /// stopping.
        /// </summary>
        private bool beginFoundDev = false;
        /// <summary>
        /// Static, so one lock object is shared by every instance; it is taken only around the
        /// status write in UpdateCurrentLocalStatus.
        /// </summary>
        private static object thisLock = new object();
        private static string dllName = "EltaVel";
        /// <summary>
        /// Starts at NO_DEVICE, so a click before any status event arrives falls to the default
        /// branch and requests Wi-Fi and Bluetooth.
        /// </summary>
        private LocalStatus loginSearchStatus = LocalStatus.NO_DEVICE;
        private bool mouseHover = false;
        private BelvaRel.Util.LocalStatus LoginSearchStatus
        {
            get
            {
                return loginSearchStatus;
            }

            set
            {
                loginSearchStatus = value;
            }
        }

        public SuperDevLoginSearchPage()
        {
            InitializeComponent();
            // The only path that changes loginSearchStatus; SetLocalStatus publishes a different
            // event and does not write the field itself.
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<LocalStatusChangedEvent>().Subscribe(UpdateCurrentLocalStatus);
            // The handler hops to the UI thread through Dispatcher.Invoke before touching
            // controls.
            DevFindManager.GetInstance().DevFindAbilityChanged += new DevFindManager.OnDevFindEventHandler(OndevFindAbilityChanged);
            searchTip.Content = LanguageHelper.GetNodeName(dllName, "IDS_MCU_MDC_HYPER_TERMINAL");
            Logger.Debug("searchTip.Content:" + searchTip.Content);

            //文化反转
            var cc = new CultureInfo(CommonTools.GetCurrentLanguage().Replace('_', '-'), false);
            // cc comes from the language code with underscores turned into hyphens, e.g. ar_SA to
            // ar-SA; a name CultureInfo does not know makes the constructor throw.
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

        /// <summary>
        /// Sets the search visuals from outside without calling DevFindManager or publishing any
        /// status event; true starts the animation and shows the canvas, false stops it, closes the
        /// popup and hides the tips button.
        /// </summary>
        public void FoundDevRefresh(bool openFindAnimationFlag)
        {
            beginFoundDev = openFindAnimationFlag;
            foundDevButton.DisableTag = openFindAnimationFlag;
            if (openFindAnimationFlag)
            {
                (this.Resources["storyBoard"] as System.Windows.Media.Animation.Storyboard).Begin();
                animationCanvas.Visibility = System.Windows.Visibility.Visible;
                // The tips button appears only if the pointer is already over the panel; otherwise
                // the mouse-enter handler shows it later.
                if (mouseHover)
                {
                    buttonShowTips.Visibility = System.Windows.Visibility.Visible;
                }
            }
            else
            {
                (this.Resources["storyBoard"] as System.Windows.Media.Animation.Storyboard).Stop();
                animationCanvas.Visibility = System.Windows.Visibility.Collapsed;
                popupNotFoundPhone.IsOpen = false;
                buttonShowTips.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        public void FoundDevClick(object sender, RoutedEventArgs e)
        {
            LocalStatus localStatus = LoginSearchStatus;
            Logger.Debug("FoundDevClick LocalStatus:" + localStatus.ToString());
            // Routing by the cached status: NO_ACCOUNT opens the account UI, either search status
            // toggles the search, and every other value, including the initial NO_DEVICE, requests
            // Wi-Fi and Bluetooth.
            switch (localStatus)
            {
                case LocalStatus.NO_ACCOUNT:
                    TryDragUpHWAccountUI();
                    Logger.Debug("FoundDevClick LocalStatus.NO_ACCOUNT");
                    break;
                case LocalStatus.FIRST_SEARCH_DEVICE:
                case LocalStatus.SEARCH_DEVICE:
                    DevFoundClicked();
                    Logger.Debug("FoundDevClick LocalStatus.NO_DEVICE");
                    break;
                default:
                    TryOpenWifiAndBlt();
                    Logger.Debug("FoundDevClick LocalStatus.default");
                    break;
            }
        }

        public void DisplayPlanetButton(bool state)
        {
            // IsEnabled and Visibility move together, so a hidden switch also ignores clicks.
            searchSwitch.IsEnabled = state;//控制点击事件是否响应
            if (!state)
            {
                searchSwitch.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                searchSwitch.Visibility = System.Windows.Visibility.Visible;
            }
        }


        /// <summary>
        /// Toggles the search: with beginFoundDev false it starts one, otherwise it stops the
        /// running one; the button's DisableTag follows the new state.
        /// </summary>
        private void DevFoundClicked()
        {
            if (!beginFoundDev)
            {
                BeginFindDev();
                foundDevButton.DisableTag = true;
            }
            else
            {
                StopFoundDev();
                foundDevButton.DisableTag = false;
            }
        }

        private void OndevFindAbilityChanged(bool findState)
        {
            // Invoke is synchronous, so the raising thread waits until the UI has been updated.
            this.Dispatcher.Invoke(() =>
            {
                // A true report mirrors BeginFindDev's visuals and status request but does not
                // call OpenDevFind or reset the timer.
                if (findState)
                {
                    beginFoundDev = true;
                    animationCanvas.Visibility = System.Windows.Visibility.Visible;
                    (this.Resources["storyBoard"] as System.Windows.Media.Animation.Storyboard).Begin();
                    SetLocalStatus(LocalStatus.SEARCH_DEVICE);
                    Logger.Debug("FindAbilityChanged findState is true, begin SEARCH_DEVICE storyBoard");
                    foundDevButton.DisableTag = true;
                    if (mouseHover)
                    {
                        buttonShowTips.Visibility = System.Windows.Visibility.Visible;
                    }
                }
                else
                {
                    beginFoundDev = false;
                    (this.Resources["storyBoard"] as System.Windows.Media.Animation.Storyboard).Stop();
                    animationCanvas.Visibility = System.Windows.Visibility.Collapsed;
                    popupNotFoundPhone.IsOpen = false;
                    buttonShowTips.Visibility = System.Windows.Visibility.Collapsed;
                    foundDevButton.DisableTag = false;
                }
                // Runs for both true and false, so the main window refreshes its status after
                // every ability change.
                SendRefreshLocalStatsusMsg();
            });
        }


        /// <summary>
        /// Starts a search: visuals and the SEARCH_DEVICE status request come first, then
        /// DevFindManager opens device finding and resets its timer. Unlike StopFoundDev, it sends
        /// no refresh message itself.
        /// </summary>
        private void BeginFindDev()
        {
            Logger.Debug("Click Gray FindDev Button begin storyBoard");
            beginFoundDev = true;
            animationCanvas.Visibility = System.Windows.Visibility.Visible;
            (this.Resources["storyBoard"] as System.Windows.Media.Animation.Storyboard).Begin();
            SetLocalStatus(LocalStatus.SEARCH_DEVICE);
            if (mouseHover)
            {
                buttonShowTips.Visibility = System.Windows.Visibility.Visible;
            }
            DevFindManager.GetInstance().OpenDevFind();
            DevFindManager.GetInstance().ClickResetTimer();
        }



        /// <summary>
        /// Stops a search: resets the visuals, closes the popup and hides the tips button, closes
        /// device finding and stops both timers, then asks the main window to refresh its status.
        /// </summary>
        private void StopFoundDev()
        {
            beginFoundDev = false;
            Logger.Debug("StopFoundDev stop storyBoard");
            (this.Resources["storyBoard"] as System.Windows.Media.Animation.Storyboard).Stop();
            animationCanvas.Visibility = System.Windows.Visibility.Collapsed;
            popupNotFoundPhone.IsOpen = false;
            buttonShowTips.Visibility = System.Windows.Visibility.Collapsed;
            DevFindManager.GetInstance().CloseDevFind();
            DevFindManager.GetInstance().StopMainTimer();
            DevFindManager.GetInstance().StopDeputyTimer();
            SendRefreshLocalStatsusMsg();
        }

        private void TryDragUpHWAccountUI()
        {
            Logger.Warn("Try Drag Up Account UI");
            // InvokeAsync queues the publish on the dispatcher and returns at once, so the click
            // handler finishes before subscribers run.
            this.Dispatcher.InvokeAsync(() =>
            {
                Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<MainWindowDragUpHWAccountUIEvent>().Publish(true);
            });
        }

        private void TryOpenWifiAndBlt()
        {
            // Only the publish is queued on the dispatcher, as in TryDragUpHWAccountUI; the
            // DataReporter call runs first, inside the click.
            EltaVel.Common.DataReporter.WifiAndBltOpen("OpenWifiAndBlt");
            this.Dispatcher.InvokeAsync(() =>
            {
                Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<MainWindowOpenWifiAndBltEvent>().Publish(true);
            });
        }

        private void PlanetsStartClick(object sender, RoutedEventArgs e)
        {
            EltaVel.Common.DataReporter.StartFunc("Planets");
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<StartPlanetsFormEvent>().Publish(false);
        }

        private void UseMachineSkillClick(object sender, RoutedEventArgs e)
        {
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<LaunchEvent>().Publish(new LaunchCmd
            {
                type = ClientCmdType.OPEN_URL,
                param = "para / useTips>>card>>|SF-10317322_f2734"
            });
            Logger.Debug("LaunchHwPcMgrPage useTips card");
        }

        private void SuperDevSearchBorderMouseEnter(object sender, MouseEventArgs e)
        {
            mouseHover = true;
            LocalStatus localStatus = LoginSearchStatus;
            Logger.Debug("searchpage show button localStatus is : " + localStatus);
            // The tips button is offered on hover only while the status is SEARCH_DEVICE or
            // FIRST_SEARCH_DEVICE.
            if ((localStatus == LocalStatus.SEARCH_DEVICE) || (localStatus == LocalStatus.FIRST_SEARCH_DEVICE))
            {
                buttonShowTips.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void SuperDevSearchBorderMouseLeave(object sender, MouseEventArgs e)
        {
            mouseHover = false;
            // An open popup keeps the button; PopupClosed hides it once the pointer is gone.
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

        private void ShowTipsClick(object sender, RoutedEventArgs e)
        {
            popupNotFoundPhone.IsOpen = true;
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

        private void PopupClosed(object sender, EventArgs e)
        {
            // A pointer still over the panel keeps the button after the popup closes.
            if (!mouseHover)
            {
                buttonShowTips.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void PopupOpened(object sender, EventArgs e)
        {
            buttonShowTips.Visibility = System.Windows.Visibility.Visible;
        }

        private void OpenPCmanagerMyphone()
        {
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<LaunchEvent>().Publish(new LaunchCmd
            {
                type = ClientCmdType.OPEN_URL,
                param = "para /phone /connect"
            });
            Logger.Debug("SuperDev LaunchHwPcMgrPage MyPhoneConnectPage");
        }

        private void SendRefreshLocalStatsusMsg()
        {
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<MainWindowRefreshLocalStatusEvent>().Publish(true);
        }

        /// <summary>
        /// Handler for LocalStatusChangedEvent; stores the status that FoundDevClick and the hover
        /// handler read later.
        /// </summary>
        private void UpdateCurrentLocalStatus(LocalStatus localStatus)
        {
            Logger.Warn("Update SuperDev LoginSearch localStatus:" + localStatus);
            lock (thisLock)
            {
                LoginSearchStatus = localStatus;
            }
        }
        /// <summary>
        /// Publishes the requested status instead of setting loginSearchStatus; the field changes
        /// only if a LocalStatusChangedEvent comes back.
        /// </summary>
        public void SetLocalStatus(LocalStatus localStatus)
        {
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<SuperDevSetLocalStatusEvent>().Publish(localStatus);
        }

    }
}
