/*
 * Runs the news window, which holds a feed page, two WebView2-based views and a horizontal strip
 * of videos. One web view shows article detail; the other shows topic and epidemic pages.
 * ItemSelected from the feed page delivers a card, and its type decides where it goes: the topic
 * view, an HTML video player built in the detail view, or a plain detail navigation. Navigations
 * that the topic page starts on its own are cancelled and reopened in the detail view, unless the
 * one-shot IsTopic flag lets them through. If the WebView2 runtime is missing, an install panel
 * replaces the browser area, and the installer's progress and status events drive that panel until
 * the views are rebuilt. Closing only hides the window unless dispose has set m_realQuit first.
 */
namespace NS_CardNews {
    using NS_CardTools;
    using System;
    using System.CodeDom.Compiler;
    using System.IO;
    using System.Windows;
    using System.Windows.Threading;
    using System.Windows.Automation;
    using Microsoft.Win32;
    using System.Diagnostics;
    using System.ComponentModel;
    using Microsoft.Web.WebView2.Core;
    using NS_Controls;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Documents;
    using System.Globalization;
    using System.Net;
    using System.Text;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Net.NetworkInformation;

    /// <summary>
    /// NewsWindow 的交互逻辑
    /// </summary>
    public partial class NewsWindow : EMUI_GlassWindow, ChildWindowControl  {
        #region member
        /// <summary>
        /// Shared installer and status object. Its Status and IsWebview2Installed decide,
        /// throughout this class, whether the web views can be created or an install has to start.
        /// </summary>
        public WebView2Install WebView2 { get; set; } = null;
        /// <summary>
        /// Overlay window shown with this window. Navigation events toggle its content and QR code.
        /// dispose sets it to null, so OnClosing checks it before use.
        /// </summary>
        public WebviewOverlayWindow m_childwindow = new WebviewOverlayWindow();
        private Uri blankUri = new Uri("about:blank");
        /// <summary>
        /// Created lazily by NewNewsWebview and only once the runtime is installed. It stays null
        /// if construction throws, which is why most calls use the null-conditional operator.
        /// </summary>
        private NewsWebView m_newsWebView = null;
        /// <summary>
        /// Created by NewTopicWebview and recreated when it is called with reflash true. It stays
        /// null when construction throws.
        /// </summary>
        private NewsWebView m_topicWebView = null;
        public NewsTablePage m_newsTabePage = null;
        /// <summary>
        /// Start of the current visible period. show and a restore from minimized reset it.
        /// OnClosing and minimizing report the time elapsed since then as the window duration.
        /// </summary>
        private DateTime m_showTime = DateTime.Now;
        //是否是专题
        private bool IsTopic = false;
        /// <summary>
        /// Card type string that marks video items. It is compared with both m_recNewsCard.type and
        /// NewsItemsData.Type.
        /// </summary>
        const string Videos = "3";
        /// <summary>
        /// Card type string whose items open in the topic view rather than the detail view.
        /// </summary>
        private string TopicType = "7";
        /// <summary>
        /// Debounce timer for feed scrolling. Each wheel or stylus event restarts it, and it fires
        /// only after input has paused.
        /// </summary>
        DispatcherTimer mouseWheelStop;
        /// <summary>
        /// Resource keys passed to GlobalTools.GetResourceValue for the install and network
        /// messages.
        /// </summary>
        private string m_updatingtxt = "IDS_News_Updating";
        private string m_updatedtxt = "IDS_News_UpdateFinish";
        private string m_connectNet = "IDS_Weather_NetworkErrorPleaseConnect";
        private string m_waittxt = "IDS_News_WaitMoment";
        /// <summary>
        /// Registry value name under the current user's key. It stores a date string that grants
        /// permission for silent installs; see CheckInstallPermission.
        /// </summary>
        private string m_isAllowedInstallKey = "AllowedInstallWebView2";
        /// <summary>
        /// True when the detail view shows an item chosen in the feed, and false after a pick in
        /// the video strip. NewsViewNavigationCompleted uses it to choose which item's URL goes
        /// into the QR code.
        /// </summary>
        private bool IsSelectedFeature = false;
        private bool isMainPopupShow = false;
        private object isMainPopupShowLoker = new object();
        /// <summary>
        /// Set only by dispose. While it is false, OnClosing cancels the close and hides the window
        /// instead.
        /// </summary>
        private bool m_realQuit = false;
        /// <summary>
        /// Flow id used to query the video strip's list and to pick its results out of
        /// QureVideoCardListComplated.
        /// </summary>
        private const string m_videoFlowId = "1652";
        /// <summary>
        /// Last item selected in the feed. When the install finishes it is shown again, so the user
        /// sees what they clicked.
        /// </summary>
        private NewsItemsData m_ItemData;
        private List<IPC_CardNews.NewsFlash> m_curNewsIDList = new List<IPC_CardNews.NewsFlash>();
        private WindowState lastWindowState = WindowState.Normal;
        /// <summary>
        /// Guard against overlapping install attempts. InstallWebView2 sets it. It is cleared on
        /// InstallFinish, DownloadFail and Canceled, and by the network handler when a retry is not
        /// possible.
        /// </summary>
        private bool installaction = false;
        /// <summary>
        /// Last reported download percentage. It starts at -1 so that the first report never counts
        /// as a repeat for the logging filter.
        /// </summary>
        double m_Percent = -1;
        #endregion

        #region 对外接口
        /// <summary>
        ///构造函数
        /// </summary>
        public NewsWindow() {
            // WebView2 must exist before NewTopicWebview and NewNewsWebview below, because both
            // read its install state.
            if (WebView2 == null) WebView2 = new WebView2Install();
            isShowGlass = false;
            InitializeComponent();
            // The page is built for the flow id currently held by the shared NewsItemslist
            // singleton.
            m_newsTabePage = new NewsTablePage(NewsItemslist.GetInstance().flowId);
            ui_unlikeReasonPopup.IsOpen = false;
            // Both views tolerate a missing runtime. Creation failures are caught, and a missing
            // install switches the UI to the install panel.
            NewTopicWebview();
            NewNewsWebview();
            this.IsVisibleChanged += OnIsVisibleChanged;
            this.StateChanged += ui_this_StatuChange;
            this.SizeChanged += NewsWindow_SizeChanged;
            NS_CardTools.GlobalTools.MainWindowClosing += OnMainWinodwClosing;
            SystemEvents.DisplaySettingsChanged += new EventHandler(SystemEvents_DisplaySettingsChanged);
            m_newsTabePage.itemRemoved += OnNewsItemRemoved;
            m_newsTabePage.ItemSelected += OnSelectedItem;
            m_newsTabePage.SetUI(true);
            m_newsTabePage.FlowDirection = this.FlowDirection;
            m_newsTabePage.AutoQure = true;
            ui_newspageFrame.Navigate(m_newsTabePage);
            m_newsTabePage.showTostHandle += OnShowTost;
            mouseWheelStop = new DispatcherTimer();
            mouseWheelStop.Tick += MouseWheelStop_Tick;
            mouseWheelStop.Interval = TimeSpan.FromSeconds(.5);
            m_childwindow.FlowDirection = this.FlowDirection;
            // Window raises no changed event for FlowDirection, so a property descriptor watches
            // it and keeps the overlay's direction in step. dispose removes the watcher with an
            // equal delegate.
            DependencyPropertyDescriptor dpd2 = DependencyPropertyDescriptor.FromProperty(FlowDirectionProperty, typeof(NewsWindow));
            dpd2.AddValueChanged(this, new EventHandler(FlowDirectionChanged));
            m_childwindow.SetParentWindow(this);
            GlobalTools.NetworkAvailabilityChanged += NetworkChange_NetworkAddressChanged;
            // When offline at construction, the install panel is shown in place of the browser
            // area.
            if (!NS_CardTools.GlobalTools.NetAvailable()) {
                ui_webborder.Visibility = Visibility.Collapsed;
                sp_InstallWebview.Visibility = Visibility.Visible;
            }
            // handledEventsToo is true so that the wheel still reaches ListBox_MouseWheel after
            // the ListBox's own ScrollViewer has marked the event handled. That handler turns
            // vertical wheel turns into horizontal strip scrolling.
            videolist.AddHandler(Mouse.MouseWheelEvent, new MouseWheelEventHandler(this.ListBox_MouseWheel), true);
            NewsItemslist.GetInstance().QureVideoCardListComplated += QureVideosCardListComplated;
        }
        
