/*
 * Hosts the three main tab pages (check, send and settings) inside the express window and keeps
 * the tab headers' text colour, icon and background in step with whichever tab flag is set. The
 * constructor navigates each page into its frame and runs the network-dependent startup queries.
 * It then selects the check tab. The public Show* methods raise the window and pick a tab; if that
 * tab is already selected, they reset its inner page directly. Otherwise they only set the flag
 * and leave the header restyling and inner-page choice to OnTabItemChanged, which reads the flags
 * in a fixed order of precedence. The m_searchInCheckPage flag carries the requested check-page
 * view from a Show* call into that later OnTabItemChanged pass.
 */
using System.Windows.Media;
using Prism.Commands;
using Prism.Mvvm;
using System.Windows.Media.Imaging;
using System.Windows;
using static NS_CardTools.ControlTools;

namespace NS_CardExpress
{
    public class ExpressWindowViewModel : BindableBase,IWindowTool
    {
        private ExpressWindow expressWindow;
        
        /// <summary>
        /// Tab flags. The setters only store the value and raise change notification; they neither
        /// clear the other flags nor restyle headers. That work happens in OnTabItemChanged, which
        /// tests them in the order Set, Check, Send, so Set wins if more than one flag is true.
        /// </summary>
        bool _isTabCheckSelected = false;
        bool _isTabSendSelected = false;
        bool _isTabShopSelected = false;
        bool _isTabSetSelected = false;

        /// <summary>
        /// FindResource throws if the key is missing from the application resources, and these
        /// initializers run before the constructor body, so a missing key fails construction of the
        /// view model.
        /// </summary>
        SolidColorBrush m_foregroundNormal = (SolidColorBrush)Application.Current.FindResource("brushControlPrimaryNormal");
        SolidColorBrush m_backgroundSelect = (SolidColorBrush)Application.Current.FindResource("brushControlTertiarySelected");
        
        /// <summary>
        /// Header brushes, icons and backgrounds stay null until OnTabItemChanged assigns them for
        /// the first time.
        /// </summary>
        Brush _tabSendHeadForeground;
        Brush _tabCheckHeadForeground;
        Brush _tabSetHeadForeground;

        Brush _btnCheckTabBg = null;
        Brush _btnSendTabBg = null;
        Brush _btnSetTabBg = null;
        //图片路径
        BitmapImage m_checkNorImg = NS_CardTools.ControlTools.GetLocalImage("pack://application:,,,/DllCardExpress;component/Resources/images/track_nor.png");
        BitmapImage m_checkSelImg = NS_CardTools.ControlTools.GetLocalImage("pack://application:,,,/DllCardExpress;component/Resources/images/track_sel.png");
        BitmapImage m_sendNorImg = NS_CardTools.ControlTools.GetLocalImage("pack://application:,,,/DllCardExpress;component/Resources/images/ship_nor.png");
        BitmapImage m_sendSelImg = NS_CardTools.ControlTools.GetLocalImage("pack://application:,,,/DllCardExpress;component/Resources/images/ship_sel.png");
        BitmapImage m_setNorImg = NS_CardTools.ControlTools.GetLocalImage("pack://application:,,,/DllCardExpress;component/Resources/images/set_nor.png");
        BitmapImage m_setSelImg = NS_CardTools.ControlTools.GetLocalImage("pack://application:,,,/DllCardExpress;component/Resources/images/set_sel.png");

        /// <summary>
        /// Each current icon is one of the nor/sel image pair loaded above, swapped in
        /// OnTabItemChanged so only the active tab shows its selected image.
        /// </summary>
        BitmapImage _checkIcon;
        BitmapImage _sendIcon;
        BitmapImage _setIcon;
        public ShoppingPage m_shoppingPage;
        /// <summary>
        /// Page instances are created with the view model and live as long as it does; InitialData
        /// navigates each into its frame in the window.
        /// </summary>
        public SettingPage m_settingPage = new SettingPage();
        public ExpressInquiry m_quiryPage = new ExpressInquiry();
        public SendPackagePage m_sendPackage = new SendPackagePage();

