/*
 * Hosts a singleton news card that shows a page of news items for one flow ID and can switch to a
 * second tab backed by a WebView2 topic page. The card reads and refreshes item lists through the
 * shared NewsItemslist instance and opens the separate news window from CardData.G_Window() when
 * an item or label is clicked. Network changes, window show/hide and a one-minute timer decide
 * when lists are refreshed, trimmed or the web view released. A shared IsEpidemicUrl flag lets
 * exactly one web navigation through; any other navigation is redirected to the news window.
 */
using static NS_CardNews.IPC_CardNews;
using Microsoft.Win32;
using NS_CardTools;
using NS_Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace NS_CardNews
{
    /// <summary>
    /// Interaction logic for CardNews.xaml
    /// </summary>
    public partial class CardNews : Card, ICardData
    {
        private List<NewsFlash> m_curNewsIDList = new List<NewsFlash>();
        /// <summary>
        /// Filled in CardNews_Loaded; stays null until the card is loaded, and while null, web
        /// messages never scroll anything.
        /// </summary>
        private ScrollViewer m_OutScrollViewer;

        /// <summary>
        /// Index passed to RemoveFromIndexToEnd when the clear timer fires; Preloading passes 0
        /// instead.
        /// </summary>
        const int Conservecount = 10;

        public string g_FlowID = null;

        private NewsListPageBase m_newsTabePageMini = null;
        private NewsWebView m_epidemicWebView = null;
        /// <summary>
        /// Set true just before the card loads its own topic URL; the navigation and new-window
        /// handlers read it once and reset it to false, so only that next navigation is allowed.
        /// </summary>
        private bool IsEpidemicUrl = false;

        /// <summary>
        /// Started by WindowHidden and stopped by WindowShow or by its own tick once every sub
        /// window has closed.
        /// </summary>
        private DispatcherTimer cardNewsclearTimer = new DispatcherTimer();

        /// <summary>
        /// Private because the only instance is the static g_cardNews. InitializeComponent must run
        /// before ui_newsFrame is used, and g_FlowID must be read before the mini page is built
        /// from it.
        /// </summary>
        private CardNews()
        {
            m_cardID = "BUILTIN_FEED";
            InitializeComponent();
            g_FlowID = NewsItemslist.GetInstance().flowId;
            m_newsTabePageMini = new NewTableMiniPage(g_FlowID);
            CardType = enumCardType.BUILTIN_FEED;
            ui_newsFrame.Navigate(m_newsTabePageMini);
            Loaded += CardNews_Loaded;

            cardNewsclearTimer.Interval = new TimeSpan(0, 1, 0);   // 1 minutes
            cardNewsclearTimer.Tick += new EventHandler(ClearTimer_Tick);

            // Clicks on an item in the mini page open the news window at that item, using the
            // page's own flow ID.
            m_newsTabePageMini.itemClicked += (sender, e) => { ShowNewsWindow(m_newsTabePageMini.GetFlowId(), e.itemData); };
            m_newsTabePageMini.showTostHandle += OnShowTost;
            GlobalTools.MainWindowClosing += OnMainWinodwClosing;
            m_newsTabePageMini.FlowDirection = this.FlowDirection;

            // Keeps the mini page's FlowDirection in step with the card's; dispose removes this
            // same handler.
            DependencyPropertyDescriptor flowDirectionPd = DependencyPropertyDescriptor.FromProperty(System.Windows.FrameworkElement.FlowDirectionProperty, typeof(CardNews));
            flowDirectionPd.AddValueChanged(this, FlowDirectionChanged);

            GlobalTools.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;
            // Runs last because it needs g_FlowID to be set.
            Preloading();
        }

        /// <summary>
        /// If the network is up and no topic URL is stored yet, the URL is requested from the
        /// cache. If the event reports the network available and the flow has no items, a full
        /// refresh is queried.
        /// </summary>
        void NetworkChange_NetworkAvailabilityChanged(object sender, System.Net.NetworkInformation.NetworkAvailabilityEventArgs e)
        {
            CardData.sm_log.Info("NetworkChange_NetworkAvailabilityChanged");
            string url = RegeditConfigData.getInstance().EpidemicUrl;
            if (GlobalTools.NetAvailable() && (url == null || url.Length == 0))
            {
                NewsItemslist.GetInstance().GetEpidemicUrlFromCache();
            }
            NewsTabData newsTabData = NewsItemslist.GetInstance().getNewsTabData(m_newsTabePageMini.GetFlowId());
            if (e.IsAvailable && newsTabData.IsEmpty())
            {
                NewsItemslist.GetInstance().QureCardList(m_newsTabePageMini.GetFlowId(), QureCardListMode.Refresh);
            }
        }

        /// <summary>
        /// If the menu opened to the left of the card's left edge in left-to-right layout, it is
        /// shifted right by its own width; right-to-left mirrors this. PointToScreen throws when
        /// the element has no presentation source, and the empty catch then leaves the menu where
        /// it is.
        /// </summary>
        private void onContextMenuOpened(object sender, RoutedEventArgs e)
        {
            try
            {
                Point screenPoint = ui_contextMenu.PointToScreen(new Point(0, 0));
                Point myPoint = this.PointToScreen(new Point(0, 0));
                if (FlowDirection == System.Windows.FlowDirection.LeftToRight)
                {
                    if (screenPoint.X < myPoint.X)
                    {
                        ui_contextMenu.HorizontalOffset = ui_contextMenu.ActualWidth;
                    }
                }
                else
                {
                    if (screenPoint.X > myPoint.X)
                    {
                        ui_contextMenu.HorizontalOffset = -1 * ui_contextMenu.ActualWidth;
                    }
                }
            }
            catch { }
        }

        private void onRemoveThisClicked(object sender, RoutedEventArgs e)
        {
            // The slot ID is padded to two digits, so slot 3 reports "02_03".
            IPC_Base.report("A005", "10", "02", "02_" + m_slotID.ToString("D2"),
                   m_cardID, NS_CardTools.BigData.GetType1(CardType), "", "", "rmv newscard clicked", "");
            CardPanel.DeleteCard(this);
        }

        protected void FlowDirectionChanged(object sender, EventArgs e)
        {
            m_newsTabePageMini.FlowDirection = FlowDirection;
        }

        /// <summary>
        /// Called when the main window closes; it detaches the handlers this card added to the
        /// descriptor, to the mini page, to the news window and to GlobalTools.
        /// </summary>
        public void dispose()
        {
            DependencyPropertyDescriptor flowDirectionPd = DependencyPropertyDescriptor.FromProperty(System.Windows.FrameworkElement.FlowDirectionProperty, typeof(CardNews));
            flowDirectionPd.RemoveValueChanged(this, FlowDirectionChanged);

            CardData.sm_log.Info("cardnews dispose");
            m_newsTabePageMini.showTostHandle -= OnShowTost;
            CardData.G_Window().IsVisibleChanged -= NewsWindowIsVisibleChanged;
            GlobalTools.NetworkAvailabilityChanged -= NetworkChange_NetworkAvailabilityChanged;
        }

        /// <summary>
        /// Paired with NewWebview: it releases the view, removes the handlers that NewWebview
        /// added, clears the field so a later NewWebview builds a new one, and sets the host height
        /// back to 360.
        /// </summary>
        public void DisposeWebview()
        {
            if (m_epidemicWebView != null)
            {
                m_epidemicWebView.Dispose();
                m_epidemicWebView.NewsViewNavigationStart -= NewsView2NavigationStart;
                m_epidemicWebView.NewWindowRequested -= NewWindowRequested;
                m_epidemicWebView.NewsViewNavigationCompleted -= NewsViewNavigationCompleted;
                m_epidemicWebView.WebMessageReceived -= Web_WebMessageReceived;
                m_epidemicWebView.CoreWebView2InitializationCompleted -= Web_CoreWebView2InitializationCompleted;
                m_epidemicWebView = null;
                ui_epidemic.Height = 360;
            }
        }

        /// <summary>
        /// Does nothing if a view already exists, so handlers are never attached twice.
        /// </summary>
        public void NewWebview()
        {
            if (m_epidemicWebView == null)
            {
                m_epidemicWebView = new NewsWebView(null, NewsWebView.ContentType.Topic);
                ui_epidemic.Child = m_epidemicWebView;
                m_epidemicWebView.NewsViewNavigationStart += NewsView2NavigationStart;
                m_epidemicWebView.NewWindowRequested += NewWindowRequested;
                m_epidemicWebView.NewsViewNavigationCompleted += NewsViewNavigationCompleted;
                m_epidemicWebView.WebMessageReceived += Web_WebMessageReceived;
                m_epidemicWebView.CoreWebView2InitializationCompleted += Web_CoreWebView2InitializationCompleted;
            }
        }

        private void OnMainWinodwClosing(object sender, EventArgs e)
        {
            dispose();
        }

        /// <summary>
        /// The message body is parsed as a scroll delta; text that does not parse gives 0.
        /// TempOffset keeps the last two deltas. A new delta whose sign differs from the newer
        /// stored one drops that one. Otherwise the outer viewer scrolls by the new delta and the
        /// pair slides forward.
        /// </summary>
        private void Web_WebMessageReceived(object sender, Microsoft.Web.WebView2.Core.CoreWebView2WebMessageReceivedEventArgs e)
        {
            if (!GlobalTools.NetAvailable())
            {
                GlobalTools.SendMessageToCardContainer(GlobalTools.GetResourceValue("IDS_Express_NetworkNotConnected").ToString());
                return;
            }

            string msg = e.WebMessageAsJson;
            double CurrentHeight = 0;
            double.TryParse(msg, out CurrentHeight);
            if (m_OutScrollViewer != null)
            {
                // Example: stored [5, 3] and message 4 give 4*3 >= 0, so the offset falls by 4 and
                // the list becomes [3, 4]. Message -2 instead gives -6 < 0, and the list becomes
                // [5].
                if (TempOffset.Count == 2)
                {
                    if (CurrentHeight * TempOffset[1] < 0)
                    {
                        TempOffset.RemoveAt(1);
                    }
                    else
                    {
                        m_OutScrollViewer.ScrollToVerticalOffset(m_OutScrollViewer.VerticalOffset - CurrentHeight);
                        TempOffset.RemoveAt(0);
                        TempOffset.Add(CurrentHeight);
                    }
                }
                else
                {
                    TempOffset.Add(CurrentHeight);
                }
            }
        }

        /// <summary>
        /// Every document gets a function that sends its scrollHeight to the host object
        /// CardNews.Setui_epidemicHeight, plus an onload hook that calls it 1500 ms after load.
        /// </summary>
        private void Web_CoreWebView2InitializationCompleted(object sender, Microsoft.Web.WebView2.Core.CoreWebView2InitializationCompletedEventArgs e)
        {
            Microsoft.Web.WebView2.Wpf.WebView2 web = sender as Microsoft.Web.WebView2.Wpf.WebView2;
            if (web != null && web.CoreWebView2 != null)
            {
                web.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync("function FrameLoaded(e) { window.chrome.webview.hostObjects.CardNews.Setui_epidemicHeight(document.documentElement.scrollHeight);}");
                web.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync("window.onload=function(){setTimeout(FrameLoaded,1500);}");
            }
        }


        /// <summary>
        /// Polls the page's scrollHeight until it reaches 2700 or 500 ms pass; each poll awaits the
        /// script. The host only grows: a final 1200 raises a 360 height to 1200 but never lowers a
        /// taller one.
        /// </summary>
        public async void InvokeJsGetScrollHeight()
        {
            int CurrentHeight = 0;
            Stopwatch sw = new Stopwatch();
            sw.Start();
            do
            {
                string scrollHeight = await m_epidemicWebView.InvokeJs("document.documentElement.scrollHeight");
                Int32.TryParse(scrollHeight, out CurrentHeight);
            }
            while (CurrentHeight < 2700 && sw.ElapsedMilliseconds < 500);

            sw.Stop();
            if (CurrentHeight > ui_epidemic.Height)
            {
                ui_epidemic.Height = CurrentHeight;
            }
        }

        /// <summary>
        /// Hides the page's own scrollbars so the outer ScrollViewer does the scrolling; the script
        /// result is not awaited.
        /// </summary>
        private void NewsViewNavigationCompleted(object sender, Microsoft.Web.WebView2.Core.CoreWebView2NavigationCompletedEventArgs e)
        {
            Microsoft.Web.WebView2.Wpf.WebView2 web = (Microsoft.Web.WebView2.Wpf.WebView2)sender;
            Task<string> result = web.CoreWebView2.ExecuteScriptAsync("document.documentElement.style.overflow = 'hidden'");
            m_epidemicWebView.Margin = new Thickness(0, 0, -6, 0);
        }

        /// <summary>
        /// Every popup is suppressed; unless the flag allowed it, the news window opens for this
        /// card's flow instead.
        /// </summary>
        private void NewWindowRequested(object sender, Microsoft.Web.WebView2.Core.CoreWebView2NewWindowRequestedEventArgs e)
        {
            e.Handled = true;
            if (!IsEpidemicUrl)
            {
                string url = e.Uri;
                CardData.G_Window()?.show(g_FlowID);
            }
            IsEpidemicUrl = false;
        }

        /// <summary>
        /// Navigations the card did not start itself are cancelled and redirected to the news
        /// window, and the flag is cleared either way.
        /// </summary>
        private void NewsView2NavigationStart(object sender, Microsoft.Web.WebView2.Core.CoreWebView2NavigationStartingEventArgs e)
        {
            if (!IsEpidemicUrl)
            {
                e.Cancel = true;
                string url = e.Uri;
                CardData.G_Window()?.show(g_FlowID);
            }
            IsEpidemicUrl = false;
        }

        /// <summary>
        /// MaxValue marks "never shown"; WindowShow then only records the time.
        /// </summary>
        DateTime lastShowTime = DateTime.MaxValue;

        /// <summary>
        /// Holds at most two recent scroll deltas from web messages.
        /// </summary>
        List<double> TempOffset = new List<double>();

        /// <summary>
        /// Acts only when the news window hides: if that window's feature border is visible this
        /// card returns to the news tab, otherwise if its topic border is visible while this card's
        /// feature label is still bold, the topic tab opens.
        /// </summary>
        private void NewsWindowIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == false)
            {
                if (CardData.G_Window().ui_FeatureBorder.IsVisible)
                {
                    CloseEpidemic();
                }
                else if (CardData.G_Window().ui_epidemicBorder.IsVisible && ui_Feature.FontWeight == FontWeights.Bold)
                {
                    ShowEpidemic();
                }
            }
        }


        private void CardNews_Loaded(object sender, RoutedEventArgs e)
        {
            m_OutScrollViewer = ControlTools.FindVisualParent<ScrollViewer>(this, true) as ScrollViewer;
        }

        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            if (ui_epidemicBorder.Visibility == Visibility.Visible)
            {
                CardData.sm_log.Info("SystemEvents_DisplaySettingsChanged");
                IsEpidemicUrl = true;
                RefreshEpidemic();
            }
        }

        private void OnShowTost(object sender, string str)
        {
            if (IsVisible)
            {
                GlobalTools.SendMessageToCardContainer(str);
            }
        }

        /// <summary>
        /// The single instance. Static initializers run in textual order, so prevZh and prevEn are
        /// still null while this constructor runs.
        /// </summary>
        public static CardNews g_cardNews = new CardNews();

        //Card接口的实现
        public override void Show(bool isShow)
        {
            // Visible only when the caller asks for it and both config flags allow news; every
            // other case collapses the card and closes the news window.
            if (isShow
                && (GlobalTools.g_config.m_sys_loadCardNews == 1) 
                && (GlobalTools.g_config.m_isLoadCardNews))
            {
                Visibility = Visibility.Visible;
            }
            else
            {
                Visibility = Visibility.Collapsed;

                CardData.G_Window().Close();
            }
        }

        private void onCardNewsUnloaded(object sender, RoutedEventArgs e)
        {
            CardData.G_Window().Close();
        }

        public override void NetworkChanged(bool isConnected)
        {
        }

        /// <summary>
        /// Clears every cached item of the flow from index 0, reloads preview items from the local
        /// database, then requests the topic URL from the cache.
        /// </summary>
        public override void Preloading()
        {
            //清理上次关闭数据
            NewsItemslist.GetInstance().RemoveFromIndexToEnd(g_FlowID, 0);
            //拉卡片加载本地数据
            NewsItemslist.GetInstance().GetPreviewFromDb(g_FlowID);
            CardData.sm_log.Info("Preloading");
            NewsItemslist.GetInstance().GetEpidemicUrlFromCache();
        }

        public override void SaveLoadingData()
        {
        }

        public override void ChangeSize()
        {
        }

        /// <summary>
        /// 以下是ICardData接口的实现
        /// </summary>
        public string getCardName()
        {
            return GlobalTools.GetResourceValue("IDS_Container_News").ToString();
        }

        public string getCardBrief()
        {
            return GlobalTools.GetResourceValue("IDS_ServMkt_ServBriefNews").ToString();
        }

        public string getCardIntroBody()
        {
            return GlobalTools.GetResourceValue("IDS_ServMkt_ServIntroNews").ToString();
        }

        public string getCardDeveloper()
        {
            return GlobalTools.GetResourceValue("IDS_ServMkt_DeveloperHW").ToString();
        }

        public BitmapImage getIcon()
        {
            return ControlTools.GetLocalImage("pack://application:,,,/DllCardNews;component/Resources/images/logo.png");
        }

        static BitmapImage prevZh = ControlTools.GetLocalImage("pack://application:,,,/DllCardNews;component/Resources/images/preview.png");
        static BitmapImage prevEn = ControlTools.GetLocalImage("pack://application:,,,/DllCardNews;component/Resources/images/preview_en.png");
        public BitmapImage[] getCardPreview()
        {
            return new BitmapImage[] { prevZh };
        }

        /// <summary>
        /// Any language code starting with "zh" gets prevZh, others prevEn; getCardPreview above
        /// always returns prevZh.
        /// </summary>
        public override BitmapImage GetCardpPreview()
        {
            return GlobalTools.g_currentLanguage.StartsWith("zh") ? prevZh : prevEn;
        }

        public string getCardID()
        {
            return m_cardID;
        }

        public Version getCardVersion()
        {
            return new Version(0, 0, 0, 1);
        }

        public string getCardPrivateDeclaim()
        {
            return GlobalTools.GetResourceValue("IDS_ServMkt_PrivateClaims").ToString();
        }

        /// <summary>
        /// Each minute after hiding, checks whether every sub window is closed; once they are, the
        /// timer stops, the list is trimmed from index 10 onward and the news window's web view is
        /// released.
        /// </summary>
        private void ClearTimer_Tick(object sender, EventArgs e)
        {
            if (GlobalTools.AllSubWinClosed())
            {
                cardNewsclearTimer.Stop();
                NewsItemslist.GetInstance().RemoveFromIndexToEnd(g_FlowID, Conservecount);
                CardData.sm_log.Info("clear newsCard");
                CardData.G_Window().DisposeWebview();
            }
        }

        public override void WindowHidden()
        {
            CardData.sm_log.Info("WindowHidden");
            cardNewsclearTimer.Start();
        }

        /// <summary>
        /// Stops pending trimming, refreshes images, and queries a full list if the flow is empty
        /// and news is enabled.
        /// </summary>
        public override void WindowShow()
        {
            CardData.sm_log.Info("WindowShow");
            cardNewsclearTimer.Stop();
            NewsItemslist.GetInstance().FreshImage(m_newsTabePageMini.GetFlowId());
            if (NewsItemslist.GetInstance().getNewsTabData(m_newsTabePageMini.GetFlowId()).newsItemsDatas.Count == 0 
                && GlobalTools.g_config.m_isLoadCardNews) 
            {
                NewsItemslist.GetInstance().GetEpidemicUrlFromCache();
                NewsItemslist.GetInstance().QureCardList(m_newsTabePageMini.GetFlowId(), QureCardListMode.Refresh);
            }
            // Example: last show 12 minutes ago and the news window not visible gives a refresh
            // 200 ms later and a new timestamp; 5 minutes ago, or the window open, leaves the
            // timestamp unchanged.
            if (lastShowTime != DateTime.MaxValue)
            {
                if (lastShowTime.AddMinutes(10) < DateTime.Now && CardData.G_Window()?.IsVisible != true)
                {
                    GlobalTools.DelayInvokeAsync(200, delegate ()
                        {
                            NewsItemslist.GetInstance().QureCardList(m_newsTabePageMini.GetFlowId(), QureCardListMode.Refresh);
                        });
                    lastShowTime = DateTime.Now;
                }
            }
            else
            {
                lastShowTime = DateTime.Now;
            }
            // The topic tab header shows only when WebView2 is installed, the site value is 1 and
            // a topic URL is stored.
            int site = IPC_Base.GetCurrentSite();
            if (GlobalTools.IsWebview2Installed() && site == 1 &&
                !string.IsNullOrEmpty(RegeditConfigData.getInstance().EpidemicUrl))
            {
                ui_epidemicStackPanel.Visibility = Visibility.Visible;
            }
            else
            {
                ui_epidemicStackPanel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Expects NewWebview to have created m_epidemicWebView.
        /// </summary>
        public void browserEpidemic(string url)
        {
            m_epidemicWebView.SetTopicSource(url);
        }

        /// <summary>
        /// Sets the flag before loading so the handlers let the topic page's navigation through,
        /// then swaps the tab styling and reloads.
        /// </summary>
        private void ShowEpidemic()
        {
            IsEpidemicUrl = true;
            ui_newsFrame.Visibility = Visibility.Collapsed;
            ui_epidemic.Visibility = Visibility.Visible;
            ui_Feature.SetResourceReference(TextBlock.ForegroundProperty, "brushTextUnSelected");
            ui_Feature.FontWeight = FontWeights.Normal;
            ui_FeatureStackPanel.Margin = new Thickness(10, 0, 0, 0);
            ui_FeatureBorder.Visibility = Visibility.Collapsed;
            ui_epidemicLabel.SetResourceReference(TextBlock.ForegroundProperty, "brushTextSelected");
            ui_epidemicLabel.FontWeight = FontWeights.Bold;
            ui_epidemicBorder.Visibility = Visibility.Visible;
            ui_epidemicStackPanel.Margin = new Thickness(16, 4, 0, 0);
            RefreshEpidemic();
        }

        /// <summary>
        /// Loads when online, or when the view has no history to go back to; otherwise it only
        /// shows the offline message. After loading it asks the cache for the URL again for later
        /// calls.
        /// </summary>
        private void RefreshEpidemic()
        {
            if (GlobalTools.NetAvailable() || !m_epidemicWebView.CanGoBack)
            {
                string url = RegeditConfigData.getInstance().EpidemicUrl;
                if (url != null && url.Length > 0)
                {
                    browserEpidemic(url);
                }
                else
                {
                    CardData.sm_log.Info("Get EpidemicUrl Fail");
                }
                CardData.sm_log.Info("Click Epidemic-Tab");
                NewsItemslist.GetInstance().GetEpidemicUrlFromCache();
            }
            else
            {
                GlobalTools.SendMessageToCardContainer(GlobalTools.GetResourceValue("IDS_Express_NetworkNotConnected").ToString());
            }
        }

        /// <summary>
        /// Exact reverse of ShowEpidemic's styling; it does not touch the web view or the flag.
        /// </summary>
        public void CloseEpidemic()
        {
            ui_newsFrame.Visibility = Visibility.Visible;
            ui_epidemic.Visibility = Visibility.Collapsed;
            ui_Feature.SetResourceReference(TextBlock.ForegroundProperty, "brushTextSelected");
            ui_Feature.FontWeight = FontWeights.Bold;
            ui_FeatureBorder.Visibility = Visibility.Visible;
            ui_FeatureStackPanel.Margin = new Thickness(10, 4, 0, 0);
            ui_epidemicLabel.SetResourceReference(TextBlock.ForegroundProperty, "brushTextUnSelected");
            ui_epidemicLabel.FontWeight = FontWeights.Normal;
            ui_epidemicBorder.Visibility = Visibility.Collapsed;
            ui_epidemicStackPanel.Margin = new Thickness(16, 0, 0, 0);
        }

        /// <summary>
        /// Checks the network first, then WebView2, and only then opens the news window.
        /// </summary>
        private void ui_epidemicLabel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!GlobalTools.NetAvailable())
            {
                GlobalTools.SendMessageToCardContainer(GlobalTools.GetResourceValue("IDS_Express_NetworkNotConnected").ToString());
            }
            else if (!CardData.G_Window().WebView2.IsWebview2Installed())
            {
                GlobalTools.SendMessageToCardContainer(GlobalTools.GetResourceValue("IDS_News_AskForUpdate").ToString());
            }
            else
            {
                CardData.G_Window()?.show(g_FlowID);
            }
        }

        /// <summary>
        /// Makes the child window content visible before showing the selected item.
        /// </summary>
        private void ShowNewsWindow(string flowId, NewsItemsData data)
        {
            CardData.G_Window().m_childwindow.setContentVisibility(Visibility.Visible);
            CardData.G_Window()?.show(flowId, data);
        }

        /// <summary>
        /// Uses the current selection, or falls back to the first item and stores it as selected.
        /// If the list is empty, nothing opens.
        /// </summary>
        private void ui_Feature_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!GlobalTools.NetAvailable())
            {
                GlobalTools.SendMessageToCardContainer(GlobalTools.GetResourceValue("IDS_Express_NetworkNotConnected").ToString());
            }
            else
            {
                string flowId = m_newsTabePageMini.GetFlowId();
                NewsItemsData data = NewsItemslist.GetInstance().GetCurSelect(flowId);
                if (data == null)
                {
                    try
                    {
                        // First throws on an empty list; the catch turns that into null.
                        data = NewsItemslist.GetInstance().getNewsTabData(flowId).newsItemsDatas.First();
                    }
                    catch
                    {
                        data = null;
                    }

                    if (data != null)
                    {
                        NewsItemslist.GetInstance().SetCurSelected(flowId, data);
                    }
                }
                if (data != null)
                {
                    ShowNewsWindow(flowId, data);
                }
            }
        }

        /// <summary>
        /// Asks for a full refresh with the extra true argument and always reports success.
        /// </summary>
        public override bool RefreshData()
        {
            CardData.sm_log.Info("GlobalRefresh Excute!");
            NewsItemslist.GetInstance().QureCardList(m_newsTabePageMini.GetFlowId(), QureCardListMode.Refresh, true);
            return true;
        }

        /// <summary>
        /// Same selection fallback as ui_Feature_MouseUp.
        /// </summary>
        private void onMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!GlobalTools.NetAvailable())
            {
                GlobalTools.SendMessageToCardContainer(GlobalTools.GetResourceValue("IDS_Express_NetworkNotConnected").ToString());
            }
            else
            {
                string flowId = m_newsTabePageMini.GetFlowId();
                NewsItemsData data = NewsItemslist.GetInstance().GetCurSelect(flowId);
                if (data == null)
                {
                    try
                    {
                        data = NewsItemslist.GetInstance().getNewsTabData(flowId).newsItemsDatas.First();
                    }
                    catch
                    {
                        data = null;
                    }

                    if (data != null)
                    {
                        NewsItemslist.GetInstance().SetCurSelected(flowId, data);
                    }
                }
                if (data != null)
                {
                    ShowNewsWindow(flowId, data);
                }
            }
        }
    }
}
