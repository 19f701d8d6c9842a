/*
 * A modal consent dialog whose text, links and button labels depend on the site number from
 * IPC_Base.GetCurrentSite(). Site 2 shows two pages: the first Agree click only swaps in the
 * second page, and pageIndex tracks the step. Any final Agree or Cancel records the choice through
 * PrivacyTools, invokes buttonClick with the same ProtocolStatus, and closes the window. Agree
 * also stores the data-report checkbox in the global config and saves it. For language file names
 * beginning with "ar", the layout flips to right-to-left.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;


namespace NS_CardContainer
{
    using NS_CardTools;
    using NS_Controls;
    /// <summary>
    /// PrivacyWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PrivacyWindow : Window
    {
        /// <summary>
        /// Set from OnClosed, so owners can test whether this instance was already closed before
        /// reusing it.
        /// </summary>
        public bool IsClosed { get { return _isClosed; } }
        bool _isClosed = false;
        /// <summary>
        /// 0 means a single page. Site 2 sets it to 1 so the first Agree pages forward, and it then
        /// becomes 2, so the next Agree completes.
        /// </summary>
        private int pageIndex = 0;
        /// <summary>
        /// Invoked before Close in both button handlers, with Agree or Reject matching what was
        /// just stored through PrivacyTools.
        /// </summary>
        public EventHandler<ProtocolStatus> buttonClick = null;
        public PrivacyWindow()
        {
            InitializeComponent();
            ui_checkbox.SetWidth(36);
            ui_checkbox.SetHeight(20);
            // Runs after InitializeComponent because it edits the named elements ui_panel,
            // ui_textmain and the buttons.
            UpdateUI();
        }
        public void UpdateUI()
        {
            string lan;
            switch (IPC_Base.GetCurrentSite())
            {
                // An unknown site only logs, so the text, links and buttons keep their XAML
                // defaults. The right-to-left check below still runs.
                case 0:
                    CardContainer.sm_log.Info("can not find site");
                    break;

                case 1:
                    // Removing and re-adding the button moves it to the end of the panel's
                    // children, changing its position in the layout.
                    ui_panel.Children.Remove(ui_cancelBtn);
                    ui_panel.Children.Add(ui_cancelBtn);
                    ui_textmain.uris.Clear();
                    ui_textmain.uris.Add(PrivacyTools.GetPrivacyLink());
                    ui_textmain.uris.Add(PrivacyTools.GetTermsLink());
                    // Insert at index 3 lands between "<f>" and "</f>". For example, resource text
                    // T becomes "<f>T</f>" before being handed to EMUI_TextBlock.SetText.
                    string str = "<f></f>";
                    str = str.Insert(3, GlobalTools.GetResourceValue("IDS_Container_WelcomePage").ToString());
                    EMUI_TextBlock.SetText(ui_textmain, str);
                    break;

                case 2:
                    ui_textmain.uris.Clear();
                    ui_textmain.uris.Add(PrivacyTools.GetPrivacyLink());
                    // Only this site starts in two-page mode. Its first page links only the
                    // privacy URI, and the Agree button reads as Next.
                    pageIndex = 1;
                    string content1 = "<f></f>";
                    content1 = content1.Insert(3, GlobalTools.GetResourceValue("IDS_Navigation_Foreign1").ToString());
                    EMUI_TextBlock.SetText(ui_textmain, content1);
                    ui_agreeBtn.SetResourceReference(ContentControl.ContentProperty, "IDS_Navigation_Next");
                    break;

                // Sites 3 and 4 share one page with both links, relabelling Cancel as Disagree.
                case 3:
                case 4:
                    ui_cancelBtn.SetResourceReference(ContentControl.ContentProperty, "IDS_Navigation_Disagree");
                    ui_textmain.uris.Clear();
                    ui_textmain.uris.Add(PrivacyTools.GetPrivacyLink());
                    ui_textmain.uris.Add(PrivacyTools.GetTermsLink());
                    string content = "<f></f>";
                    content = content.Insert(3, GlobalTools.GetResourceValue("IDS_Navigation_zh").ToString());
                    EMUI_TextBlock.SetText(ui_textmain, content);
                    break;

            }
            lan = GlobalTools.getSystemLanguage();
            lan = GlobalTools.GetLanSourceFileName(lan);
            // The check runs on the mapped resource file name, not the raw system language.
            if (lan.StartsWith("ar"))
            {
                this.FlowDirection = FlowDirection.RightToLeft;
            }
        }
        protected override void OnClosed(EventArgs e)
        {
            _isClosed = true;
            base.OnClosed(e);
        }
        /// <summary>
        /// Rejecting stores Reject and notifies before closing. The data-report setting is left
        /// untouched.
        /// </summary>
        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            PrivacyTools.SetCurUserIsAgrre(ProtocolStatus.Reject);
            if (null != buttonClick) { buttonClick(this, ProtocolStatus.Reject); }

            Close();
        }
        private void Agree_Button_Click(object sender, RoutedEventArgs e)
        {
            // Only on the first page of the two-page flow. This branch swaps in the second page,
            // which links only the terms URI, and returns without recording any consent.
            if (this.pageIndex == 1)
            {
                ui_scroll.ScrollToTop();
                // Text and uris are cleared before the new content is set, so the first page's
                // links do not carry over.
                this.ui_textmain.Text = "";
                ui_textmain.uris.Clear();
                ui_textmain.uris.Add(PrivacyTools.GetTermsLink());
                string content2 = "<f></f>";
                content2 = content2.Insert(3, GlobalTools.GetResourceValue("IDS_Navigation_Foreign2").ToString());
                EMUI_TextBlock.SetText(ui_textmain, content2);
                ui_agreeBtn.SetResourceReference(ContentControl.ContentProperty, "IDS_Container_Agree");
                ui_cancelBtn.SetResourceReference(ContentControl.ContentProperty, "IDS_Navigation_Disagree");
                this.ui_image.Visibility = Visibility.Collapsed;


                // Moves pageIndex to 2, so the next Agree falls through to the final consent path.
                ++this.pageIndex;
                return;
            }
                PrivacyTools.SetCurUserIsAgrre(ProtocolStatus.Agree);
            if (null != buttonClick) { buttonClick(this, ProtocolStatus.Agree); }

            // 设置数据上报开关
            GlobalTools.g_config.m_dataReportOpened = ui_checkbox.IsChecked == true;
            // Saves the flag just taken from the checkbox, where an unset (null) IsChecked counts
            // as off. This runs after buttonClick handlers and before Close.
            GlobalTools.SaveConfigData();
            Close();
        }
    }
}