        private Visibility _tabShopVisibility = Visibility.Collapsed;

        public bool IsTabCheckSelected
        {
            get { return _isTabCheckSelected; }
            set
            {
                _isTabCheckSelected = value;
                RaisePropertyChanged("IsTabCheckSelected");
            }
        }

        public bool IsTabSendSelected
        {
            get { return _isTabSendSelected; }
            set
            {
                _isTabSendSelected = value;
                RaisePropertyChanged("IsTabSendSelected");
            }
        }

        public bool IsTabShopSelected
        {
            get { return _isTabShopSelected; }
            set
            {
                _isTabShopSelected = value;
                RaisePropertyChanged("IsTabShopSelected");
            }
        }

        public bool IsTabSetSelected
        {
            get { return _isTabSetSelected; }
            set
            {
                _isTabSetSelected = value;
                RaisePropertyChanged("IsTabSetSelected");
            }
        }

        public Brush TabSendHeadForeground
        {
            get { return _tabSendHeadForeground; }
            set
            {
                _tabSendHeadForeground = value;
                RaisePropertyChanged("TabSendHeadForeground");
            }
        }

        public Brush TabCheckHeadForeground
        {
            get { return _tabCheckHeadForeground; }
            set
            {
                _tabCheckHeadForeground = value;
                RaisePropertyChanged("TabCheckHeadForeground");
            }
        }

        public Brush TabSetHeadForeground
        {
            get { return _tabSetHeadForeground; }
            set
            {
                _tabSetHeadForeground = value;
                RaisePropertyChanged("TabSetHeadForeground");
            }
        }

        public Brush BtnCheckTabBg
        {
            get { return _btnCheckTabBg; }
            set
            {
                _btnCheckTabBg = value;
                RaisePropertyChanged("BtnCheckTabBg");
            }
        }

        public Brush BtnSendTabBg
        {
            get { return _btnSendTabBg; }
            set
            {
                _btnSendTabBg = value;
                RaisePropertyChanged("BtnSendTabBg");
            }
        }

        public Brush BtnSetTabBg
        {
            get { return _btnSetTabBg; }
            set
            {
                _btnSetTabBg = value;
                RaisePropertyChanged("BtnSetTabBg");
            }
        }

        /// <summary>
        /// Plain auto-properties with no change notification, so a binding that read them before
        /// InitialCommand ran would see null and not be refreshed.
        /// </summary>
        public DelegateCommand BtnTabCheckClicked
        {
            get; set;
        }

        public DelegateCommand BtnTabSendClicked
        {
            get; set;
        }

        public DelegateCommand BtnTabSetClicked
        {
            get;set;
        }

        public BitmapImage CheckIcon
        {
            get { return _checkIcon; }
            set
            {
                _checkIcon = value;
                RaisePropertyChanged("CheckIcon");
            }
        }

        public BitmapImage SendIcon
        {
            get { return _sendIcon; }
            set
            {
                _sendIcon = value;
                RaisePropertyChanged("SendIcon");
            }
        }

        public BitmapImage SetIcon
        {
            get { return _setIcon; }
            set
            {
                _setIcon = value;
                RaisePropertyChanged("SetIcon");
            }
        }

        public Visibility TabShopVisibility
        {
            get { return _tabShopVisibility; }
            set
            {
                _tabShopVisibility = value;
                RaisePropertyChanged("TabShopVisibility");
            }
        }

        /// <summary>
        /// InitialData runs before InitialCommand and uses the view's named frames, so the view
        /// must already have its content built when it is passed in.
        /// </summary>
        public ExpressWindowViewModel(ExpressWindow view)
        {
            expressWindow = view;
            InitialData();
            InitialCommand();
        }
        
