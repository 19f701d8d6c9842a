/*
 * Settings and about window: on construction it copies the saved config flags into two toggle
 * checkboxes, binds its labels to localized resources, and shows a device-id line or China-only
 * entries depending on IPC_Base. Toggling a checkbox writes the flag back to GlobalTools.g_config
 * and saves it, but only after construction has finished. Closing only hides the window so the
 * same instance can be shown again, and dispose() is the one path that really closes it. Other
 * buttons open policy links in a browser or run the stop-service sequence from a confirmation
 * popup.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NS_CardTools;
using NS_Controls;
using System.IO;

namespace NS_CardContainer
{
    /// <summary>
    /// CogWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CogWindow : MinilauncherWindowBase
    {
        /// <summary>
        /// Stays false while the constructor assigns initial checkbox states, so the change
        /// handlers ignore those assignments and do not save config during startup.
        /// </summary>
        private bool afterInit = false;
        private static String GetUsrDataPath()
        {
            return GlobalTools.GetRootDir();
        }

        /// <summary>
        /// SetResourceReference keeps each label bound to its resource key, so these texts follow
        /// later resource-dictionary swaps on their own; the formatted strings set in
        /// RefreshLanguage do not.
        /// </summary>
        private void showDynamicTxt() {
        
            ui_setLabel.SetResourceReference(TextBlock.TextProperty, "IDS_Express_Setting");
            ui_tracelessLabel.SetResourceReference(TextBlock.TextProperty, "IDS_Container_ImprovePlan");
            ui_tracelessTipLabel.SetResourceReference(TextBlock.TextProperty, "IDS_Container_ImprovePlanContent");
            ui_restoreLabel.SetResourceReference(TextBlock.TextProperty, "IDS_Container_RestoreDefaultLayout");
            
            ui_restoreBtn.SetResourceReference(ContentControl.ContentProperty, "IDS_Container_Restore");

            ui_serviceBasedOnPos.SetResourceReference(TextBlock.TextProperty, "IDS_Container_ServiceBasedOnPos");
            ui_serviceBaseOnPosTip.SetResourceReference(TextBlock.TextProperty, "IDS_Container_ServiceBasedOnPosTip");

            ui_IDS_Container_openSourceLicense.SetResourceReference(ContentControl.ContentProperty, "IDS_Container_openSourceLicense");
            ui_IDS_Container_IATodayProtocol.SetResourceReference(ContentControl.ContentProperty, "IDS_Container_IATodayProtocol");
            ui_IDS_Container_aboutIATClaim.SetResourceReference(ContentControl.ContentProperty, "IDS_Container_aboutIATClaim");

            ui_text.SetResourceReference(TextBlock.TextProperty, "IDS_Container_StopConsequence");

            RefreshLanguage();
        }

        /// <summary>
        /// Public because the formatted texts are fixed strings read once through GetResourceValue,
        /// so this must be called again after a language change to update them.
        /// </summary>
        public void RefreshLanguage()
        {
            // If the resource is missing or not a string, the cast gives null and String.Format
            // throws ArgumentNullException.
            string txt = GlobalTools.GetResourceValue("IDS_Container_SettingAnd") as string;
            txt = String.Format(txt, " ", " ");
            ui_IDS_Container_SettingAnd.Text = txt;
            ui_IDS_Container_SettingAnd2.Text = txt;

            txt = GlobalTools.GetResourceValue("IDS_Container_allRightReserved") as string;
            int year = DateTime.Now.Year;
            // The first placeholder gets a fixed literal and the second the current year taken
            // from the local clock.
            txt = String.Format(txt, "2021", year);
            ui_container_allRightReserved.Text = txt;
        }

        public CogWindow() {
            InitializeComponent();
            // Sets the XAML language from the global language setting so culture-dependent text
            // formatting in this window follows it.
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(GlobalTools.g_currentLanguage);
            // With no loaded config, both checkboxes keep the states they were given in XAML.
            if (GlobalTools.g_config != null) {
                if (!GlobalTools.g_config.m_posBasedFunctionOpen)
                    ui_checkBoxPosBasedOpened.IsChecked = false;
                else
                    ui_checkBoxPosBasedOpened.IsChecked = true;

                if (GlobalTools.g_config.m_dataReportOpened) {
                    ui_checkBoxDataReport.IsChecked = true;
                }
                else
                    ui_checkBoxDataReport.IsChecked = false;
            }

            // Only for site code 2, and only when the reported type string is exactly "UUID", is
            // the id line shown, as "UUID: " followed by the id.
            int site = NS_CardTools.IPC_Base.GetCurrentSite();
            if (site == 2)//OverSeas
            {
                StringBuilder uuid = new StringBuilder(BufSize.BufSize_1K);
                StringBuilder strType = new StringBuilder(BufSize.BufSize_512B);
                // Each buffer is passed with its own capacity so the native call knows how many
                // characters it may write.
                IPC_Base.GetDeviceIdAndType(uuid, uuid.Capacity, strType, strType.Capacity);
                string szDevType = strType.ToString();
                if (szDevType == "UUID")
                {
                    ui_UUID.Visibility = Visibility.Visible;
                    ui_UUID.Text = string.Format("{0}: {1}", strType.ToString(), uuid.ToString());
                }
            }

            showDynamicTxt();

            ui_checkBoxDataReport.SetHeight(20);
            ui_checkBoxPosBasedOpened.SetHeight(20);
            ui_checkBoxDataReport.SetWidth(34);
            ui_checkBoxPosBasedOpened.SetWidth(34);
            // Attached after the initial IsChecked assignment above, so setting the starting state
            // raises no save.
            ui_checkBoxDataReport.Checked += onDataReportOpened;
            ui_checkBoxDataReport.Unchecked += onDataReportClosed;

            // Set only after every initial state is assigned; from here on, checkbox changes are
            // written to config.
            afterInit = true;

            // These three elements are made visible only when IsInChina returns true; otherwise
            // they keep their XAML visibility.
            if (IPC_Base.IsInChina()) {
                ui_di3rdList.Visibility = Visibility.Visible;
                ui_CSH_Line.Visibility = Visibility.Visible;
                ui_CSH.Visibility = Visibility.Visible;
            }
        }

        void onDataReportOpened(object sender, RoutedEventArgs e) {
            if (!afterInit)
                return;
            // Unlike the position handlers, these two do not check g_config for null before
            // writing to it.
            GlobalTools.g_config.m_dataReportOpened = true;
            GlobalTools.SaveConfigData();
        }

        void onDataReportClosed(object sender, RoutedEventArgs e) {
            if (!afterInit)
                return;
            GlobalTools.g_config.m_dataReportOpened = false;
            GlobalTools.SaveConfigData();
        }

        private bool m_realQuit = false;  // 在my关闭时
        public void dispose()
        {
            m_realQuit = true;
            this.Close();
        }

        /// <summary>
        /// Unless dispose() has set m_realQuit, the close is cancelled and the window hidden, so
        /// the instance stays alive for reuse.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (!m_realQuit)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        private void onCloseClicked(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }

        private void onPosBasedFunctionChecked(object sender, RoutedEventArgs e) {
            if (!afterInit)
                return;
            // With no loaded config the toggle changes only the checkbox, and nothing is saved.
            if (GlobalTools.g_config != null)
            {
                GlobalTools.g_config.m_posBasedFunctionOpen = true;
                GlobalTools.SaveConfigData();
            }
        }

        private void onPosBasedFunctionUnchecked(object sender, RoutedEventArgs e)
        {
            if (!afterInit)
                return;
            if (GlobalTools.g_config != null)
            {
                GlobalTools.g_config.m_posBasedFunctionOpen = false;
                GlobalTools.SaveConfigData();
            }
        }
        private void Cancel_Button_Click(object sender, RoutedEventArgs e) {
            ui_popup.IsOpen = false;
        }
        /// <summary>
        /// Runs in order: marks the privacy agreement unchecked, closes the popup, deletes personal
        /// data, disables use through GlobalTools, then asks IPC_Base to show the PC manager.
        /// </summary>
        private void Stop_Button_Click(object sender, RoutedEventArgs e) {
            PrivacyTools.SetCurUserIsAgrre(ProtocolStatus.Status_Uncheck);
            ui_popup.IsOpen = false;
            NS_CardContainer.GlobalIndexConfig.DelPersonalData();

            GlobalTools.DisableUsing(true);
            NS_CardTools.IPC_Base.ShowPCManager();
        }

        /// <summary>
        /// Only opens the confirmation popup; the stop itself runs from Stop_Button_Click, and
        /// Cancel_Button_Click just closes the popup.
        /// </summary>
        private void StopAll_Button_Click(object sender, RoutedEventArgs e)
        {
            ui_popup.IsOpen = true;
        }

        /// <summary>
        /// Each link handler returns without opening anything when IsWhiteLogoMachineType is true.
        /// </summary>
        private void Ui_IDS_Container_openSourceLicense_Click(object sender, RoutedEventArgs e)
        {
            if (GlobalTools.IsWhiteLogoMachineType)
                return;
            GlobalTools.browse(GlobalTools.g_jsonDataForSafeScan.m_OpenSourceUri, false);
        }

        private void Ui_IDS_Container_IATodayProtocol_Click(object sender, RoutedEventArgs e)
        {
            if (GlobalTools.IsWhiteLogoMachineType)
                return;
            GlobalTools.browse(PrivacyTools.GetTermsLink().ToString(), false);
        }

        private void Ui_IDS_Container_aboutIATClaim_Click(object sender, RoutedEventArgs e)
        {
            if (GlobalTools.IsWhiteLogoMachineType)
                return;
            GlobalTools.browse(PrivacyTools.GetPrivacyLink().ToString(), false);
        }

        private void ui_ThirdShareList_click(object sender, RoutedEventArgs e)
        {
            if (GlobalTools.IsWhiteLogoMachineType)
                return;
            // Appends a contenttag parameter with "&", so it relies on the privacy link already
            // having a query string.
            GlobalTools.browse(PrivacyTools.GetPrivacyLink().ToString() + "&contenttag=3rdshare", false);
        }

        private void ui_IDS_PrivacyInfoList_click(object sender, RoutedEventArgs e)
        {
            if (GlobalTools.IsWhiteLogoMachineType)
                return;
            GlobalTools.browse(PrivacyTools.GetPrivacyLink().ToString() + "&contenttag=di", false);
        }

        /// <summary>
        /// Swaps the close icon's fill between two brush resource keys on hover; resource
        /// references keep both brushes following theme changes.
        /// </summary>
        private void EMUI_Button_MouseEnter(object sender, MouseEventArgs e)
        {
            closepath.SetResourceReference(System.Windows.Shapes.Path.FillProperty, "brushTextPrimaryInverse");
        }

        private void EMUI_Button_MouseLeave(object sender, MouseEventArgs e)
        {
            closepath.SetResourceReference(System.Windows.Shapes.Path.FillProperty, "brushTextPrimary");
        }
    }
}
