/*
 * Singleton view model that fetches hot-search data over IPC on two BackgroundWorker threads. Each
 * raw response is written to a .bin cache under the root directory, then parsed into ResData or
 * ResRTData and exposed with a Status for binding. QureData starts a worker only if that tab's
 * last successful fetch is more than ten minutes old or the call is forced, and only if the worker
 * is idle. The timer, network reconnection and the RefeshData command all route to the Weibo
 * query; the RT query runs only when a caller asks for RTSearch. TryRunning shows the cached Weibo
 * file before querying, and Dispose cancels the workers and unhooks the global events.
 */
using DllCardHotTopic.Model;
using log4net;
using NS_CardHotTopics;
using NS_CardTools;
using NS_Controls;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows;

namespace DllCardHotTopic.ViewModel
{
    /// <summary>
    /// Loading is set at construction, Innetworked after a failed query or an unusable cache when
    /// offline, and Running once parsed data has been assigned.
    /// </summary>
    public enum Status
    {
        Loading = 0,
        Innetworked,
        Running
    }
    public enum HotTopicTabs
    {
        Weibo = 0,
        RTSearch
    }
    public class HotTopicViewModel : BindableBase
    {
        public static log4net.ILog sm_log = NS_CardTools.Log.getLog("logger_hotTopic");
        /// <summary>
        /// Starts as an empty ResData rather than null, so bindings read a null hotSearchWords
        /// instead of a null object before the first load.
        /// </summary>
        private ResData _resData = new ResData();
        private ResRTData _resRtData;
        private Status _currentStatus;
        public event EventHandler<Status> CurrentStatusChanged;

        private static HotTopicViewModel _instance = null;
        private BackgroundWorker weiboTask;
        private BackgroundWorker rtTask;
        //timer for requesting
        private System.Timers.Timer m_timer = new System.Timers.Timer();

        /// <summary>
        /// Holds the last raw Weibo response as received. threadQryWeibo writes it and showOldWeibo
        /// reads it back, so cached data can appear before a fresh query returns.
        /// </summary>
        private string m_oldWeiboPath = GlobalTools.GetRootDir() + "hotSearchWB.bin";
        private string m_oldRTPath = GlobalTools.GetRootDir() + "hotSearchRT.bin";
        /// <summary>
        /// Taken only around the Weibo cache write; showOldWeibo and the RT write do not acquire
        /// it.
        /// </summary>
        Mutex m_mutex = new Mutex();

        /// <summary>
        /// MinValue makes the first QureData for each tab pass the ten-minute check, because
        /// MinValue plus ten minutes is always earlier than now.
        /// </summary>
        private DateTime weiboDataTime = DateTime.MinValue;
        private DateTime rtDataTime = DateTime.MinValue;