        private void InitialCommand()
        {
            BtnTabCheckClicked = new DelegateCommand(TabCheckClicked);
            BtnTabSendClicked = new DelegateCommand(TabSendClicked);
            BtnTabSetClicked = new DelegateCommand(TabSetClicked);
            BtnTabSetClicked = new DelegateCommand(TabSetClicked);

        }
        /// <summary>
        /// Sets the check flag and asks the inquiry page to report its first display; any exception
        /// from either step is only logged, so startup continues.
        /// </summary>
        private void TabCheckClicked()
        {
            try
            {
                this.IsTabCheckSelected = true;
                m_quiryPage.tryReportFirstFlash();
            }
            catch
            {
                ExpressData.sm_log.Info("Tab Check Package Jump Failed");
            }
        }
        private void TabSendClicked()
        {
            this.IsTabSendSelected = true;
        }
        private void TabSetClicked()
        {
            this.IsTabSetSelected = true;
        }
        
        
        private void InitialData()
        {
            // Only the first instance registers itself in the shared ExpressData.g_window slot;
            // later instances leave the existing one in place.
            if (ExpressData.g_window == null)
            {
                ExpressData.g_window = this;
            }
            expressWindow.ui_ExpressInquiry.Navigate(m_quiryPage);
            expressWindow.ui_frameSetting.Navigate(m_settingPage);
            expressWindow.ui_SendPackage.Navigate(m_sendPackage);

            // The pages copy the window's FlowDirection once here, so a direction change made on
            // the window later does not reach them.
            m_settingPage.FlowDirection = expressWindow.FlowDirection;
            m_quiryPage.FlowDirection = expressWindow.FlowDirection;
            m_sendPackage.FlowDirection = expressWindow.FlowDirection;
            this.TabShopVisibility = Visibility.Collapsed;

            // The carrier-list queries for the send page and the settings page run only when a
            // connection is reported at construction; otherwise they are skipped and a warning is
            // logged.
            if (NS_CardTools.CheckNetworkState.getNetConnected())
            {
                ExpressData.sm_log.Info("in construct,qry cpList info");
                this.m_sendPackage.pageViewModel.Run_checkCpInfo();
                (this.m_settingPage.DataContext as SettingPageViewModel).Run_checkCPSourceList();
            }
            else
            {
                ExpressData.sm_log.Warn("network not connected,cpList info not checked");
            }
            //默认选中检索页
            TabCheckClicked();
           
        }
        /// <summary>
        /// Set by ShowCheckPage when it switches tabs, cleared by ShowMyPackagePage and by
        /// OnTabItemChanged's check branch.
        /// </summary>
        bool m_searchInCheckPage = false;
      
        /// <summary>
        /// Already on the check tab: show the search view now. Otherwise set the flag first, so the
        /// OnTabItemChanged pass for the check tab shows the search view instead of My Packages.
        /// </summary>
        public void ShowCheckPage()
        {
            if (IsTabCheckSelected)
            {
                m_quiryPage.showCheckPage();
            }
            else
            {
                m_searchInCheckPage = true;
                IsTabCheckSelected = true;
            }
            NS_CardTools.ControlTools.ShowWindow(expressWindow, NS_CardTools.CmdWindowShow.SW_MAX);
        }
        /// <summary>
        /// Already on the check tab: show My Packages directly. Otherwise select the tab; with the
        /// flag false, OnTabItemChanged's check branch opens My Packages.
        /// </summary>
        public void ShowMyPackagePage()
        {
            if (IsTabCheckSelected)
            {
                (this.m_quiryPage.DataContext as ExpressInquiryViewModel).ShowMyPackagePage();
            }
            else
            {
                IsTabCheckSelected = true;
                m_searchInCheckPage = false;
            }
            NS_CardTools.ControlTools.ShowWindow(expressWindow, NS_CardTools.CmdWindowShow.SW_MAX);
        }
        /// <summary>
        /// Unlike the other Show* methods, this raises the window before setting the tab flag.
        /// </summary>
        public void ShowShoppingPage()
        {
            NS_CardTools.ControlTools.ShowWindow(expressWindow, NS_CardTools.CmdWindowShow.SW_MAX);
            this.IsTabShopSelected= true;
        }
        public void ShowSendPage()
        {
            IsTabSendSelected = true;
            NS_CardTools.ControlTools.ShowWindow(expressWindow, NS_CardTools.CmdWindowShow.SW_MAX);
        }
        /// <summary>
        /// Already on the settings tab: reset its inner tab to index 0 and show the login page
        /// here. Otherwise only the flag is set; OnTabItemChanged's settings branch performs the
        /// same reset.
        /// </summary>
        public void ShowSettingPage()
        {
            if (IsTabSetSelected)
            {
                SettingPageViewModel svm= this.m_settingPage.DataContext as SettingPageViewModel;
                svm.TabWidgetSelectedIndex = 0;
                svm.ShowLoginPage();
            }
            else
            {
                IsTabSetSelected = true; 
            }
            NS_CardTools.ControlTools.ShowWindow(expressWindow, NS_CardTools.CmdWindowShow.SW_MAX);
        }

