#define TEST_STYLE
#define AUTOMATIC_FLUSH_MEMORY

using System;
using System.Net;
using log4net;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using NS_CardTools;
using NS_Controls;
using System.Reflection;
using System.Threading;
using System.Diagnostics.Contracts;
using System.Diagnostics.Tracing;
using System.Xml.Serialization;
using System.Linq;
using System.Windows.Input;
using Microsoft.Win32;
using System.Windows.Markup;
using NS_Common;
using NS_Config;
using System.Timers;
using System.Windows.Controls.Primitives;

namespace NS_CardContainer
{
    public partial class CardContainer : Border, ICardContainer
    {
        private static string dfsSearchUIPath = @"C:\Program Files\Galvorio\PCManager\DFSSearchUI.exe";
        private static string dfsSearchRegeditKey = "AISearchSwitch";
        private static string dfsSearchRegeditPath = @"HKEY_CURRENT_USER\Software\Galvorio\PCManager\DFSSearch\";
        public static ILog sm_log = NS_CardTools.Log.getLog("logger_container");
        private ResourceDictionary m_curLanguageDic = null;
        private Action m_closeServiceMarket = null;
        private DispatcherTimer showPrivacyCardTimer = new DispatcherTimer();
        private DispatcherTimer freememTimer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(10 * 60) };//(int 分钟数)
        private DispatcherTimer clearTimer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(5) };
        private List<string> WhiteLogoLanguages = new List<string> { "zh-CN", "en-GB", "en-US" };
        public List<Card> GetCardList()
        {
            return ui_cardPanel.GetCardIndex();
        }
        DateTime m_showDateTime = DateTime.Now;

        private const int m_validSync_count = 10;
        DateTime[] m_CheckSyncTime = new DateTime[m_validSync_count];
        private const int m_validSync_time = 1000 * 60;   // 1 min, 

        string m_lastLanguage = "";
        private BackgroundWorker m_askLanguageWorker = null;  //worker used to ask language in configs
        private const long hundredMb = 100 * 1024 * 1024; //100MB
        private bool firstClickM = true;
        private TimeSpan showPrivacyCardtime = new TimeSpan(48, 0, 0);
        private System.Timers.Timer sm_timer;
        private List<Card> RefreshCards = null;
        private DateTime RefreshTime = DateTime.Now;
        private bool IsFirst = true;
        public void SetPopupLeft()
        {
            bool isRightAlign = SystemParameters.MenuDropAlignment;
            if (isRightAlign)
            {
                System.Type sysType = typeof(SystemParameters);
                System.Reflection.FieldInfo fieldInfo = sysType.GetField("_menuDropAlignment", BindingFlags.NonPublic |BindingFlags.Static);
                fieldInfo.SetValue(null, false);
            }
        }
        public void setPCManager(object o)
        {
        }
        public CardContainer()
        {
            sm_log.Info("start Init");
            Init();
            sm_log.Info("after Init");
            InitializeComponent();
            
            GlobalTools.g_container = this;
            Loaded += onCardContainerLoaded;
            Unloaded += onContainerUnloaded;
            ui_cardPanel.ExchangedHandler += PanelItemExchanged;
            GlobalIndexConfig.GetInstance().ListChanged += OnConfigsChanged;
            Process currentProc = Process.GetCurrentProcess();
            LightBrowser.CheckAndChangeRegister(currentProc.ProcessName);
            showPrivacyCardTimer.Tick += ShowPrivacyCardTimer_Tick;
            NS_CardTools.GlobalTools.DisableAllHandler += OnDisableAll;
            NS_CardTools.GlobalTools.ShowTostHandler += OnShowTost;
            IsVisibleChanged += CardContainer_IsVisibleChanged;
            ui_cardPanel.ChildRemoved += Ui_cardPanel_ChildRemoved;
            ui_cardPanel.ExchangedHandler += Ui_cardPanel_ExchangedHandler;
            GlobalTools.NetworkAvailabilityChanged += OnNetworkStateChanged;

            for (int i = 0; i < m_validSync_count; i++)
            {
                m_CheckSyncTime[i] = new DateTime(1970, 1, 1);
            }

            if (!GlobalTools.IsSupportMinilauncher)
            {
                ui_title.Visibility = Visibility.Collapsed;
                ui_pcSearchButton.Visibility = Visibility.Collapsed;
                ui_RefreshAllCard.Visibility = Visibility.Collapsed;
            }
            if (GlobalTools.IsITBook() && !IPC_Base.IsInChina())
            {
                ui_servermaketButton.Visibility = Visibility.Collapsed;
            }
            if(GlobalTools.IsNoWiFiBT() && !IPC_Base.IsInChina())
            {
                ui_servermaketButton.Visibility = Visibility.Collapsed;
            }
        }
        public void Init()
        {
            SetPopupLeft();
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12; //保证Feedback接口的https协议请求正常
            GlobalTools.ListenNetwork();
            try
            {
                IPC_Public.Init(true);
                RegeditConfigData.getInstance().m_initTime = System.DateTime.Now.ToString();
                int temp = RegeditConfigData.getInstance().m_initCnt;
                RegeditConfigData.getInstance().m_initCnt = temp + 1;
            }
            catch { sm_log.Warn("IPC init failed"); }
            sm_log.Info("after IPC init");
            GlobalTools.ReadFixedConf();
            sm_log.Info("after readFixedConf");
            GlobalIndexConfig.GetInstance().PullUserServiceListToClould(false);
            GlobalTools.ReadConfig();                 //获取Card.ini的数据
            string userId = IPC_Base.GetCurrentUserId();
            NS_Config.UserConfig.getInstance().UpdateUserId(GetCurrentUserId(false));
            sm_log.Info("after readConf");

            Application.Current.Resources.MergedDictionaries.Add(
            new ResourceDictionary
            {
                Source = new Uri(
                "pack://application:,,,/DllControl;component/Themes/Themes.xaml",
                          UriKind.Absolute)
            });
            {
                if (!GlobalTools.g_config.m_openRegListener)
                {
                    string langauge = GlobalTools.getSystemLanguage();
                    this.Language = XmlLanguage.GetLanguage(langauge);

                    GlobalTools.g_currentLanguage = langauge;
                    langauge = GlobalTools.GetLanSourceFileName(langauge);

                    //肩并肩的语言有所不同,相应名称需要加上"-XX"
                    if (GlobalTools.IsWhiteLogoMachineType && WhiteLogoLanguages.Contains(langauge))
                    {
                        langauge += "-XX";
                    }

                    sm_log.Info("after getSystemLanguage:" + langauge);
#if TEST_STYLE
                    string uriString = "/AlteVik;component/Resources/translation/miniLauncher_" + langauge + ".xaml";

                    //填入语言资源文件
                    m_curLanguageDic = Application.LoadComponent(new Uri(uriString, UriKind.Relative)) as ResourceDictionary;

                    Application.Current.Resources.MergedDictionaries.Add(m_curLanguageDic);
                    NS_Controls.EMUI_GlassWindow.isMirro = langauge.StartsWith("ar");
                    sm_log.Info("after language loadComponent");
#endif
                }
            }

            sm_log.Info("start UpdateLanguage");
            IPC_Base.UpdateLanguage(GlobalTools.g_currentLanguage.Replace("-","_"));
            if (ContainerData.g_container == null)
            {
                ContainerData.g_container = this;
            }

            PowerModeChangedEventHandler powerEventHandler = new PowerModeChangedEventHandler(onPowerModeChanged);  //代理传递
            SystemEvents.PowerModeChanged += powerEventHandler;     //订阅监听         
            SystemEvents.SessionSwitch += onSessionSwitch;
            SystemEvents.SessionEnding += SystemEvents_SessionEnding;
            freememTimer.Tick += FreememTimer_Tick;
            clearTimer.Tick += ClearTimer_Tick;
            clearTimer.Start();
            sm_log.Info("CardFactory Init");
            CardFactory.Init();            //Card.ini的其它数据： subtype,一级目录,border相关数据
            CheckInheritUserId(userId, IPC_Base.GetCurrentSite().ToString());
        }
        void onSessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            if (e.Reason == SessionSwitchReason.SessionLock)
            {
                sm_log.Info("SessionLock");
                GlobalTools.systemLocking = true;
            }
            else if (e.Reason == SessionSwitchReason.SessionUnlock)
            {
                sm_log.Info("SessionUnlock");
                GlobalTools.systemLocking = false;
                sm_log.Info("Awake ReleaseMemory");
                MemoryUtils.ReleaseMemory();
            }
        }

        private static void onPowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            switch (e.Mode)
            {
                case PowerModes.Resume:
                    {
                        sm_log.Info("PowerModes Resume");
                        GlobalTools.g_systemSleeping = false;
                        break;
                    }
                case PowerModes.Suspend:
                    {
                        sm_log.Info("PowerModes Suspend");
                        GlobalTools.g_systemSleeping = true;
                        break;
                    }
            }
        }

        private void SystemEvents_SessionEnding(object sender, SessionEndingEventArgs e)
        {
            IPC_Public.UpdateSystemStatus((int)e.Reason);
        }

        private void FreememTimer_Tick(object sender, EventArgs e)
        {
            if (GlobalTools.AllSubWinClosed() || GlobalTools.g_systemSleeping)
            {
                GlobalTools.SeelpAll();
                GlobalTools.UnLinstenNetwork(false);
                MemoryUtils.ReleaseMemory();
                sm_log.Info("freememTimer Tick Flush Memory SeelpAll");
            }
        }

        private void ClearTimer_Tick(object sender, EventArgs e)
        {
            if (GlobalTools.AllSubWinClosed())
            {
                clearTimer.Stop();
                MemoryUtils.ReleaseMemory();
                sm_log.Info("Release Memory");
            }
        }

        private void onUserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            if (e.Category == UserPreferenceCategory.Locale)
            {
                using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(@"Control Panel\International"))
                {
                    if (regKey != null)
                    {
                        string newLanguage = regKey.GetValue("LocaleName").ToString();

                        if (m_lastLanguage.Length == 0)
                        {
                            m_lastLanguage = newLanguage;
                        }
                        else if (m_lastLanguage == newLanguage)
                            return;

                        m_lastLanguage = newLanguage;

                        SwitchLanguage(newLanguage);
                    }
                }
            }
        }

        private void SwitchLanguage(string language)
        {
            GlobalTools.g_currentLanguage = language;
            sm_log.Info("new language is :" + language);
            language = GlobalTools.GetLanSourceFileName(language);

            IPC_Base.UpdateLanguage(language.Replace("-", "_"));

            string find = language;
            if (GlobalTools.IsWhiteLogoMachineType && WhiteLogoLanguages.Contains(find))
            {
                find += "-XX";
            }
            string uriName = "/AlteVik;component/Resources/translation/miniLauncher_" + find + ".xaml";
            //if user change language frequently,when update resource, may raise exception, so need sleep.
            if (GlobalTools.g_config.m_openRegListener)
            {
                Thread.Sleep(200);
            }

            this.Dispatcher.Invoke(new Action(delegate()
            {
                Application.Current.Resources.MergedDictionaries.Remove(m_curLanguageDic);
                m_curLanguageDic = Application.LoadComponent(new Uri(uriName, UriKind.Relative)) as ResourceDictionary;
                if (m_curLanguageDic != null)
                {
                    Application.Current.Resources.MergedDictionaries.Add(m_curLanguageDic);
                }
            }));
            if (m_curLanguageDic == null)
            {
                return;
            }

            this.Dispatcher.Invoke(new Action(delegate()
            {
                //set all GlassWindow mirro when switch language
                NS_Controls.EMUI_GlassWindow.SetAllWindowMirro(language.StartsWith("ar"));
                for (int i = 0; i < ui_cardPanel.Children.Count; i++)
                {
                    ITranslate card = ui_cardPanel.Children[i] as ITranslate;
                    if (card == null)
                        continue;

                    card.RefreshLanguage();
                }
            }));
        }

        private void thread_AskLanguage(object sender, DoWorkEventArgs e)
        {
            Thread.Sleep(2000);

            while (true)
            {
                if (m_askLanguageWorker.CancellationPending)
                {
                    sm_log.Info("ask language thread is over");
                    return;
                }

                using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(@"Control Panel\International"))
                {
                    if (regKey != null)
                    {
                        string newLanguage = regKey.GetValue("LocaleName").ToString();
                        if (m_lastLanguage.Length == 0)
                        {
                            m_lastLanguage = newLanguage;
                        }
                        else if (m_lastLanguage == newLanguage)
                        {
                            Thread.Sleep(1000);
                            continue;
                        }
                        m_lastLanguage = newLanguage;

                        SwitchLanguage(newLanguage);
                    }
                }
            }
        }

        protected void Preloading()
        {
            foreach (Card card in ui_cardPanel.Children)
            {
                if (card == null)
                    continue;
                card.Preloading();
            }
        }

        List<Card> LoadCardsIndex(ProtocolStatus currentStatus)
        {
            List<Card> cardList = new List<Card>();
            ConfigDatas configDatas = GlobalIndexConfig.GetInstance().GetConfigDatas();

            List<CardData> cardTypes = CardFactory.GetCardDatas(currentStatus, configDatas);

            string lastUnread = NS_Config.UserConfig.getInstance().unReadedCard;
            List<string> unread = new List<string>(lastUnread.Split('/'));
            int count = unread.Count;

            if(configDatas != null)
            {
                foreach (ConfigData conf in configDatas.configDatas)
                {
                    foreach (CardData ct in cardTypes)
                    {
                        Card card = GlobalIndexConfig.GetCardByConfig(ct, conf);
                        if (card != null)
                        {
                            cardList.Add(card);
                            if (unread.Contains(card.m_cardID))
                            {
                                unread.Remove(card.m_cardID);
                            }
                            cardTypes.Remove(ct);
                            break;
                        }
                    }
                }
            }

            if (count != unread.Count)
            {
                StringBuilder newrecord = new StringBuilder();
                foreach (string unrd in unread)
                {
                    if (!string.IsNullOrEmpty(unrd))
                    {
                        newrecord.Append(unrd);
                        newrecord.Append('/');
                    }
                }
                NS_Config.UserConfig.getInstance().unReadedCard = newrecord.ToString();
            }
            CheckShowNumTip(cardTypes);
            return cardList;
        }
        public static long GetHardDiskSpace(string str_HardDiskName)
        {
            long totalSize = 0;
            str_HardDiskName = str_HardDiskName + ":\\";
            System.IO.DriveInfo[] drives = System.IO.DriveInfo.GetDrives();
            foreach (System.IO.DriveInfo drive in drives)
            {
                if (drive.Name == str_HardDiskName)
                {
                    totalSize = drive.TotalFreeSpace;
                }
            }
            return totalSize;
        }
        /// <summary>
        /// PCmanager通过此函数通知minilaucher
        /// </summary>
        /// <param name="isShow"></param>
        public void ClickMProc(bool isShow)
        {
            sm_log.Info("PCmanager ClickM :" + isShow);
            if (isShow)
            {
                GlobalTools.CloseByUserChanged = false;
                m_showDateTime = DateTime.Now;
                ShowProtocolWindow();
                if(firstClickM)
                {
                    DataReportFlash();
                    firstClickM = false;
                }
            }
        }

        private bool firstLoaded = false;
        /// <summary>
        /// 程序启动时，
        /// </summary>
        public void loadContent()
        {
            if (!GlobalTools.IsSupportMinilauncher)
            {
                LoadContentByPrivacy(ProtocolStatus.Unused);
            }
            else
            {
                Stopwatch watch = new Stopwatch();
                watch.Start();

                FreezeMsgShow(false);
                long size = GetHardDiskSpace("C");
                //检查磁盘空间
                if (size < hundredMb)
                {
                    sm_log.Info("c: disk is full, cant not load any cards");
                }
                else
                {
                    sm_log.Info("start loading content");
                    ProtocolStatus currentStatus = PrivacyTools.GetCurUserProtocolStatus();
                    if (currentStatus == ProtocolStatus.Undone)
                    {
                        FreezeMsgShow(true);
                        sm_log.Info("Privacy Unsigned, First loading wait click M or change user");
                        firstLoaded = true;
                        GlobalTools.g_config.m_lastIsInChina = IPC_Base.IsInChina() ? 1 : 0;
                        GlobalTools.SaveConfigData();
                    }
                    else
                    {
                        sm_log.Info("start loadContentByPrivacy");
                        LoadContentByPrivacy(currentStatus);
                        if (GlobalTools.g_config.m_openRegListener)
                        {
                            //create background worker in loop  
                            if (m_askLanguageWorker == null)
                            {
                                m_askLanguageWorker = new BackgroundWorker();
                                m_askLanguageWorker.WorkerSupportsCancellation = true;
                            }

                            m_askLanguageWorker.DoWork += thread_AskLanguage;
                            m_askLanguageWorker.RunWorkerAsync();
                            sm_log.Info("ask language thread is Started");
                        }

                        sm_log.Info("freememTimer Start");
#if AUTOMATIC_FLUSH_MEMORY
                        freememTimer.Start();
#endif
                        watch.Stop();
                        sm_log.Info(string.Format("LoadTime {0}", watch.Elapsed));
                    }
                }

            }
        }
        private void PrivacyWindow_Closed(object sender, ProtocolStatus protocolStatus)
        {
            sm_log.Info("privacy window closed");
            m_PrivacyWindow.buttonClick -= PrivacyWindow_Closed;
            GlobalTools.g_config.m_fistStart = false;
            GlobalTools.g_config.m_showPrivacyCardTime = DateTime.Now;
            GlobalTools.SaveConfigData();
            ui_cardPanel.ClearAll();

            LoadContentByPrivacy(protocolStatus);
            try
            {
                FreezeMsgShow(false);
                IPC_Base.ShowPCManager();
            }
            catch { }

            m_PrivacyWindow = null;
        }

        string currentUserId = "";
        bool m_isloaded = false;
        private string GetCurrentUserId(bool Requr = false)
        {
            return IPC_Base.GetCurrentUserId();
        }
        private void LoadContentByPrivacy(ProtocolStatus status, bool isReadConfig = true)
        {
            Stopwatch watch = new Stopwatch();
            watch.Start();
            firstLoaded = true;
            currentUserId = GetCurrentUserId(false);
            if (status == ProtocolStatus.Used)
            {
                sm_log.Info("start loadContentNormal");
                loadContentNormal(ProtocolStatus.Used, isReadConfig);
            }
            else
            {
                sm_log.Info("start loadContent unsgined privacy agreement");
                loadContentUnsignedPrivacyAgreement(status);
            }
            GlobalIndexConfig.GetInstance().isloaded = true;

            watch.Stop();
            sm_log.Info(string.Format("loadcontentTime {0}", watch.Elapsed));
        }

        void WriteCardslotID()
        {
            List<Card> cardlist = ui_cardPanel.GetCardIndex();
            for (int i = 0; i < cardlist.Count; i++)
            {
                cardlist[i].m_slotID = i + 1;
            }
        }

        void loadContentUnsignedPrivacyAgreement(ProtocolStatus currentStatus)
        {
            List<Card> cardlist;
            List<CardData> allCards = CardFactory.GetUnProtocolCardDatas();//from resource card.ini file
            cardlist = new List<Card>();
            foreach (CardData cards in allCards)
            {
                if (cards.Cards != null && cards.Cards.Count() > 0)
                {
                    cardlist.Add(cards.Cards.First());
                }
            }
            List<ConfigData> configs = new List<ConfigData>();
            int i = 1;
            foreach (Card card in cardlist)
            {
                configs.Add(new ConfigData()
                {
                    cardId = card.m_cardID,
                    spec = card.GetSpec(),
                    subtype = "1",
                    posit = i+"-1234" 
                });
                ++i;
            }
            GlobalIndexConfig.GetInstance().SetConfigDatas(configs, this, true);

            ui_cardPanel.AddCards(cardlist);
            if (GlobalTools.IsSupportMinilauncher == false)
            {
                WriteCardslotID();
                return;
            }
            TimeSpan timeSpan = DateTime.Now - GlobalTools.g_config.m_showPrivacyCardTime;
            sm_log.Info("timeSpan:" + timeSpan.TotalHours + "h");

            //距离上次展示时间不足2天继续展示，足2天，展示隐私卡片
            if (timeSpan < showPrivacyCardtime)
            {
                try
                {
                    showPrivacyCardTimer.Interval = showPrivacyCardtime - timeSpan;
                }
                catch
                {
                    GlobalTools.g_config.m_showPrivacyCardTime = DateTime.Now;
                    GlobalTools.SaveConfigData();
                    sm_log.Error("showPrivacyCardtime out of timer maxvalue:" + GlobalTools.g_config.m_showPrivacyCardTime.ToString("yyyy:MM:dd"));
                    showPrivacyCardTimer.Interval = showPrivacyCardtime;
                }
                showPrivacyCardTimer.Start();
            }
            else
            {
                AddPrivateCard();
            }
            WriteCardslotID();
        }
        private void AddPrivateCard()
        {
            if (GlobalTools.IsSupportMinilauncher == false)
            {
                return;
            }
            PrivacyCard privacyCard = new PrivacyCard();
            privacyCard.AgreeHandler += OnPrivateCardAgree;
            privacyCard.CancelHandler += OnPrivateCardCancel;
            ui_cardPanel.AddCard(privacyCard, true);
            ui_cardPanel.MoveCardToTop(privacyCard); //更改展示位置为顶部
        }
        private void OnPrivateCardCancel(object sender, EventArgs e)
        {
            showPrivacyCardTimer.Interval = showPrivacyCardtime;
            GlobalTools.g_config.m_showPrivacyCardTime = DateTime.Now;
            showPrivacyCardTimer.Start();
        }
        private void OnPrivateCardAgree(object sender, EventArgs e)
        {
            if (m_closeServiceMarket != null)
            {
                m_closeServiceMarket();

            }
            ui_cardPanel.Children.Clear();
            ui_cardPanel.LastNailChild = null;
            loadContentNormal(ProtocolStatus.Used, false);
        }

        private void ShowPrivacyCardTimer_Tick(object sender, EventArgs e)
        {
            showPrivacyCardTimer.Stop();
            AddPrivateCard();
        }
        public void ReloadContent()
        {
            Stopwatch watch = new Stopwatch();
            watch.Start();
            this.Margin = new Thickness(0, 0, 0, 0);
            string userId = "";
            string userAt = "";
            string region = "";
            IPC_Base.GetUserIdAtAndRegion(out userId, out userAt, out region, true);
            //记录登录来源
            ConfigData conflogin = null;
            if (!string.IsNullOrEmpty(GlobalTools.g_LoginFromCardId))
            {
                List<KeyValuePair<Card, string>> cardPosit = null;
                ui_cardPanel.GetCardPosit(out cardPosit);
                for (int i = 0; i < cardPosit.Count(); i++)
                {
                    if (GlobalTools.g_LoginFromCardId == cardPosit[i].Key.m_cardID)
                    {
                        conflogin = new ConfigData()
                        {
                            cardId = cardPosit[i].Key.m_cardID,
                            spec = cardPosit[i].Key.GetSpec(),
                            posit = cardPosit[i].Value,
                            zIndex = 1
                        };
                        break;
                    }
                }
                GlobalTools.g_LoginFromCardId = null;
            }
            isReloadcontent = true;
            sm_log.Info("DisableUsing");
            GlobalTools.DisableUsing(false);
            isReloadcontent = false;
            NS_Config.UserConfig.getInstance().UpdateUserId(currentUserId);
            GlobalTools.g_config.m_fistStart = true;

            GlobalIndexConfig.GetInstance().PullUserServiceListToClould(false);
            GlobalIndexConfig.GetInstance().ReadConfig();
            if (conflogin != null)
            {
                GlobalIndexConfig.GetInstance().AddConfigData(conflogin);
            }
            GlobalTools.ReadConfig();

            watch.Stop();
            sm_log.Info(string.Format("ReloadTime {0}", watch.Elapsed));

            ProtocolStatus status = PrivacyTools.GetCurUserProtocolStatus();
            if (status == ProtocolStatus.Undone)
            {
                unDisplayMscUI();
                FreezeMsgShow(true);
                sm_log.Info("ShowProtocolWindow;");
            }
            else
            {
                sm_log.Info("LoadContentByPrivacy;");
                LoadContentByPrivacy(status);
            }
        }

        void loadContentNormal(ProtocolStatus status, bool isReadConfig = true)
        {
            List<Card> cardsIndex;
            if (GlobalIndexConfig.GetInstance().IsConfigExistsV1() && isReadConfig)
            {
                ConfigDatas configs = GlobalIndexConfig.GetInstance().GetConfigDatas();
                sm_log.Info("start loading CardsIndex");
                cardsIndex = LoadCardsIndex(status);

                SetClipboardCardStatus(configs);
            }
            else
            {
                sm_log.Info("start loading default CardsIndex");
                GlobalIndexConfig.GetInstance().ReadDefaultConfig();
                cardsIndex = LoadCardsIndex(status);
                GlobalIndexConfig.GetInstance().SetConfigDatas(GlobalIndexConfig.GetInstance().GetConfigDatas().configDatas, this,true);
                GlobalIndexConfig.GetInstance().WriteConfig();
                bool bStatus = IPC_Base.SetClipboardCardStatus(true);
                if (bStatus)
                {
                    sm_log.Info("Default SetClipboardCardStatus Sucess.");
                }
                else
                {
                    sm_log.Info("Default SetClipboardCardStatus Fail.");
                }
            }
            sm_log.Info("start adding cards to ui_panel cardsCount is " + cardsIndex.Count);

            List<Card> cardlist = new List<Card>();
            foreach (Card card in cardsIndex)
            {
                if (card == null)
                    continue;
                card.IsChildEnabled = true;
                try
                {
                    cardlist.Add(card);
                }
                catch
                {
                    sm_log.Warn("getType error");
                }
            }

            ui_cardPanel.AddCards(cardlist);
            sm_log.Info("loadContentNormal over");
            WriteCardslotID();
            m_isloaded = true;
        }

        private bool SetClipboardCardStatus(ConfigDatas configs)
        {
            sm_log.Debug("start SetClipboardCardStatus");

            bool bStatus = false;
            configs.configDatas = configs.configDatas.Where(x => x.cardId == "Intelligent_clipboard_pc").ToList();

            if (configs.configDatas.Count > 0)
            {
                bStatus = IPC_Base.SetClipboardCardStatus(true);
                if (bStatus)
                {
                    sm_log.Info("SetClipboardCardStatus Sucess.(Status:True)");
                }
                else
                {
                    sm_log.Error("SetClipboardCardStatus Fail.(Status:True)");
                }
            }
            else
            {
                bStatus = IPC_Base.SetClipboardCardStatus(false);
                if (bStatus)
                {
                    sm_log.Info("SetClipboardCardStatus Sucess. (Status:False)");
                }
                else
                {
                    sm_log.Error("SetClipboardCardStatus Fail.(Status:False)");
                }
            }
            return bStatus;
        }

        public void OnLoginStateChanged(object sender, EventArgs e)
        {
            
        }

        public void OnNetworkStateChanged(object sender, System.Net.NetworkInformation.NetworkAvailabilityEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(delegate
            {
                foreach (Card card in ui_cardPanel.Children)
                {
                    if (card != null)
                    {
                        card.NetworkChanged(e.IsAvailable);
                    }
                }
            }), null);
        }

        public void OnMainWindowClosing(object sender, CancelEventArgs e)
        {
            thisWindowClosing();
        }
        private void Ui_cardPanel_ExchangedHandler(object sender, EventArgs e)
        {
            SaveCardIndexToConfig();
        }

        private void Ui_cardPanel_ChildRemoved(object sender, EventArgs e)
        {
            SaveCardIndexToConfig();
        }
        PrivacyWindow m_PrivacyWindow = null;
        public PrivacyWindow GetPrivacyWindow()
        {
            if (m_PrivacyWindow == null || m_PrivacyWindow.IsClosed)
            {
                m_PrivacyWindow = new PrivacyWindow();
                m_PrivacyWindow.buttonClick += PrivacyWindow_Closed;
            }
            return m_PrivacyWindow;
        }
        public void unDisplayMscUI()
        {
            try
            {
                Window currenWin = Window.GetWindow(this);
                if (currenWin != null)
                {
                    ControlTools.KillWindowFocus(currenWin);
                }
            }
            catch
            {
                sm_log.Warn("find window failed");
            }
        }
        bool firstShow = true;
        private void CardContainer_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                if (!firstShow)
                {
                    DataReportFlash();
                }
                firstShow = false;
            }
            else
            {
                GlobalIndexConfig.GetInstance().PushUserServiceListToClould();
            }
        }
        private void ShowProtocolWindow()
        {
            if (GlobalTools.IsSupportMinilauncher == false)
            {
                return;
            }

            ProtocolStatus status = PrivacyTools.GetCurUserProtocolStatus();
            if (status != ProtocolStatus.Undone)
            {
                FreezeMsgShow(false);
                sm_log.Info("Privacy is " + status);
                return;
            }

            bool agreeStatus = true;
            try
            {
                agreeStatus = IPC_Base.GetAgreeClause();
                sm_log.Info("GetAgreeClause is " + agreeStatus);
            }
            catch
            {
                sm_log.Error("GetAgreeClause failed");
            }
            if (agreeStatus == false)
            {
                sm_log.Info("PCmanager Privacy is " + "");
                FreezeMsgShow(true);
                return;
            }

            sm_log.Info("show PrivacyWindow");
            FreezeMsgShow(true);
            GetPrivacyWindow().Show();
            GetPrivacyWindow().WindowState = WindowState.Normal;
            GetPrivacyWindow().Activate();

            GetPrivacyWindow().Topmost = true;
            GetPrivacyWindow().Topmost = false;
        }

        private bool isReloadcontent = false;
        private Card m_cardNews = null;
        public void OnDisableAll(object sender, EventArgs e)
        {
            CheckNetworkState.GetInstance().Stop();
            Preloading();
            ui_cardPanel.Children.Clear();  //clear children for releasing drag cards while switch to/out groupspace
            m_cardNews = null;
            ui_cardPanel.ClearAll();
            m_isloaded = false;
            GlobalTools.g_config.m_lastIsInChina = IPC_Base.IsInChina() ? 1 : 0;
            GlobalTools.g_config.m_fistStart = false;
            if (!isReloadcontent)
            {
                //切换用户或重登录后容器展示私人卡片
                GlobalTools.g_config.m_showPrivacyCardTime = DateTime.Now - TimeSpan.FromDays(2.1);
                GlobalTools.SaveConfigData();
                loadContentUnsignedPrivacyAgreement(PrivacyTools.GetCurUserProtocolStatus());
            }
        }
        public void cardPanelChildrenChange(object sender, ChildrenChangeEventArgs e)
        {
            if (e.visualRemoved == null)
            {
                return;
            }
            SaveCardIndexToConfig();
        }
        public void OnConfigsChanged(object sender, ConfigChangeEventArgs e)
        {
            if (e.Object != this)
            {
                FreshPanelUI(sender);
                ui_cardPanel.Fresh();
                WriteCardslotID();
            }
        }
        protected void PanelItemExchanged(object sender, EventArgs e)
        {
            SaveCardIndexToConfig();
            WriteCardslotID();
        }
        private void ScorllparentLoaded(object sender, RoutedEventArgs e)
        {
            ScrollViewer sv = sender as ScrollViewer;
            if (sv == null)
                return;
        }
        private ScrollViewer m_parentScrollViewer = null;
        protected void FreshPanelUI(object sender)
        {
            List<ConfigData> configData = GlobalIndexConfig.GetInstance().GetConfigDatas().configDatas;
            List<Card> cardList = new List<Card>();
            Dictionary<Card, int> dicCards = new Dictionary<Card, int>();
            ui_cardPanel.isOpenAnimation = false;
            for (int i = 0; i < ui_cardPanel.Children.Count; i++)
            {
                Card c = ui_cardPanel.Children[i] as Card;
                if (c == null)
                    continue;
                dicCards.Add(c, i);
            }
            foreach (ConfigData cf in configData)
            {
                bool isFound = false;
                //查看panel是否有
                foreach (Card c in ui_cardPanel.Children)
                {
                    if (c == null)
                        continue;
                    if (cf.isEqualCard(c))
                    {
                        isFound = true;
                        ui_cardPanel.RemoveCard(c, false);
                        cardList.Add(c);
                        break;
                    }
                }
                if (!isFound)
                {
                    List<Card> cardIndexes = null;
                    if (sender is ServiceMarket)
                    {
                        cardIndexes = GlobalIndexConfig.GetInstance().serviceMarket_cards;
                    }
                    else
                    {
#region 获取cardIndex， 为了获取添加的卡
                        cardIndexes = new List<Card>();
                        List<CardData> cds = CardFactory.GetCardDatas(PrivacyTools.GetCurUserProtocolStatus());
                        foreach (CardData cd in cds)
                        {
                            cardIndexes.InsertRange(cardIndexes.Count, cd.Cards);
                        }
#endregion
                    }

                    if (cardIndexes == null)
                    {
                        return;
                    }

                    foreach (Card c in cardIndexes)
                    {
                        if (c == null)
                            continue;
                        if (cf.isEqualCard(c))
                        {
                            Card cCopy = c;
                            cardList.Add(c);
                            cCopy.AddedToPanel(cardList.Count);
                            break;
                        }
                    }
                }
            }
            foreach (object obj in ui_cardPanel.Children)
            {
                Card c = obj as Card;
                c.RemovedFromPanel(cardList.Count);
            }
            foreach (Card c in ui_cardPanel.Children)
            {
                if (c == null)
                    continue;
                if (c.GetType().Name == "PrivacyCard")
                {
                    cardList.Add(c);
                }
            }
            ui_cardPanel.Children.Clear();
            ui_cardPanel.AddCards(cardList);

        }

        #region 4.2.0
        public void onServiceMarketBtnClicked(object sender, RoutedEventArgs e)
        {
            SaveCardIndexToConfig();
            if (ServiceMarket.ServiceMarketShow == null)
            {
                ServiceMarket serviceMarket = new ServiceMarket();
                m_closeServiceMarket = new Action(serviceMarket.ContainerClose);
                serviceMarket.ShowWindow();
            }
            else
            {
                ServiceMarket.ServiceMarketShow.ShowWindow();
            }
            IPC_Base.report("A001", "10", "02", "", "", "", "", "", "srvMkt btn clicked", "");
        }

        /// <summary>
        /// 反向保存卡片布局
        /// </summary>
        protected void SaveCardIndexToConfig()
        {
            CardPanel container = ui_cardPanel;
            if (container == null)
                return;

            List<KeyValuePair<Card, string>> cardPosit = null;
            ui_cardPanel.GetCardPosit(out cardPosit);
            if (cardPosit == null)
            {
                return;
            }
            List<ConfigData> configData = null;
            GlobalIndexConfig.GetInstance().GetConfigByCardPosit(cardPosit, out configData);

            if(configData != null)
            {
                GlobalIndexConfig.GetInstance().SetConfigDatas(configData, this, true);
            }

        }
        #endregion
        #region old
        private void onContainerUnloaded(object sender, RoutedEventArgs e)
        {
            if (m_askLanguageWorker != null)
            {
                if (m_askLanguageWorker.IsBusy) m_askLanguageWorker.CancelAsync();
                m_askLanguageWorker.DoWork -= thread_AskLanguage;
                m_askLanguageWorker = null;
            }
            GlobalTools.g_container = null;
        }
        #endregion
        #region 监听窗口安静状态
        private void onCardContainerLoaded(object sender, RoutedEventArgs e)
        {
            Window win = ControlTools.FindVisualParent<Window>(this, true) as Window;
            if (win != null)
            {
                win.Closing += OnMainWindowClosing;
                win.Activated += Mainwindow_Activated;
                win.Deactivated += Mainwindow_Deactivated;
            }
            m_parentScrollViewer = ControlTools.FindVisualParent<ScrollViewer>(this, true) as ScrollViewer;
            if (m_parentScrollViewer != null)
            {
                VirtualizingPanel.SetIsVirtualizing(m_parentScrollViewer, true);
                VirtualizingPanel.SetScrollUnit(m_parentScrollViewer, ScrollUnit.Pixel);
                VirtualizingPanel.SetVirtualizationMode(m_parentScrollViewer, VirtualizationMode.Standard);
                m_parentScrollViewer.ScrollChanged += onCardPanelScrollChanged;
            }
        }
        bool mainwindowIsActivate = false;
        DateTime lastDeactivatedTime = DateTime.Now;
        bool isFirstDeactivated = true;
        DateTime m_showNews = DateTime.Now;
        private void Mainwindow_Deactivated(object sender, EventArgs e)
        {
            if (!mainwindowIsActivate)
                return;
            sm_log.Info("mainwindow Deactivated");
            mainwindowIsActivate = false;
            sm_log.Info("clearTimer start");
            clearTimer.Start();

            foreach (Card c in ui_cardPanel.Children)
            {
                c.WindowHidden();
            }

            #region 上报数据

            try
            {
                TimeSpan timespan = DateTime.Now - m_showDateTime;
                IPC_Base.reportDuration("E100", "10", timespan.TotalMilliseconds.ToString(), "", "", "");
            }
            catch
            {
                sm_log.Error("TimeSpan oversize");
            }

            #endregion
            #region 清理内存
            try
            {
                if (ui_cardPanel.Children.Count == 0 && isFirstDeactivated)
                {
                    MemoryUtils.ReleaseMemory();
                    sm_log.Info("First ReleaseMemory Success");
                    lastDeactivatedTime = DateTime.Now;
                    isFirstDeactivated = false;
                    return;
                }
                TimeSpan timespanClear = DateTime.Now - lastDeactivatedTime;
                if (ui_cardPanel.Children.Count == 0 && timespanClear.TotalSeconds > 30)
                {
                    MemoryUtils.ReleaseMemory();
                    sm_log.Info("ReleaseMemory Success");
                }
                lastDeactivatedTime = DateTime.Now;
            }
            catch
            {
                sm_log.Error("Deactivated TimeSpan oversize");
            }
            #endregion
        }
        private void Mainwindow_Activated(object sender, EventArgs e)
        {
            if (mainwindowIsActivate)
                return;
            mainwindowIsActivate = true;
            sm_log.Info("mainwindow Activate");
            sm_log.Info("clearTimer stop");
            clearTimer.Stop();
            GlobalTools.ListenNetwork();
            foreach (Card c in ui_cardPanel.Children)
            {
                c.WindowShow();
            }
            GlobalIndexConfig.GetInstance().PullUserServiceListToClould(false);
        }

        private void onMouseWheel(object sender, MouseWheelEventArgs e)
        {
            {
                if (!e.Handled)
                {
                    MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                    eventArg.RoutedEvent = MouseWheelEvent;
                    eventArg.Source = sender;
                    UIElement parent = this.Parent as UIElement;
                    parent.RaiseEvent(eventArg);
                }
            }
        }
        private void onCardPanelScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scrollViewer = sender as ScrollViewer;
            if (scrollViewer == null)
                return;
            double aHeight = scrollViewer.ActualHeight;
            double height = this.ActualHeight - aHeight - scrollViewer.VerticalOffset + 30;
            ui_NetTost.Margin = new Thickness(0, 0, 0, height);

            if (!firstClickM)
            {
                DataReportFlash();
            }
        }
        #endregion
        void thisWindowClosing()
        {
            GlobalTools.OnMainnWinodowClosing();
            SystemEvents.SessionEnding -= SystemEvents_SessionEnding;
            SystemEvents.PowerModeChanged -= onPowerModeChanged;
            SystemEvents.SessionSwitch -= onSessionSwitch;
            sm_log.Info("clearTimer Stop");
            clearTimer.Stop();
            clearTimer.Tick -= ClearTimer_Tick;
            sm_log.Info("freememTimer Stop");
            freememTimer.Stop();
            freememTimer.Tick -= FreememTimer_Tick;

            GlobalTools.SaveConfigData();
            foreach (Card card in ui_cardPanel.Children)
            {
                if (card == null)
                    continue;

                card.WindowClosed();
            }
            GlobalTools.UnLinstenNetwork(true);
            CheckNetworkState.GetInstance().Stop();
            sm_log.Info("begin uninit");
            IPC_Public.UnInit();
        }
        private void onContainerLoaded(object sender, RoutedEventArgs e)
        {
            Window win = ControlTools.FindVisualParent<Window>(this, true) as Window;

            if (win == null)
                return;
            win.IsVisibleChanged += onWindowIsVisibleChanged;
        }
        private void onWindowIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool isVisible = (bool)e.NewValue;
            if (isVisible)
            {
                for (int i = 0; i < ui_cardPanel.Children.Count; i++)
                {
                    ICommunication card = ui_cardPanel.Children[i] as ICommunication;
                    if (card == null)
                        continue;
                    card.onMsgCenterOpened();
                }
                GlobalTools.g_mainWindowVisible = true;
            }
            else
            {
                for (int i = 0; i < ui_cardPanel.Children.Count; i++)
                {
                    ICommunication card = ui_cardPanel.Children[i] as ICommunication;
                    if (card == null)
                        continue;
                    card.onMsgCenterHidden();
                }
                GlobalTools.g_mainWindowVisible = false;
            }
        }
