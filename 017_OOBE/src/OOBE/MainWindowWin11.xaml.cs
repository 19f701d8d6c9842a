using Logger = BelvaRel.Util.Logger;
using System;
using System.Windows;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using System.IO;
using System.Xml;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Timers;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Collections.Generic;
using OobeMain.Common;
using System.Drawing;
using Microsoft.Win32;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Linq;
using System.Windows.Threading;
using OobeMain.Common.personalcenter;

namespace OOBE
{
    /// <summary>
    /// MainWindowWin11.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindowWin11 : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Data half of the shortcut list: entry i here describes the same app as ShortcutList[i],
        /// and RefreshShortcutItem removes from both lists at the same position so the pairing
        /// survives filtering.
        /// </summary>
        public List<ShortcutInfo> shortcutInfoList = new List<ShortcutInfo>();


        /// <summary>
        /// Called once with null buffers to get the icon count, and again with buffers to extract
        /// the handles; see GetEXEIcon.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        static extern int PrivateExtractIcons(string lpszFile, int nIconIndex, int cxIcon, int cyIcon, IntPtr[] phicon, int[] piconid, int nIcons, int flags);


        /// <summary>
        /// Every handle returned by PrivateExtractIcons is released through this, whether or not it
        /// was used.
        /// </summary>
        [DllImport("User32.dll")]
        static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// App codes passed to IsAppExist, IsLinkExist and CreateMobileAppEngineLinks to choose
        /// which app the link library acts on; they are separate from the *_INDEX values.
        /// </summary>
        const int IREADERAPPCODE = 1;
        const int HIMOVEAPPCODE = 2;

        /// <summary>
        /// Each call site first checks that the library file exists in the install folder and skips
        /// the call when it does not.
        /// </summary>
        [DllImport("EvowLinkTool.dll")]
        private static extern bool IsAppExist(int appCode);

        [DllImport("EvowLinkTool.dll")]
        private static extern bool IsLinkExist(int appCode);

        [DllImport("EvowLinkTool.dll")]
        private static extern int CreateMobileAppEngineLinks(int appCode);

        /// <summary>
        /// Five update switch keys, filled by InitShortcutList; RefreshSwitchItem overwrites each
        /// Agree with the stored status, and RefreshContent uses the count to decorate the switch
        /// text blocks.
        /// </summary>
        public List<SwitchInfo> switchInfoList = new List<SwitchInfo>();

        /// <summary>
        /// Writes an embedded icon into unDeletePicDir under the given file name, overwriting any
        /// existing file, so that createShortcut can point the matching shortcut at it; any I/O
        /// failure is logged and swallowed.
        /// </summary>
        private void createIconByName(string iconName, Icon icon)
        {
            try
            {
                // Creates the folder on first use; File.Create below would fail without it.
                if (!Directory.Exists(unDeletePicDir))
                {
                    Directory.CreateDirectory(unDeletePicDir);
                }
                // Gives paths such as unDeletePicDir\office.ico, which createShortcut rebuilds
                // from the same file names.
                string fileName = Path.Combine(unDeletePicDir, iconName);
                using (FileStream stream = File.Create(fileName))
                {
                    icon.Save(stream);
                }
            }
            catch (System.Exception error)
            {
                Logger.Error("createIconByName error:" + error.Message);
            }
        }

