/*
 * A desktop card that shows today's remaining calendar entries fetched from a remote agenda
 * service, and opens a month calendar window when clicked. On load it shows a login tip, a
 * sync-consent tip or starts a query. A bind request must succeed (IPC_Agenda.BindSuccess) before
 * the query worker runs, and a successful bind leads straight into a query. The query worker
 * deserializes the response into m_agendaRes, and its completion handler runs parseData on the UI
 * thread: it splits normal and loop entries, drops ended ones, fills ui_list and arms a reminder
 * for the next start or end. A static ten-minute timer, network reconnects, window shows and the
 * message center start new queries, gated by the shared sm_updateTime stamp that each successful
 * query resets. Static flags and the static timer are shared by every instance; unload detaches
 * this instance's handlers, cancels its workers and disposes the list items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using log4net;
using Microsoft.Win32;
using NS_CardTools;
using NS_Common;
using NS_Controls;
using static NS_CardAgenda.AgendaLoop;

namespace NS_CardAgenda
{
    public partial class CardAgenda : Card, ICardData, ICommunication, IBigData
    {
        /// <summary>
        /// Calendar sub window; non-null only while it is open, because its close event and unload
        /// both reset it to null.
        /// </summary>
        private AgendaWindow m_window = null;
        /// <summary>
        /// Created lazily by run_qryAgenda and reused afterwards; a call made while it is busy is
        /// dropped rather than queued.
        /// </summary>
        private BackgroundWorker m_qryWorker = null;
        private BackgroundWorker m_bindWorker = null;

        /// <summary>
        /// Written by threadBind on the worker thread and read by onBindOver once the worker
        /// completes.
        /// </summary>
        private AgendaBindRes m_bindRes = null;
        /// <summary>
        /// Latest query result, replaced by threadQryAgenda on the worker thread and read by
        /// parseData on the UI thread after completion.
        /// </summary>
        private AgendaRes m_agendaRes = null;
        /// <summary>
        /// Copies of the loop entries, handed by reference to the calendar window in
        /// updateSubWindow.
        /// </summary>
        public List<AgendaDetail> m_singleDayLoopList = null;

        /// <summary>
        /// Static, so a sync click on one card lets a later network reconnect on any card retry the
        /// bind while consent is still unsaved.
        /// </summary>
        private static bool sm_syncClicked = false;

        /// <summary>
        /// Fires at the next start or end of a listed event; onNearestTimeCome stops it on each
        /// tick and setNextEventAlarm rearms it.
        /// </summary>
        private Timer m_curEventReminder = null;

        /// <summary>
        /// Static guard shared by WindowShow and the visibility handler so only one of them runs
        /// setWeekAndDate at a time.
        /// </summary>
        private static bool isSettingDay = false;
        public static ILog sm_log = NS_CardTools.Log.getLog("logger_agenda");
        public static BitmapImage sm_icon = new BitmapImage(new Uri("pack://application:,,,/DllCardAgenda;component/Resources/images/logo.png"));
        /// <summary>
        /// Filled lazily by GetCardpPreview and then kept for every instance.
        /// </summary>
        public static BitmapImage sm_preview = null;
        /// <summary>
        /// UTC time of the last successful query; starting far in the past makes the first
        /// ten-minute gap checks pass.
        /// </summary>
        private static DateTime sm_updateTime = new DateTime(1970, 1, 1);
        /// <summary>
        /// One static timer for all instances; each loaded card adds its own onReqTimeout handler,
        /// and a successful query restarts it so the ten minutes count from that query.
        /// </summary>
        private static Timer sm_timer = new Timer(10 * 60 * 1000); // 10 minutes
        private const int WaitMSeconds = 3000; // 3 seconds
        private const int m_updateMinuteGap = 10;  // 10 minutes

        /// <summary>
        /// Values of AgendaDetail.type; parseData sends Type_Loop entries down the loop path and
        /// treats all others as normal entries.
        /// </summary>
        public const int Type_Normal = 1;
        public const int Type_Loop = 2;

        /// <summary>
        /// Static, so it survives the card being rebuilt after the login window; onThisLoaded reads
        /// and clears it.
        /// </summary>
        private static bool sm_loginClicked = false;


        /*
         * Get week and day for now , and refresh its own ui
         */
        private void setWeekAndDate()
        {
            // Uses the day name from the current culture and only the day of the month; the caller
            // must be on the UI thread.
            DateTime now = DateTime.Now;
            DateTimeFormatInfo dtFormat = DateTimeFormatInfo.CurrentInfo;
            ui_week.Text = dtFormat.GetDayName(now.DayOfWeek);
            ui_date.Text = now.Day.ToString();
        }

        public CardAgenda()
        {
            // Builds the UI, fills the button captions from resources and fixes the card ID used
            // in every report and login request.
            sm_log.Info("contructing... " + this.GetHashCode());
            InitializeComponent();

            ui_syncBtn.Content = GlobalTools.GetResourceValue("IDS_Container_Agree") as string;
            ui_loginBtn.Content = GlobalTools.GetResourceValue("IDS_Express_Login") as string;

            // For languages containing "zh-", both button captions get the same fixed prefix in
            // front of the resource text.
            if (GlobalTools.g_currentLanguage.Contains("zh-"))
            {
                ui_syncBtn.Content = "立即" + ui_syncBtn.Content;
                ui_loginBtn.Content = "立即" + ui_loginBtn.Content;
            }

            m_cardID = "Cloud_calendar";
            // Gives the date text the card language, so culture-dependent text rendering follows
            // GlobalTools.g_currentLanguage rather than the system default.
            System.Windows.Markup.XmlLanguage demoLanguage = System.Windows.Markup.XmlLanguage.GetLanguage(GlobalTools.g_currentLanguage);
            ui_date.Language = demoLanguage;
        }

        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            // After a display change an open calendar window is closed and rebuilt, so it is laid
            // out again for the new screen; nothing happens when no window is open.
            if (m_window != null)
            {
                m_window.Close();
                m_window = null;
                ShowSubWindow();
            }
        }

        /// <summary>
        /// Pushes the current loop copies and normal result into the window's calendar, redraws the
        /// day dots and selects today. It needs m_window to be non-null.
        /// </summary>
        private void updateSubWindow()
        {
            m_window.ui_calendar.saveLoopAgendaList(ref m_singleDayLoopList);
            m_window.ui_calendar.saveNormalAgendaList(m_agendaRes);
            m_window.ui_calendar.showAgendaDots();
            m_window.onDayChecked(DateTime.Now);
        }
        private void onThisClicked(object arg1 ,RoutedEventArgs arg2)
        {
            // The click is reported before the tip check, so it counts even when no window opens.
            IPC_Base.report("A004", "10", "02", "02_" + m_slotID.ToString("D2"), m_cardID, BigData.GetType1(CardType), "", "", "Agenda clicked", "");

            // While the login or sync tip is showing there is no data to show, so the calendar
            // window is not opened.
            if (ui_loginTip.Visibility == Visibility.Visible || ui_syncTip.Visibility == Visibility.Visible)
            {
                return;
            }

            ShowSubWindow();
        }

        private void ShowSubWindow()
        {
            // A new window is filled with data before it is shown; its close event clears m_window
            // so the next click builds a fresh one.
            if (m_window == null)
            {
                m_window = new AgendaWindow();
                updateSubWindow();
                m_window.m_closeEvent += onSubWindowClosing;
            }

            if(m_window!=null)
                m_window.Show();
        }

        /// <summary>
        /// Opens the window on today; if it is already open it jumps back to today and brings it to
        /// the front instead of rebuilding it.
        /// </summary>
        public void ShowSubWindowToday()
        {
            if (m_window == null)
            {
                m_window = new AgendaWindow();
                updateSubWindow();
                m_window.m_closeEvent += onSubWindowClosing;
                m_window.Show();
            }
            else
            {
                m_window.ui_calendar.onTodayClicked(null, null);
                m_window.Activate();
            }
        }

        /// <summary>
        /// Detached windows are never reused; clearing the field makes ShowSubWindow create a new
        /// one.
        /// </summary>
        private void onSubWindowClosing()
        {
            m_window = null;
        }

        /// <summary>
        /// Reads the saved consent flag and logs it; other callers read the config flag directly.
        /// </summary>
        private bool syncAgreed()
        {
            bool agreed = GlobalTools.g_config.m_agendaSyncAgreed;
            sm_log.Info("agenda sync agreed:" + agreed.ToString());
            return agreed;
        }

        /// <summary>
        /// Each show* method sets exactly one of the five state panels visible. BeginInvoke makes
        /// them callable from worker and timer threads; their effects are queued, so the last one
        /// queued wins.
        /// </summary>
        private void showLoginTip()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ui_normal.Visibility = Visibility.Hidden;
                ui_loginTip.Visibility = Visibility.Visible;
                ui_syncTip.Visibility = Visibility.Hidden;
                ui_noDataNowTip.Visibility = Visibility.Hidden;
                ui_noDataTodayTip.Visibility = Visibility.Hidden;
                ui_noOtherDataTodayTip.Visibility = Visibility.Hidden;
            }));
        }

        private void showSyncTip()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ui_normal.Visibility = Visibility.Hidden;
                ui_loginTip.Visibility = Visibility.Hidden;
                ui_syncTip.Visibility = Visibility.Visible;
                ui_noDataNowTip.Visibility = Visibility.Hidden;
                ui_noDataTodayTip.Visibility = Visibility.Hidden;
                ui_noOtherDataTodayTip.Visibility = Visibility.Hidden;
            }));
        }

        private void showNormal()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ui_normal.Visibility = Visibility.Visible;
                ui_loginTip.Visibility = Visibility.Hidden;
                ui_syncTip.Visibility = Visibility.Hidden;
                ui_noDataNowTip.Visibility = Visibility.Hidden;
                ui_noDataTodayTip.Visibility = Visibility.Hidden;
                ui_noOtherDataTodayTip.Visibility = Visibility.Hidden;
            }));
        }

        /// <summary>
        /// The three no-data variants also clear ui_list so stale items are not left under the tip,
        /// while showNormal keeps the list as built.
        /// </summary>
        private void showNoDataNow()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ui_normal.Visibility = Visibility.Visible;
                ui_list.Children.Clear();
                ui_loginTip.Visibility = Visibility.Hidden;
                ui_syncTip.Visibility = Visibility.Hidden;
                ui_noDataNowTip.Visibility = Visibility.Visible;
                ui_noDataTodayTip.Visibility = Visibility.Hidden;
                ui_noOtherDataTodayTip.Visibility = Visibility.Hidden;
            }));
        }

        private void showNoDataToday()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ui_normal.Visibility = Visibility.Visible;
                ui_list.Children.Clear();
                ui_loginTip.Visibility = Visibility.Hidden;
                ui_syncTip.Visibility = Visibility.Hidden;
                ui_noDataNowTip.Visibility = Visibility.Hidden;
                ui_noDataTodayTip.Visibility = Visibility.Visible;
                ui_noOtherDataTodayTip.Visibility = Visibility.Hidden;
            }));
        }

        private void showNoOtherDataToday()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ui_normal.Visibility = Visibility.Visible;
                ui_list.Children.Clear();
                ui_loginTip.Visibility = Visibility.Hidden;
                ui_syncTip.Visibility = Visibility.Hidden;
                ui_noDataNowTip.Visibility = Visibility.Hidden;
                ui_noDataTodayTip.Visibility = Visibility.Hidden; ui_noOtherDataTodayTip.Visibility = Visibility.Visible;
            }));
        }

        /// <summary>
        /// A lost connection is only logged; on reconnect the card queries again only when the last
        /// success is more than ten minutes old.
        /// </summary>
        private void onNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            bool online = e.IsAvailable;
            if (!online)
            {
                sm_log.Info("Internet is disconnected");
                return;
            }
            sm_log.Info("Internet is reconnected");

            double gap = (DateTime.UtcNow - CardAgenda.sm_updateTime).TotalSeconds;
            if ( gap > 10 * 60)
            {
                // Waits two seconds on the event's thread before checking login, giving the
                // connection time to settle.
                System.Threading.Thread.Sleep(2000);
                bool login = GlobalTools.IsLogin();
                bool agreed = GlobalTools.g_config.m_agendaSyncAgreed;
                sm_log.Info("qry agenda after internet is reconnected ,sync agreed:" + agreed.ToString() + ",login:" + login.ToString() +",sync clicked:" + CardAgenda.sm_syncClicked.ToString());
                // Consent was clicked but not yet stored as agreed, so only the bind is retried;
                // with consent and login a normal query runs, which binds first if needed.
                if (!agreed && CardAgenda.sm_syncClicked)
                {
                    run_bind();
                }
                else if (agreed && login)
                {
                    run_qryAgenda();
                }
            }
        }

        private void onRmvThisClicked(object sender, RoutedEventArgs e)
        {
            // The removal is reported after the card is deleted from the panel.
            CardPanel.DeleteCard(this);
            IPC_Base.report("A005", "10", "02", "02_" + m_slotID.ToString("D2"), m_cardID, BigData.GetType1(CardType), "", "", "rmv agenda clicked", "");
        }

        private void onContextMenuOpened(object sender, RoutedEventArgs e)
        {
            // Compares the screen positions of the menu and the card to tell on which side the
            // menu opened.
            System.Windows.Point point1 = ui_contextMenu.PointToScreen(new System.Windows.Point(0, 0));
            System.Windows.Point point2 = this.PointToScreen(new System.Windows.Point(0, 0));

            // this.FlowDirection=="LeftToRight" mean the content of this container is arranged from left to right
            if (this.FlowDirection == FlowDirection.LeftToRight)
            {
                // In left-to-right layout a menu that opened to the left of the card is shifted
                // right by its own width; right-to-left layout gets the mirrored shift.
                if (point1.X < point2.X)
                {
                    ui_contextMenu.HorizontalOffset = ui_contextMenu.ActualWidth;
                }
            }
            else
            {
                if (point1.X > point2.X)
                {
                    ui_contextMenu.HorizontalOffset = -1 * ui_contextMenu.ActualWidth;
                }
            }
        }

        /*
         * respond timer to update week , day
         * and query agenda if condition is ok
         */
        private void onReqTimeout(object sender, ElapsedEventArgs e)
        {
            // Runs on the timer's thread: the conditions are read here and the UI update is
            // marshalled with Dispatcher.Invoke.
            bool agreed = GlobalTools.g_config.m_agendaSyncAgreed;
            bool login = GlobalTools.IsLogin();
            bool windowsClosed = GlobalTools.AllWinClosed();

            Dispatcher.Invoke(new Action(() =>
            {
                setWeekAndDate();
            }));

            sm_log.Info("timeout , agreed:" + agreed.ToString() + ",login:" + login.ToString() + ",allwindowClosed:" + windowsClosed.ToString());

            // The date text is refreshed on every tick, but a query needs consent, login and at
            // least one open window.
            if (agreed && login && !windowsClosed)
                run_qryAgenda();
        }

        /// <summary>
        /// Starts the bind on a lazily created worker; a request made while a bind is running is
        /// dropped.
        /// </summary>
        private void run_bind()
        {
            if (m_bindWorker == null)
            {
                m_bindWorker = new BackgroundWorker();
                m_bindWorker.WorkerSupportsCancellation = true;
                m_bindWorker.DoWork += threadBind;
                m_bindWorker.RunWorkerCompleted += onBindOver;
            }
            else if (m_bindWorker.IsBusy)
            {
                sm_log.Info("bind worker is busy,quit");
                return;
            }
            m_bindWorker.RunWorkerAsync();
        }

        private void onBindOver(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {

            }
            else if (e.Cancelled)
            {

            }
            else if (m_bindRes != null && m_bindRes.desc.ToUpper() == "OK")
            {
                // Only a response whose desc equals "OK", ignoring case, marks the bind as done
                // and immediately starts the query; error, cancel or any other response leaves
                // BindSuccess false.
                Dispatcher.Invoke(new Action(() =>
                {
                    IPC_Agenda.BindSuccess = true;

                    sm_log.Info("bind success , qry agenda data");
                    run_qryAgenda();
                }));

                return;
            }
            // Reached by the error, cancelled and non-OK paths alike.
            IPC_Agenda.BindSuccess = false;

        }

        /// <summary>
        /// Runs on the worker thread; the raw JSON goes into m_bindRes for onBindOver to check.
        /// </summary>
        private void threadBind(object sender, DoWorkEventArgs e)
        {
            string res = "";
            sm_log.Info("bind agenda in background thread");
            StringBuilder outBuf = new StringBuilder(BufSize.BufSize_10K);
            string traceID = "";
            // On failure it returns early, so m_bindRes keeps whatever value it had before.
            bool b = IPC_Agenda.BindAgenda(outBuf, out traceID);
            if (!b)
            {
                sm_log.Error("bind agenda failed,quit requseId: " + traceID);
                return;
            }
            res = outBuf.ToString();
            sm_log.Info("bind agenda requseId: " + traceID + " res:" + res);
            m_bindRes = JsonSerialization.JsonToObject<AgendaBindRes>(res);
        }

        /// <summary>
        /// The query always goes through the bind first: without BindSuccess only the bind runs,
        /// and onBindOver comes back here once it succeeds. The busy check comes first, so nothing
        /// starts while a query is already running.
        /// </summary>
        private void run_qryAgenda()
        {
            if (m_qryWorker == null)
            {
                m_qryWorker = new BackgroundWorker();
                m_qryWorker.WorkerSupportsCancellation = true;
                m_qryWorker.DoWork += threadQryAgenda;
                m_qryWorker.RunWorkerCompleted += onQryAgendaOver;
            }
            else if (m_qryWorker.IsBusy)
            {
                sm_log.Info("qry agenda is busy , quit");
                return;
            }
            if (!IPC_Agenda.BindSuccess)
            {
                run_bind();
            }
            else
                m_qryWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Rebuilds m_singleDayLoopList in place (cleared, or created on first use) from loopList,
        /// skipping null entries and storing each entry's copy() rather than the entry itself.
        /// </summary>
        public void saveLoopAgendaList(ref List<AgendaDetail> loopList)
        {
            if (m_singleDayLoopList != null)
            {
                m_singleDayLoopList.Clear();
            }
            else
            {
                m_singleDayLoopList = new List<AgendaDetail>();
            }

            for (int i = 0; i < loopList.Count; i++)
            {
                if (loopList[i] == null)
                {
                    continue;
                }

                AgendaDetail detail = loopList[i].copy();
                m_singleDayLoopList.Add(detail);
            }
        }

        private void parseData()
        {
            // The pending reminder is stopped first, since the list it was computed from is about
            // to be rebuilt.
            if (m_curEventReminder != null)
                m_curEventReminder.Stop();

            ui_list.Children.Clear();

            DateTime now = DateTime.Now;
            // Local midnight and the following midnight bounding today.
            DateTime todayStart = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
            DateTime todayEnd = todayStart.AddHours(24);
            try
            {
                List<AgendaDetail> originalList = new List<AgendaDetail>();
                // A missing or empty result ends here with the no-data tip; the same test in
                // onQryAgendaOver normally catches this earlier.
                if (m_agendaRes == null || m_agendaRes.data == null || m_agendaRes.data.agendaDetails == null ||
                    m_agendaRes.data.agendaDetails.Count <= 0)
                {
                    sm_log.Info("invalid agenda data , show no data now");
                    showNoDataNow();
                    return;
                }

                // An open calendar window gets the full normal result before any filtering for
                // today.
                if (m_window != null)
                {
                    m_window.ui_calendar.saveNormalAgendaList(m_agendaRes);

                }

                int count = m_agendaRes.data.agendaDetails.Count;
                sm_log.Info("original agenda cnt = " + count.ToString());

                List<AgendaDetail> loopList = new List<AgendaDetail>();
                for (int i = 0; i < count; i++)
                {
                    AgendaDetail detail = m_agendaRes.data.agendaDetails[i];
                    if (detail == null)
                        continue;

                    // Loop entries are collected separately; other entries are kept only when
                    // HasNormalAgenda(now, detail) accepts them.
                    if (detail.type == Type_Loop)
                    {
                        loopList.Add(detail);
                        continue;
                    }

                    if (HasNormalAgenda(now, detail))
                        originalList.Add(detail);
                }

                sm_log.Info("original loopList size = " + loopList.Count.ToString()+",normal agenda list size = " + originalList.Count.ToString());

                // The loop list is filtered and saved for the calendar window before FindLoopEvent
                // changes it, so the window gets the list as it stood after filterLoopList.
                filterLoopList(ref loopList);
                saveLoopAgendaList(ref loopList);
                if (m_window != null)
                {
                    sm_log.Info("subwindow exists,loopList saved to calendar");
                    updateSubWindow();
                }
                else
                {
                    sm_log.Info("subwindow not exists");
                }

                // Whatever remains in loopList after FindLoopEvent for the current time is
                // appended to today's list below.
                FindLoopEvent(ref loopList, DateTime.Now);

                for (int i = 0; i < loopList.Count; i++)
                {
                    if (loopList[i] == null)
                        continue;
                    originalList.Add(loopList[i]);

                }

                // Every entry gets the same current time as m_refDay before the sort.
                for (int i = 0; i < originalList.Count; i++)
                {
                    if (originalList[i] != null)
                        originalList[i].m_refDay = DateTime.Now;
                }

                // The order comes from AgendaDetail's own comparison; setNextEventAlarm later
                // relies on this order when it picks the first upcoming start.
                originalList.Sort();

                int todayCnt = originalList.Count;
                sm_log.Info("today agenda cnt = " + todayCnt.ToString());
                // No entries at all for today gives a different tip from the case where entries
                // exist but have all ended.
                if (todayCnt <= 0)
                {
                    showNoDataToday();
                    return;
                }

                /*
                 * remove after data from today list
                 */
                List<int> remove = new List<int>();
                for (int i = 0; i < originalList.Count; i++)
                {
                    AgendaDetail detail = originalList[i];
                    if (detail == null)
                        continue;

                    // Only timed entries can have ended; full-day entries stay for the whole day.
                    if (detail.isFullDay == 0)
                    {
                        string endTime = detail.endTime;
                        // A missing trailing "Z" is appended so the text matches the exact parse
                        // format.
                        if (!endTime.EndsWith("Z"))
                        {
                            endTime = endTime + "Z";
                        }
                        // A malformed end time throws here and lands in the catch below, which
                        // shows the no-data tip for the whole list.
                        DateTime end = DateTime.ParseExact(endTime, "yyyyMMddTHHmmssZ",
                            System.Globalization.CultureInfo.CurrentCulture);

                        if (end.CompareTo(DateTime.Now) < 0)
                            remove.Add(i);
                    }
                }

                // Indices are removed from the highest down so earlier removals don't shift later
                // ones; for example, removing [1, 3] from five entries takes out index 3 and then
                // index 1.
                for (int i = remove.Count - 1; i >= 0; i--)
                {
                    originalList.RemoveAt(remove[i]);
                }

                int cnt = originalList.Count;
                sm_log.Info("rest agenda cnt = " + cnt.ToString());
                if (cnt <= 0)
                {
                    showNoOtherDataToday();
                    return;
                }

                sm_log.Info("alist.size = " + originalList.Count.ToString());

                // Each remaining entry becomes an AgendaItem in sorted order; the scroll and wheel
                // handlers depend on how many there are.
                for (int i = 0; i < originalList.Count; i++)
                {
                    AgendaDetail detail = originalList[i];
                    if (detail == null)
                        continue;

                    AgendaItem item = new AgendaItem();
                    item.SetInfo(detail);
                    ui_list.Children.Add(item);
                }

                showNormal();
                // Runs after the list is filled, because the alarm is computed from the items in
                // ui_list.
                setNextEventAlarm();
            }
            catch
            {
                // Any exception while building the list, such as a bad time string, ends in the
                // no-data tip instead of a half-built list.
                sm_log.Error("parse data went wrong , show no data now , " + this.GetHashCode());
                showNoDataNow();
            }
        }

        /// <summary>
        /// Runs when the query worker finishes; errors are only logged, a cancel does nothing, and
        /// an empty result shows the no-data tip.
        /// </summary>
        private void onQryAgendaOver(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                sm_log.Error("qry agenda error");

            }
            else if (e.Cancelled)
            {
            }
            else if (m_agendaRes == null || m_agendaRes.data == null ||
                m_agendaRes.data.agendaDetails == null ||
                m_agendaRes.data.agendaDetails.Count <= 0)
            {
                showNoDataNow();
            }
            else
            {
                // parseData touches ui_list and so runs synchronously on the UI thread.
                Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        parseData();
                    }
                    catch (Exception exception)
                    {
                        // The exception message is passed through StripNonEnglish before it is
                        // logged.
                        String tmp = exception.Message;
                        GlobalTools.StripNonEnglish(ref tmp);
                        sm_log.Error("parse data in background thread failed,msg:" + tmp);
                    }
                }));
            }

        }

        /// <summary>
        /// Arms m_curEventReminder for the earlier of two moments: the first upcoming start in list
        /// order, and the earliest upcoming end. It needs createEventReminder to have run. For
        /// example, at 10:00 with one item starting at 11:00 and another ending at 10:30, the alarm
        /// is 10:30:01 and the interval is 1801000 ms.
        /// </summary>
        private void setNextEventAlarm()
        {
            // The two-day default stands only when no candidate is found, and then no alarm is
            // set.
            DateTime alarm1 = DateTime.Now;
            alarm1 = alarm1.AddDays(2);
            bool set1 = false;
            for (int i = 0; i < ui_list.Children.Count; i++)
            {
                AgendaItem item = ui_list.Children[i] as AgendaItem;
                // Full-day items and items already marked as current are skipped, and so are
                // starts already past; because the list is sorted, the first match is taken.
                if (item == null || item.IsFullDay() || item.m_isNow)
                {
                    continue;
                }

                if (item.m_start.CompareTo(DateTime.Now) < 0)
                    continue;
                alarm1 = item.m_start;
                sm_log.Info("found event with start time most recently:"+alarm1.ToLongTimeString());
                set1 = true;
                break;
            }

            DateTime alarm2 = DateTime.Now;
            alarm2 = alarm2.AddDays(2);
            bool set2 = false;
            // Scans every timed item and keeps the smallest end that is not yet past.
            for (int i = 0; i < ui_list.Children.Count; i++)
            {
                AgendaItem item = ui_list.Children[i] as AgendaItem;
                if (item == null || item.IsFullDay())
                {
                    continue;
                }
                if (item.m_end < DateTime.Now)
                    continue;

                if (!set2)
                {
                    alarm2 = item.m_end;
                    sm_log.Info("found event with end time most recently:" + alarm2.ToLongTimeString());
                    set2 = true;
                }

                else
                {
                    if (alarm2.CompareTo(item.m_end) > 0)
                    {
                        alarm2 = item.m_end;
                    }
                }
            }

            // The earlier of the two candidates wins; if only one was found, the other still holds
            // the two-day default and loses.
            DateTime alarm = alarm1;
            if (alarm1.CompareTo(alarm2) > 0)
            {
                alarm = alarm2;
            }

            if (set1 || set2)
            {
                // One second is added so the handler runs just after the boundary, when that item
                // already counts as ended or started.
                alarm = alarm.AddSeconds(1);

                // Truncated to whole seconds; a moment already past gives zero or less and the
                // timer is left stopped.
                int secs = (int)(alarm - DateTime.Now).TotalSeconds;

                sm_log.Info("next alarm is at " + alarm.ToLongTimeString() + ", secs = " + secs.ToString());
                if (secs > 0)
                {
                    m_curEventReminder.Interval = secs * 1000;
                    m_curEventReminder.Start();
                }
            }
        }

        /// <summary>
        /// Creates the reminder timer and attaches its handler only once per instance; unload
        /// clears it so the next load creates a new one.
        /// </summary>
        private void createEventReminder()
        {
            if (m_curEventReminder == null)
            {
                m_curEventReminder = new Timer();
                m_curEventReminder.Elapsed += onNearestTimeCome;
            }

        }

        private void onNearestTimeCome(object sender, ElapsedEventArgs e)
        {
            // Stopped at once because the timer repeats by default; setNextEventAlarm restarts it
            // with a new interval.
            m_curEventReminder.Stop();
            DateTime now = DateTime.Now;
            sm_log.Info("nearest time come , refresh ui");
            // The timer fires on a pool thread, so all list changes are marshalled to the UI
            // thread.
            Dispatcher.Invoke(new Action(() =>
            {
                /*
                * remove ended data from today's list
                * notice: full day event can continue to show
                */
                List<int> remove = new List<int>();
                // Timed items whose end is past are collected and then removed from the highest
                // index down.
                for (int i = 0; i < ui_list.Children.Count; i++)
                {
                    AgendaItem item = ui_list.Children[i] as AgendaItem;
                    if (item == null || item.IsFullDay())
                    {
                        continue;
                    }

                    if (item.m_end.CompareTo(now) < 0)
                    {
                        remove.Add(i);
                    }
                }
                for (int i = remove.Count - 1; i >= 0; i--)
                {
                    ui_list.Children.RemoveAt(remove[i]);
                }

                /*
                 * refresh current event info
                 */
                for (int i = 0; i < ui_list.Children.Count; i++)
                {
                    AgendaItem item = ui_list.Children[i] as AgendaItem;
                    // Full-day and loop items are left as they are; other items recompute their
                    // current-event marker.
                    if (item == null || item.IsFullDay() || item.IsLoopEvent())
                        continue;
                    item.refreshStick();
                }

                setNextEventAlarm();

                // When the last item has gone, the card switches to the "no other events today"
                // tip.
                if (ui_list.Children.Count <= 0)
                {
                    showNoOtherDataToday();
                }
            }));
        }

        /// <summary>
        /// Returns "BYDAY=" plus a two-letter weekday code for a "yyyyMMdd" string, or an empty
        /// string for any other length; a non-numeric part throws in Convert.ToInt32.
        /// </summary>
        private string CaculateWeekDay(string dataTime)
        {
            if (dataTime.Length != 8)
            {
                return "";
            }

            int year = Convert.ToInt32(dataTime.Substring(0, 4));  //	年
            int month = Convert.ToInt32(dataTime.Substring(4, 2));  //	月
            int day = Convert.ToInt32(dataTime.Substring(6, 2));    // 日
            string[] week = { "SU", "MO", "TU", "WE", "TH", "FR", "SA" };
            // January and February are counted as months 13 and 14 of the same year, with the day
            // reduced by one in a leap year; from March on, the day is increased by one instead.
            if (month < 3)
            {
                month += 12;
                if ((year % 400 == 0) || ((year % 100 != 0) && (year % 4 == 0)))
                {
                    day--;
                }
            }
            else
            {
                day++;
            }
            // The weighted sum of day, month and year terms, modulo 7, indexes the week array,
            // where index 0 is "SU".
            return "BYDAY=" + week[(day + 2 * month + 3 * (month + 1) / 5 + year + year / 4 - year / 100 + year / 400) % 7];
        }

        /// <summary>
        /// Adjusts loop entries in m_agendaRes in place right after parsing. It needs data and
        /// agendaDetails to be non-null; otherwise the exception reaches the parse-error catch in
        /// threadQryAgenda.
        /// </summary>
        private void resetSpecialData()
        {
            for (int i = 0; i < m_agendaRes.data.agendaDetails.Count; i++)
            {
                if (m_agendaRes.data.agendaDetails[i].type == CardAgenda.Type_Loop)
                {
                    // A weekly rule without a BYDAY part gets one derived from the first eight
                    // characters of the start time.
                    if (m_agendaRes.data.agendaDetails[i].cycleRule.Contains("FREQ=WEEKLY") && !m_agendaRes.data.agendaDetails[i].cycleRule.Contains("BYDAY="))
                    {
                        String sPour = CaculateWeekDay(m_agendaRes.data.agendaDetails[i].startTime.Substring(0, 8));
                        m_agendaRes.data.agendaDetails[i].cycleRule += ";";
                        m_agendaRes.data.agendaDetails[i].cycleRule += sPour;
                    }
                    //避免一些周期联系的跨年问题；比如2016年12月覆盖2017年01月，2017年1月的日程会丢失；遂特殊处理
                    DateTime dtStart = m_agendaRes.data.agendaDetails[i].GetStartTime();
                    DateTime dtEnd = m_agendaRes.data.agendaDetails[i].GetEndTime();
                    //只处理startYear <endYear，uColud会为跨年循环日程修复数据；此处月份还未修复遂保险起见以开始时间为主
                    if (dtEnd.Year > dtStart.Year)
                    {
                        // For an entry that ends in a later year than it starts, the original end
                        // time goes into the rule as UNTIL, and the end time's four-digit year
                        // prefix is replaced by the start year.
                        string tmp = m_agendaRes.data.agendaDetails[i].endTime;
                        String sPour = ";UNTIL=" + tmp;
                        m_agendaRes.data.agendaDetails[i].cycleRule += sPour;

                        tmp = tmp.Remove(0, 4);
                        tmp = tmp.Insert(0, dtStart.Year.ToString());
                        m_agendaRes.data.agendaDetails[i].endTime = tmp;
                    }
                    else
                    {

                    }
                }
                else
                {

                }
            }
        }

        /// <summary>
        /// Runs on the worker thread. It tries the query up to three times with a one-second pause
        /// after each failed try, then reads whatever is in the buffer.
        /// </summary>
        private void threadQryAgenda(object sender, DoWorkEventArgs e)
        {
            string res = "";
            sm_log.Info("qry agenda in background thread");
            StringBuilder outBuf = new StringBuilder(BufSize.BufSize_1M);
            string traceID = "";

            int cnt = 0;
            while (cnt++ < 3)
            {
               if(IPC_Agenda.QryAgenda(outBuf, out traceID))
                {
                    break;
                }
               System.Threading.Thread.Sleep(1000);
               sm_log.Info(string.Format("try qry agenda {0}",cnt));
            }

            res = outBuf.ToString();

            // An empty response returns without touching m_agendaRes or the update stamp, so the
            // previous result is shown again.
            if (string.IsNullOrEmpty(res))
            {
                sm_log.Info("threadQryAgenda failed");
                return;
            }

            // Cleared before parsing, so a response that fails to parse leaves no result and the
            // completion handler shows the no-data tip.
            m_agendaRes = null;
            try
            {
                m_agendaRes = JsonSerialization.JsonToObject<AgendaRes>(res);
                // The loop rules are patched here, on the worker thread, before parseData or the
                // calendar window read them.
                resetSpecialData();
            }
            catch
            {
                sm_log.Error("qry agenda res parse error requestId:" + traceID + ": " + res);
                return;
            }

            // Logs the text of every entry; any failure here is ignored so logging cannot stop the
            // update.
            try
            {
                List<AgendaDetail> tmplist = m_agendaRes.data.agendaDetails;
                string json = "";
                foreach (AgendaDetail d in tmplist)
                {
                    json += d.text();
                }
                sm_log.Info("original data:" + json);
            }
            catch
            {
            }

            if (m_agendaRes == null)
            {
                sm_log.Error("qry agenda res invalid:" + res);
            }
            else
            {

                // A successful parse records the time and restarts the shared timer, which
                // postpones the next periodic query by a full ten minutes.
                sm_updateTime = DateTime.UtcNow;
                sm_timer.Stop();
                sm_timer.Start();
            }
        }

        #region 种子调用函数,需要具体实现
        public string getCardBrief()
        {
            string brief = GlobalTools.GetResourceValue("IDS_Agenda_Brief") as string;
            if (brief == null)
                return "";

            // The "{0}" placeholder in the resource text is filled with the fixed value "7"; a
            // missing resource gives an empty string.
            brief = brief.Replace("{0}", "7");
            return brief;
        }
        public string getCardDeveloper()
        {
            return GlobalTools.GetResourceValue("IDS_ServMkt_DeveloperHW").ToString();
        }
        public string getCardID()
        {
            return m_cardID;
        }
        public string getCardIntroBody()
        {
            string bodyContent = GlobalTools.GetResourceValue("IDS_Agenda_Intro") as string;
            if (bodyContent == null)
                return "";
            bodyContent = bodyContent.Replace("{0}", "7");
            return bodyContent;
        }

        public string getCardName()
        {
            return GlobalTools.GetResourceValue("IDS_Agenda_Agenda") as string;
        }
        public override BitmapImage GetCardpPreview()
        {
            // The preview image is built once, from the zh or the English resource depending on
            // the language prefix, and then cached statically.
            if (sm_preview == null)
            {
                if (NS_CardTools.GlobalTools.g_currentLanguage.StartsWith("zh"))
                    sm_preview = new BitmapImage(new Uri("pack://application:,,,/DllCardAgenda;component/Resources/images/preview.png"));
                else
                {
                    sm_preview = new BitmapImage(new Uri("pack://application:,,,/DllCardAgenda;component/Resources/images/preview_en.png"));
                }
            }
            return sm_preview;
        }
        public BitmapImage[] getCardPreview()
        {
            return new BitmapImage[] { GetCardpPreview() };
        }
        public string getCardPrivateDeclaim()
        {
            return "";
        }
        public Version getCardVersion()
        {
            return new Version(0, 0, 0, 1);
        }
        public BitmapImage getIcon()
        {
            return sm_icon;
        }

        /// <summary>
        /// Opening the message center starts a query only when the last success is at least ten
        /// minutes old.
        /// </summary>
        public void onMsgCenterOpened()
        {
            sm_log.Info("msg center opened start");
            if ((DateTime.UtcNow - CardAgenda.sm_updateTime).TotalSeconds >= 10 * 60) //10 minutes
            {
                QueryAgenda();
            }
        }

        public override void WindowShow()
        {
            sm_log.Info("WindowShow start");
            // The static guard skips the date refresh when another refresh is already in progress.
            Dispatcher.Invoke(new Action(() =>
            {
                if (!isSettingDay)
                {
                    isSettingDay = true;

                    sm_log.Info("WindowShow is setting week day");
                    setWeekAndDate();

                    isSettingDay = false;
                }
            }));

            if ((DateTime.UtcNow - CardAgenda.sm_updateTime).TotalSeconds >= 10 * 60) //10 minutes
            {
                QueryAgenda();
            }
        }

        /// <summary>
        /// Common entry for a query that needs both consent and login; run_qryAgenda adds the bind
        /// and busy checks.
        /// </summary>
        private void QueryAgenda()
        {
            bool agreed = GlobalTools.g_config.m_agendaSyncAgreed;
            bool login = GlobalTools.IsLogin();
            sm_log.Info("Query agenda , agreed:" + agreed.ToString() + ",login:" + login.ToString());
            if (agreed && login)
            {
                run_qryAgenda();
            }
        }

        public void onMsgCenterHidden()
        {

        }
        #endregion

        #region misc
        /// <summary>
        /// The order matters: the flag lets reconnects retry the bind, the bind starts, the list is
        /// cleared to the no-data tip while waiting, and consent is then stored and saved to the
        /// config.
        /// </summary>
        private void onSyncClicked(object sender, RoutedEventArgs e)
        {
            CardAgenda.sm_syncClicked = true;

            run_bind();
            showNoDataNow();

            sm_log.Info("sync clicked,m_agendaSyncAgreed is set to true");
            GlobalTools.g_config.m_agendaSyncAgreed = true;
            GlobalTools.SaveConfigData();
        }

        private void onLoginClicked(object sender, RoutedEventArgs e)
        {
            // The static flag tells the next onThisLoaded that the user went through the login
            // window, so consent can be assumed when the card is rebuilt.
            CardAgenda.sm_loginClicked = true;

            GlobalTools.g_LoginFromCardId = m_cardID;

            GlobalTools.OpenLoginWindow();
        }

        private void onTestClicked(object sender, RoutedEventArgs e)
        {
            onThisClicked(null, null);
        }

        /// <summary>
        /// The scrollbar appears only when more than three items are listed.
        /// </summary>
        private void onScrollViewScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (ui_list.Children.Count <= 3)
            {
                ui_scrollview.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                return;
            }
            ui_scrollview.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
        }

        /// <summary>
        /// Called on system sleep; it stops the shared timer that every instance uses.
        /// </summary>
        private void OnSleep(object sender, EventArgs args)
        {
            //进入待机状态需要停掉计时器
            if (CardAgenda.sm_timer != null)
            {
                CardAgenda.sm_timer.Stop();
            }
        }

        /// <summary>
        /// Wires this instance to the shared timer, the reminder, network, sleep, display and
        /// visibility events. The matching removals are in onThisUnloaded.
        /// </summary>
        private void onThisLoaded(object sender, RoutedEventArgs e)
        {
            sm_log.Info(this.GetHashCode() + " loaded");

            ClickEventAction.AddClickEventAction(this, onThisClicked);
            setWeekAndDate();
            CardAgenda.sm_timer.Elapsed += onReqTimeout;
            CardAgenda.sm_timer.Start();
            createEventReminder();

            GlobalTools.NetworkAvailabilityChanged += onNetworkAvailabilityChanged;
            GlobalTools.SleepAllHandler += OnSleep;
            //做桌面设置修改分辨率亦需要刷新
            SystemEvents.DisplaySettingsChanged += new EventHandler(SystemEvents_DisplaySettingsChanged);
            //解决控件初始化的时候调用qryagenda的问题
            this.IsVisibleChanged += CardAgenda_IsVisibleChanged;

            // The no-data state is queued first; the tip chosen below is queued after it with
            // BeginInvoke and so replaces it.
            showNoDataNow();
            // Without login the login tip is shown. Logged in without consent, the sync tip is
            // shown unless the login button was used, in which case consent is stored and a bind
            // starts. With consent the query runs directly.
            if (!GlobalTools.IsLogin())
            {
                sm_log.Info("in loaded event , show login tip");
                showLoginTip();
            }
            else if (!syncAgreed())
            {
                if (!sm_loginClicked)
                {
                    sm_log.Info("in loaded event ,login not clicked before,show sync tip");
                    showSyncTip();
                }
                else
                {
                    //for some user , the msg is no dispay , so we cannot know whether login success
                    // after opening login window , and closed , we need to check condition
                    sm_loginClicked = false;
                    sm_log.Info("in loaded event , login clicked before, m_agendaSyncAgreed is set to true, show normal ,qry agenda data in construct");
                    // The flag has already been cleared, so this automatic consent happens only
                    // once per login click.
                    GlobalTools.g_config.m_agendaSyncAgreed = true;
                    GlobalTools.SaveConfigData();

                    run_bind();
                }

            }
            else
            {
                sm_log.Info("qry agenda in construct");
                run_qryAgenda();
            }
        }

        /// <summary>
        /// Refreshes the weekday and date each time the card becomes visible, using the same static
        /// guard as WindowShow.
        /// </summary>
        private void CardAgenda_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            sm_log.Info(string.Format("CardAgenda_IsVisibleChanged Refresh setWeekAndDate[{0}]", this.IsVisible));
            if (this.IsVisible)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    if (!isSettingDay)
                    {
                        isSettingDay = true;

                        sm_log.Info("WindowShow is setting week day");
                        setWeekAndDate();

                        isSettingDay = false;
                    }
                }));
            }
        }

        /// <summary>
        /// Releases what onThisLoaded set up; the shared timer keeps running and only loses this
        /// instance's handler.
        /// </summary>
        private void onThisUnloaded(object sender, RoutedEventArgs e)
        {
            if (sm_log != null)
            {
                sm_log.Info(this.GetHashCode() + " unloaded");
            }

            ClickEventAction.RemoveClickEventAction(this);

            // Dropping the results means a reloaded card starts empty until its next query.
            m_agendaRes = null;
            m_bindRes = null;

            if (m_window != null)
            {
                m_window.Close();
                m_window = null;
            }
            SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
            this.IsVisibleChanged -= CardAgenda_IsVisibleChanged;
            GlobalTools.NetworkAvailabilityChanged -= onNetworkAvailabilityChanged;
            GlobalTools.SleepAllHandler -= OnSleep;

            ClickEventAction.RemoveClickEventAction(this);

            // A running worker is asked to cancel, its handlers are detached and the field is
            // cleared, so a later load builds a new worker.
            if (m_bindWorker != null)
            {
                if (m_bindWorker.IsBusy)
                {
                    m_bindWorker.CancelAsync();
                }
                m_bindWorker.DoWork -= threadBind;
                m_bindWorker.RunWorkerCompleted -= onBindOver;
                m_bindWorker = null;
            }
            if (m_qryWorker != null)
            {
                if (m_qryWorker.IsBusy)
                {
                    m_qryWorker.CancelAsync();
                }
                m_qryWorker.DoWork -= threadQryAgenda;
                m_qryWorker.RunWorkerCompleted -= onQryAgendaOver;
                m_qryWorker = null;
            }

            // The reminder is detached and stopped before the reference is dropped, so it can no
            // longer touch this card's list.
            if (m_curEventReminder != null)
            {
                m_curEventReminder.Elapsed -= onNearestTimeCome;
                m_curEventReminder.Stop();
                m_curEventReminder = null;
            }
            if (CardAgenda.sm_timer != null)
            {
                CardAgenda.sm_timer.Elapsed -= onReqTimeout;
            }

            // Each item is disposed before the list is cleared.
            for (int i = 0; i < ui_list.Children.Count; i++)
            {
                AgendaItem item = ui_list.Children[i] as AgendaItem;
                if (item == null)
                    continue;
                item.Dispose();
                item = null;
            }
            ui_list.Children.Clear();
            int loginstatus = IPC_Base.LoginStatus();
            sm_log.Info("login status = " + loginstatus.ToString());
        }

        /// <summary>
        /// Resets the flag so the next reportFlash sends another report.
        /// </summary>
        public void setIsOutView()
        {
            isFlash = false;
        }

        /// <summary>
        /// Sends the flash report at most once until setIsOutView clears the flag.
        /// </summary>
        public void reportFlash()
        {
            if (!isFlash)
            {
                IPC_Base.report("E001", "10", "02", "02_" + m_slotID.ToString("D2"), m_cardID, BigData.GetType1(CardType), "", "", "Agenda flash", "");
                isFlash = true;
            }
        }
        /// <summary>
        /// A global refresh skips the ten-minute gap check. IsRefreshing is cleared right away,
        /// while the query itself runs in the background.
        /// </summary>
        public override bool RefreshData()
        {
            sm_log.Info("GlobalRefresh Excute QueryAgenda!");
            QueryAgenda();
            IsRefreshing = false;
            return true;
        }

        private void onAgendaListMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // With three items or fewer nothing scrolls, so the wheel event is raised again from
            // the card.
            if (ui_list.Children.Count <= 3)
            {
                RaiseEvent(e);
                return;
            }

            AgendaItem item = ui_list.Children[0] as AgendaItem;
            if (item == null)
                return;

            double ch = item.ActualHeight;
            // The scroll range is the hidden rows times the first item's height; for five items of
            // height 40 it is 80.
            double maxValue = ((ui_list.Children.Count) - 3) * ch;
            Double offset = ui_scrollview.VerticalOffset;
            // At the bottom while scrolling down, or within one unit of the top while scrolling
            // up, the event is raised again from the card.
            if ((e.Delta < 0 && offset >= maxValue) || (e.Delta > 0 && offset <= 1))
            {
                RaiseEvent(e);
            }
        }

        #endregion
    }
}
