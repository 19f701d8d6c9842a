/*
 * Code-behind for a WPF page where the user types a tracking number to search packages and browses
 * two lists of package items, one for signed packages and one for unsigned ones. Searching and
 * detail display are passed to the view model; this class filters the search box input and sends
 * telemetry through IPC_Base. The telemetry reports each list item when it enters a band on screen
 * between ui_refTop and ui_refBot. It also reports how long each panel stayed visible.
 * unSignIDList and signIDList remember which tracking numbers were last reported as in the band,
 * so a scroll re-reports only newcomers. The mouse-wheel flags make sure only wheel-driven scrolls
 * trigger that check.
 */
using NS_CardTools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace NS_CardExpress
{
    /// <summary>
    /// Interaction logic for ExpressInquiry.xaml
    /// </summary>
    public partial class ExpressInquiry : Page
    {
        /// <summary>
        /// Tracking numbers of unsigned items last reported as visible. The visibility handler
        /// clears this list, and each wheel scroll replaces it, so it always holds the set from the
        /// most recent report.
        /// </summary>
        private List<string> unSignIDList = new List<string>();
        /// <summary>
        /// Same role as unSignIDList, for the signed panel.
        /// </summary>
        private List<string> signIDList = new List<string>();

        public ExpressInquiryViewModel _viewModel;
        public bool m_showListOutofTrackDetail = false;
        private const bool m_notInTest = true;

        /// <summary>
        /// One-shot guard for tryReportFirstFlash, so the initial report is sent at most once per
        /// page instance.
        /// </summary>
        private bool m_firstShownReported = false;
        private bool m_searchBoxMouseDown = false;//区分输入搜索框的是点击弹键盘输入，还是软键盘直接输入

        /// <summary>
        /// Set by a mouse-wheel preview and consumed by the next ScrollChanged, so only wheel
        /// scrolling (not layout or content changes) triggers a visibility report.
        /// </summary>
        private bool m_signMouseWheel = false;
        private bool m_unsignMouseWheel = false;
        /// <summary>
        /// Start time of the current visible period for each panel, used to compute the durations
        /// sent when the panel hides.
        /// </summary>
        private DateTime m_unsignVisibleStart = DateTime.UtcNow;
        private DateTime m_signVisibleStart = DateTime.UtcNow;
        private DateTime m_searchResVisibleStart = DateTime.UtcNow;

        public ExpressInquiry()
        {
            InitializeComponent();
            // The view model receives this page so it can call back into it, and it also becomes
            // the binding source.
            _viewModel = new ExpressInquiryViewModel(this);
            DataContext = _viewModel;

            // Enter in the search box is handled on key-up, separately from the per-keystroke
            // text-changed search.
            Keyboard.AddPreviewKeyUpHandler(ui_searchBox, KeyBoardEvent);

            showDynamicTxt();
        }

        public void KeyBoardEvent(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // A search submitted with Enter is dropped silently when no user is logged in.
                if (!GlobalTools.IsLogin()) return;

                string str = ui_searchBox.Text.Trim();
                _viewModel.SearchBoxPreviewKeyUp(str);
            }           
        }

        private void onSearchBoxPrevTextInput(object sender, TextCompositionEventArgs e)
        {       
            // Any typed text containing a non-alphanumeric character is rejected, so only A–Z, a–z
            // and 0–9 reach the box.
            Regex regex = new Regex(@"[^A-Za-z0-9]+");
            e.Handled = regex.IsMatch(e.Text);            
        }

        public void onPackageItemClick(object sender, EventArgs e)
        {
            // Only clicks raised by a PackageItem open details; any other sender is ignored.
            PackageItem item = sender as PackageItem;
            if (item == null)
            {
                return;
            }

            _viewModel.ShowPackageDetail(item._viewModel.m_packageInfo);
        }

        private void onSearchBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            string str = ui_searchBox.Text.Trim();
            // The trimmed text goes to the view model on every change, including when the box is
            // cleared.
            _viewModel.SearchBoxTextChanged(str);
        }

        private void onSearchBoxPrevKeydown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                // Spaces are blocked at the key level, in addition to the character filter in
                // onSearchBoxPrevTextInput.
                e.Handled = true;
            }         
        }               

        private void onThisVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When the page becomes hidden, any open track detail is cleared, so returning to the
            // page starts without it.
            if (!(bool)e.NewValue)
            {
                (DataContext as ExpressInquiryViewModel).ClearTrackDetail();
            }
        }

        private void onSearchBoxGotFocus(object sender, RoutedEventArgs e)
        {
            //点击上来的弹出键盘输入，不统计直接叫的软键盘
            if (m_searchBoxMouseDown)
			{
                // The flag is reset so that one mouse press produces only one click report.
                m_searchBoxMouseDown = false;
                IPC_Base.report("A001", "16", "04", "", "", "", "", "", "search package box clicked", "");
            }
        }

        private void onUnsignPanelVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The new value is read before deferring, and the report work runs later through the
            // dispatcher queue rather than inside the property-change callback.
            bool visible = (bool)e.NewValue;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (visible)
                {
                    unSignIDList.Clear();

                    //如果第一、第二个都在 ref截取范围内，说明不必滑动，直接先上报下
                    bool firstThreeReported = false;
                    // If the first two items share the same screen Y, the whole first group is
                    // treated as visible without scrolling and the first four are reported. For
                    // example, Y values of 200 and 200 take that branch; 200 and 380 fall through
                    // to the band check.
                    if (unsignPanel.Children.Count >= 2)
                    {
                        PackageItem first = unsignPanel.Children[0] as PackageItem;
                        PackageItem second = unsignPanel.Children[1] as PackageItem;
                        if (null != first && null != second)
                        {
                            int firstY = (int)first.PointToScreen(new Point(0, 0)).Y;
                            int secondY = (int)second.PointToScreen(new Point(0, 0)).Y;
                            if (firstY == secondY)
                            {
                                firstThreeReported = true;
                            }
                        }
                    }

                    if (firstThreeReported)
                    {
                        reportFirst4UnsignFlash();
                    }
                    else
                    {
                        double yTop = ui_refTop.PointToScreen(new Point(0, 0)).Y;
                        double yBot = ui_refBot.PointToScreen(new Point(0, 0)).Y;

                        // Each item whose ref point lies inside the band is recorded and reported.
                        // Its slot is its child index plus one, two digits wide, so child 0 gives
                        // "04_01" and child 11 gives "04_12". Items without package info are
                        // skipped but still use up their index.
                        for (int i = 0; i < unsignPanel.Children.Count; i++)
                        {
                            PackageItem item = unsignPanel.Children[i] as PackageItem;
                            if (null != item && null != item.unSignPackageInfo && inReportSection(yTop, yBot, item))
                            {
                                string str = item.unSignPackageInfo.trackingNo;
                                unSignIDList.Add(str);
                                // The report carries the fixed text "express" rather than the
                                // tracking number; the number is kept only in the list for
                                // de-duplication.
                                str = "express";
                                IPC_Base.report("E001", "16", "04", "04_" + (i + 1).ToString("D2"), str, "", "", "", "unsign package flash", "");
                            }
                        }
                    }
                    m_unsignVisibleStart = DateTime.UtcNow;
                }
				else
				{
                    long duration = (long)(DateTime.UtcNow - m_unsignVisibleStart).TotalMilliseconds;
                    // Visible periods shorter than 600 ms are not reported. For example, 450 ms
                    // sends nothing, while 1200 ms sends "1200".
                    if (duration < 600)
                    {
                        return;
                    }

                    IPC_Base.reportExpressDuration("E100", "16", duration.ToString(), "unsigned", "");
                }

            }));
        }

        private void onSignPanelVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Mirrors the unsigned handler for the signed panel, except that e.NewValue is read
            // inside the deferred action rather than captured first.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if ((bool)e.NewValue)
                {
                    signIDList.Clear();

                    //如果第一、第二个都在 ref截取范围内，说明不必滑动
                    bool firstThreeReported = false;
                    if (signPanel.Children.Count >= 2)
                    {
                        PackageItem first = signPanel.Children[0] as PackageItem;
                        PackageItem second = signPanel.Children[1] as PackageItem;
                        if (null != first && null != second)
                        {
                            int firstY = (int)first.PointToScreen(new Point(0, 0)).Y;
                            int secondY = (int)second.PointToScreen(new Point(0, 0)).Y;
                            if (firstY == secondY)
                            {
                                firstThreeReported = true;
                            }
                        }
                    }

                    if (firstThreeReported)
                    {
                        reportFirst4SingedFlash();
                    }
                    else
                    {
                        double yTop = ui_refTop.PointToScreen(new Point(0, 0)).Y;
                        double yBot = ui_refBot.PointToScreen(new Point(0, 0)).Y;

                        for (int i = 0; i < signPanel.Children.Count; i++)
                        {
                            PackageItem item = signPanel.Children[i] as PackageItem;
                            // Signed items are also read through unSignPackageInfo and skipped
                            // when it is null.
                            if (null != item && null != item.unSignPackageInfo && inReportSection(yTop, yBot, item))
                            {
                                string str = item.unSignPackageInfo.trackingNo;
                                signIDList.Add(str);
                                str = "express";
                                IPC_Base.report("E001", "16", "04", "04_" + (i + 1).ToString("D2"), str, "", "", "", "signed package flash", "");
                            }
                        }
                    }
                    m_signVisibleStart = DateTime.UtcNow;
                }
				else
				{
                    long duration = (long)(DateTime.UtcNow - m_signVisibleStart).TotalMilliseconds;
                    if (duration < 600)
                    {
                        return;
                    }
                    IPC_Base.reportExpressDuration("E100", "16", duration.ToString(), "signed", "");
                }

            }));
        }

        private void onSearchResPanelVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
			{
                m_searchResVisibleStart = DateTime.UtcNow;
            }
			else
			{
                // Unlike the list panels, search-result durations have no minimum and are always
                // reported when the panel hides.
                long duration = (long)(DateTime.UtcNow - m_searchResVisibleStart).TotalMilliseconds;
                IPC_Base.reportExpressDuration("E100", "17", duration.ToString(), "", "searchResDuration");
            }
        }

        private void onSearchBoxPrevMouseLeftDown(object sender, MouseButtonEventArgs e)
        {
            m_searchBoxMouseDown = true;
        }

        private void onSignScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Scroll changes that were not preceded by a mouse wheel are ignored, and the flag is
            // cleared so each wheel event yields at most one report.
            if (!m_signMouseWheel)
            {
                return;
            }

            m_signMouseWheel = false;

            reportSignedFlash();
        }

        private void onSignPrevMouseWheel(object sender, MouseWheelEventArgs e)
        {
            m_signMouseWheel = true;
        }

        private void onUnsignScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (!m_unsignMouseWheel)
            {
                return;
            }

            m_unsignMouseWheel = false;

            reportUnsignFlash();
        }

        private void onUnsignPrevMouseWheel(object sender, MouseWheelEventArgs e)
        {
            m_unsignMouseWheel = true;
        }

        public void showToast(string str)
        {
            ui_toast.Content = str;
            ui_toast.Show();
        }

        private void showDynamicTxt()
        {
            // SetResourceReference keeps these four texts linked to their resources, so they
            // follow language changes on their own. The labels set in RefreshLanguage are copied
            // values and must be refreshed by calling it again.
            ui_unSignTabBtn.SetResourceReference(ContentProperty, "IDS_Express_TabUnsign");
            ui_SignedTabBtn.SetResourceReference(ContentProperty, "IDS_Express_TabSign");
            ui_isSearchingLabel.SetResourceReference(TextBlock.TextProperty, "IDS_Express_Searching");
            ui_noResultLabel.SetResourceReference(TextBlock.TextProperty, "IDS_Express_NoResultTip");

            RefreshLanguage();
        }

        public void RefreshLanguage()
        {
            string tmp;

            //包裹状态
            tmp = GlobalTools.GetResourceValue("IDS_Express_PackageState") as string;
            // The "{0}" placeholder is removed here, while the recent-packages text below fills it
            // with 30. Both tip labels get the same resulting string.
            tmp = tmp.Replace("{0}", "").Trim();
            ui_packageStateLabel.Text = tmp;

            //本地数据
            tmp = GlobalTools.GetResourceValue("IDS_Express_PackageInfoComeFrom") as string;
            tmp = tmp.Replace("{0}", "").Trim();
            ui_packageInfoComeFrom.Text = tmp;

            //近30天无包裹件
            tmp = GlobalTools.GetResourceValue("IDS_Express_NoPackageRecently") as string;
            tmp = tmp.Replace("{0}", "30").Trim();
            ui_recent30daysTip.Text = tmp;
            ui_recent30dayTip2.Text = tmp;

            //已签收中的
            for (int i = 0; i < signPanel.Children.Count; i++)
            {
                PackageItem item = signPanel.Children[i] as PackageItem;

                if (null != item)
                {
                    item.RefreshLanguage();
                }
            }

            //未签收中的
            for (int i = 0; i < unsignPanel.Children.Count; i++)
            {
                PackageItem item = unsignPanel.Children[i] as PackageItem;

                if (null != item)
                {
                    item.RefreshLanguage();
                }
            }
        }

        public void showCheckPage()
        {
            // The view model is switched back to the query tab and its back action runs before the
            // search box is focused.
            _viewModel.ReturnToQueryTab();
            _viewModel.BackButton();
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ui_searchBox.Focus();

            }));//一定要用dispatcher，否则会出现父页面没加载完全就先跳转这个页面，导致黑边问题
        }

        private bool inReportSection(double yTop, double yBot, PackageItem item)
        {
            if (null == item)
            {
                return false;
            }

            // The item's ui_ref point is compared in screen coordinates with strict bounds. With
            // yTop 100 and yBot 700, y = 100 is outside and y = 350 is inside.
            double y = item.ui_ref.PointToScreen(new Point(0, 0)).Y;

            if (y > yTop && y < yBot)
            {
                return true;
            }

            return false;
        }

        public void tryReportFirstFlash()
        {
            if (m_firstShownReported)
            {
                return;
            }

            // The unsigned list takes priority, and the signed list is reported only when no
            // unsigned items exist. If both are empty, the flag stays false so a later call can
            // still report.
            if (unsignPanel.Children.Count > 0)
            {
                m_firstShownReported = true;
                reportFirst4UnsignFlash();
            }
            else if(signPanel.Children.Count > 0)
            {
                m_firstShownReported = true;
                reportFirst4SingedFlash();
            }
        }

        private void reportFirst4SingedFlash()
        {
            // Covers at most the first four children (indices 0–3, slots "04_01" to "04_04")
            // without checking the band. Tracking numbers are appended without clearing, so
            // clearing is left to the caller.
            for (int i = 0; i < signPanel.Children.Count; i++)
            {
                if (i >= 4)
                {
                    break;
                }

                PackageItem item = signPanel.Children[i] as PackageItem;
                if (null != item && null != item.unSignPackageInfo)
                {
                    string str = item.unSignPackageInfo.trackingNo;
                    signIDList.Add(str);
                    str = "express";
                    IPC_Base.report("E001", "16", "04", "04_" + (i + 1).ToString("D2"), str, "", "", "", "signed package flash", "");
                }
            }
        }

        private void reportFirst4UnsignFlash()
        {
            for (int i = 0; i < unsignPanel.Children.Count; i++)
            {
                if (i >= 4)
                {
                    break;
                }

                PackageItem item = unsignPanel.Children[i] as PackageItem;
                if (null != item && null != item.unSignPackageInfo)
                {
                    string str = item.unSignPackageInfo.trackingNo;
                    unSignIDList.Add(str);
                    str = "express";
                    IPC_Base.report("E001", "16", "04", "04_" + (i + 1).ToString("D2"), str, "", "", "", "unsign package flash", "");
                }
            }
        }

        private void reportUnsignFlash()
        {
            double yTop = ui_refTop.PointToScreen(new Point(0, 0)).Y;
            double yBot = ui_refBot.PointToScreen(new Point(0, 0)).Y;

            List<string> currentList = new List<string>();

            int foundAtFirst = -1;
            // foundAtFirst records the index of the first child inside the band and stays -1 if
            // none is inside, in which case currentList is empty and nothing is reported.
            for (int i = 0; i < unsignPanel.Children.Count; i++)
            {
                PackageItem item = unsignPanel.Children[i] as PackageItem;
                if (null != item && null != item.unSignPackageInfo && inReportSection(yTop, yBot, item))
                {
                    if (-1 == foundAtFirst)
                    {
                        foundAtFirst = i;
                    }

                    currentList.Add(item.unSignPackageInfo.trackingNo);
                }
            }


            // Only tracking numbers not in the previous list are reported. The slot is
            // foundAtFirst + i + 1, which equals the child index plus one when the in-band
            // children are contiguous. For example, with children 3–6 in the band and 2–5 reported
            // before, only child 6 is sent, as "04_07" (3 + 3 + 1).
            for (int i = 0; i < currentList.Count; i++)
            {
                if (!unSignIDList.Contains(currentList[i]))
                {
                    string str = currentList[i];
                    str = "express";
                    IPC_Base.report("E001", "16", "04", "04_" + (i + 1 + foundAtFirst).ToString("D2"), str, "", "", "", "unsign package flash", "");
                }
            }

            // Replacing the list means an item that scrolls out and later back into the band is
            // reported again.
            unSignIDList = currentList;
        }

        private void reportSignedFlash()
        {
            // Same algorithm as reportUnsignFlash, applied to the signed panel and signIDList.
            double yTop = ui_refTop.PointToScreen(new Point(0, 0)).Y;
            double yBot = ui_refBot.PointToScreen(new Point(0, 0)).Y;

            List<string> currentList = new List<string>();

            int foundAtFirst = -1;
            for (int i = 0; i < signPanel.Children.Count; i++)
            {
                PackageItem item = signPanel.Children[i] as PackageItem;
                if (null != item && null != item.unSignPackageInfo && inReportSection(yTop, yBot, item))
                {
                    if (-1 == foundAtFirst)
                    {
                        foundAtFirst = i;
                    }

                    currentList.Add(item.unSignPackageInfo.trackingNo);
                }
            }


            for (int i = 0; i < currentList.Count; i++)
            {
                if (!signIDList.Contains(currentList[i]))
                {
                    string str = currentList[i];
                    str = "express";
                    IPC_Base.report("E001", "16", "04", "04_" + (i + 1 + foundAtFirst).ToString("D2"), str, "", "", "", "signed package flash", "");
                }
            }

            signIDList = currentList;
        }
    }
}
