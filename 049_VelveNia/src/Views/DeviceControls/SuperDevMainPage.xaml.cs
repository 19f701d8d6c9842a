/*
 * Manages the device-list page. It resizes itself by list length, blocks wheel scrolling of the
 * list, and shows a tips button with a popup. mouseHover and the popup's open state keep the
 * button visible while the pointer is over the border or the popup is open. Starting the planets
 * connection and opening the PC manager page go through callbacks that the owner assigns.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using VelveNia.Common;
using VelveNia.Utils;
using VelveNia.ViewModels;

namespace VelveNia.Views.DeviceControls
{
    /// <summary>
    /// Interaction logic for SuperDevMainPage.xaml
    /// </summary>
    public partial class SuperDevMainPage : UserControl
    {
        private bool mouseHover;

        public StartPlanetsConnect startPlanetsConnect;
        public OpenPCmanagerMyphone openPCmanagerMyphone;

        public SuperDevMainPage()
        {
            InitializeComponent();
            XmlDataProvider provider = Application.Current.TryFindResource("Lan") as XmlDataProvider;
            searchTip.Content = provider.Document.SelectSingleNode("resources/string[@name='IDS_MCU_MDC_HYPER_TERMINAL']").InnerText;
            tbConnectNowClick.Text = tbConnectNowClick.Text.ToUpper();
            // The popup events are wired here in code, so PopupOpened and PopupClosed keep the
            // tips button in step with the popup.
            popupNotFoundPhone.Opened += PopupOpened;
            popupNotFoundPhone.Closed += PopupClosed;
        }

        private void LbDevlistSourceUpdated(object sender, DataTransferEventArgs e)
        {
            // More than four items switch the page to the taller size: five items give a Height of
            // 248, and four or fewer give 148.
            if (lbDevlist.Items.Count > 4)
            {
                Height = 248;
            }
            else
            {
                Height = 148;
            }
        }

        private void PlanetsStartClick(object sender, RoutedEventArgs e)
        {
            DataReporter.StartFunc("Planets");
            if (startPlanetsConnect != null)
            {
                startPlanetsConnect();
            }
        }

        private void LbDevlistPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marking the tunnelling wheel event handled stops the list from scrolling with the
            // wheel.
            e.Handled = true;
        }

        private void SuperDevMainBorderMouseEnter(object sender, MouseEventArgs e)
        {
            // Unlike the search page, the button shows on every hover, with no status check.
            buttonShowTips.Visibility = Visibility.Visible;
            mouseHover = true;
        }

        private void SuperDevMainBorderMouseLeave(object sender, MouseEventArgs e)
        {
            mouseHover = false;
            if (!popupNotFoundPhone.IsOpen)
            {
                buttonShowTips.Visibility = Visibility.Hidden;
            }
        }

        private void ConnectNowClick(object sender, RoutedEventArgs e)
        {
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
            if (!mouseHover)
            {
                buttonShowTips.Visibility = Visibility.Hidden;
            }
        }

        private void PopupOpened(object sender, EventArgs e)
        {
            buttonShowTips.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Closes the popup and hides the button outright, ignoring mouseHover.
        /// </summary>
        public void SwitchPageHideTipsButton()
        {
            popupNotFoundPhone.IsOpen = false;
            buttonShowTips.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Only closes the popup; PopupClosed then hides the button unless the pointer is still
        /// over the border.
        /// </summary>
        public void TipHidden()
        {
            if (popupNotFoundPhone.IsOpen)
            {
                popupNotFoundPhone.IsOpen = false;
            }
        }
    }
}
