/*
 * Shows one news flow (m_flowId) as a list bound to that flow's shared collection in
 * NewsItemslist, inside an enclosing ScrollViewer that is found when the page loads. Wheel, stylus
 * and scroll-change handlers on that outer viewer ask NewsItemslist to append items when the view
 * reaches the bottom. Before a user-driven append they call remarkItemHeight to save the offset
 * and row heights, which OnMoveScrollBar later uses to set the scroll position. The same scroll
 * events move a floating button panel relative to the window's bottom toolbar and re-run
 * DataReportFlash, which reports which rows are on screen. SelectVisualFirst and SelectVisualLast
 * move the shared selection to rows in view.
 */
using log4net;
using NS_CardTools;
using NS_Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NS_CardNews
{
    /// <summary>
    /// NewsTablePage.xaml 的交互逻辑
    /// </summary>
    public partial class NewsTablePage : NewsListPageBase
    {
        public bool AutoQure { get; set; } = false;

        /// <summary>
        /// The enclosing ScrollViewer that actually scrolls this page. It stays null until Loaded
        /// finds it and is null again after Dispose, so every method that scrolls checks it first.
        /// </summary>
        private ScrollViewer m_OutScrollViewer = null;

        /* ButtonPanel 是位于 Scroll内部，但是置于View右侧随着滚动而变化的 View，所以需要随着Scroll内部View变化进行及时调整*/
        private double dButtonPanelOffset = 0;
        /// <summary>
        /// Distance kept between the button panel and the viewport bottom. SetUI sets it to 153 for
        /// the big layout and 163 for the small one.
        /// </summary>
        private double dButtonPanelToBottom = 163;

        /// <summary>
        /// Height of each realized row, taken by remarkItemHeight before an append. OnMoveScrollBar
        /// sums and clears it, and a failed query clears it.
        /// </summary>
        private List<double> itemsHeight = new List<double>();
        
        /// <summary>
        /// Set after the one automatic append made when the content does not fill the viewport. It
        /// stops ScrollChanged from repeating that append until the content becomes scrollable
        /// again.
        /// </summary>
        private bool isAutoQured = false;

        /// <summary>
        /// Vertical offset saved before an append. OnMoveScrollBar uses the smaller of this value
        /// and the current offset.
        /// </summary>
        private double remarkScrollOffset = 0;
        /// <summary>
        /// Hooks up the load, visibility and list events and binds the list to this flow's items.
        /// The query-start handler ignores other flows and uses Dispatcher.Invoke so the loading
        /// indicators change on the UI thread.
        /// </summary>
        public NewsTablePage(String flowId)
        {
            m_flowId = flowId;
            InitializeComponent();
            // NaN is WPF's Auto size, so rows can differ in height; this is why remarkItemHeight
            // measures each container separately.
            EMUI_ListView.SetItemHeight(ui_list, Double.NaN);
            this.Loaded += NewsTablePage_Loaded;
            NewsItemslist.GetInstance().QureCardListStart += (sender, e) =>
            {
                if (e.FlowId == m_flowId)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        ui_text.Visibility = Visibility.Visible;
                        ui_loading.Visibility = Visibility.Visible;
                        ui_refreshPic.Visibility = Visibility.Collapsed;
                    });
                }
            };
            ui_list.Loaded += Ui_list_Loaded;
            this.IsVisibleChanged += NewsTablePage_IsVisibleChanged;
            ui_list.ItemsSource = NewsItemslist.GetInstance().getNewsTabData(m_flowId).newsItemsDatas;
            
            ui_ppp.showTostHandler += new EventHandler<string>(OnPopupShowTost);
        }

        /// <summary>
        /// DataReportFlash returns at once while the page is hidden, so exposure is reported again
        /// when the page becomes visible.
        /// </summary>
        private void NewsTablePage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                DataReportFlash();
            }
        }

        /// <summary>
        /// Deferred to Loaded priority so the containers are generated and laid out before
        /// ScrollToSelectItem calls TranslatePoint on them.
        /// </summary>
        private void Ui_list_Loaded(object sender, RoutedEventArgs e)
        {
            ui_list.Dispatcher.BeginInvoke(new Action(() =>
            {
                ScrollToSelectItem();
            }), System.Windows.Threading.DispatcherPriority.Loaded, null);
        }

        private void NewsTablePage_Loaded(object sender, RoutedEventArgs e)
        {
            // Paging, button-panel placement and visibility reporting all depend on this viewer.
            // If it is not found, those features stay inactive.
            m_OutScrollViewer = this.FindVisualParent<ScrollViewer>(true) as ScrollViewer;
            if (m_OutScrollViewer != null)
            {
                m_OutScrollViewer.IsManipulationEnabled = true;
                m_OutScrollViewer.ScrollChanged += M_OutScrollViewer_ScrollChanged;
                m_OutScrollViewer.PreviewMouseWheel += M_OutScrollViewer_PreviewMouseWheel;
                m_OutScrollViewer.PreviewStylusMove += M_OutScrollViewer_PreviewStylusMove;
                AdjustButtonPanel(m_OutScrollViewer);
            }
            var bottomToolsPanel = getPcManagerToolBar();
            if (bottomToolsPanel != null)
            {
                // Watches the toolbar's Margin property so the panel offset is recomputed whenever
                // the margin changes, not only at load.
                var prop = DependencyPropertyDescriptor.FromProperty(StackPanel.MarginProperty, typeof(StackPanel));
                prop.AddValueChanged(bottomToolsPanel, (s, er) =>
                {
                    dButtonPanelOffset = bottomToolsPanel.ActualHeight + bottomToolsPanel.Margin.Bottom;
                    if (ui_ButtonPanel.IsVisible)
                    {
                        AdjustButtonPanel(m_OutScrollViewer);
                    }
                });
            }
        }
        /// <summary>
        /// True when the news page or frame that matches the viewer's host is collapsed: the grid's
        /// parent is NewsWindow and the window's page frame is collapsed, or the parent is a Grid
        /// and the card's news frame is collapsed. Scroll, paging and selection handlers return
        /// early in that case.
        /// </summary>
        private bool IsTopic(ScrollViewer m_OutScrollViewer)
        {
            if ((m_OutScrollViewer.Parent as Grid).Parent.GetType() == typeof(NewsWindow) &&
                    CardData.G_Window().ui_newspageFrame.Visibility == Visibility.Collapsed)
            {
                return true;
            }
            else if ((m_OutScrollViewer.Parent as Grid).Parent.GetType() == typeof(Grid) &&
               CardNews.g_cardNews.ui_newsFrame.Visibility == Visibility.Collapsed)
            {
                return true;
            }
            else
                return false;

        }

        /// <summary>
        /// Stylus counterpart of the wheel handler. Here the event is marked handled only when the
        /// local isBusy flag is clear, and the append starts only if the shared store is also idle.
        /// </summary>
        private void M_OutScrollViewer_PreviewStylusMove(object sender, StylusEventArgs e)
        {
            if (m_OutScrollViewer == null)
                return;
            if (IsTopic(m_OutScrollViewer))
                return;
            // Example: with ScrollableHeight 1000, an offset of 975 or more triggers.
            // ScrollableHeight 0 means nothing scrolls, and that case is left to ScrollChanged.
            if (m_OutScrollViewer.VerticalOffset >= m_OutScrollViewer.ScrollableHeight - 25 && m_OutScrollViewer.ScrollableHeight != 0 && isBusy == false)
            {
                e.Handled = true;
                // isBusy is set under IsBusylocker before the query so further gestures are
                // ignored until the append completes.
                if (NewsItemslist.GetInstance().IsBusy(m_flowId) == false)
                {
                    lock (IsBusylocker)
                    {
                        isBusy = true;
                    }
                    remarkItemHeight();
                    NewsItemslist.GetInstance().QureCardList(m_flowId, QureCardListMode.Append, false);
                }
            }
        }

        /// <summary>
        /// Searches the hosting window for the StackPanel named "bottomTools". It returns null if
        /// the page has no window yet, or logs and returns null if no such panel exists.
        /// </summary>
        private StackPanel getPcManagerToolBar()
        {
            //找到新闻界面的所属的window
            var win = System.Windows.Window.GetWindow(this);
            if (win == null)
            {
                return null;
            }
            //在这个win窗体内部搜索名为bottomTools的StackPanel
            var txt = win.FindChild<StackPanel>("bottomTools");
            if (txt == null) CardData.sm_log.Info($"getPcManagerToolBar failed");
            return txt;

        }

        /// <summary>
        /// A non-success result clears itemsHeight before the flow check, whichever flow reported.
        /// OnMoveScrollBar then returns without scrolling.
        /// </summary>
        protected override void OnQureCardListComplated(object sender, QureCardListResultArg e)
        {
            if (e.result != qureNewsResult.Success)
            {
                itemsHeight.Clear();
            }
            if (e.FlowId == m_flowId)
            {
                // Indicator reset is queued at Background priority so it runs after pending layout
                // work.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    ui_loading.Visibility = Visibility.Collapsed;
                    ui_refreshPic.Visibility = Visibility.Visible;
                    ui_text.Visibility = Visibility.Hidden;
                }), System.Windows.Threading.DispatcherPriority.Background, null);

                // After a Refresh, the list top is scrolled into view unless the card reports that
                // it is refreshing.
                if (e.mode == QureCardListMode.Refresh && !CardNews.g_cardNews.IsRefreshing)
                {
                    ScrollThisTotop();
                }
            }
            base.OnQureCardListComplated(sender, e);
        }

        /// <summary>
        /// Reacts only to downward wheel turns (Delta &lt; 0) within 25 px of the bottom. The event
        /// is marked handled even when a load is already running, so the wheel does nothing while
        /// an append is pending.
        /// </summary>
        private void M_OutScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (m_OutScrollViewer == null)
                return;
            if (IsTopic(m_OutScrollViewer))
                return;
            if (m_OutScrollViewer.VerticalOffset >= m_OutScrollViewer.ScrollableHeight - 25 && m_OutScrollViewer.ScrollableHeight != 0 && e.Delta < 0)
            {
                {
                    if (isBusy == false && NewsItemslist.GetInstance().IsBusy(m_flowId) == false)
                    {
                        lock (IsBusylocker)
                        {
                            isBusy = true;
                        }
                        remarkItemHeight();
                        NewsItemslist.GetInstance().QureCardList(m_flowId, QureCardListMode.Append, false);
                    }
                    e.Handled = true;
                }
            }
        }

        public void SetScrollBarToTop()
        {
            if (m_OutScrollViewer != null)
            {
                m_OutScrollViewer.ScrollToTop();
            }
        }

        /// <summary>
        /// TranslatePoint gives the selected row's top relative to the viewport, and adding it to
        /// the offset aligns that row with the viewport top. Example: offset 300 and row at Y = 120
        /// gives 420. Nothing moves if the row's container is not generated.
        /// </summary>
        public void ScrollToSelectItem()
        {
            if (m_OutScrollViewer != null && NewsItemslist.GetInstance().GetCurSelect(m_flowId) != null)
            {
                var lvItem = ui_list.ItemContainerGenerator.ContainerFromItem(NewsItemslist.GetInstance().GetCurSelect(m_flowId)) as ListViewItem;
                if (lvItem != null)
                {
                    var pInWnd = lvItem.TranslatePoint(new Point(0, 0), m_OutScrollViewer);
                    m_OutScrollViewer.ScrollToVerticalOffset(m_OutScrollViewer.VerticalOffset + pInWnd.Y);

                }
            }
        }
       

        /// <summary>
        /// Same alignment as ScrollToSelectItem, applied to the top of the whole list.
        /// </summary>
        public void ScrollThisTotop()
        {
            if (m_OutScrollViewer != null)
            {
                var pInWnd = ui_list.TranslatePoint(new Point(0, 0), m_OutScrollViewer);
                m_OutScrollViewer.ScrollToVerticalOffset(m_OutScrollViewer.VerticalOffset + pInWnd.Y);


            }
        }

        private void M_OutScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Any scroll closes the feedback popup.
            ui_ppp.IsOpen = false;
            if (m_OutScrollViewer != null && IsVisible)
            {
                if (IsTopic(m_OutScrollViewer))
                    return;
                // When the extent is no taller than the viewport, the view can never reach the
                // scroll threshold. One append is requested directly, the view is reset to the top
                // and the saved offset is zeroed.
                if (m_OutScrollViewer.ExtentHeight <= m_OutScrollViewer.ActualHeight && !isAutoQured)
                {
                    if (!isAutoQured)
                    {
                        NewsItemslist.GetInstance().QureCardList(m_flowId, QureCardListMode.Append, false);
                        m_OutScrollViewer.ScrollToTop();
                        remarkScrollOffset = 0;
                        isAutoQured = true;
                    }
                }
                else
                {
                    isAutoQured = false;
                    AdjustButtonPanel(m_OutScrollViewer);
                }
            }
            // Runs for every scroll change; DataReportFlash checks visibility itself.
            DataReportFlash();
        }

        /// <summary>
        /// Builds the viewport rectangle in page coordinates and tests each realized row. A row
        /// counts as shown if its top-left corner (inset 2 px) or its bottom-right corner lies
        /// inside, so partly visible rows are included. Shown rows report with this page's ids,
        /// flow and index; all others are reported as not shown with empty ids.
        /// </summary>
        public void DataReportFlash()
        {
            if (!IsVisible)
            {
                return;
            }
            if (m_OutScrollViewer == null)
            {
                return;
            }

            var pointoutscrollwindow = m_OutScrollViewer.TranslatePoint(new Point(0.0, 0.0), this);
            var point = m_OutScrollViewer.TranslatePoint(new Point(this.ActualWidth, m_OutScrollViewer.ActualHeight), this);
            var outScrollViewerRect = new Rect(pointoutscrollwindow, point);
            foreach (NewsItemsData newsItem in ui_list.Items)
            {
                var index = ui_list.Items.IndexOf(newsItem);

                if (newsItem == null)
                    continue;
                var lvItem = ui_list.ItemContainerGenerator.ContainerFromItem(newsItem) as ListViewItem;
                if (lvItem == null)
                    continue;
                var thisItem = lvItem.FindChild<NewsItem>(true);                
                if (thisItem == null)
                    continue;

                // TranslatePoint can throw, for example when elements no longer share a visual
                // tree. The failure is logged and the loop moves to the next row.
                try
                {
                    var tlPoint = lvItem.TranslatePoint(new Point(2, 0), this);
                    var brPoint = lvItem.TranslatePoint(new Point(lvItem.ActualWidth - 2, lvItem.ActualHeight), this);
                    if ((outScrollViewerRect.Contains(tlPoint) || outScrollViewerRect.Contains(brPoint)))
                    {
                        thisItem.DataReportFlash(true, datareport_currentpagId, datareport_moduleId, m_flowId, index);
                    }
                    else
                    {
                        thisItem.DataReportFlash(false, "", "", "", 0);
                    }
                }
                catch
                {
                    CardData.sm_log.Warn($"TranslatePoint failed");
                }
            }
        }
        /// <summary>
        /// Position in ui_list.Items, or -1 when the item is not present.
        /// </summary>
        public override int GetItemIndex(NewsItemsData data)
        {
            return ui_list.Items.IndexOf(data);
        }

        /// <summary>
        /// Gives the popup the same index, flow and page/module ids that DataReportFlash uses, so
        /// its reports carry the same context.
        /// </summary>
        protected override void ShowFeedbackPopup(NewsItem item, UIElement placmentTarget)
        {
            ui_ppp.Show(item, placmentTarget, new NewsItemDataReportInfo()
            {
                index = GetItemIndex(item.cardBindingData),
                flowId = GetFlowId(),
                pageId = datareport_currentpagId,
                moduleId = datareport_moduleId,
            });
        }

        /// <summary>
        /// Returns null when the list is missing or empty.
        /// </summary>
        public NewsItemsData GetCurrentFirst()
        {
            if (ui_list == null || ui_list.Items.Count == 0)
                return null;
            return ui_list.Items[0] as NewsItemsData;
        }

        /// <summary>
        /// Unbinds the list from the shared collection and removes the toast handler so the page no
        /// longer holds or receives store data.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            ui_list.ItemsSource = null;
            m_OutScrollViewer = null;
            ui_ppp.showTostHandler -= OnPopupShowTost;
        }

        /// <summary>
        /// Moves the view up by the summed heights of the first e rows recorded before the append.
        /// If e is not smaller than the recorded count, it returns and keeps the list. Example:
        /// heights [100, 150, 200], e = 2, saved offset 900, current 950 gives min 900 − 250 = 650.
        /// </summary>
        protected override void OnMoveScrollBar(object sender, int e)
        {
            double y = 0;
            if (e >= itemsHeight.Count)
            {
                return;
            }
            else
            {

                for (int i = 0; i < e; i++)
                {
                    y += itemsHeight[i];
                }
                if (m_OutScrollViewer != null)
                {
                    double finalOffset = Math.Min(remarkScrollOffset, m_OutScrollViewer.VerticalOffset);
                    m_OutScrollViewer.ScrollToVerticalOffset(finalOffset - y);
                }
                itemsHeight.Clear();
            }
        }

        /// <summary>
        /// Moves focus to the first focusable element before jumping to offset 0, then reports the
        /// action.
        /// </summary>
        protected void OnScrollToTopClicked(object sender, RoutedEventArgs e)
        {
            if (m_OutScrollViewer != null)
            {
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
                m_OutScrollViewer.ScrollToVerticalOffset(0);
                DataReportModule.ReportScrollToTop(datareport_currentpagId, datareport_moduleId);
            }
        }

        /// <summary>
        /// Requests a Refresh for this flow. When it completes, OnQureCardListComplated scrolls the
        /// list top into view.
        /// </summary>
        private void onRefreshNewsClicked(object sender, RoutedEventArgs e)
        {
            NewsItemslist.GetInstance().QureCardList(m_flowId, QureCardListMode.Refresh, false);
            DataReportModule.ReportReFresh(datareport_currentpagId, datareport_moduleId);
        }

        /// <summary>
        /// Records the current offset and the heights of realized containers only. Unrealized rows
        /// are skipped, so itemsHeight[i] matches list row i only when every earlier container
        /// exists.
        /// </summary>
        private void remarkItemHeight()
        {
            if (m_OutScrollViewer != null)
            {
                remarkScrollOffset = m_OutScrollViewer.VerticalOffset;
            }
            itemsHeight.Clear();
            foreach (var dataItem in ui_list.Items)
            {
                var lvItem = ui_list.ItemContainerGenerator.ContainerFromItem(dataItem) as ListViewItem;
                if (lvItem != null)
                {
                    itemsHeight.Add(lvItem.ActualHeight);
                }
            }
        }

        /// <summary>
        /// Runs only while the offset lies within [0, ScrollableHeight]. The panel top is the
        /// viewport height minus dButtonPanelToBottom, minus the page's Y in the viewer and minus
        /// the toolbar offset. Example: 900 − 163 − (−200) − 40 = 897. Below 500 the panel is
        /// collapsed.
        /// </summary>
        private void AdjustButtonPanel(ScrollViewer scrollView)
        {
            if (scrollView == null)
            {
                return;
            }
            if (scrollView.VerticalOffset <= scrollView.ScrollableHeight && scrollView.VerticalOffset >= 0)
            {
                var s = ui_ButtonPanel.Margin;
                var p = ui_this.TranslatePoint(new Point(0.0, 0.0), scrollView);
                s.Right = 12;
                s.Top = scrollView.ActualHeight- dButtonPanelToBottom - p.Y - dButtonPanelOffset;
                if (s.Top < 500) ui_ButtonPanel.Visibility = Visibility.Collapsed;
                else ui_ButtonPanel.Visibility = Visibility.Visible;
                //到此 被设置为 可见情况下，距离顶部有多少像素

                var ViewTop = s.Top - ui_ButtonPanel.Margin.Top;
                // The panel's bottom in list coordinates plus the shift (ViewTop) must stay above
                // the list's height. Otherwise the old margin is kept, so the panel is never
                // pushed below the list.
                var unVisibelPix = ui_ButtonPanel.TranslatePoint(new Point(2, ui_ButtonPanel.ActualHeight), ui_list);

                if (unVisibelPix.Y + ViewTop < ui_list.ActualHeight)  ui_ButtonPanel.Margin = s;

                return;

            }
        }

        /// <summary>
        /// Loads this flow's preview data from the database and the epidemic URL from cache through
        /// the shared store.
        /// </summary>
        public void PreviewLoad()
        {
            CardData.sm_log.Info($"NewsTablePage-PreviewLoad");
            NewsItemslist.GetInstance().GetPreviewFromDb(m_flowId);
            NewsItemslist.GetInstance().GetEpidemicUrlFromCache();

        }

        public NewsItemsData GetCurSelectedItem()
        {
            return NewsItemslist.GetInstance().GetCurSelect(m_flowId);
        }
        /// <summary>
        /// Sets only the ListView selection; the store's current selection is read separately by
        /// GetCurSelectedItem.
        /// </summary>
        public void SetCurSelectedItem(NewsItemsData data)
        {
            ui_list.SelectedItem = data;
        }

        /// <summary>
        /// Removes the store's current selection for this flow. A false result means it was not
        /// found and is logged.
        /// </summary>
        public bool RemoveCurSelectItem()
        {
            var ret = NewsItemslist.GetInstance().Remove(m_flowId, NewsItemslist.GetInstance().GetCurSelect(m_flowId));
            if (ret == false)
            {
                CardData.sm_log.Info($"RemoveCurSelectItem failed, item cant't find");
            }

            return ret;
        }
        /// <summary>
        /// Switches between the big and small layouts. The page and module ids set here are the
        /// ones that DataReportFlash, the feedback popup and the scroll-to-top and refresh reports
        /// send.
        /// </summary>
        public void SetUI(bool isBigSize)
        {
            if (isBigSize)
            {
                ui_text.FontSize = 16;
                dButtonPanelToBottom = 153;
                ui_scrollToTop.Visibility = Visibility.Collapsed;
                datareport_currentpagId = "14";
                datareport_moduleId = "01";
            }
            else
            {
                ui_text.FontSize = 12;
                dButtonPanelToBottom = 163;
                ui_ppp.setInCard();
                datareport_currentpagId = "10";
                datareport_moduleId = "03";
            }
        }

        /// <summary>
        /// Scans from the top for the first row lying fully inside the viewport (both corners). It
        /// selects that row only if the current selection index is smaller. Example: selection 2
        /// and first full row 5 selects row 5 and returns true; selection 7 returns false.
        /// </summary>
        public bool SelectVisualFirst()
        {
            if (m_OutScrollViewer == null)
            {
                return false;
            }
            if (IsTopic(m_OutScrollViewer))
                return false;
            var pointoutscrollwindow = m_OutScrollViewer.TranslatePoint(new Point(0.0, 0.0), this);
            var point = m_OutScrollViewer.TranslatePoint(new Point(this.ActualWidth, m_OutScrollViewer.ActualHeight), this);
            var outScrollViewerRect = new Rect(pointoutscrollwindow, point);
            for (int i = 0; i < ui_list.Items.Count; i++)
            {
                ListViewItem lvItem = ui_list.ItemContainerGenerator.ContainerFromItem(ui_list.Items[i]) as ListViewItem;
                if (lvItem == null)
                {
                    continue;
                }
                var tlPoint = lvItem.TranslatePoint(new Point(2, 2), this);
                var brPoint = lvItem.TranslatePoint(new Point(lvItem.ActualWidth - 2, lvItem.ActualHeight), this);
                if (outScrollViewerRect.Contains(tlPoint) && outScrollViewerRect.Contains(brPoint))
                {
                    if (NewsItemslist.GetInstance().GetCurSelectIndex(m_flowId) < i)
                    {
                        if (ui_list.Items[i] is NewsItemsData data)
                        {
                            NewsItemslist.GetInstance().SetCurSelected(m_flowId, data);
                        }
                        CardData.sm_log.Info($"SelectVisualFirst");
                        return true;
                    }
                    return false;
                }
            }
            return false;

        }

        /// <summary>
        /// Scans from the bottom for the last row with either corner visible, so a partly visible
        /// row qualifies. It selects that row only if the current selection index is larger.
        /// </summary>
        public bool SelectVisualLast()
        {
            if (m_OutScrollViewer == null)
            {
                return false;
            }
            if(IsTopic(m_OutScrollViewer))
                return false;
            var pointoutscrollwindow = m_OutScrollViewer.TranslatePoint(new Point(0.0, 0.0), this);
            var point = m_OutScrollViewer.TranslatePoint(new Point(this.ActualWidth, m_OutScrollViewer.ActualHeight), this);
            var outScrollViewerRect = new Rect(pointoutscrollwindow, point);
            for (int i = ui_list.Items.Count - 1; i > 0; i--)
            {
                ListViewItem lvItem = ui_list.ItemContainerGenerator.ContainerFromItem(ui_list.Items[i]) as ListViewItem;
                if (lvItem == null)
                {
                    continue;
                }
                var tlPoint = lvItem.TranslatePoint(new Point(2, 2), this);
                var brPoint = lvItem.TranslatePoint(new Point(lvItem.ActualWidth - 2, lvItem.ActualHeight), this);
                if (outScrollViewerRect.Contains(tlPoint) || outScrollViewerRect.Contains(brPoint))
                {
                    if (NewsItemslist.GetInstance().GetCurSelectIndex(m_flowId) > i)
                    {
                        if (ui_list.Items[i] is NewsItemsData data)
                        {
                            NewsItemslist.GetInstance().SetCurSelected(m_flowId, data);
                        }

                        CardData.sm_log.Info($"SelectVisualLast");
                        return true;
                    }
                    return false;
                }
            }
            return false;

        }

        /// <summary>
        /// Returns at once for null data.
        /// </summary>
        public void MoveItemToView(NewsItemsData data)
        {
            if (data == null)
            {
                return;
            }
            ListViewItem lvItem = ui_list.ItemContainerGenerator.ContainerFromItem(data) as ListViewItem;
        }
    }
}