        private HotTopicViewModel()
        {
            //default parameters
            this.CurrentStatus = Status.Loading;
            m_timer.Elapsed += new System.Timers.ElapsedEventHandler(onReqTimeout);

            this.RefeshData = new DelegateCommand(onRefeshDataExecute, onRefeshDataCanExecute);

            weiboTask = new BackgroundWorker { WorkerSupportsCancellation = true };
            rtTask = new BackgroundWorker { WorkerSupportsCancellation = true };
            weiboTask.DoWork += threadQryWeibo;
            // Both workers report completion through the single QureDataComplated event; a
            // subscriber tells them apart by sender.
            weiboTask.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs e) =>
            {
                QureDataComplated?.Invoke(sender, e);
            };
            rtTask.DoWork += threadQryRT;
            rtTask.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs e) =>
            {
                QureDataComplated?.Invoke(sender, e);
            };
            GlobalTools.NetworkAvailabilityChanged += onNetworkAvailabilityChanged;
            GlobalTools.SleepAllHandler += OnSeelp;
        }
        /// <summary>
        /// Stops the timer; only a later forced QureData starts it again.
        /// </summary>
        private void OnSeelp(object sender, EventArgs arge)
        {
            if (m_timer != null)
            {
                m_timer.Stop();
            }


        }
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread because no
        /// SynchronizingObject is set. Each tick still passes through the ten-minute check, so
        /// ticks within that window only log.
        /// </summary>
        void onReqTimeout(object sender, ElapsedEventArgs e)
        {
            this.QureData(HotTopicTabs.Weibo, false);
        }

        /// <summary>
        /// Reconnection triggers an unforced Weibo query, so a fetch within the last ten minutes is
        /// not repeated.
        /// </summary>
        void onNetworkAvailabilityChanged(object sender, System.Net.NetworkInformation.NetworkAvailabilityEventArgs e)
        {
            if (e.IsAvailable)
            {
                HotTopicViewModel.sm_log.Info("Internet is reconnected");
                QureData(HotTopicTabs.Weibo, false);
            }
            else
            {
                HotTopicViewModel.sm_log.Info("Internet is disconnected");
            }
        }

        void onRefeshDataExecute()
        {
            QureData(HotTopicTabs.Weibo, false);
        }

        bool onRefeshDataCanExecute()
        {
            return true;
        }

        public static HotTopicViewModel GetInstance()
        {

            if (_instance == null)
            {
                _instance = new HotTopicViewModel();
            }
            return _instance;
        }

        public ResData ResData
        {
            get { return _resData; }
            set
            {
                _resData = value;
                this.RaisePropertyChanged("ResData");
            }
        }

        public ResRTData ResRtData
        {
            get { return _resRtData; }
            set
            {
                _resRtData = value;
                this.RaisePropertyChanged("ResRtData");
            }
        }

        /// <summary>
        /// Raises both PropertyChanged and CurrentStatusChanged on whatever thread sets it; the
        /// worker methods set it from background threads on some paths.
        /// </summary>
        public Status CurrentStatus
        {
            get { return _currentStatus; }
            set
            {
                _currentStatus = value;
                this.RaisePropertyChanged("CurrentStatus");
                CurrentStatusChanged?.Invoke(this, _currentStatus);
            }
        }

        public DelegateCommand RefeshData { get; set; }

        public event RunWorkerCompletedEventHandler QureDataComplated;



        /// <summary>
        /// Returns the first "weibo" entry, cut to at most five words, or null. Null comes back if
        /// the JSON does not parse, if data or hotSearchRes is missing, if the array is empty, or
        /// if no entry matches. A missing level makes the Length read throw, and the catch turns
        /// that into a null result.
        /// </summary>
        private ResData parseWeiboResponse(String data)
        {


            ResHotSearch res;
            res = JsonSerialization.JsonToObject<ResHotSearch>(data);
            if (res == null)
            {
                HotTopicViewModel.sm_log.Error("response invalid:" + data);
                return null;
            }
            int arryLen = 0;
            try
            {
                arryLen = res.data.hotSearchRes.Length;
            }
            catch
            {
                res = null;
                HotTopicViewModel.sm_log.Error("hotsearchRes not found,response invalid:" + data);
                return null;
            }
            if (arryLen > 0)
            {
                for (int i = 0; i < arryLen; i++)
                {
                    if (res.data.hotSearchRes[i].cpFlag == "weibo")
                    {
                        var w = res.data.hotSearchRes[i];
                        // A null collection makes this comparison false, so the entry is returned
                        // untouched. With eight words, items 0 to 4 are copied into a new
                        // ObservableCollection, which replaces the list on the parsed entry
                        // itself.
                        if (w.hotSearchWords?.Count > 5)
                        {
                            var newwora = new HotSearchWord[5];
                            Array.ConstrainedCopy(
                                w.hotSearchWords.ToArray(),
                                0, newwora, 0, 5);
                            w.hotSearchWords = new System.Collections.ObjectModel.ObservableCollection<HotSearchWord>(newwora);
                        }

                        return res.data.hotSearchRes[i];
                    }
                }

            }
            else
            {
                return null;
            }

            return null;
        }

        /// <summary>
        /// Returns the whole data object when the cards array has at least one card. It returns
        /// null for unparsable JSON, a missing data or cards level (caught from the Length read),
        /// or an empty array.
        /// </summary>
        private ResRTData parseRTRes(String data)
        {
            ResRT res;
            res = JsonSerialization.JsonToObject<ResRT>(data);
            if (res == null)
            {
                HotTopicViewModel.sm_log.Error("real-time hot search response invalid:" + data);
                return null;
            }
            int arryLen = 0;
            try
            {
                arryLen = res.data.cards.Length;
            }
            catch
            {
                res = null;
                HotTopicViewModel.sm_log.Error("real-time data has no cards:" + data);
                return null;
            }
            if (arryLen > 0)
            {
                if (res.data != null && res.data.cards != null)
                {
                    sm_log.Info("news count = " + res.data.cards.Count().ToString());
                    return res.data;
                }
            }
            else
            {
                return null;
            }
            return null;
        }

        /// <summary>
        /// Runs synchronously on the caller's thread. If the read fails, oldRes stays empty and
        /// goes on to the parse step.
        /// </summary>
        private void showOldWeibo()
        {
            string path = m_oldWeiboPath;
            var info = new FileInfo(path);
            if (info == null || !info.Exists)
            {
                return;
            }

            String oldRes = "";
            try
            {
                oldRes = File.ReadAllText(path);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                GlobalTools.StripNonEnglish(ref message);

                HotTopicViewModel.sm_log.Error("old file read failed , quit,message:" + message);
                oldRes = "";
            }

            try
            {
                ResData res = parseWeiboResponse(oldRes);
                if (res != null)
                {
                    ResData = res;
                    CurrentStatus = Status.Running;
                }
                else
                {
                    // An unusable cache changes the status only when GlobalTools.NetAvailable
                    // reports no network; otherwise the status stays as it was.
                    if (!GlobalTools.NetAvailable())
                    {
                        CurrentStatus = Status.Innetworked;
                    }
                }
            }
            catch
            {

            }

        }

        /// <summary>
        /// Unlike showOldWeibo, the file read sits outside the try, so a read exception reaches the
        /// caller.
        /// </summary>
        private void showOldRTData()
        {
            string path = m_oldRTPath;
            var info = new FileInfo(path);
            if (info == null || !info.Exists)
            {
                return;
            }

            String oldRes = File.ReadAllText(path);
            try
            {
                ResRTData res = parseRTRes(oldRes);
                if (res != null)
                {
                    ResRtData = res;
                    CurrentStatus = Status.Running;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Worker body for the RT tab. On IPC failure or a parse failure it only logs and leaves
        /// the status alone. On success it assigns ResRtData and the status from this background
        /// thread, not through the dispatcher.
        /// </summary>
        private void threadQryRT(object sender, DoWorkEventArgs e)
        {
            HotTopicViewModel.sm_log.Info("start qry real-time hot search in background thread");
            StringBuilder outp = new StringBuilder(BufSize.BufSize_1M);
            String requestId;

            // outp is the output buffer the IPC call fills, sized by BufSize_1M; requestId is used
            // only in the failure log.
            bool ret = IPC_HotTopics.QryRTHotSearch(GlobalTools.g_currentLanguage, outp,out requestId);
            if (!ret)
            {
                HotTopicViewModel.sm_log.Info("qry hot search return false,quit");
                return;
            }

            String oldRes = outp.ToString();
            int len = oldRes.Length;
            HotTopicViewModel.sm_log.Info("response length = " + len.ToString());
            // Written without m_mutex and without a catch; a write failure ends DoWork, and the
            // worker reports it as the error in the completed event.
            File.WriteAllText(m_oldRTPath, oldRes);

            ResRTData res = parseRTRes(oldRes);
            if (res != null)
            {
                ResRtData = res;
                rtDataTime = DateTime.Now;
                CurrentStatus = Status.Running;
            }
            else
            {
                HotTopicViewModel.sm_log.Info("parseRTRes failed requestId " + requestId + " ");
            }
        }

        /// <summary>
        /// Worker body for the Weibo tab. It queries over IPC, caches the raw text under the mutex,
        /// parses it, and publishes the result.
        /// </summary>
        private void threadQryWeibo(object sender, DoWorkEventArgs e)
        {
            HotTopicViewModel.sm_log.Info("start qry hot search in background thread");
            StringBuilder outp = new StringBuilder(BufSize.BufSize_1M);
            String requestId;

            bool ret = IPC_HotTopics.QryHotSearch(GlobalTools.g_currentLanguage,  outp,out requestId);
            if (!ret)
            {
                HotTopicViewModel.sm_log.Info("qry hot search return false,quit");
                // Innetworked is set only while still Loading, so a failed refresh does not
                // replace data that is already showing.
                if (CurrentStatus == Status.Loading)
                {
                    CurrentStatus = Status.Innetworked;
                }
                return;
            }

            String oldRes = outp.ToString();
            int len = oldRes.Length;
            HotTopicViewModel.sm_log.Info("response length = " + len.ToString());
            // If the mutex is not acquired within 3000 ms, the cache write is skipped without
            // logging and parsing still goes ahead. ReleaseMutex follows the catch, so the mutex
            // is released whether the write succeeds or fails.
            if (m_mutex.WaitOne(3000))
            {
                try
                {
                    File.WriteAllText(m_oldWeiboPath, oldRes);
                }
                catch (Exception ex)
                {
                    var message = ex.Message;
                    GlobalTools.StripNonEnglish(ref message);
                    HotTopicViewModel.sm_log.Info("old data not saved ,quit,message:" + message);
                }
                m_mutex.ReleaseMutex();
            }

            ResData res = parseWeiboResponse(oldRes);
            if (res != null)
            {
                // Success is marshalled to the UI dispatcher with BeginInvoke, so ResData,
                // weiboDataTime and Running are applied later and asynchronously.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ResData = res;
                    weiboDataTime = DateTime.Now;
                    CurrentStatus = Status.Running;
                }));
            }
            else
            {
                // A parse failure sets Innetworked directly on the worker thread, even when
                // earlier data is on screen.
                CurrentStatus = Status.Innetworked;
                HotTopicViewModel.sm_log.Info("parseWeiboResponse failed requestId" + requestId);
            }

        }

        /// <summary>
        /// Example: after a successful Weibo fetch at 10:00, an unforced call at 10:05 compares
        /// 10:10 &lt; 10:05, finds it false and only logs. A forced call at 10:05 starts the worker
        /// if it is idle. The timestamps move only on success, so failed fetches never hold back a
        /// retry.
        /// </summary>
        public void QureData(HotTopicTabs hotTopic,bool isFouce=false)
        {
            switch (hotTopic)
            {
                case HotTopicTabs.Weibo:
                    if (weiboDataTime.AddMinutes(10) < DateTime.Now || isFouce)
                    {
                        if (!weiboTask.IsBusy)
                        {
                            weiboTask.RunWorkerAsync();
                        }
                    }
                    else
                    {
                        sm_log.Info("last qure time is " + weiboDataTime.ToString());
                    }
                    break;
                case HotTopicTabs.RTSearch:
                    if (rtDataTime.AddMinutes(10) < DateTime.Now || isFouce)
                    {
                        if (!rtTask.IsBusy)
                        {
                            rtTask.RunWorkerAsync();
                        }
                    }
                    else
                    {
                        sm_log.Info("last qure time is " + rtDataTime.ToString());
                    }
                    break;
                default:
                    break;
            }
            // Stop followed by Start restarts the timer's countdown from zero on every forced
            // call.
            if (isFouce)
            {
                this.m_timer.Stop();
                this.m_timer.Start();
            }

        }
        /// <summary>
        /// Shows the cached Weibo data first, then makes an unforced query, which is skipped if the
        /// last successful fetch is under ten minutes old.
        /// </summary>
        public void TryRunning()
        {
            showOldWeibo();

            QureData(HotTopicTabs.Weibo);
        }

        /// <summary>
        /// CancelAsync only sets CancellationPending, and neither DoWork handler reads it, so an
        /// in-flight query still runs to its end.
        /// </summary>
        public void Dispose()
        {
            if (weiboTask.IsBusy)
            {
                weiboTask.CancelAsync();
            }
            weiboTask.Dispose();
            weiboTask = null;

            if (rtTask.IsBusy)
            {
                rtTask.CancelAsync();
            }
            rtTask.Dispose();
            rtTask = null;

            GlobalTools.NetworkAvailabilityChanged -= onNetworkAvailabilityChanged;
            GlobalTools.SleepAllHandler -= OnSeelp;
            if (m_timer != null)
            {
                m_timer.Elapsed -= onReqTimeout;
                this.m_timer.Stop();
                this.m_timer = null;
            }

        }
    }
}