        /// <summary>
        /// The event may arrive off the UI thread, so the body runs through Dispatcher.Invoke. Only
        /// the Init and Downloading states retry an install, and only when online with stored
        /// permission. Otherwise installaction is cleared so that a later attempt can start; the
        /// other states just log.
        /// </summary>
        private void NetworkChange_NetworkAddressChanged(object sender, EventArgs e) {
            this.Dispatcher.Invoke(new Action(() => {
                bool available = NS_CardTools.GlobalTools.NetAvailable();
                switch (WebView2.Status) {
                    case WebView2Install.InstallStatus.Init:
                    case WebView2Install.InstallStatus.Downloading:
                        CardData.sm_log.Info("WebView2 is Downloading");
                        bool IsAllowedInstallPerission = CheckInstallPermission();
                        if (available && IsAllowedInstallPerission) InstallWebView2(lbl_process, true);
                        else installaction = false;
                        break;
                    case WebView2Install.InstallStatus.Downloaded:
                        CardData.sm_log.Info("WebView2 is Downloaded");
                        break;
                    case WebView2Install.InstallStatus.Installing:
                        CardData.sm_log.Info("WebView2 is Installing");
                        break;
                    case WebView2Install.InstallStatus.Installed:
                        CardData.sm_log.Info("WebView2 is Installed");
                        break;
                }
            }));
        }

        /// <summary>
        /// Reloads the epidemic page after a display change, but only while its tab is active.
        /// IsTopic is set first so that NewsView2NavigationStart does not cancel the reload.
        /// </summary>
        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e) {
            if (ui_epidemicBorder.Visibility == Visibility.Visible) {
                CardData.sm_log.Info("SystemEvents_DisplaySettingsChanged");
                IsTopic = true;
                RefreshEpidemic();
            }
        }

        /// <summary>
        /// IsTopic is raised before reloading, because NewsView2NavigationStart cancels any
        /// topic-view navigation that runs while the flag is false.
        /// </summary>
        public void ReloadTpoic() {
            IsTopic = true;
            m_topicWebView.Reload();
        }
        protected void FlowDirectionChanged(object sender, EventArgs e) {
            m_childwindow.FlowDirection = this.FlowDirection;
        }
        /// <summary>
        /// Handles a finished query for the video strip. Results for the video flow rebind the
        /// strip and scroll it back to its first item. The result switch below then runs for any
        /// flow id and shows the network toast on unKnow or NoResponse.
        /// </summary>
        private void QureVideosCardListComplated(object sender, QureVideoCardListResultArg e) {
            if (e.FlowId == m_videoFlowId) {
                ObservableCollection<NewsItemsData> itemList = NewsItemslist.GetInstance().getVideosData(m_videoFlowId);
                if (itemList != null) {
                    videolist.DataContext = itemList;
                    // A Binding with no path binds ItemsSource to the DataContext itself, which is
                    // the collection assigned on the line above.
                    videolist.SetBinding(ListBox.ItemsSourceProperty, new System.Windows.Data.Binding());
                }
                // FindVisualChild looks only at the ListBox's direct visual children, so child can
                // be null; the null-conditional call then skips the scroll.
                var child = FindVisualChild<ScrollViewer>(videolist);
                child?.ScrollToHorizontalOffset(0);
            }
            switch (e.result) {
                case qureNewsResult.unKnow:
                case qureNewsResult.NoResponse:
                    string str = GlobalTools.GetResourceValue("IDS_Express_NetworkNotConnected").ToString();
                    ui_NetTost.Content = str;
                    ui_NetTost.Show();
                    break;
                //刷新成功且有新数据
                case qureNewsResult.Success:
                    //刷新完成
                    break;
                //刷新成功但是返回数据相同
                case qureNewsResult.AllRepeat:
                    break;
            }
        }
        /// <summary>
        /// Creates the views if they are missing, which may start an install, and stops any
        /// navigation in progress on both views. Only then does it hand a non-null item to
        /// ShowSelectedItem.
        /// </summary>
        private void OnSelectedItem(object sender, NewslistArg e) {
            if (WebView2 == null) WebView2 = new WebView2Install();
            NewNewsWebview();
            NewTopicWebview();
            m_topicWebView?.Stop();
            m_newsWebView?.Stop();
            if (e.item != null) {
                VideoView.Visibility = Visibility.Collapsed;
                ui_webborder.Visibility = Visibility.Visible;
                m_ItemData = e.item;
                ShowSelectedItem(m_ItemData);
            }
        }

