/*
 * Keeps the news card lists shown for each feed flow, plus a separate video list. It fills them
 * from a native news service on background workers and edits them on the WPF dispatcher. One
 * shared instance holds a static map from flow id to tab data. Each tab's Isbusy flag is set and
 * cleared under a lock, so only one query or database preview runs per flow at a time. A news
 * query tries up to three times, drops cards already seen in any earlier query, saves the rest to
 * the local database, then appends or refreshes the tab's items, moves the selection and raises
 * events. A style lookup started at construction supplies the feed flow id and EpidemicUrl, and
 * shows or hides the matching UI.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using NS_CardTools;
using NS_Controls;

namespace NS_CardNews
{
    /// <summary>
    /// Reachable only through GetInstance, since the constructor is private; all list state lives
    /// in the fields of that single object or in static fields.
    /// </summary>
    public class NewsItemslist
    {
		#region Member

		/// <summary>
		/// Database helper singleton, used to read the preview cards and to write fetched cards.
		/// </summary>
		readonly IDataBaseHelper _dataBaseHelper;
		/// <summary>
		/// Flow id of the video tab. SetCurSelected ignores requests for this flow, so video items
		/// never become the news selection.
		/// </summary>
		private const string m_videoFlowId = "1652";
        /// <summary>
        /// Static map from flow id to its tab data. Entries are created lazily by getNewsTabData,
        /// QureCardList, ArrangeByResult and GetPreviewFromDb, and nothing here removes them.
        /// </summary>
        private static Dictionary<string, NewsTabData> NewsDictionary = new Dictionary<string, NewsTabData>();
        /// <summary>
        /// Video tab data is kept apart from NewsDictionary, so the news methods keyed by flow id
        /// do not see it.
        /// </summary>
        private static NewsTabData VideoTabData = new NewsTabData("1652");
        private static NewsItemslist m_newsDatas = null;

        /// <summary>
        /// Upper bound on items kept in a tab after an Append; the oldest items beyond it are
        /// trimmed from the front.
        /// </summary>
        private const int MaxNumer = 36;
        /// <summary>
        /// Page size for each query, and also the multiplier for the cachedCount sent with each
        /// request.
        /// </summary>
        private const int m_newsAmount = 14;
        /// <summary>
        /// Used both as the count argument of the style request and as the number of cards read for
        /// the database preview.
        /// </summary>
        private const int m_saveNewsNum = 12;
        /// <summary>
        /// Successful pulls since the last Refresh; cachedCount is m_pullNewsTimes * m_newsAmount,
        /// so 3 pulls give "42". Both the news and the video queries increase it.
        /// </summary>
        private int m_pullNewsTimes = 0;
		private string m_flowId;
		/// <summary>
		/// Sent as refreshTimes; it starts at 1 and grows by one for each Refresh query.
		/// </summary>
		private int m_refreshTimes = 1;

        /// <summary>
        /// Increased once per QureVideoCardList call, even when that call is rejected as busy.
        /// </summary>
        private int m_VideoRefreshTimes = 0;
        private NewsTabData curSelectNews = null;

        /// <summary>
        /// RemoveItemHandler fires after a successful Remove and SelectedItemHandler after every
        /// selection change; the other handlers report query start, news query results and video
        /// query results.
        /// </summary>
        public EventHandler<NewslistArg> RemoveItemHandler = null;
        public EventHandler<NewslistArg> SelectedItemHandler = null;
        /// <summary>
        /// Carries the number of items trimmed from the front of a tab after an Append.
        /// </summary>
        public EventHandler<int> MoveScrollBar = null;
        public EventHandler<QureCardListStartArg> QureCardListStart = null;
        public EventHandler<QureCardListResultArg> QureCardListComplated = null;
        public EventHandler<QureVideoCardListResultArg> QureVideoCardListComplated = null;

        /// <summary>
        /// Guards the Isbusy flag of entries in NewsDictionary; the video tab's flag has its own
        /// lock below.
        /// </summary>
        private object checkIsBusyLocker = new object();
        private object checkVideoIsBusyLocker = new object();

        /// <summary>
        /// Card ids seen by any news or video query. The queue is shared across all flows, so a
        /// card returned for one flow is dropped for every later query. 300 is only the initial
        /// capacity.
        /// </summary>
        private Queue<string> CardQueue = new Queue<string>(300);//for removeRepeat

		#endregion

        /// <summary>
        /// Starting the style lookup here means the flow id and EpidemicUrl begin loading as soon
        /// as the shared instance is first requested.
        /// </summary>
        private NewsItemslist()
        {
			_dataBaseHelper = DataBaseHelper.GetInstance();
            QureNewsStyle();

        }

		#region Properties

		public string flowId
		{
			get
			{
				// QureNewsStyle only starts a background worker and returns, so the check below
				// can still see an empty value. In that case the fixed default is stored, and it
				// is returned from then on until GetFlowId assigns the looked-up id.
				if (m_flowId == null || m_flowId.Length == 0)
				{
					QureNewsStyle();
				}
				if (m_flowId == null || m_flowId.Length == 0)
				{
					m_flowId = "1653";
				}
				return m_flowId;
			}
			set
			{
				m_flowId = value;
			}
		}

		#endregion

		#region mix 
        /// <summary>
        /// Returns the tab for a flow, creating and registering an empty one on first use, so
        /// callers never get null.
        /// </summary>
        public NewsTabData getNewsTabData(string flowId)
        {
            if (NewsDictionary.ContainsKey(flowId))
            {
                return NewsDictionary[flowId];
            }
            else
            {
                NewsTabData newsTabData = new NewsTabData(flowId);
                NewsDictionary.Add(flowId, newsTabData);
                return NewsDictionary[flowId];
            }
        }

        /// <summary>
        /// Returns the shared video collection. QureVideoCardList replaces that collection object
        /// on every completion, so a reference taken earlier keeps pointing at the old one.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<NewsItemsData> getVideosData(string flowid)
        {
            if (VideoTabData != null)
            {
                return VideoTabData.newsItemsDatas;
            }
            return new System.Collections.ObjectModel.ObservableCollection<NewsItemsData>();
        }

        /// <summary>
        /// Creates the single instance lazily on the first call; later calls return the same
        /// object.
        /// </summary>
        public static NewsItemslist GetInstance()
        {
            if (m_newsDatas == null)
               m_newsDatas = new NewsItemslist();

            return m_newsDatas;
        }

        /// <summary>
        /// Checks and records a card id in one step under the queue's lock. The first time an id is
        /// seen it is enqueued and false is returned; every later call with that id returns true.
        /// </summary>
        private bool isRepeat(string cardId)
        {
            lock (CardQueue)
            {
                if (CardQueue.Contains(cardId))
                {
                    return true;
                }
                CardQueue.Enqueue(cardId);
                return false;
            }
        }

        public void SelectFirst()
        {
            
        }

        /// <summary>
        /// Removes an item from a flow's list, disposes it and moves the selection to a neighbour.
        /// Returns false for a null or already disposed item, an unknown flow, or an item not in
        /// the list.
        /// </summary>
        public bool Remove(string flowid, NewsItemsData itemsData)
        {
            if (itemsData == null || itemsData.IsDispose)
            {
                return false;
            }

            if (!NewsDictionary.ContainsKey(flowid))
            {
                CardData.sm_log.Warn("remove failed flowid can't find :" + flowid);
                return false;
            }
                

            System.Collections.ObjectModel.ObservableCollection<NewsItemsData> newsItemsDatas = NewsDictionary[flowid].newsItemsDatas;
            // The index is read before removal so the neighbour can be found afterwards.
            int newindex = newsItemsDatas.IndexOf(itemsData);

            // After removal the next item slides into the same index, so the index is kept unless
            // the removed item was last, in which case it steps back one. With 5 items, removing
            // index 4 gives 3; removing index 2 keeps 2, which then holds the old index 3. With a
            // single item the index becomes -1 and no selection is made.
            if(newindex < (newsItemsDatas.Count - 1))
            {
                
            }
            else
            {
                newindex--;
            }

            bool result = newsItemsDatas.Remove(itemsData);
            if (!result)
            {
                CardData.sm_log.Warn("remove failed itemsData can't find ");
                return false;
            }
            itemsData.Dispose();
            // Listeners get the flow id of the removed item before the selection moves.
            if(RemoveItemHandler != null)
            {
                RemoveItemHandler(this, new NewslistArg() { flowId = flowid });
            }
            // The bounds check also covers the list becoming empty after removal.
            if (result && newsItemsDatas.Count > newindex && newindex >= 0) {
                SetCurSelected(flowid, newsItemsDatas[newindex]);
            }
            // When fewer than 6 items remain, more are requested in Append mode; the busy check in
            // QureCardList rejects this request while a query for the flow is already running.
            if (newsItemsDatas.Count < 6)
            {
                QureCardList(flowid, QureCardListMode.Append, false);
            }
            return result;
        }

        /// <summary>
        /// Same removal for the video list, but without selection changes, events or refill.
        /// </summary>
        public bool RemoveVideo(NewsItemsData itemsData)
        {
            if (itemsData == null || itemsData.IsDispose)
            {
                return false;
            }

            if (VideoTabData == null || VideoTabData.newsItemsDatas == null || VideoTabData.newsItemsDatas.Count == 0)
            {
                return false;
            }

            bool result = VideoTabData.newsItemsDatas.Remove(itemsData);
            if (!result)
            {
                CardData.sm_log.Warn("RemoveVideo failed itemsData can't find ");
                return false;
            }

            itemsData.Dispose();
            return result;
        }

        /// <summary>
        /// Runs GetFlowId on a background worker and returns at once; callers get no completion
        /// signal.
        /// </summary>
        public void QureNewsStyle()
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (object sender, DoWorkEventArgs e) =>
            {
                GetFlowId();
            };
            worker.RunWorkerAsync();


        }

        /// <summary>
        /// Runs on a worker thread. It asks the native service for the tab styles, takes the
        /// EpidemicUrl and the feed flow id from them, then switches the epidemic UI through the
        /// dispatcher. An exception from the call, a false return or an unusable reply ends the
        /// method without changing anything.
        /// </summary>
        private void GetFlowId() {
            StringBuilder Result = new StringBuilder(BufSize.BufSize_1M);
            bool isSucceed = true;
            string requestId;
            try
            {
                CardData.sm_log.Warn("GetNewsViewStyle Request Start");
                isSucceed = IPC_CardNews.GetNewsViewStyle(m_saveNewsNum, Result, out requestId);
                CardData.sm_log.Warn("GetNewsViewStyle Request End");
            }
            catch
            {
                CardData.sm_log.Warn("GetNewsViewStyle failed in dll");
                return;
            }

            if (!isSucceed)
            {
                CardData.sm_log.Error("get newsViewStyle with wrong param, quit");
                return;
            }

            string newsViewStyle = Result.ToString();
            ResNewsStyle NewsStyle = JsonSerialization.JsonToObject<ResNewsStyle>(newsViewStyle);
            // A reply without data or newsTabStyle is logged with its request id and ignored.
            if ((NewsStyle == null) || (NewsStyle.data == null) || (NewsStyle.data.newsTabStyle == null))
            {
                CardData.sm_log.Error("get newsViewStyle wrong response requestId:" + requestId);
                return;
            }
            // Each tab is matched on its type and key. An h5 tab with the expected key and a
            // non-empty url sets EpidemicUrl; a feed tab with a non-empty flow id sets flowId. A
            // later matching tab overwrites an earlier one.
            for (int i = 0; i < NewsStyle.data.newsTabStyle.ToList().Count; i++)
            {
                NewsTabStyle tabStyle = NewsStyle.data.newsTabStyle[i];
                if (tabStyle == null)
                {
                    continue;
                }
                else if (tabStyle.tabType == "h5" && tabStyle.tabKey.ToLower() == "yiqingpc" && tabStyle.url != null && tabStyle.url.Length > 0)
                {
                    NS_CardTools.RegeditConfigData.getInstance().EpidemicUrl = tabStyle.url;
                }
                else if(tabStyle.tabKey.ToLower() == "pcfeed" && !string.IsNullOrEmpty(tabStyle.flowId))
                {
                    this.flowId = tabStyle.flowId;
                }
            }
            // UI objects may only be touched on their own thread, so both branches post their work
            // to the application dispatcher.
            int currentSite = IPC_Base.GetCurrentSite();
            // An empty EpidemicUrl hides the epidemic panels, closes the topic view and reloads
            // the news in the main window.
            if (string.IsNullOrEmpty(RegeditConfigData.getInstance().EpidemicUrl)){
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (CardNews.g_cardNews != null)
                    {
                        CardNews.g_cardNews?.CloseEpidemic();
                        CardNews.g_cardNews.ui_epidemicStackPanel.Visibility = Visibility.Collapsed;
                    }
                    if (CardData.G_Window() != null)
                    {
                        CardData.G_Window().CloseTopic();
                        CardData.G_Window().RefreshNews();
                        CardData.G_Window().ui_epidemicLabel.Visibility = Visibility.Collapsed;
                        CardData.G_Window().ui_epidemicStackPanel.Visibility = Visibility.Collapsed;
                    }
                }));
            }
            else if(currentSite == 1 && GlobalTools.IsWebview2Installed())
            {
                // The panels are shown only when a url exists, the current site is 1 and WebView2
                // is installed; in any other case they are left as they are.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (CardNews.g_cardNews != null)
                    {
                        CardNews.g_cardNews.ui_epidemicStackPanel.Visibility = Visibility.Visible;
                    }
                    if (CardData.G_Window() != null)
                    {
                        CardData.G_Window().ui_epidemicLabel.Visibility = Visibility.Visible;
                        CardData.G_Window().ui_epidemicStackPanel.Visibility = Visibility.Visible;
                    }
                }));
            }
        }

        /// <summary>
        /// Reads a tab's Isbusy flag under checkIsBusyLocker; an unknown flow counts as not busy.
        /// </summary>
        public bool IsBusy(string flowId)
        {
            if (NewsDictionary.ContainsKey(flowId))
            {
                lock (checkIsBusyLocker)
                {
                    if (NewsDictionary[flowId].Isbusy == true)
                    {
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Asks every non-null item of a flow to fetch its image again; unknown flows are ignored.
        /// </summary>
        public void FreshImage(string flowId)
        {
            if (NewsDictionary.ContainsKey(flowId))
            {
                NewsTabData newsTabData = NewsDictionary[flowId];
                foreach(NewsItemsData item in newsTabData.newsItemsDatas)
                {
                    if (item != null)
                    {
                        item.FetchImage();
                    }
                }
            }
        }
        /// <summary>
        /// Queries a page of news for a flow on a background worker and merges it into the tab.
        /// Append adds to the end. Refresh also increases m_refreshTimes and resets
        /// m_pullNewsTimes, so cachedCount goes back to 0. IsGlobalRefresh makes the method clear
        /// CardNews.g_cardNews.IsRefreshing when it finishes or is rejected as busy.
        /// </summary>
        public void QureCardList(string flowId, QureCardListMode qureCardListMode, bool IsGlobalRefresh = false)
        {
            if(qureCardListMode == QureCardListMode.Refresh)
            {
                m_refreshTimes++;
                m_pullNewsTimes = 0;
            }

            if (NewsDictionary.ContainsKey(flowId))
            {
                // The test and the set of Isbusy happen inside one lock, so two callers cannot
                // both start a query for the same flow.
                lock (checkIsBusyLocker)
                {
                    if (NewsDictionary[flowId].Isbusy == true)
                    {
                        CardData.sm_log.Info("QureCardList is busy flowId:"+ flowId);
                        if (IsGlobalRefresh)
                            CardNews.g_cardNews.IsRefreshing = false;

                        return;
                    }
                    NewsDictionary[flowId].Isbusy = true;
                }
            }
            else
            {
                NewsDictionary.Add(flowId, new NewsTabData(flowId));
            }

            // Raised synchronously on the calling thread, before any work starts.
            if(QureCardListStart != null)
            {
                QureCardListStart(this, new QureCardListStartArg() { FlowId = flowId});
            }

            // The site is read once here and captured by the worker. It chooses between the V3 and
            // the older query call, and decides whether cards of one type are kept.
            int currentSite = IPC_Base.GetCurrentSite();

            BackgroundWorker worker = new BackgroundWorker();

            worker.DoWork += (object sender, DoWorkEventArgs e) =>
            {
                CardData.sm_log.Info("thread queryNews start");
                Stopwatch _stopwatch = new Stopwatch();
                _stopwatch.Start();
                qureNewsDataResult dataResult = new qureNewsDataResult() { mode = qureCardListMode };
                List<RecNewsCard> NewsCards = new List<RecNewsCard>();
                // Parameters are built once per query, so all three tries send the same
                // refreshTimes and cachedCount.
                NewsQueryInfo newsQueryInfo = GetQureNewsPara(flowId, m_newsAmount, true);
                StringBuilder Result = new StringBuilder(BufSize.BufSize_1M);
                string requestId;
                bool IsSucceed;
                // Up to three tries, stopping early once 7 or more new cards are collected. For
                // example, 4 new cards on the first try and 5 on the second give 9 and end the
                // loop.
                int i = 3;
                while(i > 0 && NewsCards.Count < 7)
                {
                    i--;
                    try
                    {

                        if (currentSite == 1)
                        {
                            IsSucceed = IPC_CardNews.NewsQueryCardListV3(newsQueryInfo, Result, out requestId);
                        }
                        else
                        {
                            IsSucceed = IPC_CardNews.NewsQueryCardList(newsQueryInfo, Result, out requestId);
                        }

                        // m_pullNewsTimes counts only calls that report success.
                        if (IsSucceed)
                        {
                            dataResult.result = qureNewsResult.Success;
                            m_pullNewsTimes++;
                        }
                        else
                        {
                            dataResult.result = qureNewsResult.NoResponse;
                        }
                    }
                    catch
                    {
                        // An exception stops all further tries; the result is NoResponse and any
                        // cards already collected are still returned.
                        dataResult.result = qureNewsResult.NoResponse;
                        IsSucceed = false;
                        break;
                    }

                    string newsStr = Result.ToString();
                    // The body is parsed on every try. A parsed body without cards sets NoNews and
                    // an unparsable one sets NoResponse, overriding the status the call reported.
                    ResRecNews RecNews = JsonSerialization.JsonToObject<ResRecNews>(newsStr);
                    if (RecNews != null)
                    {
                        dataResult.errocode = RecNews.code;
                        if (RecNews.data != null && RecNews.data.cards != null && RecNews.data.cards.Count() > 0)
                        {
                            foreach (RecNewsCard card in RecNews.data.cards)
                            {
                                // A card is kept only if its id is new across all earlier queries,
                                // its template is supported, and, on sites other than 1, its type
                                // is not "3". isRepeat records the id before the template check,
                                // so a rejected card is also never accepted later.
                                if (!isRepeat(card.cardId))
                                {
                                    if (NewsItemTemplate.CheckCardTemplate(card))
                                    {
                                        if (currentSite != 1 && card.type == "3")
                                        {
                                            continue;
                                        }
                                        NewsCards.Add(card);
                                    }

                                }
                            }

                            CardData.sm_log.Info(string.Format("this time Query {0} news And Only {1} Added out requestId:{2}", RecNews.data.cards.Length, NewsCards.Count, requestId));
                        }
                        else
                        {
                            dataResult.result = qureNewsResult.NoNews;
                            CardData.sm_log.Info("ResRecNews Serialize Filed");
                        }
                    }
                    else
                    {
                        dataResult.result = qureNewsResult.NoResponse;
                        CardData.sm_log.Info("ResRecNews Serialize Filed requestId" + requestId);
                    }
                }

                // A successful call that yielded no new cards is reported as AllRepeat, so
                // listeners can tell it apart from an empty response.
                if (NewsCards.Count <= 0 && dataResult.result == qureNewsResult.Success)
                {
                    dataResult.result = qureNewsResult.AllRepeat;
                }

                dataResult.cards = NewsCards;
                e.Result = dataResult;
                _stopwatch.Stop();
                CardData.sm_log.Info("thread queryNews end and datatime is" + _stopwatch.Elapsed);
            };


            // BackgroundWorker raises this on the synchronization context captured by
            // RunWorkerAsync, so when the query was started from the UI thread this handler runs
            // there.
            worker.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs e) =>
            {
                // A worker exception or a missing result is reported to listeners as NoResponse.
                if (e.Error != null || e.Result == null)
                {
                    if (QureCardListComplated != null)
                    {
                        QureCardListComplated(this, new QureCardListResultArg() { mode = qureCardListMode, result = qureNewsResult.NoResponse, FlowId = flowId });
                    }
                    CardData.sm_log.Info("thread queryNews failed e.Result is null");
                }
                else
                {
                    // A result of any other type is handled like a failure and reported as
                    // NoResponse.
                    qureNewsDataResult dataResult = e.Result as qureNewsDataResult;
                    if (dataResult == null)
                    {
                        if (QureCardListComplated != null)
                        {
                            QureCardListComplated(this, new QureCardListResultArg() { mode = qureCardListMode, result = qureNewsResult.NoResponse, FlowId = flowId });
                        }
                        CardData.sm_log.Info("thread queryNews failed qureNewsDataResult is null");
                    }
                    else
                    {
                        // Fetched cards are written to the database before they are merged, so a
                        // later GetPreviewFromDb can show them.
                        SaveToDb(flowId, dataResult.cards);
                        // ArrangeByResult only queues dispatcher work, so the new items may not be
                        // in the list yet when QureCardListComplated is raised.
                        int RemoveNum = ArrangeByResult(flowId, qureCardListMode, dataResult.cards);
                        CardData.sm_log.Info("thread queryNews success qureNewsDataResult  add :" + dataResult.cards.Count);
                        if (QureCardListComplated != null)
                        {
                            QureCardListComplated(this, new QureCardListResultArg() { RemoveItemNum = RemoveNum, mode = qureCardListMode, result = dataResult.result, FlowId = flowId, errocode = dataResult.errocode });
                        }
                    }
                }
                // A global refresh is ended here, whatever the query's outcome.
                if(IsGlobalRefresh == true)
                {
                    CardData.sm_log.Info("GlobalRefresh Excute Complete");
                    CardNews.g_cardNews.IsRefreshing = false;
                }

                // The busy flag is cleared on every path, whatever the result.
                lock (checkIsBusyLocker)
                {
                    NewsDictionary[flowId].Isbusy = false;
                }
                worker.Dispose();
            };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Fetches videos for the video tab on a background worker, always with the V3 call, and
        /// replaces the video list with the result.
        /// </summary>
        public void QureVideoCardList(string flowId)
        {
            m_VideoRefreshTimes++;

            if (VideoTabData != null)
            {
                lock (checkVideoIsBusyLocker)
                {
                    if (VideoTabData.Isbusy == true)
                    {
                        CardData.sm_log.Info("QureVideoCardList is busy flowId:" + flowId);
                        return;
                    }
                    VideoTabData.Isbusy = true;
                }
            }
            else
            {
                VideoTabData = new NewsTabData(flowId);
            }


            BackgroundWorker worker = new BackgroundWorker();

            worker.DoWork += (object sender, DoWorkEventArgs e) =>
            {
                CardData.sm_log.Info("thread QureVideos start");
                Stopwatch _stopwatch = new Stopwatch();
                _stopwatch.Start();
                // The mode is fixed to Refresh because the video list is always rebuilt as a
                // whole.
                qureNewsDataResult dataResult = new qureNewsDataResult() { mode = QureCardListMode.Refresh };
                List<RecNewsCard> NewsCards = new List<RecNewsCard>();
                NewsQueryInfo newsQueryInfo = GetQureNewsPara(flowId, m_newsAmount, true);
                StringBuilder Result = new StringBuilder(BufSize.BufSize_1M);
                bool IsSucceed;
                int i = 3;

                // Same three-try loop as the news query, but cards only have to pass the repeat
                // check, with no template or type filter, and a parse failure leaves the result
                // unchanged.
                while(i > 0 && NewsCards.Count < 7)
                {
                    i--;
                    string requestId;
                    try
                    {
                        IsSucceed = IPC_CardNews.NewsQueryCardListV3(newsQueryInfo, Result, out requestId);

                        if (IsSucceed)
                        {
                            dataResult.result = qureNewsResult.Success;
                            m_pullNewsTimes++;
                        }
                        else
                        {
                            dataResult.result = qureNewsResult.NoResponse;
                        }
                    }
                    catch
                    {
                        dataResult.result = qureNewsResult.NoResponse;
                        IsSucceed = false;
                        break;
                    }

                    string newsStr = Result.ToString();
                    ResRecNews RecNews = JsonSerialization.JsonToObject<ResRecNews>(newsStr);
                    if (RecNews != null && RecNews.data != null && RecNews.data.cards != null)
                    {
                        foreach (RecNewsCard card in RecNews.data.cards)
                        {
                            if (!isRepeat(card.cardId))
                            {
                                NewsCards.Add(card);
                            }
                        }
                        CardData.sm_log.Info(string.Format("this time QureVideos{0}news And Only {1} Added requestId {2}", RecNews.data.cards.Length, NewsCards.Count, requestId));
                    }
                }
                if (NewsCards.Count <= 0 && dataResult.result == qureNewsResult.Success)
                {
                    dataResult.result = qureNewsResult.AllRepeat;
                }

                dataResult.cards = NewsCards;
                e.Result = dataResult;
                _stopwatch.Stop();
                CardData.sm_log.Info("thread queryNews end and datatime is" + _stopwatch.Elapsed);
            };


            worker.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs e) =>
            {
                // A fresh collection is assigned before the result is checked, so a failed or
                // empty query leaves the video list empty instead of keeping the old items.
                VideoTabData.newsItemsDatas = new System.Collections.ObjectModel.ObservableCollection<NewsItemsData>();
                // A worker error counts as having no result.
                qureNewsDataResult dataResult = e.Error == null ? e.Result as qureNewsDataResult : null;
                if (dataResult != null && dataResult.cards.Count > 0)
                {
                    foreach (RecNewsCard card in dataResult.cards)
                    {
                        
                        VideoTabData.newsItemsDatas.Add(new NewsItemsData(card));
                    }
                    CardData.sm_log.Info("thread QureVideos success QureVideosDataResult  add :" + dataResult.cards.Count);

                    // The completion event is raised only when at least one video was added.
                    QureVideoCardListComplated?.Invoke(this, new QureVideoCardListResultArg() { result = dataResult.result, FlowId = flowId });
                }
                else
                {
                    CardData.sm_log.Info("thread QureVideos failed QureVideosDataResult");
                }

                // The video busy flag is released on both paths, so the next QureVideoCardList
                // call is not rejected.
                lock (checkVideoIsBusyLocker)
                {
                    VideoTabData.Isbusy = false;
                }
                worker.Dispose();
            };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Sends a user feedback action on a worker and only logs the outcome; nothing is returned
        /// to the caller. An exception from the call ends the worker after a log line.
        /// </summary>
        public void FeedBackReport(FeedBackAction feedBackAction)
        {
            BackgroundWorker worker = new BackgroundWorker();

            worker.DoWork += (object sender, DoWorkEventArgs e) =>
            {
                CardData.sm_log.Info("thread FeedBackReport start");

                StringBuilder Result = new StringBuilder(BufSize.BufSize_1M);
                string requestId;
                bool IsSucceed;
                try
                {
                    CardData.sm_log.Warn("FeedBackReport Request Start");
                    IsSucceed = IPC_CardNews.FeedBackReport(feedBackAction, Result, out requestId);
                    CardData.sm_log.Warn("FeedBackReport Request End");
                }
                catch
                {
                    CardData.sm_log.Warn("FeedBackReport Request Fail");
                    IsSucceed = false ;
                    return;
                }
                

                string feedBackStr = Result.ToString();
                RecFeedBack recFeedBack = JsonSerialization.JsonToObject<RecFeedBack>(feedBackStr);
                // Success needs a parsed reply with code and desc present and code equal to the
                // fixed success string; the info field is left out of every log line.
                if (recFeedBack != null && recFeedBack.code != null && recFeedBack.desc != null)
                {
                    if (recFeedBack.code == "0000000000")
                    {
                        CardData.sm_log.Info("FeedBackReport [cardId:" + feedBackAction.cardId + "][action:" + feedBackAction.action + "][info:hidden] is Success");
                    }
                    else
                    {
                        CardData.sm_log.Info("FeedBackReport [cardId:" + feedBackAction.cardId + "][action:" + feedBackAction.action + "][info:hidden] is Fail,Result:" + recFeedBack.desc + " requestId" + requestId);
                    }
                }
                else
                {
                    CardData.sm_log.Info("FeedBackReport [cardId:" + feedBackAction.cardId + "][action:" + feedBackAction.action + "][info:hidden] is Fail requestId" + requestId);
                }
            };


            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Merges a query's cards into a flow's tab by queuing edits on the dispatcher, creating
        /// the tab first if the flow is new.
        /// </summary>
        private int ArrangeByResult(string flowId, QureCardListMode mode, List<RecNewsCard> cards)
        {

            int removeNum = 0;

			NewsTabData newsTabData = null;
			if (NewsDictionary.ContainsKey(flowId))
			{
				newsTabData = NewsDictionary[flowId];
			}
			else {
				newsTabData = new NewsTabData(flowId);
				NewsDictionary.Add(flowId, newsTabData);
			}
            if(mode == QureCardListMode.Append)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(()=>
                {
                    // Selection moves to the first item only if the tab was empty before this
                    // append, so an existing selection is kept.
                    int tempCount = newsTabData.newsItemsDatas.Count;
                    foreach (RecNewsCard card in cards)
                    {
                        newsTabData.newsItemsDatas.Add(new NewsItemsData(card));
                    }
                    if(tempCount == 0 && newsTabData.newsItemsDatas.Count > 0)
                    {
                        SetCurSelected(flowId, newsTabData.newsItemsDatas[0]);
                    }
                    
                }), DispatcherPriority.Background);

                // The total counts the incoming cards as if the queued add had already happened.
                // For example, 30 items plus 10 cards give 40, so 4 items are trimmed.
                int currentCount = newsTabData.newsItemsDatas.Count + cards.Count;

                if (currentCount > MaxNumer)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(()=>
                    {
                        int num = currentCount - MaxNumer;
                        NewsItemsData tempNews = NewsItemslist.GetInstance().GetCurSelect(flowId);
                        int index = 0;
                        // Items are removed from the front, oldest first. The loop steps past the
                        // current selection instead of removing it, and stops once enough items
                        // are gone or the list is empty.
                        while (newsTabData.newsItemsDatas.Count > 0 && num > 0)
                        {
                            if (newsTabData.newsItemsDatas[index] == tempNews)
                            {
                                index++;
                                continue;
                            }

                            newsTabData.newsItemsDatas[index].Dispose();
                            newsTabData.newsItemsDatas.RemoveAt(index);
                            num--;
                            removeNum++;
                        }

                        if (MoveScrollBar != null)
                        {
                            MoveScrollBar(this, removeNum);
                        }

                    }), DispatcherPriority.Background);
                }
            }
            else if (mode == QureCardListMode.Refresh)
            {
                // The tab is first cut down to max(cards, 7) items from the front, then the first
                // cards.Count slots are overwritten. With 3 cards the list is trimmed to 7 and
                // slots 0 to 2 are replaced, keeping 4 older items; with 10 cards it is trimmed to
                // 10 and all are replaced.
                int restCount = cards.Count > 7 ? cards.Count : 7;
                // Input priority is higher than Background, so this trim runs before the overwrite
                // queued next.
                Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                    while (newsTabData.newsItemsDatas.Count > restCount)
                    {
                        newsTabData.newsItemsDatas[0].Dispose();
                        newsTabData.newsItemsDatas.RemoveAt(0);
                    }
                }), DispatcherPriority.Input);
                

                Application.Current.Dispatcher.BeginInvoke(new Action(()=> {
                    for (int i = 0; i < cards.Count; i++)
                    {
                        RecNewsCard card = cards[i];
                        if (newsTabData.newsItemsDatas.Count > i)
                        {
                            // The old item is disposed before its slot is given the new one.
                            newsTabData.newsItemsDatas[i].Dispose();
                            newsTabData.newsItemsDatas[i] = null;
                            newsTabData.newsItemsDatas[i] = new NewsItemsData(card);
                        }
                        else
                        {
                            newsTabData.newsItemsDatas.Add(new NewsItemsData(card));
                        }
                    }
                    // After a refresh the first item is selected and the topic view in the main
                    // window is closed.
                    if(newsTabData.newsItemsDatas.Count > 0)
                    {
                        SetCurSelected(flowId, newsTabData.newsItemsDatas[0]);
                        CardData.G_Window().CloseTopic();
                    }
                    
                }), DispatcherPriority.Background);
                
            }

            return removeNum;
        }

        /// <summary>
        /// Builds the request for one news page. Device ids are copied into aaid and oaid when
        /// needaid is set, and the paging values come from m_pullNewsTimes and newsAmount, asking
        /// for 2 pages of newsAmount each.
        /// </summary>
        private NewsQueryInfo GetQureNewsPara(string flowId, int newsAmount, bool needaid = false)
        {
            NewsQueryInfo newsQueryInfo = new NewsQueryInfo("1");
            if (needaid)
            {
                newsQueryInfo.aaid = newsQueryInfo.deviceId;
                newsQueryInfo.oaid = newsQueryInfo.deviceId;
            }
            newsQueryInfo.refreshTimes = m_refreshTimes.ToString();
            newsQueryInfo.userGrant = "111";
            NewsQueryData data = new NewsQueryData() {
                cpType = "news",
                disableTopNews = "1",
                needHwVideo = "0",
                recommendFlag = "0",
                recommendType = "RECOM_TAB",
                flowId = IPC_Base.IsInChina() ? flowId : null,//non-domestic users do not pass the param of Flowid
                style = new QurNewsStyle()
                {
                    cachedCount = (m_pullNewsTimes * newsAmount).ToString(),
                    pages = 2,
                    pageSize = newsAmount,
                    refresh = "001",
                    template = new string[] { "4", "7", "15", "16", "21", "22" }
                }
            };
            newsQueryInfo.data = data;
            return newsQueryInfo;
        }

        /// <summary>
        /// Packs the card id, action and info into a new FeedBackAction.
        /// </summary>
        private FeedBackAction GetFeedBackPara(string cardId, string action, string info)
        {
            FeedBackAction para = new FeedBackAction();
            para.cardId = cardId;
            para.action = action;
            para.info = info;
            return para;
        }

        /// <summary>
        /// Fills a flow's tab from the locally saved cards, then decides from their age whether to
        /// query the service. The tab is marked busy first, so a news query cannot start in
        /// parallel; a tab that is already busy is left alone.
        /// </summary>
        public void GetPreviewFromDb(string flowId)
        {
            NewsTabData newsTabData = null;
            lock (checkIsBusyLocker)
            {
                if (NewsDictionary.ContainsKey(flowId))
                {
                    newsTabData = NewsDictionary[flowId];
                    if (newsTabData.Isbusy == true)
                    {
                        CardData.sm_log.Info("thread_getNewsFromDB busy");
                        return;
                    }
                }
                else
                {
                    newsTabData = new NewsTabData(flowId);
                    NewsDictionary.Add(flowId, newsTabData);
                }
                newsTabData.Isbusy = true;
            }

            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (object sender, DoWorkEventArgs e) =>
            {
                CardData.sm_log.Info("thread_getNewsFromDB start");
                // Reads up to m_saveNewsNum saved cards; the half-second pause after the read
                // delays the completion handler.
                e.Result = _dataBaseHelper.DB2Objects<RecNewsCard>(m_saveNewsNum);
                CardData.sm_log.Info("thread_getNewsFromDB end");
                System.Threading.Thread.Sleep(500);
            };

            worker.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs e) =>
            {
                // The flag is cleared first so the QureCardList calls below are not rejected as
                // busy.
                lock (checkIsBusyLocker)
                {
                    newsTabData.Isbusy = false;
                }
                
                if(e == null || e.Error != null || e.Result == null)
                {
                    CardData.sm_log.Error("getdata from db erro");
                    return;
                }

                List<DBdata> result = e.Result as List<DBdata>;
                CardData.sm_log.Info("thread_getNewsFromDBComplated start");
                if (result != null)
                {
                    // Starts at DateTime.MinValue, so an empty or fully filtered result counts as
                    // expired and triggers a query.
                    DateTime dbDateTime = DateTime.MinValue;
                    List<RecNewsCard> cardList = new List<RecNewsCard>();

                    // Only entries whose object is a RecNewsCard with a supported template are
                    // kept, and the newest CreatedTime among them is tracked.
                    foreach (DBdata dBdata in result)
                    {
                        RecNewsCard card = dBdata.obj as RecNewsCard;
                        if (card == null)
                        {
                            continue;
                        }
                        if (!NewsItemTemplate.CheckCardTemplate(card))
                        {
                            continue;
                        }
                        if (dbDateTime < dBdata.CreatedTime)
                        {
                            dbDateTime = dBdata.CreatedTime;
                        }
                        cardList.Add(card);
                    }

                    // data in DB not timeout
                    if (dbDateTime.AddDays(7) > DateTime.Now)
                    {
                        // If the newest card was saved 30 minutes ago, it is under 7 days old, so
                        // the cards are shown; it is also over 10 minutes old, so a fresh Append
                        // query starts too. If it was saved 5 minutes ago, the cards are only
                        // shown.
                        Application.Current.Dispatcher.BeginInvoke(new Action(()=>
                        {
                            CardData.sm_log.Info("get data from Db num:" + cardList.Count);
                            foreach (RecNewsCard card in cardList)
                            {
                                newsTabData.newsItemsDatas.Add(new NewsItemsData(card));
                            }
                        }));
                        //qure new data
                        if (dbDateTime.AddMinutes(10) < DateTime.Now)
                        {
                            QureCardList(flowId, QureCardListMode.Append, false);
                        }
                    }
                    else
                    { // data in DB timeout qure new data
                        // Expired cards are not shown; a new Append query fills the tab instead.
                        CardData.sm_log.Info("data in DB timeOut qure new data");
                        QureCardList(flowId, QureCardListMode.Append, false);
                        result.Clear();
                        
                    }
                }
                CardData.sm_log.Info("thread_getNewsFromDBComplated end");
                worker.Dispose();
            };
            try
            {
                // If the worker cannot be started, the busy flag set above is released here;
                // otherwise the tab would stay busy and reject every later query.
                worker.RunWorkerAsync();
            }
            catch
            {
                lock (checkIsBusyLocker)
                {
                    newsTabData.Isbusy = false;
                }
            }
        }

        /// <summary>
        /// Reads the stored EpidemicUrl on a worker, then starts the style lookup, which updates
        /// EpidemicUrl and the flow id and adjusts the epidemic UI.
        /// </summary>
        public void GetEpidemicUrlFromCache()
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (object sender, DoWorkEventArgs e) =>
            {
                CardData.sm_log.Info("thread_GetEpidemicUrlFromCache start");
                string epidemicUrl = NS_CardTools.RegeditConfigData.getInstance().EpidemicUrl;
                CardData.sm_log.Info("thread_GetEpidemicUrlFromCache end");
                QureNewsStyle();
            };

            worker.RunWorkerAsync();

        }

        /// <summary>
        /// Writes the cards on a worker, keyed on cardId; the caller does not wait for the write.
        /// </summary>
        public void SaveToDb(string flowId, List<RecNewsCard> queryNews)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (object sender, DoWorkEventArgs e) =>
            {
				_dataBaseHelper.Objects2DB<RecNewsCard>(queryNews, "cardId");
            };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Disposes and removes every item from index to the end. An index equal to Count is
        /// allowed and removes nothing; an index outside 0 to Count does nothing.
        /// </summary>
        public void RemoveFromIndexToEnd(string flowId, int index)
        {
            if (!NewsDictionary.ContainsKey(flowId))
            {
                CardData.sm_log.Warn("remove failed flowid can't find :" + flowId);
                return;
            }

            NewsTabData newsTabData = NewsDictionary[flowId];
            System.Collections.ObjectModel.ObservableCollection<NewsItemsData> newsItemsDatas = newsTabData.newsItemsDatas;

            if (index < 0 || index > newsItemsDatas.Count)
            {
                return;
            }

            while (newsItemsDatas.Count > index)
            {
                // Clearing CurSelectedItem keeps the tab from pointing at a disposed item.
                if (newsItemsDatas[index] == newsTabData.CurSelectedItem)
                {
                    newsTabData.CurSelectedItem = null;
                }
                newsItemsDatas[index].Dispose();
                newsItemsDatas.RemoveAt(index);
            }
        }

        /// <summary>
        /// Makes data the flow's selected item: the previous selection is marked Readed unless
        /// disposed, the new one is marked CurSelected, and SelectedItemHandler is raised. Nothing
        /// happens for the video flow, a null item, an unknown flow or an item not in the list.
        /// </summary>
        public void SetCurSelected(string flowId, NewsItemsData data) {
            if (flowId == m_videoFlowId) return;
            if (data == null)
            {
                return;
            }
            if (!NewsDictionary.ContainsKey(flowId))
            {
                CardData.sm_log.Warn("remove failed flowid can't find :" + flowId);
                return;
            }

            System.Collections.ObjectModel.ObservableCollection<NewsItemsData> newsItemsDatas = NewsDictionary[flowId].newsItemsDatas;

            if (newsItemsDatas.Contains(data))
            {
                if (NewsDictionary[flowId].CurSelectedItem != null && !NewsDictionary[flowId].CurSelectedItem.IsDispose)
                {
                    NewsDictionary[flowId].CurSelectedItem.ItemsStatus = ItemsStatus.Readed;
                }
                data.ItemsStatus = ItemsStatus.CurSelected;
                NewsDictionary[flowId].CurSelectedItem = data;

                if (SelectedItemHandler != null)
                {
                    SelectedItemHandler(this, new NewslistArg() { item = data });
                }
            }
        }

        /// <summary>
        /// Selects by position, with the same status changes and event as the item form;
        /// out-of-range indexes are ignored. Unlike the item form, it does not skip the video flow
        /// id.
        /// </summary>
        public void SetCurSelected(string flowId, int index)
        {
            if (!NewsDictionary.ContainsKey(flowId))
            {
                CardData.sm_log.Warn("remove failed flowid can't find :" + flowId);
                return;
            }

            System.Collections.ObjectModel.ObservableCollection<NewsItemsData> newsItemsDatas = NewsDictionary[flowId].newsItemsDatas;
            if (index < 0 || index >= newsItemsDatas.Count)
            {
                return;
            }
            if (NewsDictionary[flowId].CurSelectedItem != null && !NewsDictionary[flowId].CurSelectedItem.IsDispose)
            {
                NewsDictionary[flowId].CurSelectedItem.ItemsStatus = ItemsStatus.Readed;
            }

            NewsItemsData newsItemsData = NewsDictionary[flowId].newsItemsDatas[index];
            newsItemsData.ItemsStatus = ItemsStatus.CurSelected;
            NewsDictionary[flowId].CurSelectedItem = newsItemsData;

            if (SelectedItemHandler != null)
            {
                SelectedItemHandler(this, new NewslistArg() { item = newsItemsData });
            }
        }

        /// <summary>
        /// Returns the flow's selected item, or null for an unknown flow or when the selection has
        /// been disposed.
        /// </summary>
        public NewsItemsData GetCurSelect(string flowId)
        {
            if (!NewsDictionary.ContainsKey(flowId))
            {
                CardData.sm_log.Warn("remove failed flowid can't find :" + flowId);
                return null;
            }


            NewsItemsData news = NewsDictionary[flowId].CurSelectedItem;
            if (news == null || news.IsDispose)
            {
                return null;
            }
            return NewsDictionary[flowId].CurSelectedItem;
        }

        /// <summary>
        /// Returns the selection's position, or -1 for an unknown flow, for no selection, or when
        /// the selected item is no longer in the list.
        /// </summary>
        public int GetCurSelectIndex(string flowId)
        {
            if (!NewsDictionary.ContainsKey(flowId))
            {
                CardData.sm_log.Warn("remove failed flowid can't find :" + flowId);
                return -1;
            }

            return NewsDictionary[flowId].newsItemsDatas.IndexOf(NewsDictionary[flowId].CurSelectedItem);
        }
		#endregion
	}
}