        /// <summary>
        /// Restyles all three headers from the current flags. The selected tab gets the normal
        /// primary foreground, its sel icon and the selected background. The other two get black
        /// text, their nor icons and a transparent background. The settings branch also resets the
        /// settings page to its first inner tab and login page.
        /// </summary>
        public void OnTabItemChanged()
        {
            if (IsTabSetSelected)
            {
                SettingPageViewModel svm = this.m_settingPage.DataContext as SettingPageViewModel;
                svm.TabWidgetSelectedIndex = 0;
                svm.ShowLoginPage();
                TabSetHeadForeground = m_foregroundNormal;
                TabSendHeadForeground = Brushes.Black;
                TabCheckHeadForeground = Brushes.Black;

                CheckIcon = m_checkNorImg;
                SendIcon = m_sendNorImg;
                SetIcon = m_setSelImg;

                BtnSetTabBg = m_backgroundSelect;
                BtnSendTabBg = Brushes.Transparent;
                BtnCheckTabBg = Brushes.Transparent;
            }
            else if (IsTabCheckSelected)
            {
                TabCheckHeadForeground = m_foregroundNormal;
                TabSendHeadForeground = Brushes.Black;
                TabSetHeadForeground = Brushes.Black;

                CheckIcon = m_checkSelImg;
                SendIcon = m_sendNorImg;
                SetIcon = m_setNorImg;

                BtnCheckTabBg = m_backgroundSelect;
                BtnSendTabBg = Brushes.Transparent;
                BtnSetTabBg = Brushes.Transparent;

                // Applies the view chosen by the last Show* call. Both branches leave the flag
                // false, so a later plain switch to this tab opens My Packages.
                if (m_searchInCheckPage)
                {
                    m_quiryPage.showCheckPage();
                    m_searchInCheckPage = false;
                }
                else
                    {
                        m_quiryPage._viewModel.ShowMyPackagePage();
                        m_searchInCheckPage = false;
                    }
            }
            else if (IsTabSendSelected)
            {
                TabSendHeadForeground = m_foregroundNormal;
                TabCheckHeadForeground = Brushes.Black;
                TabSetHeadForeground = Brushes.Black;

                CheckIcon = m_checkNorImg;
                SendIcon = m_sendSelImg;
                SetIcon = m_setNorImg;

                BtnSendTabBg = m_backgroundSelect;
                BtnCheckTabBg = Brushes.Transparent;
                BtnSetTabBg = Brushes.Transparent;
            }
        }

        /// <summary>
        /// Only the inquiry and settings pages are told to refresh their language here; the send
        /// page is not called.
        /// </summary>
        public void RefreshLanguage()
        {
           m_quiryPage.RefreshLanguage();
           m_settingPage.RefreshLanguage();
        }
        /// <summary>
        /// Passes the carrier query result to the send page's view model, which adds it to the send
        /// tab's list.
        /// </summary>
        public void addCpInfoInSendPage(ResCpQuery data)
        {
            var viewModel = m_sendPackage.DataContext as SendPackagePageViewModel;
            viewModel.AddCpList2SendTab(data);
        }

        /// <summary>
        /// 展示查询没有物流，
        /// </summary>
        public void ShowNoQryResTip()
        {
            // Forwards to the inquiry page's view model, which shows its "no result" tip.
            var viewModel = this.m_quiryPage.DataContext as ExpressInquiryViewModel;
            viewModel.ShowNoResTip();
        }
    }
}