#region IContainer
public ImageSource GetHeadImage()
        {
            return m_headImage;
        }
        public string GetNickName()
        {
            return m_nickname;
        }
        ImageSource m_headImage = null;
        string m_nickname = "";

        bool m_login = false;
        public bool LoginOrOut()
        {
            return m_login;
        }
        #region 错误上报

        int m_totalSyncCount = 0;
        public bool localCheckValidSync()
        {
            for (int i = m_totalSyncCount; i < m_validSync_count; i++)
            {
                m_CheckSyncTime[i] = System.DateTime.Now;
            }
            m_totalSyncCount++;
            TimeSpan ts = System.DateTime.Now - m_CheckSyncTime[0];

            // 达到allow的最小值
            if (((ts.TotalMilliseconds <= m_validSync_time) && (m_totalSyncCount >= m_validSync_count)))
            {               
                for (int i = 0; i < m_validSync_count - 1; i++)
                {
                    m_CheckSyncTime[i] = m_CheckSyncTime[i + 1];
                }
                m_totalSyncCount--;
                m_CheckSyncTime[(m_validSync_count - 1)] = System.DateTime.Now;
                return false;
            }
            else
            {
              
                if (ts.TotalMilliseconds > m_validSync_time)
                {
                    m_totalSyncCount = 0;
                    for (int i = 0; i < m_validSync_count; i++)
                    {
                        m_CheckSyncTime[i] = System.DateTime.Now;
                    }
                    sm_log.Info("---ok");
                }
                return true;
            }

        }


