/*
 * Drives the device-search panel. A click is routed by the status that delegateGetLocalStatus
 * returns: to the account UI, to delegateOpenWifiAndBlt, or to starting and stopping a search. The
 * search state lives in beginFoundDev and changes along three paths: the button toggle,
 * FoundDevRefresh from the owner, and the shared DevFindManager's DevFindAbilityChanged event.
 * Each path starts or stops the same storyboard, the animation canvas and the button's DisableTag
 * together. The owner supplies behaviour by assigning the public delegate fields, and each one is
 * null-checked before use. mouseHover and the popup's open state together decide when the tips
 * button is visible.
 */
using System;
using DevFindManager = EltaVel.ViewModels.DevFindManager;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using VelveNia.Common;
using VelveNia.Models;
using VelveNia.Utils;
using VelveNia.ViewModels;

namespace VelveNia.Views.DeviceControls
{
    /// <summary>
    /// Interaction logic for SuperDevLoginSearchPage.xaml
    /// </summary>
    public partial class SuperDevLoginSearchPage : UserControl
    {
        /// <summary>
        /// Set only through SetSuperDevSetVM; while it is null, starting or stopping a search still
        /// updates the UI but skips the DevFindManager calls.
        /// </summary>
        private SuperDevSetVM superDevSetVM;

        /// <summary>
        /// True while a search is treated as running; DevFoundClicked reads it to decide whether a
        /// click starts or stops the search.
        /// </summary>
        private bool beginFoundDev = false;
        /// <summary>
        /// Tracks whether the pointer is over the search border, so that starting a search or
        /// closing the popup can show or hide the tips button to match.
        /// </summary>
        private bool mouseHover = false;

        /// <summary>
        /// Callbacks assigned by the owning view; this page only invokes them, and when a field is
        /// null the matching action is logged and skipped, or simply skipped.
        /// </summary>
        public DelegateOpenWifiAndBlt delegateOpenWifiAndBlt;
        public DelegateDragUpHWAccountUI delegateDragUpHWAccountUI;
        public StartPlanetsConnect startPlanetsConnect;
        public DelegateGetLocalStatus delegateGetLocalStatus;
        public DelegateSetLocalStatus delegateSetLocalStatus;
        public DelegateRefreshLocalStatus delegateRefreshLocalStatus;
        public OpenPCmanagerMyphone openPCmanagerMyphone;

        public SuperDevLoginSearchPage()
        {
            InitializeComponent();

            // Subscribes to the shared DevFindManager instance, so a search started or ended
            // outside this page still reaches OndevFindAbilityChanged and updates the UI.
            DevFindManager.GetInstance().DevFindAbilityChanged += OndevFindAbilityChanged;
            // Looks up the search-tip text in the application-wide XmlDataProvider resource keyed
            // "Lan", selecting the string element by its name attribute.
            XmlDataProvider provider = Application.Current.TryFindResource("Lan") as XmlDataProvider;
            tbConnectNowClick.Text = tbConnectNowClick.Text.ToUpper();
            searchTip.Content = provider.Document.SelectSingleNode("resources/string[@name='IDS_MCU_MDC_HYPER_TERMINAL']").InnerText;
        }

        /// <summary>
        /// update VM object
        /// </summary>
        /// <param name="value">view model param</param>
        public void SetSuperDevSetVM(SuperDevSetVM value)
        {
            this.superDevSetVM = value;
        }

        /// <summary>
        /// Lets the owner force the search UI on or off without calling DevFindManager. True starts
        /// the storyboard, shows the canvas and, if the pointer is hovering, the tips button. False
        /// also closes the popup and hides the tips button.
        /// </summary>
        public void FoundDevRefresh(bool openFindAnimationFlag)
        {
            beginFoundDev = openFindAnimationFlag;
            foundDevButton.DisableTag = openFindAnimationFlag;
            if (openFindAnimationFlag)
            {
                (Resources["storyBoard"] as Storyboard).Begin();
                animationCanvas.Visibility = Visibility.Visible;
                if (mouseHover)
                {
                    buttonShowTips.Visibility = Visibility.Visible;
                }
            }
            else
            {
                (Resources["storyBoard"] as Storyboard).Stop();
                animationCanvas.Visibility = Visibility.Hidden;
                popupNotFoundPhone.IsOpen = false;
                buttonShowTips.Visibility = Visibility.Hidden;
            }
        }

