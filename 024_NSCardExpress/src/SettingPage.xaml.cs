/*
 * Code-behind for the express settings page, where the user adds and removes bound phone numbers.
 * The page is split into main, add-phone, delete-phone and privacy-policy tabs. It takes its
 * SettingPageViewModel from CreatInstance as DataContext and gives labels localized text through
 * resource references. The phone, code, agreement and section-code inputs all end in checkInput,
 * which decides whether the get-code and add-complete buttons are enabled. The section-code box
 * filters a popup list as the user types. The privacy link loads a per-language embedded HTML file
 * and shows the plain text of its first div. Hiding the page reports how long it was visible.
 */
using Prism.Commands;
using Prism.Events;
using NS_Controls;
using NS_CardTools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Documents;
using Size = System.Windows.Size;

namespace NS_CardExpress
{
    /// <summary>
    /// SettingPage.xaml 的交互逻辑
    /// </summary>
    public partial class SettingPage : Page
    {
        /// <summary>
        /// Languages that have their own policy file. RefreshLanguage compares against this list
        /// after lowercasing and turning '-' into '_', so "zh-CN" matches "zh_cn".
        /// </summary>
        private List<string> LanList = new List<string>(new string[] {
            "zh_cn",
            "bo_cn",
            "hk_cn",
            "tw_cn",
            "ug_cn"});

        private SettingPageViewModel _viewModel;

        public SettingPage()
        {
            InitializeComponent();
            
            // The DataContext must be set before any handler runs, because several handlers cast
            // it to SettingPageViewModel.
            _viewModel = SettingPageViewModel.CreatInstance();

            this.DataContext = _viewModel;

            // Runs before the handlers are wired. Through RefreshLanguage it also fills
            // ui_link.Tag, which Ui_link_Click depends on.
            showDynamicTxt();

            ui_lineEditPhoneNumber.ui_lineEidt.TextChanged += phoneChanged;
            ui_lineEditValidationCode.ui_lineEidt.TextChanged += validationCodeChanged;
            ui_lineEditValidationCode.m_settingPage = this;

            // 先设定好默认区号
            ui_sectionCodeList.ui_textBox.Text = "CN+86";

            // The default "CN+86" is written before this subscription, so onSectionListTextChanged
            // does not fire for it. m_sectionCode starts with the same value.
            ui_sectionCodeList.ui_textBox.TextChanged += onSectionListTextChanged;
            ui_sectionCodeList.ui_textBox.GotFocus += onSectionCodeTextGotFocus;
            ui_sectionCodeList.ui_textBox.LostFocus += onSectionCodeTextLostFocus;
        }