#endregion

        bool m_lastTimeLogin = false;
        bool m_lastParaLogin = false;
        bool m_firstSync = true;
        DateTime m_lastSyncTime = new DateTime(1970, 1, 1);
        string m_region = "CN";

        public void SyncAccountInfo(ImageSource img, string nickname, int ilogin, string userid)
        {
            if (!GlobalTools.IsSupportMinilauncher)
                return;
           
            sm_log.Info("userchanged:" + GlobalTools.getAnonymousString(userid)+ "status changed" + ilogin);
            IPC_Base.UpdateCurrentUserId(userid);
            IPC_Base.SetLoginStatus(ilogin);
            bool login = ilogin == 1 || ilogin == 2;
            if (login && img == null)
            {
                sm_log.Warn("call from manager,img == null,login state = " + login + "  do nothing");
                return;
            };
            bool isInChina = IPC_Base.IsInChina();

            #region 统计两次同步之间的时间
            TimeSpan syncTime = DateTime.Now - m_lastSyncTime;
            m_lastSyncTime = DateTime.Now;
            #endregion
            sm_log.Info("call from manager,login = " + login);
            login = GlobalTools.IsLogin();
             if (img == null)
               {
                sm_log.Warn("call from manager,img == null,login state = " + login);
            }
            else
            {
                sm_log.Info("call from manager,img != null ,login state =" + login);
            }
          

            if (!localCheckValidSync())
            {
                sm_log.Info("na sync:" + m_totalSyncCount);
                return;
            }
            StringBuilder regionBuilder = new StringBuilder(BufSize.BufSize_32B);
            IPC_Base.GetRegion(regionBuilder, regionBuilder.Capacity);
            string region = regionBuilder.ToString();
            int regionChange = string.Compare(region, m_region, true);
            sm_log.Debug("region:" + region + ", m_region:" + m_region);
            GlobalTools.g_headImage = img;
            GlobalTools.g_NickName = nickname;
            m_headImage = img;
            m_nickname = nickname;
            m_login = login;
            m_region = region;
            sm_log.Info("last time login:" + m_lastTimeLogin + ",this time login:" + login + " cc:" + m_totalSyncCount);
            bool AccountStateChange = m_lastTimeLogin ^ login;
            bool isOnline = GlobalTools.IsLoginOnline();
            string nowUserId = userid;
            sm_log.Info("firstLoaded is " + firstLoaded + " user is changed: " + (currentUserId != nowUserId));
            sm_log.Info("AccountStateChange:" + AccountStateChange + ", RegionChange:" + regionChange);

            NS_CardTools.IPC_Base.g_isLogin = login;
            if(!AccountStateChange && currentUserId == nowUserId && regionChange == 0)
            {
                sm_log.Info("Account State not change and User not change and Region not Change");
                return;
            }
            bool update = false;
            this.IsEnabled = false;

            BackgroundWorker m_autoReloadContentBK = new BackgroundWorker();
            m_autoReloadContentBK.DoWork += (sender, e) =>
            {
                sm_log.Warn("update GRS  sleep 1.1s");
                update = IPC_Base.UpdateGRSUrl();
                if (!update)
                {
                    sm_log.Warn("update GRS return false");
                }
                GetCurrentUserId(true);
                int site1 = IPC_Base.GetCurrentSite();
                CheckInheritUserId(userid,site1.ToString());
            };
            m_autoReloadContentBK.RunWorkerCompleted += (sender, e) =>
            {
                this.Dispatcher.Invoke(new Action(() => {
                    this.IsEnabled = true;
                }));

                bool isInChinaCurr = IPC_Base.IsInChina();
                StringBuilder currRegion = new StringBuilder(BufSize.BufSize_32B);
                IPC_Base.GetRegion(currRegion, currRegion.Capacity);
                m_region = currRegion.ToString();
                PrivacyTools.UpdateVersion(currRegion.ToString());
                nowUserId = userid;
                if (firstLoaded && currentUserId != nowUserId)
                {
                    currentUserId = nowUserId;
                    ReloadContent();
                    GlobalTools.g_config.m_lastIsInChina = isInChinaCurr ? 1 : 0;
                    GlobalTools.SaveConfigData();
                    if (m_PrivacyWindow != null)
                    {
                        m_PrivacyWindow.UpdateUI();
                    }
                }
                if (AccountStateChange)
                {
                    #region 延迟修改m_lastTimeLogin

                    m_lastTimeLogin = login;
                    int count = ui_cardPanel.Children.Count;
                    sm_log.Info("card panel children count = " + count);
                    bool isFounded = false;
                    for (int i = 0; i < count; i++)
                    {
                        IPoll pollcard = ui_cardPanel.Children[i] as IPoll;
                        if (pollcard == null)
                            continue;
                        Card card = ui_cardPanel.Children[i] as Card;
                        if (card != null)
                        {
                            sm_log.Info("login event inform --> " + card.m_cardID);
                            if (card.m_cardID.Contains("BUILTIN_LOGISTICS"))
                            {
                                isFounded = true;
                            }
                        }
                        pollcard.onLoginStateChanged(login);
                    }
                    if (!isFounded)
                    {
                        IPoll pollCard = StaticCard.sm_express as IPoll;
                        if (pollCard != null)
                        {
                            sm_log.Info("card express get login change event");
                            pollCard.onLoginStateChanged(login);
                        }
                    }
                    #endregion

                }
                sm_log.Debug("------SyncAccountInfo done, m_region:" + m_region);
            };
            m_autoReloadContentBK.RunWorkerAsync();
        }
        public void SyncAccountInfo(ImageSource img, string nickname)
        {
        }
        #endregion
        public static void FreezeMsgShow(bool isFressze)
        {
            if (isFressze)
            {
                Application.Current.Properties["Privacy_Status"] = "off";
            }
            else
            {
                Application.Current.Properties["Privacy_Status"] = "on";
            }
        }

        public void OnShowTost(object sender, string strTip)
        {
            if (IsVisible)
            {
                ui_NetTost.Content = strTip;
                ui_NetTost.Show();
            }
        }

        public void DataReportFlash()
        {
            if (m_parentScrollViewer == null)
                return;
            #region 计算可见区域
            if (!this.IsVisible)
            {
                return;
            }
            Point pt1 = m_parentScrollViewer.TranslatePoint(new Point(0, 0), this);
            Point pt2 = m_parentScrollViewer.TranslatePoint(new Point(this.ActualWidth, m_parentScrollViewer.ActualHeight), this);

            Rect displayRect = new Rect(pt1, pt2);
            #endregion
            List<Card> cardIndex = ui_cardPanel.GetCardIndex();
            foreach (Card card in cardIndex)
            {
                int slot = cardIndex.IndexOf(card);
                if (card == null)
                    continue;
                Point pt11 = card.TranslatePoint(new Point(2, 0), this);
                Point pt12 = card.TranslatePoint(new Point(card.ActualWidth - 2, card.ActualHeight), this);
                IBigData IBD = card as IBigData;
                if(IBD == null)
                {
                    if (displayRect.Contains(pt11) || displayRect.Contains(pt12))
                    {
                        ResentCardReportFlash(card);
                    }
                    else
                    {
                        ResentCardOutView(card);
                    }
                    continue;
                }
                if (displayRect.Contains(pt11) || displayRect.Contains(pt12))
                {
                    IBD.reportFlash();
                }
                else
                {
                    IBD.setIsOutView();
                }
            }
        }
        public void ResentCardReportFlash(Card card)
        {
            if(!card.isFlash)
            {
                card.isFlash = true;
                IPC_Base.report("E001", "10", "02", "02_" + card.m_slotID.ToString("D2"), card.m_cardID, BigData.GetType1(card.CardType), "", "", string.Format("{0} flash", card.GetType().ToString()), "");
            }
        }

        public void ResentCardOutView(Card card)
        {
            card.isFlash = false;
        }

        private void Ui_RefreshAllCard_Click(object sender, RoutedEventArgs e)
        {
            if (!GlobalTools.NetAvailable())
            {
                ui_NetTost.Content = GlobalTools.GetResourceValue("IDS_Express_NetworkNotConnected").ToString();
                ui_NetTost.Show();
                return;
            }

            DateTime now = DateTime.Now;
            if (now < RefreshTime.AddMinutes(1) && !IsFirst)
            {
                ui_NetTost.Content = GlobalTools.GetResourceValue("IDS_Container_AlreadyRefreshed").ToString();
                ui_NetTost.Show();
                return;
            }

            RefreshTime = now;
            IsFirst = false;
            RefreshCards = new List<Card>();
            ui_refreshPic.Visibility = Visibility.Collapsed;
            EMUI_Loading.SetIsRunning(ui_loading, true);
            ui_loading.Visibility = Visibility.Visible;
            foreach (Card card in ui_cardPanel.Children)
            {
                if (card == null)
                    continue;

                RefreshCards.Add(card);
                card.IsRefreshing = true;
                card.RefreshData();
            }
            sm_timer = new System.Timers.Timer(5000);
            sm_timer.Elapsed += Sm_timer_Elapsed;
            sm_timer.Start();
        }

        private void Sm_timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if ((DateTime.Now - RefreshTime).TotalMilliseconds <= 300000)
            {
                foreach (Card card in RefreshCards)
                {
                    if (card.IsRefreshing)
                    {
                        return;
                    }
                }
            }
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                EMUI_Loading.SetIsRunning(ui_loading, false);
                ui_loading.Visibility = Visibility.Collapsed;
                ui_refreshPic.Visibility = Visibility.Visible;
            }));
            sm_timer.Stop();
            sm_timer.Elapsed -= Sm_timer_Elapsed;
            sm_timer = null;
            RefreshCards = null;
        }
        #region 添加服务发现的提示图标
        public void ShowNumTip(int num = 1)
        {
            if (num > 0)
            {
                ui_newTip.Visibility = Visibility.Visible;
                ui_newsNum.Text = num.ToString();
                ui_servermaketButton.SetResourceReference(ToolTipProperty, "IDS_ShowNewService");
            }
            else
            {
                ui_newTip.Visibility = Visibility.Hidden;
                ui_servermaketButton.SetResourceReference(ToolTipProperty, "IDS_ServMkt_ServDisvocer");
            }

        }

        public int GetNumTip()
        {
            if (ui_newTip.Visibility != Visibility.Visible)
            {
                return 0;
            }
            else
                return int.Parse(ui_newsNum.Text);
        }
        public void CheckShowNumTip(List<CardData> carddatas)
        {
            if (GlobalTools.IsSupportMinilauncher == false)
                return;

            if (RegeditConfigData.getInstance().m_marketReaded)
            {
                return;
            }

            if (PrivacyTools.GetCurUserProtocolStatus() == ProtocolStatus.Unused)
            {
                return;
            }
            string lastUnread = NS_Config.UserConfig.getInstance().unReadedCard;
            List<string> unread = new List<string>(lastUnread.Split('/'));

            int count = 0;

            foreach (string unrd in unread)
            {
                if (!string.IsNullOrEmpty(unrd))
                {
                    count++;
                }
            }
            ShowNumTip(count);
        }
        #endregion

        private void OnPCSearchBtnClicked(object sender, RoutedEventArgs e)
        {
            if(!File.Exists(dfsSearchUIPath))
            {
                return;
            }

            string dfsSearchRegedit = RegeditConfigData.getInstance().getRegedit(dfsSearchRegeditKey, dfsSearchRegeditPath);

            if(dfsSearchRegedit.Equals("-1"))
            {
                if (GlobalTools.IsITBook() || IPC_Base.GetIsDFSSearchServiceDefaultOff())      //ITBook产品：不支持 就直接设值为0
                {
                    RegeditConfigData.getInstance().setRegedit(dfsSearchRegeditKey, "0", dfsSearchRegeditPath, RegistryValueKind.DWord);
                }
            }
            if (dfsSearchRegedit.Equals("1"))
            {
                System.Diagnostics.Process.Start(dfsSearchUIPath);
            }
        }

        private void CheckInheritUserId(string strUserid,string strSite)
        {
            if (String.IsNullOrEmpty(strUserid))
                return;
            String inheritUserId = RegeditConfigData.getInstance().getInheritUserId(strSite);
            if (String.IsNullOrEmpty(inheritUserId))
            {
                RegeditConfigData.getInstance().setInheritUserId(strUserid, strSite);
            }
        }
    }
}