        /// <summary>
        /// Routes one item by its card type. A topic card, when the runtime is installed, loads in
        /// the topic view. A video card resolves a playable URL, shows the strip and requeries it.
        /// Any other card, including a topic card without the runtime, browses detailUrl in the
        /// detail view.
        /// </summary>
        private void ShowSelectedItem(NewsItemsData item) {
            bool install = WebView2.IsWebview2Installed();
            IsSelectedFeature = true;
            m_childwindow.setContentVisibility(Visibility.Visible);
            string url = item.m_recNewsCard.detailUrl;
            // The report button on the overlay is shown only when the card carries unlike reasons
            // for onSueClicked to offer.
            if (string.IsNullOrEmpty(item.m_recNewsCard.unlikeReason)) {
                m_childwindow.ui_SueButton.Visibility = Visibility.Collapsed;
            }
            else {
                m_childwindow.ui_SueButton.Visibility = Visibility.Visible;
            }
            string type = item.m_recNewsCard.type;
            m_childwindow.SetLocation(type);
            // Each selection resets the bottom margin to 40; the video branch then enlarges it to
            // make room for the strip.
            ui_webborder.Margin = new Thickness(ui_webborder.Margin.Left, 44, 4, 40);
            if (type == TopicType && install) {
                m_childwindow.setContentVisibility(Visibility.Collapsed);
                m_newsWebView?.startNavigation();
                if (!NS_CardTools.GlobalTools.NetAvailable()) {
                    string str = GlobalTools.GetResourceValue("IDS_Express_NetworkNotConnected").ToString();
                    ui_NetTost.Content = str;
                    ui_NetTost.Show();
                    // Offline: the detail view is told that the navigation failed, and the topic
                    // view is not touched.
                    m_newsWebView.NavigationCompleted(false);
                } else {
                    // IsTopic is raised before browsertopic so that the topic view's
                    // NavigationStarting handler lets this navigation through.
                    IsTopic = true;
                    ShowTopic(false);
                    browsertopic(url);
                }
            }
            else if (type == Videos) {
                IsTopic = false;
                CloseTopic();
                //根据url获取视频播放地址
                if (NS_CardTools.GlobalTools.NetAvailable()) {
                    GetVideoUrl(item);
                    // GetBottomMargin returns 190 for a video selection, which leaves the strip
                    // visible under the player.
                    ui_webborder.Margin = new Thickness(ui_webborder.Margin.Left, 44, 4, GetBottomMargin());
                    if (install) {
                        VideoView.Visibility = Visibility.Visible;
                    }
                    // Refreshes the strip's list. The result arrives later in
                    // QureVideosCardListComplated.
                    NewsItemslist.GetInstance().QureVideoCardList(m_videoFlowId);

                } else {
                    m_newsWebView?.NavigationCompleted(false);
                }
            }
            else {
                IsTopic = false;
                CloseTopic();
                browse(url);
            }
        }
        /// <summary>
        /// Turns a card's videoInfo into something to show. A value containing the spVolumeId key
        /// is JSON for a play-info request. Exactly one returned URL is played in the HTML player,
        /// and several fall back to the detail page. A plain http value is either played directly
        /// or, for one particular host string with a non-empty detailUrl, replaced by that detail
        /// page.
        /// </summary>
        public void GetVideoUrl(NewsItemsData item) {
            // Missing or empty videoInfo or videoUrl leaves the detail view unchanged.
            if (item.m_recNewsCard.videoInfo != null && item.m_recNewsCard.videoInfo.videoUrl != null &&item.m_recNewsCard.videoInfo.videoUrl.Length>0) {
                if (item.m_recNewsCard.videoInfo.videoUrl.Contains("\"spVolumeId")) {
                    VideoData videoData = JsonSerialization.JsonToObject<VideoData>(item.m_recNewsCard.videoInfo.videoUrl);
                    if (videoData != null) {
                        try {
                            // The play-info endpoint comes from the global config object rather
                            // than the card.
                            string url = NS_CardTools.GlobalTools.g_jsonDataForSafeScan.m_HwVideoGetPlayInfoUrl;
                            HttpWebRequest requestSend = (HttpWebRequest)WebRequest.Create(url);
                            requestSend.Method = "POST";
                            VideoPostData videoPostData = new VideoPostData(videoData.spVolumeId, Convert.ToInt32(videoData.spId), 1, "504 *", item.m_recNewsCard.videoInfo.videoUrl, item.m_recNewsCard.videoInfo.videoUrl);
                            string strVideoPostData = JsonSerialization.ObjectToJson<VideoPostData>(videoPostData);
                            StringBuilder oDeviceIDBuilder = new StringBuilder(BufSize.BufSize_1K);
                            StringBuilder oDeviceTypeIDBuilder = new StringBuilder(BufSize.BufSize_512B);
                            // Fills both buffers from the native side. Only the device id goes
                            // into the form; the type buffer is not sent.
                            IPC_Base.GetDeviceIdAndType(oDeviceIDBuilder, oDeviceIDBuilder.Capacity, oDeviceTypeIDBuilder, oDeviceTypeIDBuilder.Capacity);
                            // Form body in which the device id and the serialized post data are
                            // URL-encoded. ts is the current time as a long timestamp from
                            // DateTimeUtil.
                            string data = string.Format("deviceId={0}&ts={1}&i18n=zh_CN&deviceIdType=6" +
                                "&packageName=com.galvorio.hwvplayer.youku" +
                                "&terminalType=H5&data={2}",
                                WebUtility.UrlEncode(oDeviceIDBuilder.ToString()),
                                DateTimeUtil.DateTimeToLongTimeStamp(DateTime.Now), WebUtility.UrlEncode(strVideoPostData));
                            // ContentLength has to be set from the UTF-8 byte count before the
                            // request stream is opened and written.
                            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(data);
                            requestSend.ContentLength = bytes.Length;
                            requestSend.ContentType = "application/x-www-form-urlencoded";
                            string postResponse = "";
                            using (Stream stream = requestSend.GetRequestStream()) {
                                stream.Write(bytes, 0, bytes.Length);
                            }
                            using (HttpWebResponse response = (HttpWebResponse)requestSend.GetResponse()) {
                                using (StreamReader reader = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8)) {
                                    postResponse = reader.ReadToEnd().ToString();
                                }
                            }
                            HwResponse hwModel = JsonSerialization.JsonToObject<HwResponse>(postResponse);
                            // A null model, a null list or zero URLs shows nothing. Exactly one
                            // URL plays inline. Two or more browse the card's detail page.
                            if (hwModel != null && hwModel.playURLs != null && hwModel.playURLs.Count>0) {
                                if (hwModel.playURLs.Count == 1) {
                                    browseHtml(hwModel.playURLs.First(), item.m_recNewsCard.title, item.m_recNewsCard.source);
                                }
                                else {
                                    browse(item.m_recNewsCard.detailUrl);
                                }
                            }
                        }
                        catch (Exception) {
                        }
                    }
                }
                else if (item.m_recNewsCard.videoInfo.videoUrl.Contains("http")) {
                    if (item.m_recNewsCard.videoInfo.videoUrl.Contains("vdwmto3.bdstatic") && !string.IsNullOrEmpty(item.m_recNewsCard.detailUrl)) {
                        browse(item.m_recNewsCard.detailUrl);
                    }
                    else {
                        browseHtml(item.m_recNewsCard.videoInfo.videoUrl, item.m_recNewsCard.title, item.m_recNewsCard.source);
                    }
                }
            }
        }
        protected void OnNewsItemRemoved(object sender, EventArgs e) {

        }

        protected override void OnRender(DrawingContext drawingContext) {
            base.OnRender(drawingContext);
        }

        /// <summary>
        /// Guards the topic view. While IsTopic is false, a navigation the page starts itself is
        /// cancelled. It is reopened in the detail view when the topic grid is visible, or when no
        /// current item exists or it is a topic card; otherwise it is simply dropped.
        /// </summary>
        private void NewsView2NavigationStart(object sender, CoreWebView2NavigationStartingEventArgs e) {
            CardData.sm_log.Info("NewsWindow NewsView2NavigationStart");
            if (!IsTopic) {
                NewsItemsData topicItem = NewsItemslist.GetInstance().GetCurSelect(m_newsTabePage.GetFlowId());
                if (ui_topicGrid.Visibility == Visibility.Collapsed && topicItem != null && topicItem.m_recNewsCard?.type != TopicType) {
                    e.Cancel = true;
                } else {
                    m_childwindow.setContentVisibility(Visibility.Collapsed);
                    browse(e.Uri);
                    e.Cancel = true;
                }
            }
            // Runs on every start, so IsTopic works as a one-shot pass: code that wants a topic
            // navigation must raise the flag again before each one.
            IsTopic = false;
        }

        /// <summary>
        /// At the start of a detail navigation, SetQrCode receives true and an empty string;
        /// NewsViewNavigationCompleted later passes false with the real URL.
        /// </summary>
        private void NewsViewNavigationStart(object sender, CoreWebView2NavigationStartingEventArgs e) {
            m_childwindow.SetQrCode(true, "");
        }

        /// <summary>
        /// Topic-view completion. On success it scrapes the loaded page for a detail link. On
        /// failure, the detail view is marked failed only when the network is down.
        /// </summary>
        private void NewsView2NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e) {
            CardData.sm_log.Info($"NewsWindow NewsView2NavigationCompleted[{e.IsSuccess}]");

            m_childwindow.setContentVisibility(Visibility.Collapsed);
            if (e.IsSuccess) {
                RefreshEpidemicDetail();
            } 
            else {
                if (!NS_CardTools.GlobalTools.NetAvailable()) {
                    m_newsWebView.NavigationCompleted(false);
                }
            }
        }

        /// <summary>
        /// Reads the loaded topic page through script to find a detail URL, then opens it in the
        /// detail view. InvokeJs returns JSON-encoded results, so a found link begins with a quote
        /// followed by http, and a missing element comes back as the text null.
        /// </summary>
        private async void RefreshEpidemicDetail() {
            m_childwindow.setContentVisibility(Visibility.Collapsed);
            Stopwatch sw = new Stopwatch();
            sw.Start();
              string SpliterUrl = "\"http";
              string NewsUrl = "";
              string LastCategoryUrl = "";
              // Polls for at most about 2000 ms, until the first item of the third news_list has
              // an href. Each pass awaits two scripts, so the UI thread stays free between them.
              while (!LastCategoryUrl.StartsWith(SpliterUrl) && sw.ElapsedMilliseconds < 2000) {
                LastCategoryUrl = await m_topicWebView.InvokeJs("document.getElementsByClassName(\"news_list\")[2].getElementsByClassName(\"news_item\")[0].getElementsByTagName('div')[0].getAttribute('href')");
                NewsUrl = await m_topicWebView.InvokeJs("document.getElementsByClassName(\"news_list\")[0].getElementsByClassName(\"news_item\")[0].getElementsByTagName('div')[0].getAttribute('href')");
              }
              sw.Stop();
              if (NewsUrl != null &&
                  NewsUrl.Length > 0 && NewsUrl.StartsWith(SpliterUrl)
                  && NewsUrl != "null") {
                  // Removes the surrounding JSON quotes, which leaves the bare URL to pass to
                  // browse.
                  NewsUrl = NewsUrl.TrimStart('"').TrimEnd('"');
                  NewsItemsData currentItem = NewsItemslist.GetInstance().GetCurSelect(m_newsTabePage.GetFlowId());
                // Browses only if the topic grid is still showing or the current feed item is a
                // topic card. A late result then cannot replace a different selection made during
                // the wait.
                if (ui_topicGrid.Visibility == Visibility.Visible || (currentItem != null && currentItem.m_recNewsCard?.type == TopicType)) {
                    browse(NewsUrl);
                }
            }
              else {
                // No usable URL was found within the time limit. The detail view is marked failed
                // if offline and complete otherwise, so its loading state ends either way.
                CardData.sm_log.Info("RefreshEpidemicDetail_Url:" + NewsUrl);
                if (!NS_CardTools.GlobalTools.NetAvailable()) {
                    m_newsWebView.NavigationCompleted(false);
                }
                else {
                    m_newsWebView.NavigationCompleted(true);
                }
            }
        }

        public void NewsWebviewNavigationCompleted(bool IsSuccess) {
            m_newsWebView.NavigationCompleted(IsSuccess);
        }

        /// <summary>
        /// Pop-ups from the topic page are suppressed by setting Handled, and their URL is opened
        /// in the detail view instead.
        /// </summary>
        private void NewWindowRequested(object sender, CoreWebView2NewWindowRequestedEventArgs e) {
            CardData.sm_log.Info("NewsWindow NewWindowRequested");
            //访问疫情页面一定是没有悬浮框的
            m_childwindow.setContentVisibility(Visibility.Collapsed);
            e.Handled = true;
            browse(e.Uri);
        }

        /// <summary>
        /// Sets the overlay's QR code once a detail navigation ends. For a video item while the
        /// feature tab is active, the URL comes from the card's detailUrl, or from the strip's
        /// selection when the strip and not the feed made the pick. In every other case it comes
        /// from the view's current source.
        /// </summary>
        private void NewsViewNavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e) {
            CardData.sm_log.Info("result: "+ e.IsSuccess.ToString() + " " + e.WebErrorStatus.ToString());
		
            NewsItemsData curData = m_newsTabePage.GetCurSelectedItem();
            if (curData!=null && curData.Type == Videos && ui_FeatureBorder.Visibility == Visibility.Visible) {
                if (!IsSelectedFeature) {
                    // The strip may have no selection, for example after its last video is
                    // removed, so SelectedItems is read only when it is not empty.
                    NewsItemsData selectItem = videolist.SelectedItems.Count > 0 ? videolist.SelectedItems[0] as NewsItemsData : null;
                    if (selectItem != null) {
                        curData = selectItem;
                    }
                }
                m_childwindow.SetQrCode(false, curData.m_recNewsCard.detailUrl);
            }
            else {
                m_childwindow.SetQrCode(false, m_newsWebView.GetSource());

            }
        }

        protected override void OnInitialized(EventArgs e) {
            base.OnInitialized(e);
        }

        /// <summary>
        /// Closing the main window tears this one down fully through dispose, so that its handlers
        /// and web views are released.
        /// </summary>
        private void OnMainWinodwClosing(object sender, EventArgs e) {
            dispose();
        }

        /// <summary>
        /// The global WinClosed_NewsFlow flag mirrors visibility in reverse. Showing restores the
        /// browser grid that OnClosing collapsed, and hiding calls IPC_Base.ShowPCManager.
        /// </summary>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
            bool isVisible = (bool)e.NewValue;
            GlobalTools.WinClosed_NewsFlow = !isVisible;
            if (isVisible) {
                ui_browserGrid.Visibility = Visibility.Visible;
            } else {
                NS_CardTools.IPC_Base.ShowPCManager();
            }
        }
        /// <summary>
        /// Bottom margin for the detail area: 190 when the current feed item is a video, which
        /// leaves room for the strip, and 40 otherwise.
        /// </summary>
        private int GetBottomMargin() {
            NewsItemsData curdata = m_newsTabePage.GetCurSelectedItem();
            double bottomMargin = 0;
            double videoItemHeight = 190;
            if (curdata != null && curdata.Type == Videos) {
                bottomMargin = videoItemHeight;
            } else {
                bottomMargin = 40 ;
            }
            return Convert.ToInt32(bottomMargin);
        }
        /// <summary>
        /// When maximized, the strip margins scale with the primary screen height against a base of
        /// 800. At a height of 1080, left is 1080/800*60 = 81 and right is 1080/800*73 = 98.55,
        /// which rounds to 99. Otherwise the fixed values 60 and 73 apply.
        /// </summary>
        private void NewsWindow_SizeChanged(object sender, SizeChangedEventArgs e) {
            if (this.WindowState == WindowState.Maximized) {
                int left = Convert.ToInt32(SystemParameters.PrimaryScreenHeight / 800.0 * 60);
                int right = Convert.ToInt32(SystemParameters.PrimaryScreenHeight / 800.0 * 73);
                ui_VideoMar.Margin = new Thickness(left, 0, right, 0);
            }
            else {
                ui_VideoMar.Margin = new Thickness(60, 0, 73, 0);
            }
        }
        /// <summary>
        /// The left margin of the detail area is 93 when maximized and 53 otherwise. The bottom
        /// margin always comes from GetBottomMargin, so the video strip keeps its space across
        /// state changes.
        /// </summary>
        private void ui_this_StatuChange(object sender,EventArgs e) {
            int bottommargin = GetBottomMargin();
            CardData.sm_log.Info($"Maximized GetBottomMargin:{bottommargin}");
            CardData.sm_log.Info($"SystemParameters.PrimaryScreenHeight:{SystemParameters.PrimaryScreenHeight}");
            if (this.WindowState == WindowState.Maximized) {
                ui_webborder.Margin = new Thickness(93, 44, 4, bottommargin);
            }
            else {
                ui_webborder.Margin = new Thickness(53, 44, 4, bottommargin);
            }
        }
        /// <summary>
        /// Shows text from the feed page in the network toast.
        /// </summary>
        private void OnShowTost(object sender, string str) {
            ui_NetTost.Content = str;
            ui_NetTost.Show();
        }
        #endregion

        #region 控件事件
        private object onScrollViewMouseWheel() {
            return 0;
        }
        #endregion

        //show
        public void show(string flowid, NewsItemsData itemsData = null) {
            NewNewsWebview();
            NewTopicWebview();
            if (itemsData == null) {
                CardData.sm_log.Info("Click Card'Epidemic-Tab To NewsWindows");
                // Starts the detail view's navigation state before the epidemic page loads into
                // the topic view.
                m_newsWebView?.startNavigation();
                if (WebView2.IsWebview2Installed())ShowEpidemic();
            }
            //设置选中项
            else if (itemsData != null) {
                CardData.sm_log.Info("Click Card'Featured-Tab To NewsWindows");
                if (itemsData.Type != TopicType) {
                    CloseTopic();
                    m_newsTabePage.SetCurSelectedItem(itemsData);
                    browse(itemsData.m_recNewsCard.detailUrl);
                }
                m_newsTabePage.ScrollToSelectItem();
            }
            //显示窗体
            if (ControlTools.ShowWindow(this, CmdWindowShow.SW_SHOW)) {
                // Owner ties the overlay to this window before it is shown.
                m_childwindow.Owner = this;
                m_childwindow.SetParentWindow(this);
                m_childwindow.ShowWindow();
                m_showTime = DateTime.Now;
            }
        }
        /// <summary>
        /// Shuts the window down for good. m_realQuit is set before Close so that OnClosing lets
        /// the close go through instead of hiding. The overlay and the web views are disposed, and
        /// the handlers attached in the constructor and by NewNewsWebview are detached.
        /// </summary>
        public void dispose() {
            CardData.sm_log.Info("newswindow dispose");
            m_realQuit = true;
            
            this.Close();
            CardData.Dispose();
            m_childwindow.Dispose();
            // After this, m_childwindow is null, and OnClosing and later code must not assume an
            // overlay exists.
            m_childwindow = null;
            this.IsVisibleChanged -= OnIsVisibleChanged;
            this.StateChanged -= ui_this_StatuChange;
            this.SizeChanged -= NewsWindow_SizeChanged;
            NS_CardTools.GlobalTools.MainWindowClosing -= OnMainWinodwClosing;
            m_newsTabePage.itemRemoved -= OnNewsItemRemoved;
            m_newsTabePage.ItemSelected -= OnSelectedItem;
            m_newsTabePage.showTostHandle -= OnShowTost;
            // A new delegate for the same target and method compares equal, so this removes the
            // handler added in the constructor.
            SystemEvents.DisplaySettingsChanged -= new EventHandler(SystemEvents_DisplaySettingsChanged);
            DisposeWebview();

            DependencyPropertyDescriptor dpd2 = DependencyPropertyDescriptor.FromProperty(FlowDirectionProperty, typeof(NewsWindow));
            dpd2.RemoveValueChanged(this, new EventHandler(FlowDirectionChanged));


            GlobalTools.NetworkAvailabilityChanged -= NetworkChange_NetworkAddressChanged;
            if (WebView2 != null) {
                WebView2.onPercentChange -= WebView2Install_onPercentChange;
                WebView2.onDownloadStatusSync -= WebView2Install_onDownloadStatusSync;
            }

        }

        /// <summary>
        /// Disposes each view, detaches its handlers and nulls the field. A later NewNewsWebview or
        /// NewTopicWebview call then builds fresh views.
        /// </summary>
        public void DisposeWebview() {
            if (m_topicWebView != null) {
                m_topicWebView.Dispose();
                m_topicWebView.NewsViewNavigationStart -= NewsView2NavigationStart;
                m_topicWebView.NewsViewNavigationCompleted -= NewsView2NavigationCompleted;
                m_topicWebView.NewWindowRequested -= NewWindowRequested;
                m_topicWebView = null;
            }
            if (m_newsWebView != null) {
                m_newsWebView.Dispose();
                m_newsWebView.NewsViewNavigationCompleted -= NewsViewNavigationCompleted;
                m_newsWebView.NewsViewNavigationStart -= NewsViewNavigationStart;
                m_newsWebView = null;
            }
        }
        /// <summary>
        /// With the runtime installed, this shows the browser area and builds the detail view once,
        /// wiring its navigation events. Without it, the browser and video areas are hidden and the
        /// install panel and progress handlers are set up. A silent install starts if permission
        /// was stored earlier.
        /// </summary>
        public void NewNewsWebview() {
            if (WebView2.IsWebview2Installed()) {
                ui_webborder.Visibility = Visibility.Visible;
                sp_InstallWebview.Visibility = Visibility.Collapsed;
                if (m_newsWebView == null) {
                    try {
                        // Construction can throw when the WebView2 environment is unavailable. The
                        // field then stays null and the method returns without wiring anything.
                        m_newsWebView = new NewsWebView(this, NewsWebView.ContentType.Detail);
                    } catch {
                        m_newsWebView = null;
                        CardData.sm_log.Info("m_newsWebView NewsWebView Fail,NewsWebView Environment Not Exist");
                        return;
                    }
                    ui_webborder.Child = m_newsWebView;
                    m_newsWebView.NewsViewNavigationCompleted += NewsViewNavigationCompleted;
                    m_newsWebView.NewsViewNavigationStart += NewsViewNavigationStart;
                }
            }
            else {
                VideoView.Visibility = Visibility.Collapsed;
                ui_webborder.Visibility = Visibility.Collapsed;
                // During a download the panel and handlers are left as they are. Each handler is
                // removed before it is added, so repeated calls keep exactly one subscription.
                if (WebView2.Status != WebView2Install.InstallStatus.Downloading) {
                    sp_InstallWebview.Visibility = Visibility.Visible;
                    WebView2.onPercentChange -= WebView2Install_onPercentChange;
                    WebView2.onPercentChange += WebView2Install_onPercentChange;
                    WebView2.onDownloadStatusSync -= WebView2Install_onDownloadStatusSync;
                    WebView2.onDownloadStatusSync += WebView2Install_onDownloadStatusSync;
                }

                bool IsAllowedInstallPerission = CheckInstallPermission();
                if (IsAllowedInstallPerission) {
                    InstallWebView2(lbl_process, true);
                }
            }
            
        }
        /// <summary>
        /// Builds the topic view when none exists, or afresh when reflash is true; the
        /// install-finish path uses that to get a view bound to the new runtime. It also sets the
        /// epidemic tab's visibility.
        /// </summary>
        public void NewTopicWebview(bool reflash = false) {
            if ((m_topicWebView == null)||reflash) {
                try {
                    m_topicWebView = new NewsWebView(this, NewsWebView.ContentType.Topic);
                } catch {
                    m_topicWebView = null;
                    CardData.sm_log.Info("m_topicWebView NewsWebView Fail,NewsWebView Environment Not Exist");
                    return;
                }
                ui_topicborder.Child = m_topicWebView;
                m_topicWebView.NewsViewNavigationStart += NewsView2NavigationStart;
                m_topicWebView.NewsViewNavigationCompleted += NewsView2NavigationCompleted;
                m_topicWebView.NewWindowRequested += NewWindowRequested;
            }
            int site = NS_CardTools.IPC_Base.GetCurrentSite();
            // The epidemic tab appears only when the runtime is installed, GetCurrentSite returns
            // 1 and the registry config holds a non-empty EpidemicUrl. CloseTopic and ShowTopic
            // use the same test.
            if (WebView2.IsWebview2Installed() && site == 1 && !string.IsNullOrEmpty(NS_CardTools.RegeditConfigData.getInstance().EpidemicUrl)) {
                ui_epidemicLabel.Visibility = Visibility.Visible;
                ui_epidemicStackPanel.Visibility = Visibility.Visible;
            }
            else {
                ui_epidemicLabel.Visibility = Visibility.Collapsed;
                ui_epidemicStackPanel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Reports the close first. Unless dispose requested a real quit, it logs the visible time,
        /// blanks the detail view, resets the tabs to the feed layout, cancels the close and hides.
        /// Both paths reset the window state and size for the next opening.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e) {
            NS_CardTools.IPC_Base.report("A001", "14", "02", "02_01", "", "", "", "", "news win closed", "");
            if (!m_realQuit) {
                ui_browserGrid.Visibility = Visibility.Collapsed;
                try {
                    TimeSpan duration = DateTime.Now - m_showTime;
                    DataReportModule.ReportWindowDuration(duration);
                    m_newsWebView?.Stop();
                    // Loading about:blank replaces the previous page, including any playing video,
                    // while the window stays hidden.
                    browse(blankUri.ToString());
                } catch {
                    CardData.sm_log.Error("Webbrowser close fail");
                }
                ui_logoGrid.Visibility = Visibility.Visible;
                ui_epidemicStackPanel.Visibility = Visibility.Visible;
                ui_newspageFrame.Visibility = Visibility.Visible;
                ui_topicGrid.Visibility = Visibility.Collapsed;
                // Cancelling keeps this instance alive so that show can reopen it later.
                e.Cancel = true;
                Hide();
            }
            //保证下次打开是正常窗口大小
            this.WindowState = WindowState.Normal;
            if (m_childwindow != null)
                m_childwindow.WindowState = WindowState.Normal;
            // Resizes to fit the screen the window is on, at the current DPI, so that the next
            // opening starts at a normal size.
            double dpi = GetCurrentDpiScale();
            Size screenSize = GetCurScreenSize(this);
            ChangeSizeByScreenSize(screenSize, dpi);
        }

        /// <summary>
        /// Does nothing when the topic view could not be created.
        /// </summary>
        public void browsertopic(string url) {
            m_topicWebView?.SetTopicSource(url);
        }

        /// <summary>
        /// Does nothing when the detail view could not be created.
        /// </summary>
        public void browse(string url) {
            m_newsWebView?.SetSource(url);
        }

        /// <summary>
        /// Builds a small page with a video element that plays videoUrl as mp4, with the title and
        /// source laid over it. All three values are HTML-encoded before they are inserted, so
        /// quotes or angle brackets in them stay text instead of ending the attribute or the tag.
        /// </summary>
        public void browseHtml(string videoUrl, string Title,string Source) {
            string str = @"<html>
                            <meta name=""viewport"" content=""width=device-width"">
                            <head>
                                <style type=""text/css"">
                                    .container{
                                        position:relative;
                                        width: 100%;
                                    }
                                    .container video{
                                        position: relative;
                                        z-index:0;
                                    }
                                    .overlayTitle {
                                        margin-top: -10px;
                                        float: left;
                                        left:28;
                                        font-size:20;
                                        z-index:1;
                                        color:#000000;
                                        font-family: MicrosoftYaHei;
                                        font-weight: bold;
                                    }
                                    .overlaySource {
                                        margin-top: 17px;
                                        text-align: right;
                                        right:28;    
                                        font-size:12;
                                        z-index:2;
                                        color:#000000;
                                        opacity: 0.6;
                                        font-family: MicrosoftYaHei;
                                    }
                                </style>
                            </head>
                            <body>
                                <div class=""container"">
                                    "+
                                    "<video id=\"video\" controls " +
                                    "controlslist=\"nodownload noremoteplayback noplaybackrate\" " +
                                    "disablePictureInPicture " +
                                    "style=\"width: -webkit-fill-available;\" " +
                                    " >" +
                                " <source src=\"" + WebUtility.HtmlEncode(videoUrl) + "\" type=\"video/mp4\" />" +
                            "    </video> \r\n" +
                                    "<div class=\"overlayTitle\"><p>" + WebUtility.HtmlEncode(Title) + "</p></div>" +
                                    "<div class=\"overlaySource\"><p>" + WebUtility.HtmlEncode(Source) + "</p></div>" +
                                "</div> " +
                            "</body> " +
                         "</html>";

            m_newsWebView?.SetHtml(str);
        }

        /// <summary>
        /// Shown only while the window is visible and the message is not empty; otherwise the call
        /// does nothing except log.
        /// </summary>
        public void ShowTost(string msg) {
            CardData.sm_log.Error("ShowTost");
            if (IsVisible && !string.IsNullOrEmpty(msg)) {
                detail_toast.Content = msg;
                detail_toast.Show();
            }
        }
        /// <summary>
        /// Builds the unlike-reason popup for the current item, or for the video strip's selection
        /// when the current feed item is a video. Returns early if the popup is already open, if
        /// there is no card, or if the card's unlike reasons are null.
        /// </summary>
        public void onSueClicked(Object sender, RoutedEventArgs e) {
            if (ui_unlikeReasonPopup.IsOpen) {
                return;
            }
            int marginn = 8;       //Button之间的间距

            //清除掉原来的缓存
            foreach (var headControlChild in ui_unlikeReasonPanel.Children) {
                // Click handlers are detached from the old buttons before the panel is cleared, so
                // a discarded button does not keep a reference to this window.
                var button = headControlChild as EMUI_Button;
                if (button != null) {
                    button.Click -= onUnlikeReasonClicked;
                }
            }
            ui_unlikeReasonPanel.Children.Clear();
            NewsItemsData curdata = m_newsTabePage.GetCurSelectedItem();
            if (curdata == null || curdata.m_recNewsCard == null) {
                return;
            }
            // For a video card, a non-empty strip selection replaces the feed item. If that
            // selection has no card, the popup is not opened.
            if (curdata.m_recNewsCard.type == Videos) {
                if (videolist.SelectedItems.Count>0) {
                    NewsItemsData selectItem = videolist.SelectedItems[0] as NewsItemsData;
                    int index = videolist.SelectedIndex;
                    if (selectItem != null && selectItem.m_recNewsCard != null) {
                        curdata = selectItem;
                    }
                    else {
                        return;
                    }
                }
            }
            RecNewsCard recNewsCard = curdata.m_recNewsCard;
            string recNewsCardunlikeReason = recNewsCard.unlikeReason;
            if (recNewsCardunlikeReason == null) {
                CardData.sm_log.Error("unlikeReason is null");
                return;
            }
            // Comma-separated reasons become one button each, and empty entries are skipped. For
            // example, a value of a,,b gives two buttons with the text a and b.
            string[] recNewsCardunlikeReasonArr = recNewsCardunlikeReason.Split(',');
            for (int i = 0; i < recNewsCardunlikeReasonArr.Count(); ++i) {
                if (recNewsCardunlikeReasonArr[i].Length <= 0)
                    continue;
                EMUI_Button likeControlButton = new EMUI_Button();
                likeControlButton.Height = 28;
                likeControlButton.Width = Double.NaN;       //根据内容定大小
                likeControlButton.Padding = new Thickness(8, 0, 8, 0);
                likeControlButton.SetResourceReference(EMUI_Button.ForegroundProperty, "brushTextPrimary");
                likeControlButton.SetValue(EMUI_Button.CornerRadiusProperty, new CornerRadius(14));
                likeControlButton.SetResourceReference(EMUI_Button.HoverBrushProperty, "brushStatusButton_Progress");
                likeControlButton.Margin = new Thickness(marginn);
                likeControlButton.FontSize = 12;
                string[] titles = recNewsCardunlikeReasonArr[i].Split('/');
                if (titles.Length == 0)
                    continue;
                likeControlButton.Click += onUnlikeReasonClicked;
                // The button's content is the whole reason text, which onUnlikeReasonClicked later
                // reports as the chosen reason.
                likeControlButton.Content = recNewsCardunlikeReasonArr[i];
                ui_unlikeReasonPanel.Children.Add(likeControlButton);
            }

            ui_unlikeReasonPopup.IsOpen = true;
        }

        /// <summary>
        /// Applies the chosen reason. For a video card with a strip selection, that video is
        /// reported and removed, and a neighbour is selected. Otherwise the current feed item is
        /// reported and removed, the topic view is closed, and selection falls back to the first
        /// item if removal failed. Both paths show the overlay's reduce tip.
        /// </summary>
        private void onUnlikeReasonClicked(Object sender, RoutedEventArgs e) {
            ui_unlikeReasonPopup.IsOpen = false;

            // The feed's selected index is reported for both branches, including when a strip
            // video is the one removed.
            int index = NewsItemslist.GetInstance().GetCurSelectIndex(m_newsTabePage.GetFlowId());
            RecNewsCard recNewsCard = NewsItemslist.GetInstance().GetCurSelect(m_newsTabePage.GetFlowId()).m_recNewsCard;
            Button tmpButton = sender as Button;
            if (recNewsCard !=null && tmpButton != null && recNewsCard.type==Videos) {
                if (videolist.SelectedItems.Count > 0) {
                    NewsItemsData selectItem = videolist.SelectedItems[0] as NewsItemsData;
                    int delindex= videolist.SelectedIndex;
                    if (selectItem != null) {
                        recNewsCard = selectItem.m_recNewsCard;
                        if (recNewsCard != null) {
                            DataReportModule.ReportNewsSue("14", "01", recNewsCard.cardId, m_newsTabePage.GetFlowId(), recNewsCard.cpId, index, tmpButton.Content.ToString(), recNewsCard.cpId);
                            CardData.sm_log.Info("Recommand Video onUnlikeReasonClicked button click");
                            NewsItemslist.GetInstance().RemoveVideo(selectItem);
                            // The same index is selected again, which now holds the next video; if
                            // it is past the end, the last item is selected. Removing index 2 of 3
                            // leaves 2 items, so index 1 is selected. Removing the only item gives
                            // -1, which clears the selection.
                            if (videolist.Items.Count > delindex) {
                                videolist.SelectedIndex = delindex;
                            }
                            else{
                                videolist.SelectedIndex = videolist.Items.Count - 1 ;
                            }
                        }
                    }  
                    m_childwindow.ShowReduceTipGrid();
                }
            }
            else {
                if (recNewsCard != null && tmpButton != null) {
                    DataReportModule.ReportNewsSue("14", "01", recNewsCard.cardId, m_newsTabePage.GetFlowId(), recNewsCard.cpId, index, tmpButton.Content.ToString(), recNewsCard.cpId);
                }
                bool ret = m_newsTabePage.RemoveCurSelectItem();
                //取消专题
                CloseTopic();
                // A false result sets the flow's current selection back to index 0.
                if (!ret) {

                    NewsItemslist.GetInstance().SetCurSelected(m_newsTabePage.GetFlowId(), 0);
                    CloseTopic();
                }
                CardData.sm_log.Info("unlikeReason button click");
                m_childwindow.ShowReduceTipGrid();
            }
        }

        /// <summary>
        /// Same flow as onUnlikeReasonClicked without a reason text. Returns early when the flow
        /// has no current selection. For strip videos, the strip's own index is reported rather
        /// than the feed's.
        /// </summary>
        public void onNotInterestedClicked(Object sender, RoutedEventArgs e) {
            int index = NewsItemslist.GetInstance().GetCurSelectIndex(m_newsTabePage.GetFlowId());
            NewsItemsData curdata = NewsItemslist.GetInstance().GetCurSelect(m_newsTabePage.GetFlowId());
            if (curdata == null) {
                CardData.sm_log.Info("unInterested button click select is null");
                return;
            }
            RecNewsCard recNewsCard = curdata.m_recNewsCard;
            if (recNewsCard != null && recNewsCard.type==Videos) {
                if (videolist.SelectedItems.Count > 0) {
                    NewsItemsData selectItem = videolist.SelectedItems[0] as NewsItemsData;
                    int delindex = videolist.SelectedIndex;
                    if (selectItem != null) {
                        recNewsCard = selectItem.m_recNewsCard;
                        if (recNewsCard != null) {
                            DataReportModule.ReportNewsNoInterest("14", "01", recNewsCard.cardId, m_newsTabePage.GetFlowId(), recNewsCard.cpId, delindex, recNewsCard.cpId);
                            CardData.sm_log.Info("Recommand Video unInterested button click");
                            NewsItemslist.GetInstance().RemoveVideo(selectItem);
                            // Keeps the selection at the removed video's position, or at the new
                            // last item when the removed one was last; see onUnlikeReasonClicked
                            // for the arithmetic.
                            if (videolist.Items.Count > delindex) {
                                videolist.SelectedIndex = delindex;
                            }
                            else{
                                videolist.SelectedIndex = videolist.Items.Count - 1;
                            }
                        }
                    }
                    m_childwindow.ShowReduceTipGrid();
                }
            }
            else {
                if (recNewsCard != null) {
                    DataReportModule.ReportNewsNoInterest("14", "01", recNewsCard.cardId, m_newsTabePage.GetFlowId(), recNewsCard.cpId, index, recNewsCard.cpId);
                }
                CardData.sm_log.Info("unInterested button click");
                bool ret = m_newsTabePage.RemoveCurSelectItem();
                CloseTopic();
                //取消专题
                if (!ret) {
                    NewsItemslist.GetInstance().SetCurSelected(m_newsTabePage.GetFlowId(), 0);
                    CloseTopic();
                }
                m_childwindow.ShowReduceTipGrid();
            }
        }

        private void onRefreshClicked(Object sender, RoutedEventArgs e) {
        }

        /// <summary>
        /// Closes the unlike-reason popup without reporting anything.
        /// </summary>
        private void onClosebuttonClose(Object sender, RoutedEventArgs e) {
            ui_unlikeReasonPopup.IsOpen = false;
        }

        /// <summary>
        /// Fires once scrolling has paused. It shows the overlay content again and selects the
        /// first visible feed item, or the last one when no first one could be selected.
        /// </summary>
        private void MouseWheelStop_Tick(object sender, EventArgs e) {
            //鼠标滚轮停下
            m_childwindow.setContentVisibility(Visibility.Visible);
            mouseWheelStop.Stop();
            if (!m_newsTabePage.SelectVisualFirst()) {
                m_newsTabePage.SelectVisualLast();
            }
        }

        /// <summary>
        /// Stop followed by Start restarts the countdown, so the tick comes only after the wheel
        /// has been still for a full interval.
        /// </summary>
        private void Ui_scrollView_PreviewMouseWheel(object sender, MouseWheelEventArgs e) {
            mouseWheelStop.Stop();
            mouseWheelStop.Start();
        }

        /// <summary>
        /// Tracks visible time across state changes. Minimizing reports the elapsed duration, and
        /// coming back from minimized restarts the clock. lastWindowState is updated last so that
        /// the next change can compare against it.
        /// </summary>
        private void onThisStateChanged(object sender, EventArgs e) {
            switch (WindowState) {
                case WindowState.Maximized:
                    if (lastWindowState == WindowState.Minimized) {
                        m_showTime = DateTime.Now;
                    }
                    break;
                case WindowState.Minimized:
                    TimeSpan duration = DateTime.Now - m_showTime;
                    DataReportModule.ReportWindowDuration(duration);
                    NS_CardTools.IPC_Base.report("A001", "14", "02", "02_03", "", "", "", "", "news win min", "");
                    break;
                case WindowState.Normal:
                    if (lastWindowState == WindowState.Minimized) {
                        m_showTime = DateTime.Now;
                    }
                    NS_CardTools.IPC_Base.report("A001", "14", "02", "02_02", "", "", "", "", "new win normal", "");
                    break;
            }
            lastWindowState = WindowState;
        }

        private void Ui_scrollView_PreviewStylusMove(object sender, StylusEventArgs e) {
            // The interval becomes one second and stays there for later wheel events as well.
            mouseWheelStop.Interval = TimeSpan.FromSeconds(1);
            mouseWheelStop.Stop();
            mouseWheelStop.Start();
        }

        /// <summary>
        /// Restores the feed layout: logo and feed page shown, topic grid hidden, feature tab
        /// styled as selected and the epidemic tab as unselected. The epidemic tab's visibility
        /// uses the same test as NewTopicWebview.
        /// </summary>
        public void CloseTopic() {
            ui_logoGrid.Visibility = Visibility.Visible;
            int site = NS_CardTools.IPC_Base.GetCurrentSite();
            if (WebView2.IsWebview2Installed() && site == 1 && !string.IsNullOrEmpty(NS_CardTools.RegeditConfigData.getInstance().EpidemicUrl)) {
                ui_epidemicStackPanel.Visibility = Visibility.Visible;
            }
            else {
                ui_epidemicStackPanel.Visibility = Visibility.Collapsed;
            }
            ui_newspageFrame.Visibility = Visibility.Visible;
            ui_topicGrid.Visibility = Visibility.Collapsed;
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
        /// Shows the topic grid in place of the feed page. True styles the epidemic tab as active,
        /// with top margin 60. False keeps the feature tab active for a topic card, hides the logo
        /// and epidemic tab, and uses top margin -32.
        /// </summary>
        public void ShowTopic(bool IsEpidemic) {
            if (IsEpidemic) {
                ui_webborder.Visibility = Visibility.Visible;
                ui_topicGrid.Margin = new Thickness(0,60,0,32);
                ui_logoGrid.Visibility = Visibility.Visible;
                int site = NS_CardTools.IPC_Base.GetCurrentSite();
                if (WebView2.IsWebview2Installed() && site == 1 && !string.IsNullOrEmpty(NS_CardTools.RegeditConfigData.getInstance().EpidemicUrl)) {
                    ui_epidemicStackPanel.Visibility = Visibility.Visible;
                }
                else {
                    ui_epidemicStackPanel.Visibility = Visibility.Collapsed;
                }
                ui_Feature.SetResourceReference(TextBlock.ForegroundProperty, "brushTextUnSelected");
                ui_Feature.FontWeight = FontWeights.Normal;
                ui_FeatureStackPanel.Margin = new Thickness(10, 0, 0, 0);
                ui_FeatureBorder.Visibility = Visibility.Collapsed;
                ui_epidemicLabel.SetResourceReference(TextBlock.ForegroundProperty, "brushTextSelected");
                ui_epidemicLabel.FontWeight = FontWeights.Bold;
                ui_epidemicBorder.Visibility = Visibility.Visible;
                ui_epidemicStackPanel.Margin = new Thickness(16, 4, 0, 0);
            }else {
                ui_topicGrid.Margin = new Thickness(0, -32, 0, 32);
                BrushConverter brushConverter = new BrushConverter();
                ui_logoGrid.Visibility = Visibility.Collapsed;
                ui_epidemicStackPanel.Visibility = Visibility.Collapsed;
                ui_Feature.SetResourceReference(TextBlock.ForegroundProperty, "brushTextSelected");
                ui_Feature.FontWeight = FontWeights.Bold;
                ui_FeatureBorder.Visibility = Visibility.Visible;
                ui_FeatureStackPanel.Margin = new Thickness(10, 4, 0, 0);
                ui_epidemicLabel.SetResourceReference(TextBlock.ForegroundProperty, "brushTextUnSelected");
                ui_epidemicLabel.FontWeight = FontWeights.Normal;
                ui_epidemicBorder.Visibility = Visibility.Collapsed;
                ui_epidemicStackPanel.Margin = new Thickness(16, 0, 0, 0);
            }
            ui_newspageFrame.Visibility = Visibility.Collapsed;
            ui_topicGrid.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Switches to the epidemic tab. IsTopic is raised before RefreshEpidemic so that the topic
        /// view's navigation is not cancelled.
        /// </summary>
        public void ShowEpidemic() {
            VideoView.Visibility = Visibility.Collapsed;
            ui_webborder.Margin = new Thickness(ui_webborder.Margin.Left, 44, 4, 40);
            IsTopic = true;
            ShowTopic(true);
            RefreshEpidemic();
        }

        /// <summary>
        /// Three cases. Offline with no back history: both views are marked failed and a toast is
        /// shown. Online: EpidemicUrl is loaded, or on an empty URL both views report failure and a
        /// detail scrape runs. Offline with history: a toast, a failed topic view and a scrape of
        /// the page already loaded.
        /// </summary>
        private void RefreshEpidemic() {
            if (!NS_CardTools.GlobalTools.NetAvailable() && !m_topicWebView.CanGoBack) {
                m_childwindow.setContentVisibility(Visibility.Collapsed);
                m_topicWebView.NavigationCompleted(false);
                m_newsWebView.NavigationCompleted(false);
                string str = GlobalTools.GetResourceValue("IDS_Express_NetworkNotConnected").ToString();
                ui_NetTost.Content = str;
                ui_NetTost.Show();
                // IsTopic is cleared because no topic navigation will follow to consume it.
                IsTopic = false;
            }
            else if (NS_CardTools.GlobalTools.NetAvailable()) {
                string url = NS_CardTools.RegeditConfigData.getInstance().EpidemicUrl;
                if (url != null && url.Length > 0) {
                    browsertopic(url);
                }
                else {
                    CardData.sm_log.Info("Get EpidemicUrl Fail");
                    string str = GlobalTools.GetResourceValue("IDS_Express_NetworkNotConnected").ToString();
                    ui_NetTost.Content = str;
                    ui_NetTost.Show();
                    IsTopic = false;
                    m_topicWebView.NavigationCompleted(false);
                    RefreshEpidemicDetail();
                } 
                CardData.sm_log.Info("NewWindow Click Epidemic-Tab");
                NewsItemslist.GetInstance().GetEpidemicUrlFromCache();
            }
            else {
                string str = GlobalTools.GetResourceValue("IDS_Express_NetworkNotConnected").ToString();
                ui_NetTost.Content = str;
                ui_NetTost.Show();
                IsTopic = false;
                m_topicWebView.NavigationCompleted(false);
                RefreshEpidemicDetail();
            }
        }
        /// <summary>
        /// Does nothing without an installer object. When installed, it builds any missing view,
        /// stops current loads, puts the detail view into its navigation state and opens the
        /// epidemic tab.
        /// </summary>
        private void ui_epidemicLabel_MouseUp(object sender, MouseButtonEventArgs e) {
            if (WebView2 == null) return;
            if (WebView2.IsWebview2Installed()) {
                NewNewsWebview();
                NewTopicWebview();
                CardData.sm_log.Info("NewsWindow ui_epidemicLabel_MouseUp Detail Into Loading");
                m_topicWebView?.Stop();
                m_newsWebView?.Stop();
                m_newsWebView.startNavigation();

                ShowEpidemic();
            } else {
                CardData.sm_log.Info("WebView2 is not Installed");
            }
        }

        /// <summary>
        /// Returns to the feature tab and restarts the feed at its first item through RefreshNews.
        /// </summary>
        private void ui_Feature_MouseUp(object sender, MouseButtonEventArgs e) {
            CloseTopic();
            m_newsWebView?.Stop();

            m_newsWebView?.startNavigation();

            RefreshNews();
        }
        /// <summary>
        /// Does nothing unless the window is visible. It scrolls the feed to the top, selects index
        /// 0 and shows the feed layout, with a toast when offline.
        /// </summary>
        public void RefreshNews() {
            if (this.Visibility == Visibility.Visible) {
                m_newsTabePage.SetScrollBarToTop();
                NewsItemslist.GetInstance().SetCurSelected(m_newsTabePage.GetFlowId(), 0);
                CloseTopic();

                if (!NS_CardTools.GlobalTools.NetAvailable()) {
                    string str = GlobalTools.GetResourceValue("IDS_Express_NetworkNotConnected").ToString();
                    ui_NetTost.Content = str;
                    ui_NetTost.Show();
                }
            }
        }

        /// <summary>
        /// Install button handler. The first click stores the current time as permission, which
        /// also lets later silent installs run. If the runtime is already present, InstallFinish is
        /// simulated to rebuild the views. Otherwise a status toast is shown and a non-silent
        /// install starts.
        /// </summary>
        private void InstallClick(object sender, RoutedEventArgs e) {
            bool IsAllowedInstallPerission = CheckInstallPermission();
            if (!IsAllowedInstallPerission) {
                // The time is written in the current culture's format, and CheckInstallPermission
                // parses it back with Convert.ToDateTime in that same culture.
                string isAllowInstallStr = string.Format("{0}", System.DateTime.Now);
                NS_CardTools.RegeditConfigData.getInstance().setRegedit(m_isAllowedInstallKey, isAllowInstallStr, "HKEY_CURRENT_USER\\Software\\Galvorio\\PCManager\\MiniLauncher\\", RegistryValueKind.String);
            }
            if (WebView2.IsWebview2Installed()) {
                WebView2Install_onDownloadStatusSync(this, new WebView2Install.StateEventArgs(WebView2Install.WebView2DownloadStatus.InstallFinish));
            } else {
                string str = string.Empty;
                if (NS_CardTools.GlobalTools.NetAvailable()) {
                    str = GlobalTools.GetResourceValue(m_updatingtxt).ToString();
                }
                else {
                    str = GlobalTools.GetResourceValue(m_connectNet).ToString();
                }
                if (!string.IsNullOrEmpty(str)) {
                    ShowTost(str);
                }
                EMUI_Button button = sender as EMUI_Button;
                if (null != button) InstallWebView2(button, false);
            }
        }
        /// <summary>
        /// Permission exists when the stored value parses as a date no later than now. For example,
        /// a value written at the first click passes every later check. An empty or unparsable
        /// value, or a future date, gives false.
        /// </summary>
        private bool CheckInstallPermission() {
            bool IsAllowInstall = false;
            string isAllowInstall = NS_CardTools.RegeditConfigData.getInstance().getRegedit(m_isAllowedInstallKey, "HKEY_CURRENT_USER\\Software\\Galvorio\\PCManager\\MiniLauncher\\");
            if (string.IsNullOrEmpty(isAllowInstall)) {
                IsAllowInstall = false;
            }
            else {
                try {
                    DateTime dt = Convert.ToDateTime(isAllowInstall);
                    if (dt <= DateTime.Now) {
                        IsAllowInstall = true;
                    }
                }catch (Exception) {
                    CardData.sm_log.Error("Get Install WebView2 Perission error");
                   IsAllowInstall = false;
                }
            }

            return IsAllowInstall;
        }
        /// <summary>
        /// Returns at once while another attempt holds installaction. Otherwise it logs the current
        /// status and, unless an install is already running, starts the download and install on a
        /// thread-pool task. Progress and results come back through the two installer events.
        /// </summary>
        private void InstallWebView2(EMUI_Button button, bool silent) {
            if (installaction) return;
            installaction = true;
            WebView2Install.InstallStatus InstallStatus = WebView2.Status;
            string str = string.Empty;
            switch (InstallStatus) {
                case WebView2Install.InstallStatus.Init:
                    CardData.sm_log.Info("WebView2 is Init");
                    break;
                case WebView2Install.InstallStatus.Downloading:
                    CardData.sm_log.Info("WebView2 is Downloading");
                    break;
                case WebView2Install.InstallStatus.Downloaded:
                    CardData.sm_log.Info("WebView2 is Downloaded");
                    break;
                case WebView2Install.InstallStatus.Installing:
                    CardData.sm_log.Info("WebView2 is Installing");
                    break;
                case WebView2Install.InstallStatus.Installed:
                    CardData.sm_log.Info("WebView2 is Installed");
                    break;

            }
            
            if (InstallStatus != WebView2Install.InstallStatus.Installing) {
                Task.Run(async () => {
                    await WebView2.DownloadAndInstallWebView2();
                });
            }
        }
        private void WebView2Install_onPercentChange(object sender, WebView2Install.PercentEventArgs e) {
            // The percent sign comes from the current culture (the one the current region is
            // taken from), without the user's overrides.
            CultureInfo cultureInfo = new CultureInfo(CultureInfo.CurrentCulture.Name, false);
            this.Dispatcher.BeginInvoke(new Action(()=> {
                // Logs only some steps: 1 to 9, multiples of 10 and anything above 90, and never
                // the same value twice in a row. So 45 is skipped, while 50 and 95 are logged.
                if (((e.Percent > 0 && e.Percent < 10) || e.Percent % 10 == 0 || e.Percent > 90) && m_Percent != e.Percent)
                    CardData.sm_log.Info($"client id: {e.Guid} Download Process:{e.Percent} [{e.ReceivedBytes}B/{e.TotalBytes}B]");
                lbl_process.Content = $"{e.Percent}{cultureInfo.NumberFormat.PercentSymbol}";
                // The percentage feeds both the label text and the button's progress fill.
                EMUI_Button.SetProgress(lbl_process, e.Percent);
                m_Percent = e.Percent;
            })); 
            
        }
        /// <summary>
        /// Reacts to installer status. A finished download shows the updating text. A finished
        /// install shows the done text, rebuilds both views and shows the last selected item again.
        /// Finish, failure and cancel all clear installaction so that another attempt can start.
        /// </summary>
        private void WebView2Install_onDownloadStatusSync(object sender, WebView2Install.StateEventArgs e) {
            if (e == null) return;
            switch (e.DownloadStatus) {
                case WebView2Install.WebView2DownloadStatus.DownloadSuccess:
                    CardData.sm_log.Info("WebView2 is DownloadSuccess");
                    // Invoke is synchronous, so the UI update ends before the handler returns.
                    this.Dispatcher.Invoke(new Action(()=> {
                        lbl_process.Visibility = Visibility.Visible;
                        lbl_process.Content = GlobalTools.GetResourceValue(m_updatingtxt);
                    }));
                    break;
                case WebView2Install.WebView2DownloadStatus.InstallFinish:
                    CardData.sm_log.Info("WebView2 is InstallSuccess");
                    this.Dispatcher.Invoke(new Action(()=> {
                        lbl_process.Content = GlobalTools.GetResourceValue(m_updatedtxt);
                        NewTopicWebview(true);
                        NewNewsWebview();
                        if (m_ItemData != null) {
                            ShowSelectedItem(m_ItemData);
                        }
                    }));
                    installaction = false;
                    break;
                case WebView2Install.WebView2DownloadStatus.DownloadFail:
                    CardData.sm_log.Info("WebView2 is DownloadFail");
                    installaction = false;
                    break;
                case WebView2Install.WebView2DownloadStatus.Canceled:
                    CardData.sm_log.Info("WebView2 is Download Canceled");
                    installaction = false;
                    break;
            }
        }
        private void Btn_left_Click(object sender, RoutedEventArgs e) {
            ControlButtonAction(true);
        }

        private void Btn_right_Click(object sender, RoutedEventArgs e) {
            ControlButtonAction(false);
        }
        /// <summary>
        /// Moves the strip by 145 units and clamps the result to [0, ScrollableWidth]. For example,
        /// an offset of 100 moving left becomes -45 and is clamped to 0. The arrow buttons are then
        /// updated.
        /// </summary>
        private void ControlButtonAction(bool isleft) {
            var child = FindVisualChild<ScrollViewer>(videolist);
            double offset = child.HorizontalOffset;
            if (isleft) {
                offset -= 145;
                if (offset < 0)
                    offset = 0;
            }
            else {
                offset += 145;
                if (offset > child.ScrollableWidth)
                    offset = child.ScrollableWidth;
            }
            
            child.ScrollToHorizontalOffset(offset);
            ShowControlButton(child);
        }
        /// <summary>
        /// Turns wheel input into horizontal strip scrolling: a positive delta steps left and a
        /// negative one steps right. ScrollToTop keeps the vertical offset at zero.
        /// </summary>
        private void ListBox_MouseWheel(object sender, MouseWheelEventArgs e) {
            ItemsControl listbox = (ItemsControl)sender;
            ScrollViewer child = FindVisualChild<ScrollViewer>(listbox);
            if (child != null) {
                var data = e.Delta;
                if (data > 0) {
                    child.LineLeft();
                }
                if (data < 0) {
                    child.LineRight();
                }
                ShowControlButton(child);
                child.ScrollToTop();
            }
        }
        /// <summary>
        /// The offset is rounded first. At 0 the left arrow is hidden. At a positive offset equal
        /// to ScrollableWidth the right arrow is hidden. Anywhere in between both arrows are shown.
        /// </summary>
        private void ShowControlButton(ScrollViewer scroll) {
            int HorizontalOffset = (int)Math.Round(scroll.HorizontalOffset);
            if (HorizontalOffset == 0) {
                btn_left.Visibility = Visibility.Collapsed;
            }
            else if (HorizontalOffset > 0 && (HorizontalOffset==scroll.ScrollableWidth)) {
                btn_right.Visibility = Visibility.Collapsed;
            }
            else {
                btn_right.Visibility = Visibility.Visible;
                btn_left.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Checks only the direct visual children of the element and returns the first one of type
        /// T. It returns null when the element is null or no child matches; deeper descendants are
        /// not searched.
        /// </summary>
        private T FindVisualChild<T>(DependencyObject dependency) where T : DependencyObject
        {
            T tchild = null;
            if (dependency != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(dependency); i++)
                {
                    tchild = VisualTreeHelper.GetChild(dependency, i) as T;
                    if (tchild != null) return tchild;
                }
            }
            return tchild;
        }

        /// <summary>
        /// A pick in the video strip plays the last added item. IsSelectedFeature is cleared so
        /// that the QR code follows the strip's selection.
        /// </summary>
        private void Videolist_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (e.AddedItems.Count == 0) return;
            NewsItemsData selectItem = e.AddedItems[e.AddedItems.Count-1] as NewsItemsData;
            if (selectItem == null) return;
            IsSelectedFeature = false;
            GetVideoUrl(selectItem);
        }
    }
}