        #region 常量定义
        private const int SWP_NOSIZE = 0x0001;
        private const int SWP_NOMOVE = 0x0002;
        private const int SWP_SHOWWINDOW = 0x0040;
        private static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);

        /// <summary>
        /// Values of ShortcutItem.Index read from the shortcut XML; they also pick the child of
        /// desktopPanelH and desktopPanelV that previews that shortcut, so the panels' child order
        /// must match these numbers.
        /// </summary>
        private const int APPGALLERY_INDEX = 2;
        private const int IREADER_INDEX = 4;
        private const int HIMOVE_INDEX = 5;
        private const int AI_INDEX = 6;
        private const int OFFICE_INDEX = 8;
        private const int TIPS_MANUAL_INDEX = 10;
        private const int PENAPPS_INDEX = 11;
        private const int WPS_INDEX = 12;
        #endregion

        // 快捷方式项列表
        private ObservableCollection<ShortcutItem> shortcutItemList;
        // 功能列表
        private ObservableCollection<FunctionInfo> functionList;

        /// <summary>
        /// Bound through DataContext but has no change notification, so the constructor sets it
        /// before InitializeComponent and binding, the only point where a new value takes effect.
        /// </summary>
        public FlowDirection arDirectoin { get; set; } = FlowDirection.LeftToRight;

        /// <summary>
        /// An interval of 33.34 ms gives about 30 ticks per second; ticks arrive on thread-pool
        /// threads, so the handlers marshal image changes through the dispatcher.
        /// </summary>
        System.Timers.Timer timer = new System.Timers.Timer(33.34);
        /// <summary>
        /// Drives the one-shot animation on the shortcut page; StopPage2DynamicImage disposes it
        /// and it is never restarted.
        /// </summary>
        System.Timers.Timer timer2 = new System.Timers.Timer(33.34);
        Process process = new Process();

        /// <summary>
        /// Next welcome frame, cycling from 0 to 180.
        /// </summary>
        private int bgImgIndex = 0;
        /// <summary>
        /// Last shortcut-page frame shown; frames 1 to 37 play before the animation stops.
        /// </summary>
        private int dyImgIndex = 0;
        /// <summary>
        /// Result of Util.VersionXmlSupport, passed back to Util.SetOOBEFirst on first launch and
        /// on finish.
        /// </summary>
        private bool isSupport = false;
        /// <summary>
        /// Set by RefreshLayout; chooses whether the navigation methods switch pagePanel or
        /// pagePanelV, and StartAppGallery does not launch when it is false.
        /// </summary>
        private bool isHorizontalScreen = true;
        /// <summary>
        /// True only with the 'china' property and zh-CN; it is the sole condition for offering the
        /// OFFICE_INDEX shortcut.
        /// </summary>
        private bool isSupportDisplayOffice = false;

        /// <summary>
        /// Holds icons extracted from executables for the shortcut page; it is deleted on the
        /// launch that records OpenThird.
        /// </summary>
        private string tempDir = @"C:\Program Files\Galvorio\PCManager\res\drawable\temp";
        /// <summary>
        /// Keeps the icon files of the built-in shortcuts, which the created desktop shortcuts go
        /// on referencing.
        /// </summary>
        private string unDeletePicDir = @"C:\ProgramData\Applications";

        /// <summary>
        /// 1 is the welcome page, 2 the shortcut page, and 3 or more everything after;
        /// RefreshLayout reads it together with isPersonalCenterPage.
        /// </summary>
        private int pageIndex = 1;
        /// <summary>
        /// With 2, ShowUpdatePage exits; InitShortcutList raises it to 3 so that the third page is
        /// shown instead.
        /// </summary>
        private int maxPage = 2;
        /// <summary>
        /// Set by RefreshSwitchItem when any switch status is 0.
        /// </summary>
        private bool thirdPageFlag = false;
        /// <summary>
        /// Remembered so that RefreshLayout can restore the confirm overlay after an orientation
        /// change.
        /// </summary>
        private bool isConfirmWndShow = false;
        private bool supportAppUpdate = false;
        private bool isMiitAuthentication = false;
        /// <summary>
        /// Recorded by RefreshShortcutItem for the APPGALLERY_INDEX entry before filtering, so they
        /// stay valid even if that entry is removed from the lists.
        /// </summary>
        private bool isAppGalleryInstall = false;
        private string appGalleryPath = "";
        /// <summary>
        /// Written only by StartHMSCore, which runs on every path before StartAppGallery reads it.
        /// </summary>
        private bool isInternetConnect = false;
        /// <summary>
        /// True while the personal-center page is the current page; ShowUpdatePage clears it.
        /// </summary>
        private bool isPersonalCenterPage = false;

        /// <summary>
        /// Uses persisted markers to decide whether this launch shows the window, then prepares the
        /// UI. The first launch records OpenFirst and the start time, stores the initial settings
        /// and exits the process. The second launch records OpenSecond and continues. Every later
        /// launch exits, first deleting tempDir and recording OpenThird if that folder still
        /// exists. CloseWnd(false) is used because the display-settings handler is not attached
        /// yet. After that the order matters: flow direction before InitializeComponent, button
        /// text after it, and InitShortcutList before the Loaded event reads switchInfoList.
        /// </summary>
        public MainWindowWin11()
        {
            DorviTec.CPPDLL.RegisterCrashHandler(true, false, 1);

            string langName = Util.GetCurrentLanguage();
            isSupport = Util.VersionXmlSupport();
            supportAppUpdate = Util.IsSupportProperty("HWLoginGuide", "china");
            isMiitAuthentication = Util.IsSupportMiitAuthentication();

            // The markers are checked in order, so each launch acts on the first one that is
            // missing.
            if (!Util.IsItemExist("OpenFirst"))
            {
                Logger.Warn("[win11OOBE] - OpenFirst");
                Util.SetStartTime();
                Util.SetOOBE("OpenFirst");
                // False only when supportAppUpdate and isMiitAuthentication are both true; for
                // example, true and false give true.
                bool firstDisplay = !supportAppUpdate || !isMiitAuthentication;
                Util.SetOOBEFirst(isSupport, supportAppUpdate, firstDisplay);
                CloseWnd(false);
            }
            else if (!Util.IsItemExist("OpenSecond"))
            {
                Logger.Warn("[win11OOBE] - openSecond");
                Util.SetOOBE("OpenSecond");
            }
            else
            {
                if (!Util.IsItemExist("OpenThird"))
                {
                    // If tempDir is missing, OpenThird is not recorded, so this check repeats on
                    // later launches.
                    if (Directory.Exists(tempDir))
                    {
                        Logger.Warn("[win11OOBE] - OpenThird");
                        Directory.Delete(tempDir, true);
                        Util.SetOOBE("OpenThird");
                    }
                }
                CloseWnd(false);
            }

            if (langName == "ar-SA")
            {
                arDirectoin = FlowDirection.RightToLeft;
            }
            InitializeComponent();
            SetButtonContentUpper();
            // Set after the fields and before the list properties are filled; those properties
            // raise PropertyChanged, so the bindings pick up the later values.
            DataContext = this;
            // The handlers are attached here, but the timers start later: timer in WindowLoaded
            // and timer2 in NextPage.
            timer.Elapsed += new ElapsedEventHandler(SetDynamicImage);
            timer2.Elapsed += new ElapsedEventHandler(SetPage2DynamicImage);
            // The desktop preview stays hidden until the shortcut-page animation ends in
            // StopPage2DynamicImage.
            desktopPanelH.Visibility = Visibility.Hidden;
            desktopPanelV.Visibility = Visibility.Hidden;
            SystemEvents.DisplaySettingsChanged += new EventHandler(DisplaySettingsChanged);
			// Replacing the second-page texts needs the controls, so this comes after
			// InitializeComponent.
			if (supportAppUpdate && langName == "zh-CN")
			{
				isSupportDisplayOffice = true;
				DomesticDisplaySetting();
            }

            // RefreshShortcutItem, called from InitShortcutList, ends in RefreshdesktopPanel,
            // which needs the panels that InitializeComponent created.
            RefreshLayout();
            InitShortcutList();
            InitFunctionList();
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        /// <summary>
        /// Uppercases each localized caption for both the horizontal and the vertical copy of each
        /// button; FindResource throws when a key is missing, so every key listed must exist in the
        /// resources.
        /// </summary>
        private void SetButtonContentUpper()
		{
            nextPageBtn.Content = this.FindResource("IDS_OOBE_BUTTON_AGREE_IDLE_UPDATE").ToString().ToUpper();
            nextPageBtnV.Content = this.FindResource("IDS_OOBE_BUTTON_AGREE_IDLE_UPDATE").ToString().ToUpper();
            createShortcutBtn.Content = this.FindResource("IDS_OOBE_BUTTON_AGREE_IDLE_UPDATE").ToString().ToUpper();
            createShortcutBtnV.Content = this.FindResource("IDS_OOBE_BUTTON_AGREE_IDLE_UPDATE").ToString().ToUpper();
            closeBtn.Content = this.FindResource("IDS_WIN11_OOBE_BUTTON_CLOSE").ToString().ToUpper();
            closeBtnV.Content = this.FindResource("IDS_WIN11_OOBE_BUTTON_CLOSE").ToString().ToUpper();
            finishBtn.Content = this.FindResource("IDS_WIN11_OOBE_BUTTON_FINISH").ToString().ToUpper();
            finishBtnV.Content = this.FindResource("IDS_WIN11_OOBE_BUTTON_FINISH").ToString().ToUpper();
            agreeBtn.Content = this.FindResource("IDS_OOBE_TEXT_CLOSE_CONFIRM_REVERT").ToString().ToUpper();
            agreeBtnV.Content = this.FindResource("IDS_OOBE_TEXT_CLOSE_CONFIRM_REVERT").ToString().ToUpper();
            disagreeBtn.Content = this.FindResource("IDS_OOBE_TEXT_CLOSE_CONFIRM").ToString().ToUpper();
            disagreeBtnV.Content = this.FindResource("IDS_OOBE_TEXT_CLOSE_CONFIRM").ToString().ToUpper();
            quitBtn.Content = this.FindResource("IDS_WIN11_OOBE_BUTTON_CLOSE").ToString().ToUpper();
            quitBtnV.Content = this.FindResource("IDS_WIN11_OOBE_BUTTON_CLOSE").ToString().ToUpper();
            hidePersonalCenterBtn.Content = this.FindResource("IDS_WIN11_OOBE_BUTTON_CLOSE").ToString().ToUpper();
            hidePersonalCenterBtnV.Content = this.FindResource("IDS_WIN11_OOBE_BUTTON_CLOSE").ToString().ToUpper();
            finishPersonalCenterBtn.Content = this.FindResource("IDS_OOBE_BUTTON_AGREE_IDLE_UPDATE").ToString().ToUpper();
            finishPersonalCenterBtnV.Content = this.FindResource("IDS_OOBE_BUTTON_AGREE_IDLE_UPDATE").ToString().ToUpper();
        }

        /// <summary>
        /// Reapplies position, size and page visibility whenever the display configuration changes,
        /// such as after a rotation.
        /// </summary>
        private void DisplaySettingsChanged(object sender, EventArgs e)
        {
            RefreshLayout();
        }

        /// <summary>
        /// Sizes the window to the primary screen and keeps it topmost, then chooses a layout:
        /// width greater than height selects the H grid, and any other shape, a square screen
        /// included, selects the V grid. Inside the chosen grid, one page is made visible based on
        /// pageIndex and isPersonalCenterPage. The pages of the other grid are not changed, but
        /// they stay out of view because their grid is collapsed.
        /// </summary>
        private void RefreshLayout()
        {
            Left = 0;
            Top = 0;
            Width = SystemParameters.PrimaryScreenWidth;
            Height = SystemParameters.PrimaryScreenHeight;
            Topmost = true;

            if (Width > Height)
            {
                isHorizontalScreen = true;
                gridOOBEWin11H.Visibility = Visibility.Visible;
                gridOOBEWin11V.Visibility = Visibility.Collapsed;
                // Checked in order: pageIndex 1, pageIndex 2, then the personal-center flag, and
                // otherwise the third page; for example, pageIndex 3 with isPersonalCenterPage
                // false shows the third page.
                if (pageIndex == 1)
                {
                    firstPage.Visibility = Visibility.Visible;
                    secondPage.Visibility = Visibility.Collapsed;
                    ThirdPage.Visibility = Visibility.Collapsed;
                    personalCenterPage.Visibility = Visibility.Collapsed;
                }
                else if(pageIndex == 2)
                {
                    firstPage.Visibility = Visibility.Collapsed;
                    secondPage.Visibility = Visibility.Visible;
                    ThirdPage.Visibility = Visibility.Collapsed;
                    personalCenterPage.Visibility = Visibility.Collapsed;
                }
                else if(isPersonalCenterPage == true)
                {
                    firstPage.Visibility = Visibility.Collapsed;
                    secondPage.Visibility = Visibility.Collapsed;
                    ThirdPage.Visibility = Visibility.Collapsed;
                    personalCenterPage.Visibility = Visibility.Visible;
                }
                else
                {
                    firstPage.Visibility = Visibility.Collapsed;
                    secondPage.Visibility = Visibility.Collapsed;
                    ThirdPage.Visibility = Visibility.Visible;
                    personalCenterPage.Visibility = Visibility.Collapsed;
                    // Restores the confirm overlay if it was open before the layout change.
                    confirmOOBE.Visibility = isConfirmWndShow ? Visibility.Visible : Visibility.Collapsed;
                }
            }
            else
            {
                isHorizontalScreen = false;
                gridOOBEWin11H.Visibility = Visibility.Collapsed;
                gridOOBEWin11V.Visibility = Visibility.Visible;
                if (pageIndex == 1)
                {
                    firstPageV.Visibility = Visibility.Visible;
                    secondPageV.Visibility = Visibility.Collapsed;
                    ThirdPageV.Visibility = Visibility.Collapsed;
                    personalCenterPageV.Visibility = Visibility.Collapsed;
                }
                else if (pageIndex == 2)
                {
                    firstPageV.Visibility = Visibility.Collapsed;
                    secondPageV.Visibility = Visibility.Visible;
                    ThirdPageV.Visibility = Visibility.Collapsed;
                    personalCenterPageV.Visibility = Visibility.Collapsed;
                }
                else if (isPersonalCenterPage == true)
                {
                    firstPageV.Visibility = Visibility.Collapsed;
                    secondPageV.Visibility = Visibility.Collapsed;
                    ThirdPageV.Visibility = Visibility.Collapsed;
                    personalCenterPageV.Visibility = Visibility.Visible;
                }
                else
                {
                    firstPageV.Visibility = Visibility.Collapsed;
                    secondPageV.Visibility = Visibility.Collapsed;
                    ThirdPageV.Visibility = Visibility.Visible;
                    personalCenterPageV.Visibility = Visibility.Collapsed;
                    confirmOOBEV.Visibility = isConfirmWndShow ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Tick handler for timer. It builds the pack URI from the current index before advancing
        /// it, so the first tick shows frame 0, and after frame 180 the index wraps to 0, because
        /// (180 + 1) % 181 is 0. The index changes on the timer thread; only the image assignment
        /// runs on the UI thread.
        /// </summary>
        private void SetDynamicImage(object sender, ElapsedEventArgs e)
        {
            string strFileName = "pack://application:,,,/OobeMain;component/Properties/../Image/oobe1/oobe1_" + bgImgIndex + ".png";
            bgImgIndex = (bgImgIndex + 1) % 181;

            // The null-conditional calls skip the update once the application object is gone.
            Application.Current?.Dispatcher?.Invoke(delegate
            {
                bgImg.Source = new BitmapImage(new Uri(strFileName, UriKind.RelativeOrAbsolute));
                bgImgV.Source = new BitmapImage(new Uri(strFileName, UriKind.RelativeOrAbsolute));
            });
        }

        /// <summary>
        /// Tick handler for timer2. It increments first, so the first tick shows frame 1. Frames 1
        /// to 37 play, and the tick that reaches 38 stops the timer and shows the desktop preview
        /// instead. Both branches run on the UI thread through Invoke because they touch controls.
        /// </summary>
        private void SetPage2DynamicImage(object sender, ElapsedEventArgs e)
        {
            dyImgIndex++;
            Application.Current?.Dispatcher?.Invoke(delegate
            {
                if (dyImgIndex < 38)
                {
                    string strImage = "pack://application:,,,/OobeMain;component/Properties/../Image/oobe2/oobe2_" + dyImgIndex + ".png";
                    dyImgH.Source = new BitmapImage(new Uri(strImage, UriKind.RelativeOrAbsolute));
                    dyImgV.Source = new BitmapImage(new Uri(strImage, UriKind.RelativeOrAbsolute));
                }
                else
                {
                    StopPage2DynamicImage();
                    RefreshdesktopPanel();
                }
            });
        }


        /// <summary>
        /// Runs once the window has loaded: it forces a borderless, non-resizable, topmost
        /// full-screen window, starts the welcome animation, and adds bullets to the switch texts
        /// through RefreshContent.
        /// </summary>
        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Normal;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            Topmost = true;
            Left = 0;
            Top = 0;
            Width = SystemParameters.PrimaryScreenWidth;
            Height = SystemParameters.PrimaryScreenHeight;
            // 启动图片动态播放线程
            timer.Start();
            Logger.Debug("[win11OOBE] - start page1 DynamicImage");
            process = Process.GetCurrentProcess();
            RefreshContent();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 应用快捷方式项列表
        /// </summary>
        public ObservableCollection<ShortcutItem> ShortcutList
        {
            get { return shortcutItemList; }
            set
            {
                shortcutItemList = value;
                OnPropertyChanged("ShortcutList");
            }
        }

        /// <summary>
        /// 功能列表
        /// </summary>
        public ObservableCollection<FunctionInfo> FunctionList
        {
            get { return functionList; }
            set
            {
                functionList = value;
                OnPropertyChanged("FunctionList");
            }
        }

        /// <summary>
        /// Given to every ShortcutItem as its command through RelayCommand; when invoked, it ends
        /// the shortcut-page animation early and redraws the desktop preview from the current
        /// Checked values.
        /// </summary>
        private Action<object> RefreshCommand
        {
            get => (obj =>
            {
                StopPage2DynamicImage();
                RefreshdesktopPanel();
            });
        }

        /// <summary>
        /// 快捷方式项列表
        /// </summary>
        void InitShortcutList()
        {
            // Builds the UI items and the data records from one XML read, so both lists start in
            // the same order; RefreshShortcutItem then filters them together.
            ICommand refreshCommand = new RelayCommand(RefreshCommand);
            List<ShortcutData> shortcutDataList = Util.ReadShortcutDataFromXml();
            ShortcutList = new ObservableCollection<ShortcutItem>(Util.ToShortcutItems(shortcutDataList, refreshCommand));
            shortcutInfoList = Util.ToShortcutInfos(shortcutDataList).ToList();
            // Each Agree starts at 0 and is replaced by the stored status in RefreshSwitchItem.
            switchInfoList = new List<SwitchInfo>()
            {
                new SwitchInfo(){ KeyName="selfupdate", Agree=0},
                new SwitchInfo(){ KeyName="checkupdate", Agree=0},
                new SwitchInfo(){ KeyName="SQGData", Agree=0},
                new SwitchInfo(){ KeyName="appupdate", Agree=0},
                new SwitchInfo(){ KeyName="forceupdate", Agree=0},
            };

            RefreshShortcutItem();
            // Must run before the maxPage check because it is what sets thirdPageFlag.
            RefreshSwitchItem();
            Logger.Debug($"[win11OOBE] - supportAppUpdate:{supportAppUpdate}, isMiitAuthentication:{isMiitAuthentication}, thirdPageFlag:{thirdPageFlag}");
            // The third page is enabled only when all three conditions hold; otherwise maxPage
            // stays 2 and ShowUpdatePage exits.
            if (supportAppUpdate && isMiitAuthentication && thirdPageFlag)
            {
                maxPage = 3;
            }
        }

        /// <summary>
        /// Fills the three entries of the personal-center feature list from application resources;
        /// a missing key gives a null Content, because the resource indexer returns null for an
        /// unknown key.
        /// </summary>
        void InitFunctionList()
        {
            FunctionList = new ObservableCollection<FunctionInfo>()
            {
                new FunctionInfo(){ Icon="Image/oobepersonalcenter/benefits.png", Content = (string)Application.Current.Resources["IDS_WIN11_OOBE_TEXT_PC_FUNCTION1_DES"]},
                new FunctionInfo(){ Icon="Image/oobepersonalcenter/privileges.png", Content = (string)Application.Current.Resources["IDS_WIN11_OOBE_TEXT_PC_FUNCTION2_DES"]},
                new FunctionInfo(){ Icon="Image/oobepersonalcenter/asset.png", Content = (string)Application.Current.Resources["IDS_WIN11_OOBE_TEXT_PC_FUNCTION3_DES"]}
            };
            Logger.Debug($"[win11OOBE] - InitFunctionList. FunctionList length: {FunctionList.Count}");
        }

        /// <summary>
        /// Reduces the shortcut lists to apps that are present and still lack a desktop shortcut.
        /// It walks from the last index to the first, so RemoveAt(i) only shifts entries already
        /// handled. That keeps position i in temp and infoItems equal to position i in ShortcutList
        /// and shortcutInfoList, which matters because IsAppInstalled, IsAppHadShortcut and
        /// IsOfficShortcutExist index the unfiltered fields. The filtered copies replace both
        /// fields at the end.
        /// </summary>
        private void RefreshShortcutItem()
        {
            bool isInChina = Util.IsSupportProperty("HWLoginGuide", "china");
            // Filtering works on copies, and the bound collection is replaced once at the end.
            List<ShortcutItem> temp = ShortcutList.ToList();
            List<ShortcutInfo> infoItems = shortcutInfoList.ToList();

            bool isAppPresent = false;
            bool hasShortcut = true;

            for (int i = temp.Count - 1; i >= 0; i--)
            {
                // An item stays only when the app is present and has no desktop shortcut yet.
                isAppPresent = false;
                // OFFICE_INDEX and TIPS_MANUAL_INDEX always write their embedded icon here, and
                // PENAPPS_INDEX does so only on a detachable device, even if the entry is removed
                // further down.
                if (temp[i].Index == OFFICE_INDEX)
                {
                    isAppPresent = isSupportDisplayOffice;
                    var icon_office = OobeMain.Properties.Resources.office;
                    createIconByName("office.ico", icon_office);
                }
                else if (temp[i].Index == TIPS_MANUAL_INDEX)
                {
                    isAppPresent = true;
                    var icon_tipsManual = OobeMain.Properties.Resources.tips_manual;
                    createIconByName("tips_manual.ico", icon_tipsManual);
                }
                else if (temp[i].Index == PENAPPS_INDEX)
                {
                    if (IsTypeDetachablePC())
                    {
                        isAppPresent = true;
                        var icon_penApps = OobeMain.Properties.Resources.penApps;
                        createIconByName("penApps.ico", icon_penApps);
                    }
                }
                else if (temp[i].Index == IREADER_INDEX)
                {
                    // Present only if the link library file exists and the library reports the
                    // app; without the file the entry is dropped.
                    if (File.Exists(@"C:\Program Files\Galvorio\PCManager\EvowLinkTool.dll"))
                    {
                        isAppPresent = IsAppExist(IREADERAPPCODE);
                    }
                }
                else if (temp[i].Index == HIMOVE_INDEX)
                {
                    if (File.Exists(@"C:\Program Files\Galvorio\PCManager\EvowLinkTool.dll"))
                    {
                        isAppPresent = IsAppExist(HIMOVEAPPCODE);
                    }
                }
                else if (temp[i].Index == WPS_INDEX)
                {
                    // WPS_INDEX is kept only when its target path from the XML exists and the
                    // 'china' property is set; IsAppInstalled is not called, so its paths are not
                    // rebuilt.
                    bool b_isInChina = Util.IsSupportProperty("HWLoginGuide", "china");
                    if (File.Exists(infoItems[i].TargetPath) && b_isInChina)
                    {
                        isAppPresent = true;
                    }
                }
                else
                {
                    // Every other entry, APPGALLERY_INDEX included, goes through IsAppInstalled,
                    // which fills WorkingDirectory and TargetPath of shortcutInfoList[i];
                    // infoItems[i] refers to the same object, so the new path shows there too.
                    isAppPresent = IsAppInstalled(i);
                }

                // Applied after the branch above, so a missing WisdomDispatch.exe overrides any
                // earlier result for AI_INDEX.
                if(temp[i].Index == AI_INDEX)
                {
                    if(!File.Exists(@"C:\Program Files\Galvorio\Personal Center\WisdomDispatch.exe"))
                    {
                        isAppPresent = false;
                    }
                }


                if (isAppPresent)
                {
                    // The built-in entries have no executable target to compare, so they are
                    // matched by shortcut file name instead.
                    if (temp[i].Index == OFFICE_INDEX || temp[i].Index == TIPS_MANUAL_INDEX || temp[i].Index == PENAPPS_INDEX)
                    {
                        hasShortcut = IsOfficShortcutExist(i);
                    }
                    else if (temp[i].Index == IREADER_INDEX)
                    {
                        if (File.Exists(@"C:\Program Files\Galvorio\PCManager\EvowLinkTool.dll"))
                        {
                            hasShortcut = IsLinkExist(IREADERAPPCODE);
                        }
                    }
                    else if (temp[i].Index == HIMOVE_INDEX)
                    {
                        if (File.Exists(@"C:\Program Files\Galvorio\PCManager\EvowLinkTool.dll"))
                        {
                            hasShortcut = IsLinkExist(HIMOVEAPPCODE);
                        }
                    }
                    else
                    {
                        hasShortcut = IsAppHadShortcut(i);
                    }
                }

                // Recorded before the removal below, so StartAppGallery can use the path even when
                // an installed entry that already has a shortcut is dropped.
                if (temp[i].Index == APPGALLERY_INDEX)
                {
                    isAppGalleryInstall = isAppPresent;
                    appGalleryPath = infoItems[i].TargetPath;
                    Logger.Debug($"[win11OOBE] - isAppGalleryInstall:{isAppGalleryInstall}, appGalleryPath:{appGalleryPath}");
                }

                // Both lists drop the same position, which keeps them aligned.
                if (!isAppPresent || hasShortcut)
                {
                    temp.RemoveAt(i);
                    infoItems.RemoveAt(i);
                }
                else
                {
                    // Kept entries start checked only when the 'china' property is set; anywhere
                    // else the user has to tick them.
                    temp[i].Checked = isInChina;
                }
            }
            ShortcutList = new ObservableCollection<ShortcutItem>(temp);
            shortcutInfoList = infoItems;
            // Runs after both fields are replaced, because RefreshdesktopPanel walks
            // shortcutInfoList.Count using ShortcutList positions.
            RefreshdesktopPanel();
        }

        /// <summary>
        /// Checks the registry for shortcutInfoList[index] and, if the app is installed, fills its
        /// WorkingDirectory and TargetPath. index is a list position, which matches the unfiltered
        /// list while RefreshShortcutItem walks backwards. Position 0 uses a fixed working
        /// directory; other positions read the install path from the registry and count as not
        /// installed when the lookup fails or returns an empty string.
        /// </summary>
        bool IsAppInstalled(int index)
        {
            bool AppInstalled = Util.IsApplicationInstalled(shortcutInfoList[index].RegistryFilePath);
            if (AppInstalled)
            {
                if (index == 0)
                {
                    shortcutInfoList[index].WorkingDirectory = @"C:\Program Files\Galvorio\PCManager";
                }
                else
                {
                    bool flag = false;
                    flag = Util.GetApplicationInstallPath(shortcutInfoList[index].RegistryFilePath, shortcutInfoList[index].InstallKey, out string InstallPath);

                    if (flag && !InstallPath.Equals(""))
                    {
                        shortcutInfoList[index].WorkingDirectory = InstallPath;
                    }
                    else
                    {
                        AppInstalled = false;
                    }
                }
                // Position 1 joins WorkingDirectory and APPName with no separator. Most other
                // positions add a backslash, so C:\Apps\Tool and tool.exe give
                // C:\Apps\Tool\tool.exe. The two names tested below use WorkingDirectory itself as
                // the target.
                if (index == 1)
                {
                    shortcutInfoList[index].TargetPath = shortcutInfoList[index].WorkingDirectory + shortcutInfoList[index].APPName;
                }
                else
                {
                    if (shortcutInfoList[index].APPName == "KuGou.exe" || shortcutInfoList[index].APPName == "fastpdf.exe")
                    {
                        shortcutInfoList[index].TargetPath = shortcutInfoList[index].WorkingDirectory;
                    }
                    else
                    {
                        shortcutInfoList[index].TargetPath = shortcutInfoList[index].WorkingDirectory + "\\" + shortcutInfoList[index].APPName;
                    }
                }

                // Here the list position is compared with AI_INDEX, whereas RefreshShortcutItem
                // compares the item's Index value; outside zh-CN, that position reports not
                // installed.
                string langName = Util.GetCurrentLanguage();
                // AI生活推荐领取券中心仅支持中文
                if (index == AI_INDEX && langName != "zh-CN")
                {
                    AppInstalled = false;
                }
            }

            return AppInstalled;
        }

        /// <summary>
        /// 桌面没找到快捷方式
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        bool IsAppHadShortcut(int index)
        {
            // Returns true as soon as a desktop shortcut's target matches this entry's TargetPath,
            // ignoring case. When nothing matches, it extracts the executable's icon into tempDir,
            // sets it as the item's Icon (or an empty string if extraction fails) and returns
            // false, so the call also changes shortcutItemList[index].
            List<DesktopInfo> DesktopInfoList = Util.GetAllDesktopShortcut();

            if (DesktopInfoList.Count != 0)
            {
                for (int i = 0; i < DesktopInfoList.Count; i++)
                {
                    if (DesktopInfoList[i].FileTargetPath.Equals(shortcutInfoList[index].TargetPath, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }

            if (!Directory.Exists(tempDir))
            {
                Directory.CreateDirectory(tempDir);
            }

            string iconPath = tempDir + "\\" + shortcutInfoList[index].APPName;
            // Every '.exe' in the path is replaced, so tempDir\tool.exe becomes
            // tempDir\toolIcon.png.
            iconPath = iconPath.Replace(".exe", "Icon.png");
            //  没有快捷方式，截取图标
            bool flag = GetEXEIcon(index, iconPath);
            if (flag)
            {
                // 获取exe图标成功
                shortcutItemList[index].Icon = iconPath;
            }
            else
            {
                // 获取exe图标失败，显示默认图片
                Logger.Error("[win11OOBE] - get exe icon failed: ");
                Logger.Error(shortcutInfoList[index].APPName);
                shortcutItemList[index].Icon = "";
            }
            return false;
        }

        /// <summary>
        /// 获取exe图标
        /// </summary>
        bool GetEXEIcon(int index, string iconPath)
        {
            // With null buffers and a count of zero, the call returns how many icons the file
            // holds; if that is zero, the arrays are empty and the method returns false.
            int count = PrivateExtractIcons(shortcutInfoList[index].TargetPath, 0, 0, 0, null, null, 0, 0); // 获取icon个数
            IntPtr[] phicon = new IntPtr[count];
            int[] iconIdArr = new int[count];

            // Requests each icon at 256 by 256; result is the number of handles actually written.
            int result = PrivateExtractIcons(shortcutInfoList[index].TargetPath, 0, 256, 256, phicon, iconIdArr, count, 0);
            bool changed = false;
            for (int i = 0; i < result; i++)
            {
                // Only the first non-null handle is saved; changed stops later handles from
                // overwriting the file.
                if (phicon[i] != IntPtr.Zero && !changed)
                {
                    changed = true;
                    System.Drawing.Image destImg = System.Drawing.Icon.FromHandle(phicon[i]).ToBitmap();
                    destImg.Save(iconPath);
                }
                // Releases every returned handle, including the one whose bitmap copy was saved.
                DestroyIcon(phicon[i]);
            }
            return changed;
        }

        /// <summary>
        /// Shows or hides each preview icon according to the item's Checked state. The child is
        /// chosen by the item's Index value, not its list position: an item with Index 8 toggles
        /// Children[8] of both panels. Hidden keeps the layout slot, so the other icons do not
        /// move.
        /// </summary>
        public void RefreshdesktopPanel()
        {
            for (int i = 0; i < shortcutInfoList.Count; i++)
            {
                if (ShortcutList[i].Checked)
                {
                    desktopPanelH.Children[ShortcutList[i].Index].Visibility = Visibility.Visible;
                    desktopPanelV.Children[ShortcutList[i].Index].Visibility = Visibility.Visible;
                }
                else
                {
                    desktopPanelH.Children[ShortcutList[i].Index].Visibility = Visibility.Hidden;
                    desktopPanelV.Children[ShortcutList[i].Index].Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Ends the whole process: it closes the window, shuts the application down and then calls
        /// Environment.Exit(0), so no code after a call to this runs. Pass false when the
        /// display-settings handler was never attached; removing it with a new delegate works
        /// because delegates compare by target and method.
        /// </summary>
        private void CloseWnd(bool removeHandler = true)
        {
            if (removeHandler)
            {
                SystemEvents.DisplaySettingsChanged -= new EventHandler(DisplaySettingsChanged);
            }
            Close();
            Application.Current.Shutdown();
            Environment.Exit(0);
        }

        private void NextPage(object sender, RoutedEventArgs e)
        {
            // Each call advances pageIndex by one, or by two when no shortcut is left to offer.
            pageIndex++;
            // Leaving the welcome page stops and disposes timer for good, so that animation cannot
            // resume.
            timer.Stop();
            timer.Dispose();
            Logger.Warn("[win11OOBE] - stop page1 DynamicImage");
            // With nothing to offer, the shortcut page is skipped: pageIndex goes from 1 to 3, and
            // the else branch below runs createShortcut on the empty list and continues to the
            // login step.
            if (shortcutItemList.Count == 0)
            {
                Logger.Warn("[win11OOBE] - no shortcut need to be created, skip shortcut page");
                DataReport.ReportButtonClickMsg("firstPageNext");
                pageIndex++;
            }

            if (pageIndex == 2)
            {
                DataReport.ReportButtonClickMsg("firstPageNext");
                timer2.Start();
                Logger.Warn("[win11OOBE] - start page2 DynamicImage");
                if (isHorizontalScreen)
                {
                    this.pagePanel.Children[0].Visibility = Visibility.Collapsed;
                    this.pagePanel.Children[1].Visibility = Visibility.Visible;
                }
                else
                {
                    this.pagePanelV.Children[0].Visibility = Visibility.Collapsed;
                    this.pagePanelV.Children[1].Visibility = Visibility.Visible;
                }
            }
            else
            {
                // Past the shortcut page: stop the page-2 animation, create the checked shortcuts,
                // then start the login flow, which blocks the UI thread while it waits.
                StopPage2DynamicImage();
                createShortcut();
                StartHMSCore();
            }
        }

        /// <summary>
		/// 创建快捷方式
		/// </summary>
		private void createShortcut()
        {
            // Creates a desktop shortcut for each checked item, reading shortcutInfoList and
            // shortcutItemList at the same position. The IREADER_INDEX and HIMOVE_INDEX entries go
            // through CreateMobileAppEngineLinks, and only when the link library file exists. All
            // others go through Util.CreateShortcutByInfo, using the icon file that
            // createIconByName wrote for the three built-in entries and an empty icon path for the
            // rest.
            int createShortcutCount = 0;
            string createShortcutList = "";
            for (int i = 0; i < shortcutInfoList.Count; i++)
            {
                if (shortcutItemList[i].Checked)
                {
                    createShortcutCount++;
                    // Names are joined with a trailing '|', so a.exe and b.exe give
                    // 'a.exe|b.exe|', and the result is reported with the count at the end.
                    createShortcutList += shortcutInfoList[i].APPName + "|";
                    if (ShortcutList[i].Index == IREADER_INDEX)
                    {
                        if (File.Exists(@"C:\Program Files\Galvorio\PCManager\EvowLinkTool.dll"))
                        {
                            CreateMobileAppEngineLinks(IREADERAPPCODE);
                        }
                    }
                    else if (ShortcutList[i].Index == HIMOVE_INDEX)
                    {
                        if (File.Exists(@"C:\Program Files\Galvorio\PCManager\EvowLinkTool.dll"))
                        {
                            CreateMobileAppEngineLinks(HIMOVEAPPCODE);
                        }
                        
                    } 
                    else
                    {
                        string targetIconPath = "";
                        if (shortcutItemList[i].Index == OFFICE_INDEX)
                        {
                            targetIconPath = Path.Combine(unDeletePicDir, @"office.ico");
                        }
                        if (shortcutItemList[i].Index == PENAPPS_INDEX )
                        {
                            targetIconPath = Path.Combine(unDeletePicDir, @"penApps.ico");
                        }
                        if(shortcutItemList[i].Index == TIPS_MANUAL_INDEX)
                        {
                            targetIconPath = Path.Combine(unDeletePicDir, @"tips_manual.ico");
                        }
                        Util.CreateShortcutByInfo(shortcutInfoList[i], targetIconPath);                      
                    }
                }
            }
            Logger.Warn("[win11OOBE] - create shortcut finished");
            DataReport.ReportShortcutMsg(createShortcutCount, createShortcutList);
        }

        /// <summary>
        /// Skip handler on the shortcut page: advances pageIndex without creating any shortcut and
        /// goes straight to the login flow.
        /// </summary>
        private void HideOOBE(object sender, RoutedEventArgs e)
        {
            DataReport.ReportButtonClickMsg("secondPageSkip");
            pageIndex++;
            StopPage2DynamicImage();
            StartHMSCore();
        }

        /// <summary>
        /// Leaves the personal-center page without opening it and continues to ShowUpdatePage, like
        /// FinishPersonalCenterOOBE.
        /// </summary>
        private void HidePersonalCenterOOBE(object sender, RoutedEventArgs e)
        {
            ShowUpdatePage();
        }

        /// <summary>
        /// Shrinks the second-page title or description by 2 points while it is too tall: over 110
        /// pixels for TitleSecond, over 65 for any other sender, and only while the font is above
        /// 24. Each font change raises another SizeChanged event, so the shrinking continues across
        /// events, for example 30 to 28 to 26 to 24, where it stops. The horizontal and vertical
        /// copies shrink together.
        /// </summary>
        private void OnTextHeightChanged(object sender, SizeChangedEventArgs e)
        {
            TextBlock tb = sender as TextBlock;
            string name = tb.Name;
            int tbHeight = Convert.ToInt32(tb.ActualHeight);

            if (name.Equals("TitleSecond"))
            {
                if (tbHeight > 110 && TitleSecond.FontSize > 24)
                {
                    TitleSecond.FontSize -= 2;
                    tbHeight = Convert.ToInt32(TitleSecond.ActualHeight);
                    TitleSecondV.FontSize -= 2;
                    tbHeight = Convert.ToInt32(TitleSecondV.ActualHeight);
                }
            }
            else
            {
                if (tbHeight > 65 && DesSecond.FontSize > 24)
                {
                    DesSecond.FontSize -= 2;
                    tbHeight = Convert.ToInt32(DesSecond.ActualHeight);
                    DesSecondV.FontSize -= 2;
                    tbHeight = Convert.ToInt32(DesSecondV.ActualHeight);
                }
            }
        }

        /// <summary>
        /// Swallows Alt+Space and Alt+F4 so they never reach the base handling; while Alt is held,
        /// WPF reports the key as Key.System and puts the real key in SystemKey.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (Keyboard.Modifiers == ModifierKeys.Alt && e.SystemKey == Key.Space)
            {
                e.Handled = true;
                return;
            }
            else if (Keyboard.Modifiers == ModifierKeys.Alt && e.SystemKey == Key.F4)
            {
                e.Handled = true;
                return;
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// 停止第二页的动画，显示桌面图片
        /// </summary>
        private void StopPage2DynamicImage()
        {
            // Can run more than once: from the timer's final tick, from RefreshCommand, from
            // NextPage and from HideOOBE. It resets both preview images to frame 0 and reveals the
            // desktop preview icons.
            timer2.Stop();
            timer2.Dispose();
            string strImage = "Image/oobe2/oobe2_0.png";
            dyImgH.Source = new BitmapImage(new Uri(strImage, UriKind.RelativeOrAbsolute));
            dyImgV.Source = new BitmapImage(new Uri(strImage, UriKind.RelativeOrAbsolute));
            desktopPanelH.Visibility = Visibility.Visible;
            desktopPanelV.Visibility = Visibility.Visible;
            Logger.Warn("[win11OOBE] - stop page2 DynamicImage");
        }

        /// <summary>
        /// 启动HMSCore
        /// </summary>
        private void StartHMSCore()
        {
            // Checks for a connection and, if online, asks the account library for the login
            // state, opening its login window when that state is not 0. Any exception, such as a
            // missing library, is logged and the flow continues. Every path ends in
            // ShowPersonalCenterPage, which receives true only when OpenOOBELogin returned 0.
            int dwFlag = 0;
            // Stored for StartAppGallery, which does not launch without a connection.
            isInternetConnect = InternetGetConnectedState(ref dwFlag, 0);
            bool needToShowHMSCore = false;
            Logger.Warn($"[win11OOBE] - isInternetConnect: {isInternetConnect}");
            if (isInternetConnect)
            {
                try
                {
                    // Changes the DLL search path before the account library is first called.
                    SetDllDirectory(@"C:\Program Files\Galvorio\HMS Core");
                    // The relative name resolves against the current working directory, so the
                    // config file is copied there once and left in place for later runs.
                    if (!File.Exists("HMSCoreConfig.json"))
                    {
                        File.Copy(@"C:\Program Files\Galvorio\HMS Core\HMSCoreConfig.json", "HMSCoreConfig.json");
                    }
                    int eLoginState = IsAccountLoggedIn();
                    Logger.Warn($"[win11OOBE] - Account Status is: {eLoginState}");
                    if (eLoginState != 0)
                    {
                        int iRes = OpenOOBELogin();
                        Logger.Warn($"[win11OOBE] - OpenOOBELogin result: {iRes}");
                        if (iRes == 0)
                        {
                            needToShowHMSCore = true;
                            // Blocks the UI thread for 3 seconds after the login window opens;
                            // ShowPersonalCenterPage waits again before polling for it.
                            Thread.Sleep(3000);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error($"[win11OOBE] - StartHMSCore Catching exception: {ex}");
                }
            }
            ShowPersonalCenterPage(needToShowHMSCore);
        }

        /// <summary>
        /// Disables input on the first two pages and waits for the login window if one was opened.
        /// Then it shows the personal-center page (child 3 of the page panel) when that app is
        /// installed, or goes straight to ShowUpdatePage when it is not.
        /// </summary>
        private void ShowPersonalCenterPage(bool needToShowHMSCore)
        {
            Logger.Warn("[win11OOBE] - ShowPersonalCenterPage");
            this.firstPage.IsHitTestVisible = false;
            this.firstPageV.IsHitTestVisible = false;
            this.secondPage.IsHitTestVisible = false;
            this.secondPageV.IsHitTestVisible = false;
            if (needToShowHMSCore)
            {
                // A further 3 seconds, then up to 15 polls 2 seconds apart, so with the earlier
                // sleep the UI thread can stay blocked for about 36 seconds.
                Thread.Sleep(3000);
                IsHMSCoreShow();             
            }

            if (!PersonalCenterUtil.IsPersonalCenterInstalled())
            {
                ShowUpdatePage();
            }
            else
            {
                isPersonalCenterPage = true;
                if (isHorizontalScreen)
                {
                    this.pagePanel.Children[0].Visibility = Visibility.Collapsed;
                    this.pagePanel.Children[1].Visibility = Visibility.Collapsed;
                    this.pagePanel.Children[2].Visibility = Visibility.Collapsed;
                    this.pagePanel.Children[3].Visibility = Visibility.Visible;
                }
                else
                {
                    this.pagePanelV.Children[0].Visibility = Visibility.Collapsed;
                    this.pagePanelV.Children[1].Visibility = Visibility.Collapsed;
                    this.pagePanelV.Children[2].Visibility = Visibility.Collapsed;
                    this.pagePanelV.Children[3].Visibility = Visibility.Visible;

                }
            }
        }

        /// <summary>
        /// Replaces the second-page title and description, in both copies, with the alternate
        /// resources; it runs only with the 'china' property and zh-CN.
        /// </summary>
        private void DomesticDisplaySetting()
        { 
            TitleSecond.Text = (string)Application.Current.Resources["IDS_WIN11_OOBE_TEXT_SECONDPAGE_TITLE_SUB"];
            TitleSecondV.Text = (string)Application.Current.Resources["IDS_WIN11_OOBE_TEXT_SECONDPAGE_TITLE_SUB"];
            DesSecond.Text = (string)Application.Current.Resources["IDS_WIN11_OOBE_TEXT_SECONDPAGE_DES_SUB"];
            DesSecondV.Text = (string)Application.Current.Resources["IDS_WIN11_OOBE_TEXT_SECONDPAGE_DES_SUB"];
        }

        /// <summary>
        /// office是否存在快捷方式
        /// </summary>
        bool IsOfficShortcutExist(int index)
        {
            // Matches a desktop shortcut by file name: the entry's Name plus '.lnk', compared
            // case-sensitively, so Name 'Manual' matches only 'Manual.lnk'.
            List<DesktopInfo> DesktopInfoList = Util.GetAllDesktopShortcut();

            for (int i = 0; i < DesktopInfoList.Count; i++)
            {
                if (DesktopInfoList[i].Name.Equals(shortcutInfoList[index].Name + ".lnk"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reads config\OOBEConfig.xml from the folder of the executing assembly and returns the
        /// trimmed text of the first node that matches the XPath urlName, such as
        /// '//personalCenterOpenUrl'. A missing node gives an empty string, and so does any load or
        /// XPath error, which is logged.
        /// </summary>
        private string GetUrlFromConfig(string urlName)
        {
            string result = "";
            try
            {
                string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string configFilePath = Path.Combine(path, "config\\OOBEConfig.xml");
                XmlDocument xDoc = new XmlDocument();
                xDoc.Load(configFilePath);
                XmlNode xNode = xDoc.SelectSingleNode(urlName);
                if (xNode != null)
                    result = xNode.InnerText.Trim();
            }
            catch (Exception ex)
            { 
                Logger.Error("[win11OOBE] - GetOfficeUrl Exception: " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Last step after the shortcut and login steps. It clears the personal-center flag, tries
        /// to launch the update app, and waits 3 seconds if the launch succeeded. With maxPage 2
        /// the process exits here; with 3 the third page (child 2 of the page panel) is shown, and
        /// the user leaves through FinishOOBE or the confirm dialog.
        /// </summary>
        private void ShowUpdatePage()
        {
            Logger.Warn("[win11OOBE] - ShowUpdatePage");
            Logger.Debug("ShowUpdatePage maxpage=" + maxPage);
            isPersonalCenterPage = false;
            bool startUpdate = StartAppGallery();
            if(startUpdate)
            {
                Thread.Sleep(3000);
            }
            if (maxPage == 2)
            {
                CloseWnd();
            }
            else
            {
                this.Opacity = 0;
                if (isHorizontalScreen)
                {
                    this.pagePanel.Children[0].Visibility = Visibility.Collapsed;
                    this.pagePanel.Children[1].Visibility = Visibility.Collapsed;
                    this.pagePanel.Children[3].Visibility = Visibility.Collapsed;
                    this.pagePanel.Children[2].Visibility = Visibility.Visible;
                }
                else
                {
                    this.pagePanelV.Children[0].Visibility = Visibility.Collapsed;
                    this.pagePanelV.Children[1].Visibility = Visibility.Collapsed;
                    this.pagePanelV.Children[3].Visibility = Visibility.Collapsed;
                    this.pagePanelV.Children[2].Visibility = Visibility.Visible;

                }
                this.Opacity = 1;
            }
        }

        /// <summary>
        /// Polls for a top-level window with this title up to 15 times, 2 seconds apart, and stops
        /// once the window is found and visible. It returns nothing, so the caller carries on the
        /// same way after a timeout. It runs on the UI thread, which stays blocked while it polls.
        /// </summary>
        private void IsHMSCoreShow()
        {
            Logger.Warn("[win11OOBE] - Start IsHMSCoreShow");
            int time = 0;
            while (time < 15)
            {
                IntPtr handle = FindWindow(null, "GALVORIO Account");
                if (handle != IntPtr.Zero)
                {
                    Logger.Warn("[win11OOBE] - HMSCoreShow");
                    if (IsWindowVisible(handle))
                    {
                        Logger.Warn("[win11OOBE] - HMSCore window is visible");
                        break;
                    }
                }
                time++;
                Thread.Sleep(2000);
            }
        }
        #region 确认退出OOBE界面
        /// <summary>
        /// Finish button on the third page: stores the OOBE settings with the final argument true,
        /// then exits.
        /// </summary>
        private void FinishOOBE(object sender, RoutedEventArgs e)
        {
            Util.SetOOBEFirst(isSupport, supportAppUpdate, true);
            CloseWnd();
        }

        /// <summary>
        /// Opens the personal center with the URL from the config file (an empty string if it is
        /// missing) and continues to ShowUpdatePage.
        /// </summary>
        private void FinishPersonalCenterOOBE(object sender, RoutedEventArgs e)
        {
            PersonalCenterUtil.OpenPersonalCenter(GetUrlFromConfig("//personalCenterOpenUrl"));
            ShowUpdatePage();
        }

        /// <summary>
        /// Shows the confirm overlay over the third page and blocks input to the page behind it;
        /// the flag lets RefreshLayout keep the overlay after a layout change.
        /// </summary>
        private void btnOOBEConfirmClick(object sender, RoutedEventArgs e)
        {
            isConfirmWndShow = true;
            confirmOOBE.Visibility = Visibility.Visible;
            confirmOOBEV.Visibility = Visibility.Visible;
            ThirdPage.IsHitTestVisible = false;
            ThirdPageV.IsHitTestVisible = false;
        }

        /// <summary>
        /// Closes the confirm overlay and restores input to the third page.
        /// </summary>
        private void btnConfirmClose(object sender, RoutedEventArgs e)
        {
            isConfirmWndShow = false;
            confirmOOBE.Visibility = Visibility.Collapsed;
            confirmOOBEV.Visibility = Visibility.Collapsed;
            ThirdPage.IsHitTestVisible = true;
            ThirdPageV.IsHitTestVisible = true;
        }

        /// <summary>
        /// Exits without calling Util.SetOOBEFirst, unlike FinishOOBE.
        /// </summary>
        private void btnConfirmDisagree(object sender, RoutedEventArgs e)
        {
            CloseWnd();
        }
        #endregion

        #region 第三页开关功能
        /// <summary>
        /// Runs once, from WindowLoaded. It splits the localized text of updateContent1 at the
        /// first '{0}' marker: the part before stays in updateContent1 and the part after goes to
        /// updateContent3, so 'A{0}B' gives 'A' and 'B'. Without a marker, the whole text stays in
        /// updateContent1 and updateContent3 is left unchanged. If there are further markers, only
        /// the first two pieces are used.
        /// </summary>
        private void RefreshContent()
        {

            string oobeText = updateContent1.Text;
            string[] strSplit = oobeText.Split(new[] { "{0}" }, StringSplitOptions.None);

            updateContent1.Text = strSplit[0];
            updateContent1V.Text = strSplit[0];
            if (strSplit.Length > 1)
            {
                updateContent3.Text = strSplit[1];
                updateContent3V.Text = strSplit[1];
            }

            string str = " •  ";

            // Adds the bullet to switchInfoList.Count - 1 text blocks starting at child 4; with
            // five switches, that is children 4 to 7 of each panel. Running this again would add a
            // second bullet.
            for (int i = 0; i < switchInfoList.Count - 1; i++)
            {
                TextBlock newSwitch = (TextBlock)SwitchPanel.Children[i + 4];
                newSwitch.Text = str + newSwitch.Text;

                TextBlock newSwitchVertical = (TextBlock)SwitchPanelV.Children[i + 4];
                newSwitchVertical.Text = str + newSwitchVertical.Text;
            }
        }

        /// <summary>
        /// Copies each switch's stored status into Agree; a single 0 is enough to set
        /// thirdPageFlag, and nothing here sets it back to false.
        /// </summary>
        private void RefreshSwitchItem()
        {
            int status = 0;
            for (int i = 0; i < switchInfoList.Count; i++)
            {
                status = Util.GetUpdateSwitchStatus(switchInfoList[i].KeyName);
                switchInfoList[i].Agree = status;
                if (status == 0)
                {
                    thirdPageFlag = true;
                }
            }
        }

        #endregion

        /// <summary>
        /// Grows both confirm dialogs to a height of 417 once the text is taller than 62 pixels;
        /// they are never shrunk back.
        /// </summary>
        private void AdjustContengText(object sender, SizeChangedEventArgs e)
        {
            TextBlock tb = sender as TextBlock;
            int tbHeight = Convert.ToInt32(tb.ActualHeight);
            if (tbHeight > 62)
            {
                confirmOOBE.Height = 417;
                confirmOOBEV.Height = 417;
            }
        }

        /// <summary>
        /// Measures the button caption in uppercase, unwrapped and unconstrained, at the current
        /// font size, matching the captions set by SetButtonContentUpper. It lowers the size by 1
        /// until the caption is at most 296 pixels wide or the size reaches 20; for example, a
        /// caption 320 wide at size 24 is measured again at 23, then 22, and so on.
        /// </summary>
        private void AdjustButtonFont(object sender, SizeChangedEventArgs e)
        {
            int textWidth = 0;
            Button btn = sender as Button;
            do
            {
                TextBlock text = new TextBlock
                {
                    Text = btn.Content.ToString().ToUpper(),
                    TextWrapping = TextWrapping.NoWrap,
                    FontSize = btn.FontSize
                };
                text.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
                text.Arrange(new Rect(text.DesiredSize));

                int num = (int)text.ActualWidth;
                textWidth = Convert.ToInt32(num);

                if (textWidth > 296 && btn.FontSize > 20)
                {
                    btn.FontSize -= 1;
                    // In a do-while, continue jumps to the condition, which is still true here, so
                    // the caption is measured again at the smaller size.
                    continue;
                }
                else
                {
                    break;
                }
            } while (textWidth > 296);
        }

        // 确认OOBE界面时，拉起AppGallery更新
        private bool StartAppGallery()
        {
            // Launches the update app only when every condition holds: not a detachable device,
            // supportAppUpdate set, a connection found by StartHMSCore, a horizontal screen, and
            // the APPGALLERY_INDEX entry installed with its target file present. It returns true
            // only if LaunchAppGallery reports success; any exception, such as a missing native
            // library, gives false.
            try
            {
                bool isTypeDetachablePC = IsTypeDetachablePC();
                Logger.Debug($"[win11OOBE] - DetachablePC:{isTypeDetachablePC}");
                if (isTypeDetachablePC || !supportAppUpdate || !isInternetConnect || !isHorizontalScreen || !isAppGalleryInstall || !File.Exists(appGalleryPath))
                {
                    return false;
                }
                if (!LaunchAppGallery())
                {
                    Logger.Error("[win11OOBE] - StartAppGallery failed");
                    return false;
                }

                Logger.Debug("[win11OOBE] - StartAppGallery success");
                return true;
            }
            catch(Exception e)
            {
                Logger.Error("[win11OOBE] - StartAppGallery Exception:" + e.Message);
                return false;
            }
        }

        [DllImport("user32.dll", EntryPoint = "SetWindowPos")]
        private static extern int SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, int uFlags);

        /// <summary>
        /// Affects how native libraries loaded later, and their dependencies, are found;
        /// StartHMSCore calls it before using the account library.
        /// </summary>
        [DllImport("Kernel32.dll")]
        public static extern bool SetDllDirectory([MarshalAs(UnmanagedType.LPStr)] string path);

        /// <summary>
        /// Loaded from an absolute path; StartHMSCore treats a return value of 0 as the login
        /// window having opened.
        /// </summary>
        [DllImport(@"C:\Program Files\Galvorio\PCManager\HWAccountSdk.dll")]
        public static extern int OpenOOBELogin();

        /// <summary>
        /// Returns true when the system reports a connection; dwFlag receives details that this
        /// code does not read.
        /// </summary>
        [DllImport("winInet.dll")]
        private static extern bool InternetGetConnectedState(ref int dwFlag, int dwReserved);

        /// <summary>
        /// A return value of 0 skips the login window in StartHMSCore; any other value opens it.
        /// </summary>
        [DllImport(@"C:\Program Files\Galvorio\PCManager\HWAccountSdk.dll")]
        public static extern int IsAccountLoggedIn();

        /// <summary>
        /// Called with a null class name, so only the window title is matched.
        /// </summary>
        [DllImport(@"user32.dll")]
        private static extern IntPtr FindWindow(string strClass, string strWindow);

        [DllImport(@"user32")]
        private static extern bool IsWindowVisible(IntPtr hWnd);

        /// <summary>
        /// Used by RefreshShortcutItem to offer PENAPPS_INDEX only on detachable devices, and by
        /// StartAppGallery to skip the launch on them.
        /// </summary>
        [DllImport(@"HardwareHal.dll")]
        private static extern bool IsTypeDetachablePC();

        [DllImport(@"AppGalleryBase.dll")]
        private static extern bool LaunchAppGallery();
    }
}