        public void FoundDevClick(object sender, RoutedEventArgs e)
        {
            // Without the status callback the click cannot be routed, so it is logged and ignored.
            if (delegateGetLocalStatus == null)
            {
                Logger.Error("delegateGetLocalStatus is null", MethodBase.GetCurrentMethod().Name);
                return;
            }

            LocalStatus localStatus = delegateGetLocalStatus();
            Logger.Debug("FoundDevClick LocalStatus:" + localStatus.ToString(), MethodBase.GetCurrentMethod().Name);
            // NO_ACCOUNT opens the account UI; SEARCH_DEVICE, NO_DEVICE and FIRST_SEARCH_DEVICE
            // toggle the search; every other status goes to TryOpenWifiAndBlt.
            switch (localStatus)
            {
                case LocalStatus.NO_ACCOUNT:
                    TryDragUpHWAccountUI();
                    Logger.Debug("FoundDevClick LocalStatus.NO_ACCOUNT", MethodBase.GetCurrentMethod().Name);
                    break;
                case LocalStatus.SEARCH_DEVICE:
                case LocalStatus.NO_DEVICE:
                case LocalStatus.FIRST_SEARCH_DEVICE:
                    DevFoundClicked();
                    Logger.Debug("FoundDevClick LocalStatus.NO_DEVICE", MethodBase.GetCurrentMethod().Name);
                    break;
                default:
                    TryOpenWifiAndBlt();
                    Logger.Debug("FoundDevClick LocalStatus.default", MethodBase.GetCurrentMethod().Name);
                    break;
            }
        }

