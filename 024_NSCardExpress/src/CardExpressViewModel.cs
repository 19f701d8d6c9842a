/*
 * Drives the express-delivery card: it looks up the user's bound phone numbers, queries every
 * package for them, shows at most two unfinished packages on the card and hands the full list to
 * the query page of a separate ExpressWindow. Each remote operation (sign, bind, unbind,
 * single-package query, all-package query, bound-phone query) runs on its own BackgroundWorker,
 * created on first use, whose DoWork calls IPC_Express, parses the JSON reply and passes a Para
 * object back through e.Result for the completed handler to apply to the UI. The usual chain is
 * Run_checkBindPhone filling m_bindPhoneList, then run_checkPackageInfo filling m_packageList,
 * then ShowPackageInfo rebuilding PackageList. Login changes, message-center opening, GlobalTools
 * events for network, sleep, disable and main-window closing, and a static 600000 ms timer held in
 * ExpressData start these queries again or clear the data. Dispose detaches the workers, the timer
 * and the global handlers.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.ComponentModel;                 // for background worker
using Prism.Commands;
using Prism.Mvvm;
using System.Collections.Generic;
using System.Text;
using System.Linq;

using NS_CardTools;
using System.Timers;
using System.Windows.Threading;
using System.Net.NetworkInformation;
using System.Threading;
using NS_Controls;





namespace NS_CardExpress
{
    /// <summary>
    /// Implements ITranslate through RefreshLanguage and IDisposable through Dispose, and the
    /// constructor publishes the instance through the static ExpressData.g_comTool. Two parallel
    /// lists matter throughout: m_packageList holds Package data objects, while PackageList holds
    /// the UI elements built from them for the card.
    /// </summary>
    public class CardExpressViewModel : BindableBase ,ITranslate ,ICommTool,IDisposable
    {
        #region 变量
        /// <summary>
        /// 快递界面对象
        /// </summary>
        CardExpress cardExpressView;
        /// <summary>
        /// Values put in a Para object's m_errCode by the worker threads, where 0 means success.
        /// The two ErrPara codes are set when an IPC_Express query returns false, and they make the
        /// completed handlers show the no-result tip. RetQryAllPack_DetailNull marks a reply that
        /// did not parse or had no data, and OnQryAllPackageCompleted takes no action on it.
        /// </summary>
        const int RetQryAllPack_ErrPara = -100;
        const int RetQryAllPack_DetailNull = -101;
        const int RetQryPackage_ErrPara = -200;
        /// <summary>
        /// 显示更多快件数量
        /// </summary>
        int m_morePackageNumber;
        /// <summary>
        /// 界面所有显示数据
        /// </summary>
        ExpressWindow m_settingWin;
        /// <summary>
        /// 包裹列表
        /// </summary>        
        List<Package> m_packageList = new List<Package>();
        /// <summary>
        /// 绑定手机号列表
        /// </summary>
        public List<PhoneNo> m_bindPhoneList = new List<PhoneNo>();
        /// <summary>
        /// 后台处理item单子是否有
        /// </summary>        
        BackgroundWorker m_bgwQryPackage;
        /// <summary>
        /// One worker per operation, each created by its run_ method on first use and wired to its
        /// DoWork and completed handlers at that point. While a worker is busy, later requests of
        /// the same kind are logged and dropped, not queued. Dispose cancels and nulls every one.
        /// </summary>
        BackgroundWorker m_bgwQryAllPackage;
        BackgroundWorker m_bgwBindPackage;
        BackgroundWorker m_bgwUnbindPackage;
        BackgroundWorker m_bgwSign;
        BackgroundWorker m_bgwCheckBindPhone;
        /// <summary>
        /// UTC time of the last all-package query that ended with code 0. Starting at 1970 makes
        /// the 120-second throttle in MsgCenterOpened pass on its first call.
        /// </summary>
        DateTime m_lastCheckPackOKTime = new DateTime(1970, 1, 1);        
        /// <summary>
        /// ShowPackageInfo and OnDisableAll always set this and _tabBtnVisibility as an opposite
        /// pair: the package tab is visible only while at least one unfinished package is shown,
        /// and the buttons are visible otherwise.
        /// </summary>
        Visibility _tabPackageVisibility = Visibility.Collapsed;
        private Visibility _btnShowVisibility;
        private Visibility _btnMyPackVisibility;
        private string _txtMorePackageLable;
        private Visibility _tabBtnVisibility;
        /// <summary>
        /// Contents of the card's list: PackageItem controls plus one separator Rectangle between
        /// the first and second item. ShowPackageInfo and OnDisableAll unsubscribe and dispose each
        /// PackageItem before clearing it.
        /// </summary>
        ObservableCollection<UIElement> _packageList = new ObservableCollection<UIElement>();
        //绑定手机号信息
        ResBindNoQuery m_bindNoInfo;
        //快递列表信息
        List<PackageInfo> m_bindPackageList = new List<PackageInfo>();        
        #endregion

        #region 构造函数
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="view"></param>
        public CardExpressViewModel(CardExpress view)
        {
            // InitialCommand runs first so the command properties are set before any binding reads
            // them. The settings window is created once here and reused by every page-switch
            // handler below.
            cardExpressView = view;
            InitialCommand();
            if (m_settingWin == null)
            {
                m_settingWin = new ExpressWindow();
            }            
            BtnShowVisibility = Visibility.Collapsed;
            BtnMyPackVisibility = Visibility.Visible;
            ExpressData.g_comTool = this;
            // The timer is static in ExpressData and shared by every instance. A new one ticks
            // every 600000 ms (ten minutes); an existing one is stopped and started, which with
            // System.Timers.Timer restarts its countdown from zero.
            if (ExpressData.sm_checkPackageTimer == null)
            {
                ExpressData.sm_checkPackageTimer = new System.Timers.Timer(600000);
                ExpressData.sm_checkPackageTimer.Elapsed += ExpressData.onCheckPackageTimeout;
                ExpressData.sm_checkPackageTimer.Start();
            }
            else
            {
                ExpressData.sm_checkPackageTimer.Stop();
                ExpressData.sm_checkPackageTimer.Start();
            }            
            // These four handlers are attached to static GlobalTools events and removed again in
            // Dispose; without the removal the static events would keep calling a disposed
            // instance.
            GlobalTools.NetworkAvailabilityChanged += OnNetworkAvailableChanged;
            GlobalTools.MainWindowClosing += OnMainWinodwClosing;
            GlobalTools.SleepAllHandler += this.OnSleep;
            GlobalTools.DisableAllHandler += OnDisableAll;
            // The startup query sets m_checkPackageLater, so ThreadCheckBindPhone goes on to the
            // all-package query once the numbers are known. Run_checkBindPhone returns without
            // doing anything when the user is not logged in.
            ExpressData.sm_log.Info("in construct,qryBindedPhone,checkPackLater=true");
            ParaCheckBindPhone p = new ParaCheckBindPhone();
            p.m_checkPackageLater = true;
            Run_checkBindPhone(p);
        }
        #endregion

        #region 变量
        
        public Visibility BtnShowVisibility
        {
            get { return _btnShowVisibility; }
            set
            {
                _btnShowVisibility = value;
                RaisePropertyChanged("BtnShowVisibility");
            }
        }

        public Visibility BtnMyPackVisibility
        {
            get { return _btnMyPackVisibility; }
            set
            {
                _btnMyPackVisibility = value;
                RaisePropertyChanged("BtnMyPackVisibility");
            }
        }

        /// <summary>
        /// Text under the card's list. ShowPackageInfo sets it to the plain check-more string or,
        /// with more than two unfinished packages, to the count string with {0} replaced;
        /// RefreshLanguage rebuilds it for a new language.
        /// </summary>
        public string TxtMorePackageLable
        {
            get { return _txtMorePackageLable; }
            set
            {
                _txtMorePackageLable = value;
                RaisePropertyChanged("TxtMorePackageLable");
            }
        }

        public Visibility TabBtnVisibility
        {
            get { return _tabBtnVisibility; }
            set 
            { 
                _tabBtnVisibility = value;
                RaisePropertyChanged("TabBtnVisibility");
            }
        }

        /// <summary>
        /// Setting any of these properties raises PropertyChanged with the property name, so the
        /// card's bindings pick up the new value.
        /// </summary>
        public Visibility TabPackageVisibility
        {
            get { return _tabPackageVisibility; }
            set { 
                _tabPackageVisibility = value;
                RaisePropertyChanged("TabPackageVisibility");
            }
        }
        
        /// <summary>
        /// 显示列表数据
        /// </summary>
        public ObservableCollection<UIElement> PackageList
        {
            get { return _packageList; }
            set { 
                _packageList = value;
                RaisePropertyChanged("PackageList");
            }
        }
        #endregion

        #region 命令

        public DelegateCommand BtnShoppingClick { get; set; }

        public DelegateCommand BtnMyPackageClick { get; set; }

        public DelegateCommand BtnCheckPackageClick { get; set; }

        public DelegateCommand BtnSendPackageClick { get; set; }

        public DelegateCommand BtnSettingClick { get; set; }

        /// <summary>
        /// Each command wraps one of the public handlers below. No CanExecute predicate is passed,
        /// so Prism reports every command as always executable.
        /// </summary>
        private void InitialCommand() {
            BtnShoppingClick = new DelegateCommand(ShoppingClicked);
            BtnMyPackageClick =  new DelegateCommand(MyPackageClicked);
            BtnCheckPackageClick =  new DelegateCommand(CheckPackageClicked);
            BtnSendPackageClick = new DelegateCommand(SendPackageClicked);
            BtnSettingClick =  new DelegateCommand(SettingBtnClicked);
        }

        /// <summary>
        /// Routes a double-click by the bound-phone list: with no bound phones the settings page
        /// opens so a number can be added, otherwise the my-package page. The cast assumes the
        /// settings window's DataContext is an ExpressWindowViewModel.
        /// </summary>
        public void MouseDoubleClick()
        {
            var winVm = m_settingWin.DataContext as ExpressWindowViewModel;
            if (m_bindPhoneList.Count == 0) {
                winVm.ShowSettingPage();
            }
            else
            {
                winVm.ShowMyPackagePage();
            }
        }

        public  void BannerClicked()
        {
        }

        /// <summary>
        /// Only switches the settings window to its shopping page; unlike the other buttons it
        /// sends no report.
        /// </summary>
        public  void ShoppingClicked()
        {
            var winVm = m_settingWin.DataContext as ExpressWindowViewModel;
            winVm.ShowShoppingPage();
        }

        /// <summary>
        /// Opens the my-package page, then calls tryReportFirstFlash on the query page.
        /// </summary>
        public void MyPackageClicked()
        {
            var winVm = m_settingWin.DataContext as ExpressWindowViewModel;
            winVm.ShowMyPackagePage();
            winVm.m_quiryPage.tryReportFirstFlash();
        }

        /// <summary>
        /// Opens the check page and reports event A022. The slot ID is formatted with D2, so slot 3
        /// gives the string 02_03 in the report.
        /// </summary>
        public  void CheckPackageClicked()
        {
            var winVm = m_settingWin.DataContext as ExpressWindowViewModel;
            winVm.ShowCheckPage();
            IPC_Base.report("A022", "10", "02", "02_" + cardExpressView.m_slotID.ToString("D2"), cardExpressView.m_cardID, BigData.GetType1(cardExpressView.CardType), "", "", "check express clicked", "");
            winVm.m_quiryPage.tryReportFirstFlash();
        }

        /// <summary>
        /// Opens the send page and reports event A023, with the same slot and card fields as the
        /// other reports.
        /// </summary>
        public  void SendPackageClicked()
        {
            var winVm = m_settingWin.DataContext as ExpressWindowViewModel;
            winVm.ShowSendPage();
            IPC_Base.report("A023", "10", "02", "02_" + cardExpressView.m_slotID.ToString("D2"), cardExpressView.m_cardID, BigData.GetType1(cardExpressView.CardType), "", "", "send pack clicked", "");
        }

        /// <summary>
        /// Opens the settings page and reports event A024.
        /// </summary>
        public void SettingBtnClicked()
        {
            var winVm = m_settingWin.DataContext as ExpressWindowViewModel;
            winVm.ShowSettingPage();
            IPC_Base.report("A024", "10", "02", "02_" + cardExpressView.m_slotID.ToString("D2"), cardExpressView.m_cardID, BigData.GetType1(cardExpressView.CardType), "", "", "set express clicked", "");
        }

        

        /// <summary>
        /// Only hides the settings window; the window and the workers are released later by
        /// Dispose, when the main window closes.
        /// </summary>
        public void Unloaded()
        {
            if(ExpressData.sm_log != null) {
                ExpressData.sm_log.Info("CardExpress is unloading");
            }
            if (m_settingWin != null)
            {
                m_settingWin.Hide();
            }
        }

        public void LeftButtonClick()
        {
             
        }

        /// <summary>
        /// Rebuilds every language-dependent text. The count string is used while
        /// m_morePackageNumber is positive, with its {0} placeholder replaced; for example, a
        /// stored 3 makes the placeholder read 3.
        /// </summary>
        public void RefreshLanguage()
        {
            if (m_morePackageNumber > 0) {
                string temp = GlobalTools.GetResourceValue("IDS_Express_ShowMoreNumberPackage").ToString().Trim();
                TxtMorePackageLable = temp.Replace("{0}", m_morePackageNumber.ToString());
            }
            else
            {
                TxtMorePackageLable = GlobalTools.GetResourceValue("IDS_Express_CheckMorePackage").ToString();
            }
            // The null-conditional call skips the settings window once Dispose has set it to null.
            m_settingWin?._viewModel.RefreshLanguage();
            // Separator Rectangles in PackageList fail the as-cast and are skipped; only
            // PackageItem controls have text to refresh.
            for (int i = 0; i < PackageList.Count; i++)
            {
                PackageItem item = PackageList[i] as PackageItem;
                if (item != null)
                    item.RefreshLanguage();
            }
        }
        #endregion

        #region 全局事件通知
        /// <summary>
        /// setPageVm is read before the branch, so m_settingWin and its settings page must exist on
        /// both paths.
        /// </summary>
        public void LoginStateChanged(bool login)
        {
            var setPageVm = m_settingWin._viewModel.m_settingPage.DataContext as SettingPageViewModel;
            if (login)
            {
                ExpressData.sm_log.Info("User Just Logged in");
                // A login without network does nothing further; OnNetworkAvailableChanged repeats
                // these queries when the connection comes back.
                if (!ExpressData.NetAvailable())
                {
                    ExpressData.sm_log.Warn("network not connected after user logged in");
                    return;
                }
                ExpressData.sm_log.Info("User logged in,qryBindedPhone,checkPackLater=true");
                ParaCheckBindPhone p = new ParaCheckBindPhone();
                p.m_checkPackageLater = true;
                Run_checkBindPhone(p);
                // Invoke runs the checks on the UI thread and waits for them. A cp list is fetched
                // only when that page has none, so a login does not repeat a query whose results
                // are already shown.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (setPageVm.CpPanelOneList.Count <= 0)
                    {
                        ExpressData.sm_log.Info("user logged in ,setting page has no info,qry cp source list");
                        setPageVm.Run_checkCPSourceList();
                    }                                     
                    if (m_settingWin._viewModel.m_sendPackage.ui_cpStack.Children.Count <= 0)
                    {
                        ExpressData.sm_log.Info("user logged in ,send page has no cp info,qry cp source List");
                        m_settingWin._viewModel.m_sendPackage.pageViewModel.Run_checkCpInfo();
                    }
                });
            }
            else
            {
                // On logout both lists are emptied and pushed to the views: ShowPackageInfo clears
                // the card and the query page, and AddBindPhone2UI clears the settings page's
                // phone list.
                ExpressData.sm_log.Warn("User Just Logged out");
                m_packageList.Clear();
                ShowPackageInfo();
                m_bindPhoneList.Clear();
                setPageVm.AddBindPhone2UI(m_bindPhoneList);
            }
            
        }

        /// <summary>
        /// queried records whether the IT-book branch has already started a bound-phone query, so
        /// the lower branch does not start a second one in the same call.
        /// </summary>
        public void MsgCenterOpened()
        {
            Boolean queried = false;
            if (GlobalTools.IsLogin())
            {
                if (GlobalTools.IsITBook() && m_settingWin != null)
                {
                    var winVm = m_settingWin.DataContext as ExpressWindowViewModel;
                    if (ExpressData.NetAvailable())
                    {
                        if (winVm.m_sendPackage.ui_cpStack.Children.Count <= 0)
                        {
                            ExpressData.sm_log.Info("msg center opened in IT book,send page has no info, qry cpList");
                            winVm.m_sendPackage.pageViewModel.Run_checkCpInfo();
                        }
                        SettingPageViewModel setVm = m_settingWin._viewModel.m_settingPage.DataContext as SettingPageViewModel;
                        if (setVm.CpPanelOneList.Count <= 0)
                        {
                            ExpressData.sm_log.Info("msg center opened in IT book,setting page has no info, qry cp source list");
                            setVm.Run_checkCPSourceList();
                        }
                    }
                    else
                    {
                        ExpressData.sm_log.Warn("network not connected,check cp info failed");
                    }
                    // When the query page shows no packages, the bound phones are fetched again
                    // with the package query chained after them.
                    if (winVm.m_quiryPage._viewModel.NoPackageInfo())
                    {
                        ExpressData.sm_log.Info("msg center opened in IT book,subWindow has no pack, qry binded phone,checkPackLater=true");
                        ParaCheckBindPhone p = new ParaCheckBindPhone();
                        p.m_checkPackageLater = true;
                        Run_checkBindPhone(p);
                        queried = true;
                    }
                }
            }

            // Throttle: if the last successful all-package query was 120 seconds ago or less,
            // nothing below runs. For example, a success 90 seconds ago returns here, and one 150
            // seconds ago continues. The IT-book branch above runs before this check, so the
            // throttle does not apply to it.
            if ((DateTime.UtcNow - m_lastCheckPackOKTime).TotalSeconds <= 120)
                return;
            ExpressData.sm_log.Info("Message center is shown,checking package info");
            // Stopping and starting the shared timer moves its next tick a full interval away,
            // since a refresh is about to run now.
            ExpressData.sm_checkPackageTimer?.Stop();
            ExpressData.sm_checkPackageTimer?.Start();
            
            {
                if (m_settingWin != null && !queried)
                {
                    var settingVm = m_settingWin._viewModel.m_settingPage.DataContext as SettingPageViewModel;
                    // With no bound phone on the settings page, the phones are fetched first and
                    // the package query follows them; otherwise the package query runs at once
                    // with the phones already known.
                    if (settingVm.PhoneNumberList.Count <= 0)
                    {
                        ExpressData.sm_log.Info("msgCenter opened,setting page has no bindedPhone ,qry ,checkPackLater=true");
                        ParaCheckBindPhone p = new ParaCheckBindPhone();
                        p.m_checkPackageLater = true;
                        Run_checkBindPhone(p);
                    }
                    else
                    {
                        ExpressData.sm_log.Info("msgCenter opened,setting page has bindedPhone,just update package");
                        ParaCheckPackage p = new ParaCheckPackage();
                        p.data = new PackageInfoData();
                        p.data.phoneNoList = GetPhoneArray();
                        run_checkPackageInfo(p);
                    }
                }
            }
        }
        /// <summary>
        /// disable all
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDisableAll(Object sender, EventArgs e)
        {
            // Clears every piece of express data without any network call: the bound phones and
            // packages in the settings window, the query page's search result, and the card's
            // items. Each list is pushed to its view only when it had entries, but the search
            // result is reset in every case.
            ExpressData.sm_log.Info("Disable service, clearing all express data");
            if (m_settingWin != null)
            {
                if (m_bindPhoneList.Count > 0)
                {
                    ExpressData.sm_log.Info("clearing all bindPhone data");
                    m_bindPhoneList.Clear();

                    SettingPageViewModel ViewModel = m_settingWin._viewModel.m_settingPage.DataContext as SettingPageViewModel;
                    ViewModel.AddBindPhone2UI(m_bindPhoneList);
                }
                if (m_packageList.Count > 0)
                {
                    ExpressData.sm_log.Info("clearing all packageInfo data");
                    m_packageList.Clear();
                    m_settingWin._viewModel.m_quiryPage._viewModel.SetPackageInfo(m_packageList);
                }
                m_settingWin._viewModel.m_quiryPage._viewModel.AddSearchResult(null, false);
            }
            if (PackageList.Count > 0)
            {
                ExpressData.sm_log.Info("clearing all packageInfo data at card");
                // Each PackageItem is unsubscribed before being disposed, so a disposed item
                // cannot call OnPackageItemClicked.
                for (int i = 0; i < PackageList.Count; i++)
                {
                    PackageItem item = PackageList[i] as PackageItem;
                    if (item != null)
                    {
                        item.itemClick -= OnPackageItemClicked;
                        item.Dispose();
                    }
                }
                PackageList.Clear();
            }
            // Leaves the card in the same state as an empty package list in ShowPackageInfo:
            // buttons visible, package tab hidden.
            TabBtnVisibility = Visibility.Visible;
            TabPackageVisibility = Visibility.Collapsed;
        }
        #endregion

        #region 业务逻辑
        /// <summary>
        /// 运单签收
        /// </summary>
        /// <param name="item"></param>
        public void run_sign(PackageItem item)
        {
            // Checks run in order: network, login, a null item, then a null unSignPackageInfo;
            // each failure logs and returns without telling the UI.
            ExpressData.sm_log.Info("Run sign package.");
            if (!ExpressData.NetAvailable())
            {
                ExpressData.sm_log.Warn("network not connected,sign package failed");
                return;
            }
            if (!GlobalTools.IsLogin())
            {
                ExpressData.sm_log.Error("Not login,sign package fail");
                return;
            }
            if (item == null)
            {
                ExpressData.sm_log.Error("info is null.");
                return;
            }
            if (item.unSignPackageInfo == null)
            {
                ExpressData.sm_log.Error("PackageInfo is null.");
                return;
            }
            // A busy worker makes this sign request log and return, so a second click during a
            // sign does nothing.
            if (m_bgwSign == null)
            {
                m_bgwSign = new BackgroundWorker();
                m_bgwSign.WorkerSupportsCancellation = true;
                m_bgwSign.DoWork += new DoWorkEventHandler(ThreadSign);
                m_bgwSign.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnSignPackageCompleted);
            }
            else if (m_bgwSign.IsBusy)
            {
                ExpressData.sm_log.Info("sign package thread is busy,quit");
                return;
            }
            m_bgwSign.RunWorkerAsync(item);
        }
        /// <summary>
        /// 完成运单签收
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSignPackageCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Only a run whose DoWork set e.Result reaches the re-query: every failure path in
            // ThreadSign returns without a result, so p is null. On success all packages are
            // queried again, and the card is rebuilt through OnQryAllPackageCompleted.
            if (e.Error == null && e.Cancelled != true)
            {
                ParaSignPackage p = e.Result as ParaSignPackage;
                if (p == null) return;
                if (p.m_errCode != 0)
                {
                    return;
                }
                ExpressData.sm_log.Info("after signing,checking all package info");
                ParaCheckPackage para = new ParaCheckPackage();
                para.data = new PackageInfoData();
                para.data.phoneNoList = m_bindPhoneList.ToArray();
                run_checkPackageInfo(para);
            }
        }
        /// <summary>
        /// 签收功能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ThreadSign(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread with the PackageItem passed to RunWorkerAsync.
            PackageItem item = e.Argument as PackageItem;
            item._viewModel.SetItemInCard(true);

            string requestId;
            string trackingNo = item.unSignPackageInfo.trackingNo;
            string vendor = item.unSignPackageInfo.vendor;
            // The call writes its JSON reply into this 1M buffer and returns the request ID used
            // in the log lines.
            StringBuilder buf = new StringBuilder(BufSize.BufSize_1M);
            bool bRetVal = true;
            try
            {
                // A false return means the DLL rejected the parameters; an exception from the DLL
                // is caught and logged instead.
                bRetVal = IPC_Express.SignLogisticsInfoDo(trackingNo, vendor, buf, out requestId);
            }
            catch
            {
                ExpressData.sm_log.Warn("manual sign failed in dll");
                return;
            }
            if(!bRetVal)
            {
                ExpressData.sm_log.Error("manual sign with wrong param");
                return;
            }
            // If the JSON does not parse, res is null and res.code throws inside the try below, so
            // that case ends in the wrong-format log.
            ResSign res = JsonSerialization.JsonToObject<ResSign>(buf.ToString());            
            try
            {
                // The code is a numeric string: 0 and 00 both parse to 0 and count as success, any
                // other number is logged as a failure, and a non-numeric code throws and is
                // caught.
                long tmp = long.Parse(res.code);
                if (tmp != 0)
                {
                    ExpressData.sm_log.Error("manual sign fail requestId" + requestId + ", error code :" + res.code);
                    return;
                }
            }
            catch
            {
                ExpressData.sm_log.Warn("manual sign response with wrong format requestId " + requestId);
                return;
            }

            //完成下单
            ParaSignPackage p = new ParaSignPackage();
            p.m_errCode = 0;
            e.Result = p;
        }
        /// <summary>
        /// 解除绑定快递
        /// </summary>
        /// <param name="para"></param>
        public void run_unbindPackage(ParaBindPackage para)
        {
            if (!ExpressData.NetAvailable())
            {
                ExpressData.sm_log.Warn("network not connected,unbind package failed");
                return;
            }
            if (!GlobalTools.IsLogin())
            {
                ExpressData.sm_log.Error("Not login,unbind package fail");
                return;
            }
            // The package is removed from the local list and the card redrawn before the request
            // is sent. Only the first entry for which equals matches is removed, so with
            // duplicates one copy stays.
            if (para == null) { return; }
            // 先暂时将数据从列表中删除，后续再重新查询包裹，这次不改变界面，待需要改的时候再说
            int count = m_packageList.Count();
            for (int m = 0; m < count; ++m)
            {
                if (m_packageList[m].equals(para.m_packageInfo))
                {
                    m_packageList.RemoveAt(m);
                    break;
                }
            }
            ShowPackageInfo();
            if (m_bgwUnbindPackage == null)
            {
                m_bgwUnbindPackage = new BackgroundWorker();
                m_bgwUnbindPackage.WorkerSupportsCancellation = true;
                m_bgwUnbindPackage.DoWork += new DoWorkEventHandler(ThreadUnbindPackage);
                m_bgwUnbindPackage.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnUnbindPackageCompleted);
            }
            else if (m_bgwUnbindPackage.IsBusy)
            {
                ExpressData.sm_log.Info("unbind package is busy,quit");
                return;
            }
            // The same ParaBindPackage is passed on; ThreadUnbindPackage sends its data field
            // through BindUnbindPhonePackage, the call the bind path also uses.
            m_bgwUnbindPackage.RunWorkerAsync(para);
        }
        /// <summary>
        /// OnUnBindPackage
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnUnbindPackageCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }
        /// <summary>
        /// 解绑快递功能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ThreadUnbindPackage(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread. An exception from the DLL is caught and logged.
            ParaBindPackage p = e.Argument as ParaBindPackage;
            ExpressData.sm_log.Info("unbinding package");
            string requestId;
            StringBuilder res = new StringBuilder(BufSize.BufSize_1M);
            try
            {
                IPC_Express.BindUnbindPhonePackage(p.data, res, out requestId);
            }
            catch {
                ExpressData.sm_log.Warn("unbind package failed in dll");
                return;
            }
        }
        /// <summary>
        /// 绑定快递
        /// </summary>
        /// <param name="para"></param>
        public void run_bindPackage(ParaBindPackage para)
        {
            // Same guards as the other run_ methods: network, login, then a null para, each
            // logging or returning silently.
            if (!ExpressData.NetAvailable())
            {
                ExpressData.sm_log.Warn("network not connected,bind package failed");
                return;
            }
            if (!GlobalTools.IsLogin())
            {
                ExpressData.sm_log.Error("Not login,bind package fail");
                return;
            }
            if (para == null)
            {
                return;
            }
            if (m_bgwBindPackage == null)
            {
                m_bgwBindPackage = new BackgroundWorker();
                m_bgwBindPackage.WorkerSupportsCancellation = true;
                m_bgwBindPackage.DoWork += new DoWorkEventHandler(ThreadBindPackage);
                m_bgwBindPackage.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnBindPackageCompleted);
            }
            else if (m_bgwBindPackage.IsBusy)
            {
                ExpressData.sm_log.Info("Bind Package is busy,quit");
                return;
            }
            m_bgwBindPackage.RunWorkerAsync(para);
        }
        /// <summary>
        /// OnBindPackage
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnBindPackageCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // On code 0 the package in the request is added locally through AddBindPackage2UI,
            // which ignores it when it is already listed and otherwise redraws the card.
            if (e.Error == null && e.Cancelled != true)
            {
                ParaBindPackage p = e.Result as ParaBindPackage;
                if (p == null) return;
                if (p.m_errCode == 0)
                {
                    AddBindPackage2UI(p.m_packageInfo);
                }
            }
        }
        /// <summary>
        /// 绑定快递功能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ThreadBindPackage(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread; the request and the result are the same ParaBindPackage,
            // so the completed handler still has m_packageInfo.
            ParaBindPackage para = e.Argument as ParaBindPackage;
            if (para == null)
            {
                return;
            }
            
            StringBuilder buf = new StringBuilder(BufSize.BufSize_1M);
            string requestId;
            try
            {
                IPC_Express.BindUnbindPhonePackage(para.data, buf, out requestId);
            }
            catch {
                ExpressData.sm_log.Warn("bind package failed in dll");
                return;
            }
            // A reply that does not parse leaves res null, and res.code throws inside the next
            // try, ending in the null-response log.
            ResBindUnbind res = JsonSerialization.JsonToObject<ResBindUnbind>(buf.ToString());            
            try
            {
                // As in ThreadSign, a code string that parses to 0 is success, and any other value
                // or format returns without a result.
                long tmp = long.Parse(res.code);
                if (tmp != 0)
                {
                    ExpressData.sm_log.Error("bind package fail requestId " + requestId + ",error code:" + res.code);
                    return;
                }
            }
            catch
            {
                ExpressData.sm_log.Warn("reponse of binding package is null requestId " + requestId);
                return;
            }            
            // Setting m_errCode to 0 and returning para is what lets OnBindPackageCompleted add
            // the package.
            para.m_errCode = 0;
            e.Result = para;
        }
        /// <summary>
        /// 查询绑定手机号
        /// </summary>
        private void Run_checkBindPhone(ParaCheckBindPhone para)
        {
            // Only the login state gates this query. With m_checkPackageLater set on para, the
            // worker starts the all-package query after filling m_bindPhoneList.
            if (!GlobalTools.IsLogin())
            {
                ExpressData.sm_log.Error("Not login online,check binding phone list fail");
                return;
            }
            if (m_bgwCheckBindPhone == null)
            {
                m_bgwCheckBindPhone = new BackgroundWorker();
                m_bgwCheckBindPhone.WorkerSupportsCancellation = true;
                m_bgwCheckBindPhone.DoWork += new DoWorkEventHandler(ThreadCheckBindPhone);
                m_bgwCheckBindPhone.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnCheckBindPhoneCompleted);
            }
            else if (m_bgwCheckBindPhone.IsBusy)
            {
                ExpressData.sm_log.Info("check bind phone is busy,quit");
                return;
            }
            m_bgwCheckBindPhone.RunWorkerAsync(para);
        }
        /// <summary>
        /// Pushes m_bindPhoneList to the settings page after every run that did not throw,
        /// including runs that returned early; in that case the list still holds what it had
        /// before.
        /// </summary>
        private void OnCheckBindPhoneCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error == null && e.Cancelled != true)
            {
                if (m_settingWin != null)
                {
                    SettingPageViewModel ViewModel = m_settingWin._viewModel.m_settingPage.DataContext as SettingPageViewModel;                    
                    ViewModel.AddBindPhone2UI(m_bindPhoneList);
                }
            }
        }
        /// <summary>
        /// 查询绑定手机号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ThreadCheckBindPhone(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread; the reply for the bound numbers fits a 10K buffer.
            StringBuilder res = new StringBuilder(BufSize.BufSize_10K);
            string requestId;
            try
            {
                IPC_Express.QueryBindedPhoneNo(res, out requestId);
            }
            catch
            {
                ExpressData.sm_log.Warn("query binded phone number failed in dll");
                return;
            }
            string result = res.ToString();
            // The parsed reply stays in m_bindNoInfo. A null reply, data or phoneNos array leaves
            // m_bindPhoneList unchanged.
            m_bindNoInfo = JsonSerialization.JsonToObject<ResBindNoQuery>(result);
            if (m_bindNoInfo == null || m_bindNoInfo.data == null || m_bindNoInfo.data.phoneNos == null)
            {
                ExpressData.sm_log.Error("check bind phone number fail requestId:" + requestId + ",res:" + result);
                return;
            }
            // The list is rebuilt from scratch, so numbers unbound on the server drop out here.
            m_bindPhoneList.Clear();
            string str = "binded phone:";
            for (int i = 0; i < m_bindNoInfo.data.phoneNos.Length; ++i)
            {
                PhoneNumber phone = m_bindNoInfo.data.phoneNos[i];
                // Numbers shorter than seven characters are skipped and noted in the log; null
                // numbers are skipped without a note. The seven-character minimum also keeps the
                // Substring below in range.
                if (phone.phoneNo == null || phone.phoneNo.Length < 7)
                {
                    if (phone.phoneNo != null)
                    {
                        str += "invalid phone:" + phone.phoneNo + ";";
                    }
                    continue;
                }
                PhoneNo ayPhone = new PhoneNo();
                ayPhone.phoneNo = phone.phoneNo;
                ayPhone.sectionCode = phone.sectionCode;
                // Only the last four characters go to the log: an 11-digit number is written as
                // seven asterisks followed by its final four digits.
                str += "*******" + ayPhone.phoneNo.Substring(ayPhone.phoneNo.Length - 4) + ";";
                m_bindPhoneList.Add(ayPhone);
            }
            ExpressData.sm_log.Info("phone count = " + m_bindNoInfo.data.phoneNos.Length + "," + str);
            ParaCheckBindPhone p = e.Argument as ParaCheckBindPhone;
            if (p != null && p.m_checkPackageLater)
            {
                // The package query is started on the card's dispatcher, so its BackgroundWorker
                // captures the UI context and its completed handler updates the card on the UI
                // thread. Invoke blocks this worker until the query has started.
                cardExpressView.Dispatcher.Invoke(() =>
                {
                    ExpressData.sm_log.Info("after checking bind phone,checking all package info");
                    ParaCheckPackage p1 = new ParaCheckPackage();
                    p1.data = new PackageInfoData();
                    p1.data.phoneNoList = m_bindPhoneList.ToArray();
                    run_checkPackageInfo(p1);
                });
            }            
        }
        /// <summary>
        /// 查询单个包裹
        /// </summary>
        public void run_qryPackage(ParaCheckPackage para)
        {
            // Only login is checked. When the worker is busy the request returns without a log
            // line.
            if (!GlobalTools.IsLogin())
            {
                ExpressData.sm_log.Error("Not login,qry package fail");
                return;
            }
            if (para == null) { return; }
            if (m_bgwQryPackage == null)
            {
                m_bgwQryPackage = new BackgroundWorker();
                m_bgwQryPackage.WorkerSupportsCancellation = true;
                m_bgwQryPackage.DoWork += new DoWorkEventHandler(ThreadQryPackage);
                m_bgwQryPackage.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnQryPackageCompleted);
            }
            else if (m_bgwQryPackage.IsBusy)
            {                
                return;
            }
            m_bgwQryPackage.RunWorkerAsync(para);
        }
        /// <summary>
        /// 单个包裹查询完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnQryPackageCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Shows the first package of the reply on the query page. An empty packageInfoList, or
            // a null data, throws inside the try and the page is given null instead.
            if (e.Error == null && e.Cancelled != true)
            {
                ParaCheckPackage p = e.Result as ParaCheckPackage;
                if (p == null) return;
                int retCode = p.m_errCode;
                if (retCode == 0)
                {
                    try
                    {
                        ResDetail res = p.m_res;
                        m_settingWin._viewModel.m_quiryPage._viewModel.AddSearchResult(res.data.packageInfoList[0], false);
                    }
                    catch {
                        ExpressData.sm_log.Warn("package info not found");
                        m_settingWin._viewModel.m_quiryPage._viewModel.AddSearchResult(null, false);
                    }
                }
                else if (retCode == RetQryPackage_ErrPara)
                {
                    // Reached when QueryPackageInfo returned false; g_window may be null, in which
                    // case no tip is shown.
                    ExpressData.g_window?.ShowNoQryResTip();
                }
            }
        }
        /// <summary>
        /// 查询绑定手机号码下所有包裹
        /// </summary>
        public void run_checkPackageInfo(ParaCheckPackage para)
        {
            // Always uses the default IsGlobalRefresh of false.
            QueryAllPackageInfo(para);
        }
        /// <summary>
        /// 查询所有绑定手机号下的包裹
        /// </summary>
        public void QueryAllPackageInfo(ParaCheckPackage para, bool IsGlobalRefresh = false)
        {
            // Checks run in order: network, login, a null para. When one fails the call returns
            // before the global-refresh branches below, so cardExpressView.IsRefreshing is not
            // touched.
            if (!ExpressData.NetAvailable())
            {
                ExpressData.sm_log.Warn("network not connected,check package info failed");
                return;
            }
            if (!GlobalTools.IsLogin())
            {
                ExpressData.sm_log.Error("Not login,check packages fail");
                return;
            }
            if (para == null) { return; }
            // The completed handler is chosen once, when the worker is created, from the
            // IsGlobalRefresh of that first call; later calls reuse the same handler.
            if (m_bgwQryAllPackage == null)
            {
                m_bgwQryAllPackage = new BackgroundWorker();
                m_bgwQryAllPackage.WorkerSupportsCancellation = true;
                m_bgwQryAllPackage.DoWork += new DoWorkEventHandler(ThreadCheckPackageInfo);
                if (IsGlobalRefresh == true)
                {
                    m_bgwQryAllPackage.RunWorkerCompleted += new RunWorkerCompletedEventHandler(M_bgwQryAllPackage_RunWorkerCompleted);
                }
                else
                {
                    m_bgwQryAllPackage.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnQryAllPackageCompleted);
                }

            }
            else if (m_bgwQryAllPackage.IsBusy)
            {
                ExpressData.sm_log.Info("qry all package is busy,quit");
                // A refresh that cannot run because a query is in progress clears the view's
                // IsRefreshing flag here, since no completion will follow for it.
                if (IsGlobalRefresh)
                {
                    ExpressData.sm_log.Info("GlobalRefresh Not Excute By m_bgwQryAllPackage is Busy");
                    cardExpressView.IsRefreshing = false;
                }
                return;
            }
            else
            {
                if (IsGlobalRefresh)
                {
                    ExpressData.sm_log.Info("GlobalRefresh Not Excute By else");
                    cardExpressView.IsRefreshing = false;
                }
            }

            m_bgwQryAllPackage.RunWorkerAsync(para);
        }
        
        /// <summary>
        /// Wrapper used for global refreshes: it applies the normal result first and then clears
        /// the view's IsRefreshing flag.
        /// </summary>
        private void M_bgwQryAllPackage_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            OnQryAllPackageCompleted(sender, e);
            cardExpressView.IsRefreshing = false;
        }

        /// <summary>
        /// 全部包裹查询完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnQryAllPackageCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Code 0 records the success time for the MsgCenterOpened throttle and rebuilds the
            // card and the query page from m_packageList. Codes other than 0 and
            // RetQryAllPack_ErrPara change nothing.
            if (e.Error == null && e.Cancelled != true)
            {
                ParaCheckPackage p = e.Result as ParaCheckPackage;
                if (p == null) return;
                int retCode = p.m_errCode;
                if (retCode == 0)
                {
                    m_lastCheckPackOKTime = DateTime.UtcNow;
                    ShowPackageInfo();
                }
                else if (retCode == RetQryAllPack_ErrPara)
                {
                    ExpressData.g_window?.ShowNoQryResTip();
                }
            }
        }
        /// <summary>
        /// 查询包裹功能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ThreadQryPackage(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread for a single package; it sends the same QueryPackageInfo
            // call as the all-package query, with a 1M buffer.
            ParaCheckPackage para = e.Argument as ParaCheckPackage;
            StringBuilder res = new StringBuilder(BufSize.BufSize_1M);
            bool bRetVal = true;
            string requestId;
            try
            {
                bRetVal = IPC_Express.QueryPackageInfo(para.data, res, out requestId);
            }
            catch
            {
                ExpressData.sm_log.Warn("query package info failed in dll");
                return;
            }
            if (!bRetVal)
            {
                ExpressData.sm_log.Error("check package info with wrong param");
                para.m_errCode = RetQryPackage_ErrPara;
                e.Result = para;
                return;
            }
            ResDetail packageDetail = JsonSerialization.JsonToObject<ResDetail>(res.ToString());
            // A reply that does not parse sets no result, so OnQryPackageCompleted returns and the
            // query page is left as it was.
            if (packageDetail == null)
            {
                ExpressData.sm_log.Warn("package detail is null requestId:" + requestId);
                return;
            }
            para.m_errCode = 0;
            para.m_res = packageDetail;
            e.Result = para;
        }
        /// <summary>
        /// 包裹状态查询功能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ThreadCheckPackageInfo(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread and replaces the contents of m_packageList, which the
            // completed handler then reads on the UI thread.
            ExpressData.sm_log.Info("checking all package info");
            ParaCheckPackage para = e.Argument as ParaCheckPackage;
            // The reply for every package of every bound phone can be large, so this call uses the
            // 10M buffer.
            StringBuilder res = new StringBuilder(BufSize.BufSize_10M);
            string requestId;
            bool bRetVal = true;
            try
            {
                bRetVal = IPC_Express.QueryPackageInfo(para.data, res, out requestId);
            }
            catch
            {
                ExpressData.sm_log.Warn("query package info failed in dll");
                return;
            }

            if (!bRetVal)
            {
                ExpressData.sm_log.Error("check package info with wrong param");
                para.m_errCode = RetQryAllPack_ErrPara;
                e.Result = para;
                return;
            }
            var detail_str = res.ToString();
            ResDetail packageDetail = JsonSerialization.JsonToObject<ResDetail>(detail_str);
            if (packageDetail == null)
            {
                ExpressData.sm_log.Warn("package detail is null requestId:" + requestId);
                para.m_errCode = RetQryAllPack_DetailNull;
                e.Result = para;
                return;
            }
            // The list is emptied as soon as the reply parses, before the data check; a reply
            // without data therefore also leaves m_packageList empty, though the card is not
            // redrawn for it.
            m_packageList.Clear();
            if (packageDetail.data == null)
            {
                ExpressData.sm_log.Warn(" packageDetail.data is NULL.res:" + detail_str);
                para.m_errCode = RetQryAllPack_DetailNull;
                e.Result = para;
                return;
            }
            try
            {
                // A null packageInfoList throws here and is caught below, leaving the list empty.
                int n = packageDetail.data.packageInfoList.Length;
                ExpressData.sm_log.Info("package number = " + n);
                for (int i = 0; i < n; ++i)
                {
                    // operateTime must be exactly 14 digits in the form year, month, day, hour,
                    // minute, second. A string in any other form throws, ends the loop, and keeps
                    // the packages already added.
                    var dateTime = DateTime.ParseExact(packageDetail.data.packageInfoList[i].operateTime, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
                    // 2592000 is 30 × 86400 seconds. A package operated 29 days ago (2505600 s) is
                    // kept; one from 31 days ago (2678400 s) is dropped.
                    if ((DateTime.UtcNow - dateTime).TotalSeconds < 2592000)   //30天
                    {
                        Package aPackage = new Package();
                        aPackage.m_info = packageDetail.data.packageInfoList[i];
                        m_packageList.Add(aPackage);
                    }
                }
            }
            catch {
                ExpressData.sm_log.Warn("found no package info.");
            }
            // Code 0 is set even after the catch, so a partial list is still shown and still
            // updates the success time.
            para.m_errCode = 0;
            e.Result = para;
        }
        /// <summary>
        /// 增加绑定包裹
        /// </summary>
        /// <param name="p"></param>
        public void AddBindPackage2UI(PackageInfo p)
        {
            // Duplicate check: when equals matches any existing entry, nothing is added and the
            // card is not redrawn. Null entries in the list are skipped.
            if (p == null) return;
            Package item = new Package();
            item.m_info = p;
            for (int i = 0; i < m_packageList.Count(); ++i)
            {
                if (m_packageList[i] != null)
                {
                    if (m_packageList[i].equals(p))
                    {
                        return;
                    }
                }

            }
            m_packageList.Add(item);
            ShowPackageInfo();
        }
        /// <summary>
        /// 增加手机号码
        /// </summary>
        public void addPhoneInfo(PhoneNo no) {
            // Appends without a duplicate check, so adding the same number twice gives two
            // entries.
            if (no == null) return;
            m_bindPhoneList.Add(no);
        }

        /// <summary>
        /// Removes only the first entry whose phoneNo and sectionCode both match the argument,
        /// skipping null entries; a number that is not in the list changes nothing.
        /// </summary>
        public void delPhoneInfo(PhoneNo no)
        {
            if (no == null) return;
            for (int i = 0; i < m_bindPhoneList.Count(); ++i)
            {
                var PhoneNo = m_bindPhoneList[i];
                if (PhoneNo == null) { continue; }
                if (PhoneNo.phoneNo == no.phoneNo && PhoneNo.sectionCode == no.sectionCode)
                {
                    m_bindPhoneList.RemoveAt(i);
                    return;
                }
            }
        }
        /// <summary>
        /// 获取绑定列表字符串
        /// </summary>
        /// <returns></returns>
        public string GetPhoneListString() {

            // Joins the numbers with commas and no trailing comma: with three numbers a, b, c the
            // test i <= count - 2 holds for i = 0 and 1, giving a,b,c. An empty list gives an
            // empty string.
            int count = m_bindPhoneList.Count();
            string str = "";
            for(int i = 0; i < count; ++i) {
                str += m_bindPhoneList[i].phoneNo;
                if (i <= count - 2) {
                    str += ",";
                }
            }
            return str;
        }

        public PhoneNo[] GetPhoneArray()
        {
            // ToArray copies the list, so the array handed to a request does not change when the
            // list is rebuilt while the request runs.
            return m_bindPhoneList.ToArray();
        }
        #endregion                
        #region 事件处理
        /// <summary>
        /// Only stops the shared timer; the constructor and MsgCenterOpened start it again.
        /// </summary>
        private void OnSleep(Object sender, EventArgs args)
        {
            if (ExpressData.sm_checkPackageTimer != null)
                ExpressData.sm_checkPackageTimer.Stop();
        }

        /// <summary>
        /// Closing the main window is the trigger for Dispose.
        /// </summary>
        private void OnMainWinodwClosing(Object sender, EventArgs e)
        {
            Dispose();
        }

        private void OnNetworkAvailableChanged(Object sender, NetworkAvailabilityEventArgs e)
        {
            // On disconnect the settings page shows both no-network tips, and both lists are
            // emptied and pushed to their views on the UI thread. The phone list is cleared only
            // when the settings window exists; the packages are cleared in every case.
            if (!e.IsAvailable) {
                ExpressData.sm_log.Warn("Internet is disconnected");
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (m_settingWin != null)
                    {
                        SettingPageViewModel ViewModel = m_settingWin._viewModel.m_settingPage.DataContext as SettingPageViewModel;
                        ViewModel.NoNetTipVisibility = Visibility.Visible;
                        ViewModel.NoNetTipTwo = Visibility.Visible;
                        m_bindPhoneList.Clear();
                        ViewModel.AddBindPhone2UI(m_bindPhoneList);
                    }
                    m_packageList.Clear();
                    ShowPackageInfo();
                });
            }
            else {
                ExpressData.sm_log.Warn("Internet is reconnected");
                // This blocks the thread that raised the event for two seconds before anything is
                // queried.
                Thread.Sleep(2000); //让一下其他后台请求
                // After reconnecting, the no-network tips are hidden and any empty cp list is
                // fetched. The bound phones are fetched again with the package query chained after
                // them, so both lists are rebuilt from the server.
                cardExpressView.Dispatcher.Invoke(() =>
                {                 
                    if (m_settingWin != null)
                    {
                        SettingPageViewModel ViewModel = m_settingWin._viewModel.m_settingPage.DataContext as SettingPageViewModel;
                        ViewModel.NoNetTipVisibility = Visibility.Collapsed;
                        ViewModel.NoNetTipTwo = Visibility.Collapsed;
                        if (ViewModel.CpPanelOneList.Count <= 0)
                        {
                            ExpressData.sm_log.Info("internet reconnected,setting page has no cp info,qry cp source list");
                            ViewModel.Run_checkCPSourceList();
                        }  
                        if (m_settingWin._viewModel.m_sendPackage.ui_cpStack.Children.Count <= 0)
                        {
                            ExpressData.sm_log.Info("internet reconnected,send page has no cp info,qry cp list");
                            m_settingWin._viewModel.m_sendPackage.pageViewModel.Run_checkCpInfo();
                        }
                       

                    }
                    ExpressData.sm_log.Info("internet reconnected,qryBindedPhone,checkPackLater=true");
                    ParaCheckBindPhone p = new ParaCheckBindPhone();
                    p.m_checkPackageLater = true;
                    Run_checkBindPhone(p);
                });
            }

        }
        #endregion

        /// <summary>
        /// Rebuilds the card from m_packageList and pushes the full list, finished packages
        /// included, to the query page.
        /// </summary>
        private void ShowPackageInfo() {
            //先清除所有的界面
            for (int i = 0; i < PackageList.Count; i++)
            {
                // Old items are unsubscribed and disposed before the collection is cleared, so
                // removed items cannot call OnPackageItemClicked.
                PackageItem item = PackageList[i] as PackageItem;
                if (item != null){
                    item.itemClick -= OnPackageItemClicked;
                    item.Dispose();
                }
            }
            PackageList.Clear();
            
            // With no packages at all the card shows its buttons, and the query page is still
            // given the empty list so it clears too.
            if (m_packageList.Count()<=0) {
                
                TabBtnVisibility = Visibility.Visible;
                TabPackageVisibility = Visibility.Collapsed;
                m_settingWin._viewModel.m_quiryPage._viewModel.SetPackageInfo(m_packageList);
            } else {
                TabBtnVisibility = Visibility.Collapsed;
                TabPackageVisibility = Visibility.Visible;
                int n = m_packageList.Count();
                //完成signed以及close的单子 
                List<Package> noSignlist = new List<Package>();
                for (int i = 0; i < n; ++i)
                {
                    Package pk = m_packageList[i];
                    if (pk == null)
                    {
                        continue;
                    }
                    if (pk.m_info == null)
                    {
                        continue;
                    }
                    if (pk.m_info.state == null)
                    {
                        continue;
                    }
                    // The state test ignores case: finish and Close are both excluded. Entries
                    // with a null package, info or state are left off the card but still reach the
                    // query page.
                    if ((pk.m_info.state.ToUpper() != "FINISH") && (pk.m_info.state.ToUpper() != "CLOSE"))
                    {
                        noSignlist.Add(pk);
                    }     
                    
                }

                n = noSignlist.Count();
                // At most two unfinished packages go on the card, with a thin separator added only
                // before the second. With five unfinished packages the loop adds item 0, a
                // separator and item 1, then stops at i = 2.
                for (int i = 0; i < n; ++i) {
                    if (i >= 2)
                        break;
                    if (i == 1) {
                        Rectangle line = new Rectangle();
                        line.Width = 296;
                        line.Fill = Brushes.Black;
                        line.Opacity = 0.1;
                        line.Height = 0.5;
                        PackageList.Add(line);
                    }                  
                    PackageItem item = new PackageItem();
                    item.SetInCard();
                    item._viewModel.SetItemInCard(true);     
                    item._viewModel.SetInfo(noSignlist[i].m_info, true, false);
                    item.itemClick += OnPackageItemClicked;
                    PackageList.Add(item);
                }
                noSignlist.Clear();
                noSignlist = null;

                // n is now the count of unfinished packages. When every package is finished or
                // closed the card falls back to its buttons, although m_packageList is not empty.
                if (n <= 0) {
                    TabBtnVisibility = Visibility.Visible;
                    TabPackageVisibility = Visibility.Collapsed;
                }
                else if(n>0 && n<=2)
                {
                    // With one or two unfinished packages all of them are on the card, so the
                    // label asks to check more without a count.
                    TxtMorePackageLable = GlobalTools.GetResourceValue("IDS_Express_CheckMorePackage").ToString();
                }
                else
                {
                    // With five unfinished packages, two are shown, m_morePackageNumber becomes 3
                    // and the {0} in the label is replaced by 3. RefreshLanguage reuses the stored
                    // number.
                    m_morePackageNumber = n - 2;
                    string temp = GlobalTools.GetResourceValue("IDS_Express_ShowMoreNumberPackage").ToString();
                    TxtMorePackageLable = temp.Replace("{0}", (n - 2).ToString());//显示卡片的数量比查询到的数量少2个
                }
                m_settingWin._viewModel.m_quiryPage._viewModel.SetPackageInfo(m_packageList);
            }            
        }
        /// <summary>
        /// 点击单个包裹，查到该单子
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPackageItemClicked(object sender, EventArgs e)
        {
            //快递界面跳转到包裹追踪，并查询该单子
            var winVm = m_settingWin.DataContext as ExpressWindowViewModel;
            winVm.m_quiryPage.m_showListOutofTrackDetail = true;//设置标志，即使通报的是路程最终状态FINISH的单子，也显示路程                       
            // The flag is set before the page opens, and the clicked item is passed on last, so
            // the check page handles that package with the flag already in place.
            winVm.ShowCheckPage();
            winVm.m_quiryPage.onPackageItemClick(sender, e);
        }

        /// <summary>
        /// Each busy worker gets CancelAsync, which only sets CancellationPending. Its handlers are
        /// then detached, so a call still running finishes without updating this instance. Removing
        /// a handler built with new works because delegates are compared by target and method.
        /// </summary>
        public void Dispose()
        {
            if (m_bgwBindPackage != null)
            {
                if (m_bgwBindPackage.IsBusy)
                {
                    m_bgwBindPackage.CancelAsync();
                }
                m_bgwBindPackage.DoWork -= new DoWorkEventHandler(ThreadBindPackage);
                m_bgwBindPackage.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(OnBindPackageCompleted);
                m_bgwBindPackage = null;
            }
            if (m_bgwCheckBindPhone != null)
            {
                if (m_bgwCheckBindPhone.IsBusy)
                {
                    m_bgwCheckBindPhone.CancelAsync();
                }
                m_bgwCheckBindPhone.DoWork -= new DoWorkEventHandler(ThreadCheckBindPhone);
                m_bgwCheckBindPhone.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(OnCheckBindPhoneCompleted);
                m_bgwCheckBindPhone = null;
            }
            if (m_bgwQryAllPackage != null)
            {
                if (m_bgwQryAllPackage.IsBusy)
                {
                    m_bgwQryAllPackage.CancelAsync();
                }
                m_bgwQryAllPackage.DoWork -= new DoWorkEventHandler(ThreadCheckPackageInfo);
                m_bgwQryAllPackage.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(OnQryAllPackageCompleted);
                // Both possible completed handlers are removed, since the worker may have been
                // created with either one.
                m_bgwQryAllPackage.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(M_bgwQryAllPackage_RunWorkerCompleted);
                m_bgwQryAllPackage = null;
            }
            if (m_bgwQryPackage != null)
            {
                if (m_bgwQryPackage.IsBusy)
                {
                    m_bgwQryPackage.CancelAsync();
                }
                m_bgwQryPackage.DoWork -= new DoWorkEventHandler(ThreadQryPackage);
                m_bgwQryPackage.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(OnQryPackageCompleted);
                m_bgwQryPackage = null;
            }
            if (m_bgwSign != null)
            {
                if (m_bgwSign.IsBusy)
                {
                    m_bgwSign.CancelAsync();
                }
                m_bgwSign.DoWork -= new DoWorkEventHandler(ThreadSign);
                m_bgwSign.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(OnSignPackageCompleted);
                m_bgwSign = null;
            }
            if (m_bgwUnbindPackage != null)
            {
                if (m_bgwUnbindPackage.IsBusy)
                {
                    m_bgwUnbindPackage.CancelAsync();
                }
                m_bgwUnbindPackage.DoWork -= new DoWorkEventHandler(ThreadUnbindPackage);
                m_bgwUnbindPackage.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(OnUnbindPackageCompleted);
                m_bgwUnbindPackage = null;
            }
            // The shared timer is stopped, detached and set to null, so the next constructor
            // creates a new one.
            if (ExpressData.sm_checkPackageTimer != null)
            {
                ExpressData.sm_checkPackageTimer.Stop();
                ExpressData.sm_checkPackageTimer.Elapsed -= ExpressData.onCheckPackageTimeout;
                ExpressData.sm_checkPackageTimer = null;
            }
            // These lines undo the four subscriptions made in the constructor.
            GlobalTools.NetworkAvailabilityChanged -= OnNetworkAvailableChanged;
            GlobalTools.MainWindowClosing -= OnMainWinodwClosing;
            GlobalTools.SleepAllHandler -= OnSleep;
            GlobalTools.DisableAllHandler -= OnDisableAll;
            // The settings window is disposed and dropped last, after every worker that could have
            // updated it has been detached.
            m_settingWin.dispose();
            m_settingWin = null;
        }

    }
}