        /// <summary>
        /// Focusing the box unhides every entry, undoing any filtering left over from earlier
        /// typing.
        /// </summary>
        void onSectionCodeTextGotFocus(object sender, RoutedEventArgs e)
        {
            // 获得焦点后，显示下拉列表
            ui_sectionCodeList.ui_pp.IsOpen = true;

            // 显示所有选项
            for (int i = 0; i < ui_sectionCodeList.ui_list.Items.Count; i++)
            {
                if (ui_sectionCodeList.ui_list.Items[i] is UIElement item)
                {
                    item.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// These indexes must match the order of the tabs in ui_tabWidget.
        /// </summary>
        private const int m_tabIdx_main = 0;
        private const int m_tabIdx_addPhone = 1;
        private const int m_tabIdx_deletePhone = 2;
        private const int m_tabIdx_privacyPolicy = 3;


        ///////////////// - 一些简单的检查输入是否合规 - ///////////////////////////
        /// 
        /// 当「不需要」进行网络发送验证码请求会调用
        private void validationCodeChanged(object sender, TextChangedEventArgs e)
        {
            // This handler and the three below simply rerun checkInput, so that the button states
            // follow every edit.
            checkInput();
        }

        /// 当「不需要」进行网络发送验证码请求会调用
        private void phoneChanged(object sender, TextChangedEventArgs e)
        {
            checkInput();
        }

        /// 当「不需要」进行网络发送验证码请求会调用
        private void agreeProtocolChecked(object sender, RoutedEventArgs e)
        {
            checkInput();
        }

        /// 当「不需要」进行网络发送验证码请求会调用
        private void agreeProtocolUnchecked(object sender, RoutedEventArgs e)
        {
            checkInput();
        }

        /// 当「不需要」进行网络发送验证码请求会调用
        private void onSectionListTextChanged(object sender, TextChangedEventArgs e)
        {
            // The trimmed text is stored in m_sectionCode even when it matches no list entry.
            string input = ui_sectionCodeList.ui_textBox.Text.Trim();
            m_sectionCode = input;

            // 输入内容为空，展现全部
            if (input == "")
            {
                for (int i = 0; i < ui_sectionCodeList.ui_list.Items.Count; i++)
                {
                    if (ui_sectionCodeList.ui_list.Items[i] is UIElement item)
                    {
                        item.Visibility = Visibility.Visible;
                    }
                }

                ui_sectionCodeList.ui_pp.IsOpen = true;

                checkInput();
                return;
            }

            // 输入内容非空
            int matchCount = 0;
            ListViewItem firstMatchedItem = null;

            for (int i = 0; i < ui_sectionCodeList.ui_list.Items.Count; i++)
            {
                if (ui_sectionCodeList.ui_list.Items[i] is ListViewItem item)
                {
                    // Matching is by plain substring, so typing "86" keeps every entry whose text
                    // contains "86" visible. Entries that are not ListViewItem keep their current
                    // visibility.
                    if (item.Content.ToString().Contains(input))
                    {
                        if (firstMatchedItem == null)
                        {
                            firstMatchedItem = item;
                        }
                        item.Visibility = Visibility.Visible;
                        matchCount++;
                    }
                    else
                    {
                        item.Visibility = Visibility.Collapsed;
                    }
                }
            }

            // The popup closes when nothing matches and stays open otherwise.
            if (matchCount <= 0)
            {
                ui_sectionCodeList.ui_pp.IsOpen = false;
            }
            else
            {
                ui_sectionCodeList.ui_pp.IsOpen = true;
            }

            checkInput();
        }

        /// ------------- 一些简单的检查输入是否合规 - end ----------------


        // 区号列表失去焦点
        void onSectionCodeTextLostFocus(object sender, RoutedEventArgs e)
        {
            (this.DataContext as SettingPageViewModel).SectionCodeTextLostFocus();
        }
              

        void onDeleteTabMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// When the user is not logged in, only the login grid is shown. No confirmation dialog
        /// appears, no report is sent, and the event is not marked handled.
        /// </summary>
        void onUnbindClicked(object sender, RoutedEventArgs e)
        {
            if (GlobalTools.IsLogin() == false)
            {
                ui_loginGrid.Visibility = Visibility.Visible;
                return;
            }

            e.Handled = true;
            ui_confirmDeleteDialog.Visibility = Visibility.Visible;

            // The report is sent only after the confirmation dialog has been shown.
            IPC_Base.report(
                "A019",
                "19",
                "",
                "",
                "",
                "",
                "",
                "",
                "unbind phone clicked",
                "");
        }

        // 点击取消
        void onDeleteCancelClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            ui_confirmDeleteDialog.Visibility = Visibility.Collapsed;
        }

        void onTabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;

            // Entering the delete tab hides any leftover confirmation dialog. Entering the add tab
            // refreshes the no-network tip, and entering the policy tab scrolls back to the top.
            if (ui_tabWidget.SelectedIndex == m_tabIdx_deletePhone)
            {
                ui_confirmDeleteDialog.Visibility = Visibility.Collapsed;
            }
            else if(ui_tabWidget.SelectedIndex == m_tabIdx_addPhone)
            {
                if (ExpressData.NetAvailable() == false)
                {
                    ui_noNetTip.Visibility = Visibility.Visible;
                }
                else
                {
                    ui_noNetTip.Visibility = Visibility.Collapsed;
                }
            }
            else if (ui_tabWidget.SelectedIndex == m_tabIdx_privacyPolicy)
            {
                txtPolicy.ScrollToHome();
            }
        }

        /// <summary>
        /// Starts at construction, so if the page is hidden before it is ever shown, the duration
        /// is measured from when the page was created.
        /// </summary>
        DateTime m_thisVisibleStart = DateTime.UtcNow;
        private string m_sectionCode = "CN+86";

        // settingPage 变 visible
        void onThisVisibleChanged(Object sender, DependencyPropertyChangedEventArgs e)
        {
            Boolean newValue = (Boolean)e.NewValue;

            if (newValue == true)
            {
                m_thisVisibleStart = System.DateTime.UtcNow;
            }
            else
            {
                // Milliseconds are truncated to a whole number. A page visible for 2.5 s reports
                // "2500".
                long thisduration = (long)(DateTime.UtcNow - m_thisVisibleStart).TotalMilliseconds;
                IPC_Base.reportExpressDuration(
                    "E100",
                    "19",
                    thisduration.ToString(),
                    "",
                    "setPageDuration");
            }
        }

        public void RefreshLanguage()
        {
            string AgreePrivacyPolicy = GlobalTools.GetResourceValue("IDS_Express_IveReadAndAgree").ToString().Trim();
            // Removes the {0} placeholder from the localized sentence before it is shown in
            // ui_agree.
            AgreePrivacyPolicy = AgreePrivacyPolicy.Replace("{0}", "");
            ui_agree.Text = AgreePrivacyPolicy;

            // "zh-CN" becomes "zh_cn", which is in the list. "de-DE" becomes "de_de", which is
            // not, so it falls back to "en_us".
            string language = GlobalTools.getSystemLanguage().ToLower().Replace("-", "_");
            if (!LanList.Contains(language))
            {
                language = "en_us";
            }
            string baseFilePath = $"pack://application:,,,/DllCardExpress;component/Resources/ExpressPrivacyPolicy/{language}/express_privacy_policy.html";

            // Ui_link_Click reads this pack URI back when the link is clicked.
            ui_link.Tag = baseFilePath;
        }

        // 主动刷新界面的文字语言
        void showDynamicTxt()
        {
            // A resource reference follows the key, so these labels update when the dictionary
            // changes. The ui_agree text and the policy path are plain values and update only when
            // RefreshLanguage runs again.
            ui_phoneNumber.SetResourceReference(TextBlock.TextProperty, "IDS_Express_PhoneNumber");
            ui_addPhoneNumberButton.SetResourceReference(EMUI_Button.ContentProperty, "IDS_Express_AddPhoneNumber");
            ui_expressDataSource.SetResourceReference(TextBlock.TextProperty, "IDS_Express_ExpressDataSource");
            ui_addPhoneLabel.SetResourceReference(TextBlock.TextProperty, "IDS_Express_AddPhoneNumber");
            ui_addPhoneTip.SetResourceReference(TextBlock.TextProperty, "IDS_Express_AddPhoneTip");

            RefreshLanguage();

            ui_delPhoneLabel.SetResourceReference(TextBlock.TextProperty, "IDS_Express_DeletePhone");
            ui_phoneUsageTip.SetResourceReference(TextBlock.TextProperty, "IDS_Express_PhoneUsage");
            ui_addPhoneOverButton.SetResourceReference(EMUI_Button.ContentProperty, "IDS_Express_AddPhoneOver");
            ui_unbindBtn.SetResourceReference(EMUI_Button.ContentProperty, "IDS_Express_Unbind");
            ui_confirmDelete.SetResourceReference(EMUI_Button.ContentProperty, "IDS_Express_Confirm");
            ui_cancelDelete.SetResourceReference(EMUI_Button.ContentProperty, "IDS_Express_Cancel");
            ui_deletePhoneTip.SetResourceReference(TextBlock.TextProperty, "IDS_Express_DeletePhoneTip");
            ui_settingLabel.SetResourceReference(TextBlock.TextProperty, "IDS_Express_Setting");

        }

        public void dispose()
        {
            (this.DataContext as SettingPageViewModel).Dispose();
        }

        // 检查界面输入是否正确，调整相应控件的可用情况
        public void checkInput()
        {
            bool phoneIsBond = false;
            string inputPhone = ui_lineEditPhoneNumber.ui_lineEidt.Text;
            // The raw text is checked against the view model's bound numbers, with no trimming and
            // no section code.
            phoneIsBond = (this.DataContext as SettingPageViewModel).CheckIsExist(inputPhone);

            // 调整绑定的提示
            if (phoneIsBond)
            {
                // The tip text doubles as state: the add-complete condition below compares it with
                // the AlreadyBound string.
                ui_addPhoneTip.SetResourceReference(TextBlock.TextProperty, "IDS_Express_AlreadyBound");
                ui_addPhoneTip.Foreground = Brushes.Red;

                // 禁用验证码
                ui_lineEditValidationCode.setGetCodeEnable(false);
            }
            else
            {
                ui_addPhoneTip.SetResourceReference(TextBlock.TextProperty, "IDS_Express_AddPhoneTip");
                ui_addPhoneTip.Foreground = Brushes.Black;
                // 放行「发送验证码按钮」的可用状态，交于后续函数判定。
            }

            // 「添加完成」按钮是否可用
            if (inputPhone.Length >= 7
                && ui_sectionCodeList.ui_textBox.Text.Length > 0
                && ui_lineEditValidationCode.text().Length > 0
                && ui_addPhoneTip.Text != GlobalTools.GetResourceValue("IDS_Express_AlreadyBound").ToString()
                && ui_agreeCheck.IsChecked == true)
            {
                ui_addPhoneOverButton.IsEnabled = true;
            }
            else
            {
                ui_addPhoneOverButton.IsEnabled = false;
            }

            // 「发送验证码按钮」是否可用
            if (inputPhone.Length >= 7
                && ui_sectionCodeList.ui_textBox.Text.Length > 0
                && !ui_lineEditValidationCode.timerIsRunning()
                && phoneIsBond == false)
            {
                ui_lineEditValidationCode.setGetCodeEnable(true);
            }
            else
            {
                ui_lineEditValidationCode.setGetCodeEnable(false);
            }
        }

        private void BtnBackToAddPhonePage(object sender, RoutedEventArgs e)
        {
            // The text is cleared so that the policy is reloaded from the resource the next time
            // the link is clicked.
            txtPolicy.Text = "";
            txtPolicy.ScrollToHome();
            ui_tabWidget.SelectedIndex = m_tabIdx_addPhone;
        }

        private void Ui_link_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                
                ExpressData.sm_log.Info("Show Express PrivacyPolicy");
                // Any failure, such as a missing resource or a null Tag, is caught and logged, and
                // the page stays on its current tab.
                Uri uri = new Uri(ui_link.Tag.ToString());
                System.Windows.Resources.StreamResourceInfo info = Application.GetResourceStream(uri);
                StreamReader sr = new StreamReader(info.Stream);
                // Keeps only the text between the first "<div>" and the next "</div>" and turns
                // each "<br />" into a space, so "<div>A<br />B</div>" gives "A B".
                string source = FilterHtml(GetMidStr(sr.ReadToEnd(), "<div>", "</div>"));
                txtPolicy.Text = source.Trim();
                ui_tabWidget.SelectedIndex = m_tabIdx_privacyPolicy;
            }
            catch
            {
                ExpressData.sm_log.Info("Show Express PrivacyPolicy Failed");
            }
        }

        //过滤<br />
        public static string FilterHtml(string input)
        {
            // Null or empty input is returned unchanged.
            if (input == null || input == "") return input;
            input = input.Replace("<br />", " ");
            return input;
        }

        //获取正则表达式字符串
        public static string GetMidStr(string sourse, string startstr, string endstr)
        {
            // The lookbehind and lookahead leave both markers out of the result, and the lazy
            // quantifier stops at the first end marker. Singleline lets the match cross line
            // breaks, and when nothing matches the result is the empty string. Both markers are
            // inserted into the pattern as regex text.
            System.Text.RegularExpressions.Regex rg = new System.Text.RegularExpressions.Regex("(?<=(" + startstr + "))[.\\s\\S]*?(?=(" + endstr + "))",
              System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.Singleline);
            return rg.Match(sourse).Value;
        }
    }
}