        public void DisplayPlanetButton(bool state)
        {
            // Enabled state and visibility always follow the same flag; Hidden, unlike Collapsed,
            // keeps the switch's layout space, so neighbouring elements do not move.
            searchSwitch.IsEnabled = state;
            if (!state)
            {
                searchSwitch.Visibility = Visibility.Hidden;
            }
            else
            {
                searchSwitch.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Example: with beginFoundDev false, BeginFindDev sets it true and DisableTag becomes
        /// true; the next click runs StopFoundDev and clears both.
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

        /// <summary>
        /// False tears down the animation and the popup, and when SuperDevList is empty asks the
        /// owner to refresh the status before re-enabling the button. True repeats the UI steps of
        /// BeginFindDev and sets SEARCH_DEVICE, but does not call OpenDevFind again.
        /// </summary>
        private void OndevFindAbilityChanged(bool findState)
        {
            if (!findState)
            {
                beginFoundDev = false;
                (Resources["storyBoard"] as Storyboard).Stop();
                animationCanvas.Visibility = Visibility.Hidden;
                popupNotFoundPhone.IsOpen = false;
                buttonShowTips.Visibility = Visibility.Hidden;
                // Reads the SuperDevSetVM singleton, not the superDevSetVM field, so this check
                // works even when SetSuperDevSetVM was never called.
                if (SuperDevSetVM.GetInstance().SuperDevList == null)
                {
                    Logger.Warn("FindAbilityChanged stopFind, SuperDevList is null", MethodBase.GetCurrentMethod().Name);
                    return;
                }

                // Only an empty list triggers delegateRefreshLocalStatus; a non-empty list leaves
                // the local status as it was.
                if (SuperDevSetVM.GetInstance().SuperDevList.Count == 0)
                {
                    if (delegateRefreshLocalStatus == null)
                    {
                        Logger.Warn("FindAbilityChanged stopFind, delegateRefreshLocalStatus fail", MethodBase.GetCurrentMethod().Name);
                        return;
                    }
                    delegateRefreshLocalStatus();
                }
                foundDevButton.DisableTag = false;
            }
            else
            {
                beginFoundDev = true;
                animationCanvas.Visibility = Visibility.Visible;
                (Resources["storyBoard"] as Storyboard).Begin();
                if (delegateSetLocalStatus != null)
                {
                    delegateSetLocalStatus(LocalStatus.SEARCH_DEVICE);
                }
                Logger.Debug("FindAbilityChanged findState is true, begin SEARCH_DEVICE storyBoard", MethodBase.GetCurrentMethod().Name);
                foundDevButton.DisableTag = true;
                if (mouseHover)
                {
                    buttonShowTips.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// The UI and the SEARCH_DEVICE status are set first; DevFindManager's OpenDevFind and
        /// ClickResetTimer run only when a view model has been supplied.
        /// </summary>
        private void BeginFindDev()
        {
            Logger.Debug("Click Gray FindDev Button begin storyBoard", MethodBase.GetCurrentMethod().Name);
            beginFoundDev = true;
            animationCanvas.Visibility = Visibility.Visible;
            (Resources["storyBoard"] as Storyboard).Begin();
            if (delegateSetLocalStatus != null)
            {
                delegateSetLocalStatus(LocalStatus.SEARCH_DEVICE);
            }
            if (mouseHover)
            {
                buttonShowTips.Visibility = Visibility.Visible;
            }
            if (superDevSetVM == null)
            {
                Logger.Warn("FindDev clicked BeginFindDev but superDevSetVM is null, cannot OpenDevFind", MethodBase.GetCurrentMethod().Name);
                return;
            }
            DevFindManager.GetInstance().OpenDevFind();
            DevFindManager.GetInstance().ClickResetTimer();
        }

        /// <summary>
        /// Resets the UI before any null check, so the animation and popup are cleared even if a
        /// later step returns early. Then the owner refreshes the status, and DevFindManager closes
        /// discovery and stops its main and deputy timers.
        /// </summary>
        private void StopFoundDev()
        {
            beginFoundDev = false;
            Logger.Debug("StopFoundDev stop storyBoard", MethodBase.GetCurrentMethod().Name);
            (Resources["storyBoard"] as Storyboard).Stop();
            animationCanvas.Visibility = Visibility.Hidden;
            popupNotFoundPhone.IsOpen = false;
            buttonShowTips.Visibility = Visibility.Hidden;
            if (delegateRefreshLocalStatus == null)
            {
                Logger.Warn("StopFoundDev delegateRefreshLocalStatus is null, cannot switch search wrod", MethodBase.GetCurrentMethod().Name);
                return;
            }
            delegateRefreshLocalStatus();

            if (superDevSetVM == null)
            {
                Logger.Warn("StopFoundDev superDevSetVM is null, cannot stop search Dev", MethodBase.GetCurrentMethod().Name);
                return;
            }
            DevFindManager.GetInstance().CloseDevFind();
            DevFindManager.GetInstance().StopMainTimer();
            DevFindManager.GetInstance().StopDeputyTimer();
        }

        private void TryDragUpHWAccountUI()
        {
            if (delegateDragUpHWAccountUI == null)
            {
                Logger.Debug("deleDragUpAccountUI is null", MethodBase.GetCurrentMethod().Name);
                return;
            }

            // InvokeAsync queues the callback on this page's dispatcher, so it runs after the
            // click handler returns rather than inside it.
            Dispatcher.InvokeAsync(() => delegateDragUpHWAccountUI());
        }

        private void TryOpenWifiAndBlt()
        {
            if (delegateOpenWifiAndBlt == null)
            {
                Logger.Debug("delegateOpenWifiAndBlt is null", MethodBase.GetCurrentMethod().Name);
                return;
            }

            // The report is sent before the callback is queued, so it is recorded even though the
            // callback itself runs later.
            DataReporter.WifiAndBltOpen("OpenWifiAndBlt");
            Dispatcher.InvokeAsync(() => delegateOpenWifiAndBlt());
        }

        private void PlanetsStartClick(object sender, RoutedEventArgs e)
        {
            // The usage report is sent even when no startPlanetsConnect callback is assigned.
            DataReporter.StartFunc("Planets");
            if (startPlanetsConnect != null)
            {
                startPlanetsConnect();
            }
        }

        private void UseMachineSkillClick(object sender, RoutedEventArgs e)
        {
            if (superDevSetVM == null)
            {
                Logger.Debug("UseMachineSkillClick superDevSetVM is null", MethodBase.GetCurrentMethod().Name);
                return;
            }

            // Asks the view model's client wrapper to open a page named by the given route string;
            // without a view model nothing is launched.
            superDevSetVM.hwMdcClientWraper.LaunchHwPcMgrPage("para / useTips");
            Logger.Debug("LaunchHwPcMgrPage useTips", MethodBase.GetCurrentMethod().Name);
        }

        private void SuperDevSearchBorderMouseEnter(object sender, MouseEventArgs e)
        {
            // mouseHover is set before any check, so a search started later while the pointer is
            // still here can show the tips button.
            mouseHover = true;
            if (delegateGetLocalStatus == null)
            {
                Logger.Debug("delegateGetLocalStatus is null", MethodBase.GetCurrentMethod().Name);
                return;
            }

            var localStatus = delegateGetLocalStatus();
            Logger.Debug("searchpage show button localStatus is : " + localStatus, MethodBase.GetCurrentMethod().Name);
            // Hovering shows the tips button only in the three statuses that FoundDevClick treats
            // as search toggles.
            if (localStatus != LocalStatus.SEARCH_DEVICE && localStatus != LocalStatus.NO_DEVICE && localStatus != LocalStatus.FIRST_SEARCH_DEVICE)
            {
                return;
            }
            buttonShowTips.Visibility = Visibility.Visible;
        }

        private void SuperDevSearchBorderMouseLeave(object sender, MouseEventArgs e)
        {
            mouseHover = false;
            // The button stays while the popup is open; PopupClosed hides it later if the pointer
            // has left by then.
            if (!popupNotFoundPhone.IsOpen)
            {
                buttonShowTips.Visibility = Visibility.Hidden;
            }
        }

        private void ConnectNowClick(object sender, RoutedEventArgs e)
        {
            // The popup is closed before the callback runs, so it is not left open over whatever
            // the callback shows.
            popupNotFoundPhone.IsOpen = false;
            if (openPCmanagerMyphone != null)
            {
                openPCmanagerMyphone();
            }
        }

        private void ShowTipsClick(object sender, RoutedEventArgs e)
        {
            popupNotFoundPhone.IsOpen = true;
        }

        private void PopupClosed(object sender, EventArgs e)
        {
            // Mirrors the mouse-leave rule: the button stays while the pointer is still over the
            // border.
            if (!mouseHover)
            {
                buttonShowTips.Visibility = Visibility.Hidden;
            }
        }

        private void PopupOpened(object sender, EventArgs e)
        {
            buttonShowTips.Visibility = Visibility.Visible;
        }
    }

}
