/*
 * Runs the planets window. It builds the UI and sets up the window frame: a rounded acrylic frame
 * requested from DWM, or a shadow-image fallback when the machine reports low performance or the
 * DWM call fails. Planet commands arrive through an event-aggregator subscription that only
 * ReceiveEventDeclare registers. They are queued onto the UI thread and applied under a mutex, so
 * planets can be added, deleted or have their status, tip text, animation or track radius updated.
 * The water and light animations start and stop from the IsPlanetViewShowed setter, the
 * device-find ability event and the Loaded handler. The droplet timer only exists once Loaded has
 * run.
 */
using HwMdcClientW;
using EltaVel.Common;
using EltaVel.ViewModels;
using BelvaRel;
using BelvaRel.Util;
using VelveNia.Core;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using MediaColor = System.Windows.Media.Color;

namespace EltaVel.Views
{
    /// <summary>
    /// PlanetsView.xaml 的交互逻辑
    /// </summary>
    public partial class PlanetsView : Window
    {
        /// <summary>
        /// Portrait-screen threshold for the Loaded handler, which multiplies it by the primary
        /// screen's ScaleX and compares the result with the screen width.
        /// </summary>
        private const int PlanetsOriginWidth = 800;
        /// <summary>
        /// True only after InitWindows got a zero result from the DWM corner call on a machine not
        /// reported as low performance. The Loaded handler resizes to the viewbox only when this is
        /// true.
        /// </summary>
        private bool IsAcrylicEffective { get; set; }
        /// <summary>
        /// Starts at 1.0 and is replaced by the primary screen's ScaleX in the constructor.
        /// </summary>
        private float initDpi = 1.000f;
        private int waiteChangeAnimationCompletedTime = 100;
        private int maxWaiteTimes = 40;
        private int renderCount = 0;
        private Window mainWindow;
        private Mutex mutex = new System.Threading.Mutex();
        private BackgroundWorker backwork = new BackgroundWorker();
        private Point clickPos = new Point(0.0, 0.0);
        private const int trackTotalNum = 9;
        private ObservableCollection<BitmapImage> bmList;
        private int index;
        private bool isRendering;
        private Image baseImage;
        private Image baseBackImage;
        private double xPos;
        private double yPos;
        private double offexComputerPointX;
        private double offexComputerPointY;
        private bool isConnect;
        /// <summary>
        /// The field is stored first, so StartLightPointAnimation sees the new value. While device
        /// finding is closed, the water animation stops whatever the value. Otherwise true starts
        /// the water and light animations, and false stops the water only.
        /// </summary>
        public bool IsPlanetViewShowed
        {
            get
            {
                return this.isPlanetViewShowed;
            }
            set
            {
                this.isPlanetViewShowed = value;

                if (!EltaVel.ViewModels.DevFindManager.GetInstance().DevFindIsOpen)
                {
                    this.StopWaterAnimation();
                    return;
                }

                if (value)
                {
                    Logger.Debug("show window, need start water animation", nameof(IsPlanetViewShowed));
                    this.OpenWaterAnimation();
                    // Must come after the field is set, because StartLightPointAnimation returns
                    // early while IsPlanetViewShowed is false.
                    this.StartLightPointAnimation();
                    return;
                }
                Logger.Debug("close window, need stop water animation", nameof(IsPlanetViewShowed));
                this.StopWaterAnimation();
            }
        }

        /// <summary>
        /// Positions the light point and begins the LoadedLightStory storyboard. It does nothing
        /// while the view is hidden, and only positions the point when that resource is missing or
        /// is not a Storyboard.
        /// </summary>
        public void StartLightPointAnimation()
        {
            if (!this.IsPlanetViewShowed)
            {
                Logger.Debug("planets view is not showed, do not neet open point light", nameof(StartLightPointAnimation));
                return;
            }

            /* 初始定位在右上角 */
            int ComputerHalfWidth = 37;
            int lightAnimationBorderWidth = 45;
            // X and Y get the same magnitude with opposite signs. WPF's Y axis grows downward, so
            // the point sits on the diagonal up and to the right of the centre, at len times the
            // square root of two from it.
            double len = ComputerHalfWidth * Math.Cos(GetArcAngle(lightAnimationBorderWidth));
            this.LightTransLate.X = len;
            this.LightTransLate.Y = -len;

            var storyboard = this.Resources["LoadedLightStory"] as Storyboard;
            if (storyboard == null)
            {
                return;
            }
            storyboard.Begin();

        }

        public System.Windows.Threading.DispatcherTimer rightTextTipTimer;

        private Point finallyPoint = new Point(0.0, 0.0);

        private Point startPoint = new Point(0.0, 0.0);

        private System.Windows.Threading.DispatcherTimer connectWaitFeatureTimer;

        private CenterPlanetsDev currentDevStatus = new CenterPlanetsDev();

        private Button connectBtn = new Button();

        private readonly Point Center = new Point(240.0, 208.0);

        public int controlTipChangeTime = 0;

        private double initialDistance;

        /// <summary>
        /// Starts at -1.0, a value no real distance can equal.
        /// </summary>
        private double twoPlantLastDis = -1.0; // 缓存上次两个行星的距离
        private readonly Point MAX_POINT = new Point(500.0, 448.0);

        private DragSynergyStatus planetsDragCollaboration = DragSynergyStatus.NONE;

        private bool noFoundPhoneEnter;

        private bool popupEnter;

        /// <summary>
        /// Created signalled, so the first wait on it passes at once. Being auto-reset, it closes
        /// again after that wait until it is set.
        /// </summary>
        private AutoResetEvent revDataEvent = new System.Threading.AutoResetEvent(true);

        // 点击行星后的圆周大小
        private const double PLANTS_CONTROL_RADIUS = 37.0;

        /// <summary>
        /// A missing ClientMgr counts the same as a low-performance report. Callers then use the
        /// shadow frame and skip the droplet timer.
        /// </summary>
        public bool IsLowPerformance()
        {
            if (Singleton<ClientMgr>.GetInstance == null)
            {
                Logger.Error("ClientMgr is null", nameof(IsLowPerformance));
                return true;
            }

            if (Singleton<ClientMgr>.GetInstance.IsLowPerformance())
            {
                Logger.Warn("current dev is LowPerformance", nameof(IsLowPerformance));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Keys 1 to 3 equal DUAL_DEVICE_FEATURE_NUM, TRI_FEATURE_DEVICE_NUM and
        /// FOUR_FEATURE_DEVICE_NUM. The values are resource ids, not display text.
        /// </summary>
        private Dictionary<int, string> enabledRightTextDictionary = new Dictionary<int, string> {
          {
            1,
            "IDS_MCU_MDC_HYPER_TERMINAL_STATE_ENABLE"
          },
          {
            2,
            "IDS_MCU_MDC_HYPER_TERMINAL_TRI_STATE_ENABLE"
          },
          {
            3,
            "IDS_MCU_MDC_HYPER_TERMINAL_FOUR_STATE_ENABLE"
          }
        };

        /// <summary>
        /// Keys run from 0 to 2; no other key is present in this table.
        /// </summary>
        private Dictionary<int, string> enablingRighTexttDictionary = new Dictionary<int, string> {
          {
            0,
            "IDS_MCU_MDC_HYPER_TERMINAL_STATE_ENABLEING"
          },
          {
            1,
            "IDS_MCU_MDC_HYPER_TERMINAL_TRI_STATE_ENABLEING"
          },
          {
            2,
            "IDS_MCU_MDC_HYPER_TERMINAL_FOUR_STATE_ENABLEING"
          }
        };

        /// <summary>
        /// Keys 0 and 1 map to the same resource id, so both give the same text. Keys 2 and 3 give
        /// the tri-state and four-state texts.
        /// </summary>
        private Dictionary<int, string> disablingRightTextDictionary = new Dictionary<int, string> {
          {
            0,
            "IDS_MCU_FEATURE_STATE_DISABLEING"
          },
          {
            1,
            "IDS_MCU_FEATURE_STATE_DISABLEING"
          },
          {
            2,
            "IDS_MCU_FEATURE_TRI_STATE_DISABLEING"
          },
          {
            3,
            "IDS_MCU_FEATURE_FOUR_STATE_DISABLEING"
          }
        };

        // 中间圆的半径
        private const double CENTER_RADIUS = 37.0;

        // 吸附阈值
        private const double INSTANCE = 104.0;

        // 限制区范围
        private const double INNER_LINE = 82.0;

        public const int CIRCLE_TIME = 180;

        public const int PursueTime = 1;

        public const int CIRCLE_ANGLE = 360;

        public const int HALF_CIRCLE_ANGLE = 180;

        public const int QUARTER_CIRCLE_ANGLE = 90;

        private const int THREE_FOURES_CIRCLE_ANGLE = 270;

        // 最大底部按钮高度
        private const int MAX_BOTTOM_BUTTON_HEIGHT = 36;

        /** 非常小的数，用来防止位置计算时的浮点误差。 */
        private const double disError = 0.5;
        private bool isDragging;

        private bool isPursue = false;
        private Point startPosition;

        private Point plantCenterStartPosition;

        private Point plantObjStartPosition;

        // 外设外框比外设图标大额度
        private const int EQUIPMENT_PLANET_EDGE_TO_SHELL_DIS = 13;

        // 外设外框边长
        private const int EQUIPMENT_SHELL_SIDE_LENGHT = 74;

        // 外设半径
        private const int EQUIPMENT_RADIUS = 24;

        // 回弹时间
        private const double RETURN_TIME = 0.5;
        private bool isPhaseSuction;
        private bool isFeatureEnable;

        // 识别准确度，弹开时减速度仅判断大于该数的数值，防止低速度的时候反复回弹
        private const double RENDER_ACCURACY = 0.1;

        private const double RERUTN_TIME = 0.5;

        // 回弹速度变化量 3x2 + 3x1 +3x3 + 3x3
        // 初始设置阻尼为 3
        private const int POWER = 3;

        private const double DAMP_FIRST = 0.2;

        private const double DAMP_SECOND = 0.0;

        private const double DAMP_THIRD = 0.2;

        private const double DAMP_FOUTH = 1.0;

        // 任务创建后界面生成时间 单位s
        private const double LOAD_TIME = 0.5;

        private const double SCALE_BEGIN = 0.8;

        private const double SCALE_MID = 1.05;

        private const double SCALE_END = 1.0;

        // 界面删除的时间
        private const double REMOVE_TIME = 1.0;

        // 最多只能显示8个行星
        private const int MAX_PLANT_NUMS = 8;

        // 延时按钮点击判断的时间
        private const int THREED_SLEEP_TIMES = 500;

        private const double FEATURE_SCALE = 0.75;

        private const double FEATURED_SCALE = 1.0;

        private const double FEATURE_TIME = 1.0;

        /// <summary>
        /// Null until the Loaded handler creates it. OpenWaterAnimation and StopWaterAnimation
        /// check for null before touching it.
        /// </summary>
        public DispatcherTimer waterDropletsTimer;

        private double waterAnimaTimeLine;

        private bool controlFinishWaterDropFirst;

        private bool controlFinishWaterDropSecond;

        private bool controlFinishWaterDropThird;

        private bool controlFinishWaterDropFour;

        private bool planetsDragPreemption;

        public bool checkPlanetsActived;

        private bool playCollideAudio;

        public const double DEFAULT_OPACITY = 1.0;

        public const double COORDINATION_RADIUS = 61.0;

        public RightTextType viewRightTextType;

        private const int RESET_WAIT_TIME = 1000;

        private const int DUAL_DEVICE_FEATURE_NUM = 1;

        private const int TRI_FEATURE_DEVICE_NUM = 2;

        private const int FOUR_FEATURE_DEVICE_NUM = 3;

        /// <summary>
        /// Static, so every PlanetsView instance shares it. Each constructor call replaces it with
        /// an empty queue, and anything still queued in the old one is no longer reachable through
        /// this field.
        /// </summary>
        private static Queue<Action> planetsUpdateList;

        // 出现手机无法找到后，行星弹回中心位置的时间
        private const double CENTER_PLANET_BACK_TIME = 1.5;

        /// <summary>
        /// The constructor does not subscribe, so no planet command reaches this view until this
        /// method has run.
        /// </summary>
        public void ReceiveEventDeclare()
        {
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<PlanetsVMEvent>().Subscribe(new Action<ControlPlanetsView>(this.ReceivePlanetsVM));
        }

        private void ReceivePlanetsVM(ControlPlanetsView controlPlanetsView)
        {
            // All work is queued to the window's dispatcher, so handlers that touch WPF elements
            // run on the UI thread whichever thread published the event. ReceivePlanetsVM itself
            // returns before the command is applied.
            this.Dispatcher.InvokeAsync(() =>
            {
                // A null message, or one without a planetVM, is logged and dropped before the
                // mutex is taken. The DevId log below relies on planetVM being non-null.
                if(controlPlanetsView == null || controlPlanetsView.planetVM == null)
                {
                    Logger.Error("PlanetsView ReceivePlanetsVM is null", nameof(ReceivePlanetsVM));
                    return;
                }

                Logger.Warn("PlanetsView ReceivePlanetsVM Start Command:" + controlPlanetsView.controlViewCommand, nameof(ReceivePlanetsVM));
                Logger.Debug("PlanetsView ReceivePlanetsVM DevId:" + controlPlanetsView.planetVM.superDevInfo.DevId, nameof(ReceivePlanetsVM));

                // A Mutex belongs to the thread that holds it and can be re-entered by that
                // thread. Every command runs on the dispatcher thread, so a nested dispatch on
                // that thread is not blocked; each WaitOne here pairs with the ReleaseMutex after
                // the switch.
                this.mutex.WaitOne();
                switch (controlPlanetsView.controlViewCommand)
                {
                    // The two add commands differ only in the boolean passed to AddPlanetToViews:
                    // false for ADD_NEW_PLANET and true for ADD_OLD_PLANET.
                    case ControlViewCommand.ADD_NEW_PLANET:
                        Logger.Debug("PlanetsView ReceivePlanetsVM command is add new planet", nameof(ReceivePlanetsVM));
                        this.AddPlanetToViews(controlPlanetsView.planetVM, false, "ReceivePlanetsVM");
                        break;
                    case ControlViewCommand.ADD_OLD_PLANET:
                        Logger.Debug("PlanetsView ReceivePlanetsVM command is add old planet", nameof(ReceivePlanetsVM));
                        this.AddPlanetToViews(controlPlanetsView.planetVM, true, "ReceivePlanetsVM");
                        break;
                    case ControlViewCommand.DELETE_PLANET:
                        Logger.Debug("PlanetsView ReceivePlanetsVM command is delete planet", nameof(ReceivePlanetsVM));
                        this.DeletePlanetsFromView(controlPlanetsView.planetVM);
                        break;
                    case ControlViewCommand.DELETE_DEV:
                        Logger.Debug("PlanetsView ReceivePlanetsVM command is delete dev", nameof(ReceivePlanetsVM));
                        this.DeleteDev(controlPlanetsView.planetVM, "ReceivePlanetsVM");
                        break;
                    case ControlViewCommand.STATUE_CHANGE:
                        Logger.Debug("PlanetsView ReceivePlanetsVM command is status change", nameof(ReceivePlanetsVM));
                        this.UpdateDevStatusToView(controlPlanetsView.planetVM, controlPlanetsView.trend);
                        break;
                    case ControlViewCommand.UPDATE_RIGHT_TEXT:
                        Logger.Debug("PlanetsView ReceivePlanetsVM command is update rightText", nameof(ReceivePlanetsVM));
                        this.UpdateRightTextDevName(controlPlanetsView.tipText);
                        break;
                    case ControlViewCommand.UPDATE_ANIMATION:
                        Logger.Debug("PlanetsView ReceivePlanetsVM command is update animation", nameof(ReceivePlanetsVM));
                        this.UpdateAnimationToView(controlPlanetsView.planetVM, controlPlanetsView.animationType);
                        break;
                    case ControlViewCommand.ERROR_CHANGE_RADIUS:
                        Logger.Debug("PlanetsView ReceivePlanetsVM command is error change radius", nameof(ReceivePlanetsVM));
                        this.ErrorUpdatePlanetTrackRadius(controlPlanetsView.planetVM, controlPlanetsView.failType, controlPlanetsView.tipText);
                        break;
                    // An unknown command is only logged, and the mutex is still released after the
                    // switch.
                    default:
                        Logger.Error("PlanetsView ControlViewCommand is none", nameof(ReceivePlanetsVM));
                        break;
                }

                this.mutex.ReleaseMutex();
                Logger.Warn("PlanetsView ReceivePlanetsVM End Command:" + controlPlanetsView.controlViewCommand, nameof(ReceivePlanetsVM));
            });
        }

        /// <summary>
        /// Connect-fail, feature-fail and other-error tips are left as they are, so a device rename
        /// cannot replace them. For any other type, the current tip type is shown again with the
        /// new name and an empty third argument.
        /// </summary>
        private void UpdateRightTextDevName(string devNewName)
        {
            if (this.viewRightTextType == RightTextType.CONNECT_FAIL_TEXT || this.viewRightTextType == RightTextType.FEATURE_FAIL_TEXT || this.viewRightTextType == RightTextType.OHTER_ERROR_TEXT)
            {
                Logger.Debug("current Right Text do not need update", nameof(UpdateRightTextDevName));
                return;
            }
            this.UpdatetRightText(this.viewRightTextType, devNewName, "");

        }

        /// <summary>
        /// InitializeComponent must run first, because the steps after it read or set named XAML
        /// elements such as closeTip, tbConnectNowClick and shadowImage.
        /// </summary>
        public PlanetsView()
        {
            Logger.Warn("[PlanetsView] ctor start", nameof(PlanetsView));
            this.InitializeComponent();

            this.RefreshUiDirection();

            // From construction onward, before the window is loaded, device-find ability changes
            // drive the water animation through OnDevControlAnimation.
            EltaVel.ViewModels.DevFindManager.GetInstance().DevFindAbilityChanged += OnDevControlAnimation;

            planetsUpdateList = new Queue<Action>();
            // 窗口
            this.Loaded += this.PlanetsWindwosStart;
            Closing += ClosingPlanetsEvent;
            // 亮灭屏监听类
            SystemEvents.SessionSwitch += new SessionSwitchEventHandler(this.SystemEvents_SessionSwitch);
            // 分辨率改变事件监听
            SystemEvents.DisplaySettingsChanged += new EventHandler(this.SystemEvents_DisplaySettingsChanged);

            closeTip.Content = LanguageHelper.GetNodeName(dllName, "IDS_MCU_MDC_TIPS_CLOSE");

            this.Title = LanguageHelper.GetNodeName(dllName, "IDS_MCU_MDC_HYPER_TERMINAL");

            // Created with a one-second interval but not started here; each tick calls
            // StartRightTextStatus.
            this.rightTextTipTimer = new DispatcherTimer();

            this.rightTextTipTimer.Interval = new TimeSpan(0, 0, 0, 1);
            this.rightTextTipTimer.Tick += this.StartRightTextStatus;

            // Upper-cases whatever text the XAML gave these two buttons.
            tbConnectNowClick.Text = tbConnectNowClick.Text.ToUpper();
            resetDevFindButton.Text = resetDevFindButton.Text.ToUpper();

            this.initDpi = BelvaRel.PrimaryScreen.ScaleX;

            // Runs before the window is shown. InitWindows forces a native handle itself, so the
            // DWM call does not wait for Loaded.
            this.InitWindows();
            this.InitGuideControl();
            // Returns early unless IsPlanetViewShowed is already true. The property setter starts
            // the light animation when the view is shown.
            this.StartLightPointAnimation();

            Logger.Warn("[PlanetsView] ctor end", nameof(PlanetsView));
        }

        private void InitGuideControl()
        {
            // Off China PCs the guide button gets the plain arrow cursor; otherwise it keeps the
            // cursor set in XAML.
            if (!MDCUtilsW.IsChinaPC())
            {
                Logger.Warn("[PlanetsView] Not China PC", "InitGuideControl");
                this.guideButton.Cursor = Cursors.Arrow;
            }
        }

        private void InitWindows()
        {
            Logger.Warn("[PlanetsView] InitWindows", "InitWindows");
            // Low-performance machines skip DWM and acrylic entirely and use the shadow image as
            // the frame.
            if (this.IsLowPerformance())
            {
                Logger.Warn("PlanetsView is not support acrylic", nameof(InitWindows));
                this.IsAcrylicEffective = false;
                this.shadowImage.Visibility = Visibility.Visible;
                return;
            }
            else
            {
                // EnsureHandle creates the Win32 window if none exists yet, so this works during
                // construction.
                IntPtr hWnd = new WindowInteropHelper(Window.GetWindow(this)).EnsureHandle();

                var preference = DWMWINDOWATTRIBUTE.DWMWA_WINDOW_CORNER_PREFERENCE;
                var attribute = DWM_WINDOW_CORNER_PREFERENCE.DWMWCP_ROUND;
                // Asks DWM for rounded corners, passing four bytes, the size of a uint.
                // DwmSetWindowAttribute returns an HRESULT, so 0 (S_OK) means the preference was
                // accepted.
                long ret = WindowAccentCompositor.DwmSetWindowAttribute(hWnd, preference, ref attribute, sizeof(uint));

                Logger.Debug(string.Format("InitWindows ret:[{0}];Environment.OSVersion.Version=[{1}]",
                    ret,
                    System.Environment.OSVersion.Version), nameof(InitWindows));

                Logger.Warn("IsSupportAcrylic :" + (!Singleton<ClientMgr>.GetInstance.IsLowPerformance()).ToString() +
                    " ret:" + ret, nameof(InitWindows));
                // Only a zero result switches the window to the acrylic look. Any other result
                // falls back to the shadow image, as on a low-performance machine.
                if (ret == 0)
                {
                    Logger.Debug("PlanetsView Windows ret:" + ret, nameof(InitWindows));
                    this.shadowImage.Visibility = Visibility.Collapsed;
                    // DWM now rounds the corners, so the border's own margin and corner radius are
                    // cleared. Its background becomes white at alpha 1 of 255, nearly see-through,
                    // so the backdrop shows.
                    Thickness unCornerPadding = new Thickness(0, 0, 0, 00);
                    borderRadius.Margin = unCornerPadding;
                    borderRadius.CornerRadius = new CornerRadius(0);
                    borderRadius.Background = new SolidColorBrush(MediaColor.FromArgb(0x1, 0xFA, 0xFA, 0xFA));

                    var compositor = new WindowAccentCompositor(this) { IsEnabled = true };
                    // Droplets are painted pure white on the acrylic backdrop.
                    this.waterDropletsFill.Color = MediaColor.FromRgb(0xFF, 0xFF, 0xFF);
                    this.waterDroplets1Fill.Color = MediaColor.FromRgb(0xFF, 0xFF, 0xFF);
                    this.waterDroplets2Fill.Color = MediaColor.FromRgb(0xFF, 0xFF, 0xFF);
                    this.waterDroplets3Fill.Color = MediaColor.FromRgb(0xFF, 0xFF, 0xFF);

                    // Each droplet storyboard must have at least three children, the third a
                    // DoubleAnimationUsingKeyFrames with at least two keyframes. Its second
                    // keyframe is set to 0.5; a missing resource or a different layout throws
                    // here.
                    var waterDropletsStoryboardOne = this.Resources["waterDropletsStoryboardOne"] as Storyboard;
                    var waterDropletsStoryboardTwo = this.Resources["waterDropletsStoryboardTwo"] as Storyboard;
                    var waterDropletsStoryboardThree = this.Resources["waterDropletsStoryboardThree"] as Storyboard;
                    var waterDropletsStoryboardFour = this.Resources["waterDropletsStoryboardFour"] as Storyboard;
                    (waterDropletsStoryboardOne.Children[2] as DoubleAnimationUsingKeyFrames).KeyFrames[1].Value = 0.5;
                    (waterDropletsStoryboardTwo.Children[2] as DoubleAnimationUsingKeyFrames).KeyFrames[1].Value = 0.5;
                    (waterDropletsStoryboardThree.Children[2] as DoubleAnimationUsingKeyFrames).KeyFrames[1].Value = 0.5;
                    (waterDropletsStoryboardFour.Children[2] as DoubleAnimationUsingKeyFrames).KeyFrames[1].Value = 0.5;

                    /* 关闭按钮，win 11禁用状态样式独立 */
                    Version osVersion = Environment.OSVersion.Version;
                    // Build 22000 is the first Windows 11 build, so the Win11 close-button style
                    // applies from that build on.
                    Version win11Version = new Version(10, 0, 22000);
                    if (osVersion >= win11Version)
                    {
                        /* win11系统打开透明模糊 通过累主题关闭按钮 */
                        Logger.Debug("PlanetsView closeBtnStatusStyle is Win11 style", nameof(InitWindows));
                        this.closeBtn.Style = (Style)this.FindResource("ForWin11_CloseBtnStatusStyle");
                    }
                    this.IsAcrylicEffective = true;
                    // The window takes the border's size because the margin around the border was
                    // cleared above.
                    this.Width = this.borderRadius.Width;
                    this.Height = this.borderRadius.Height;
                }
                else
                {
                    this.IsAcrylicEffective = false;
                    this.shadowImage.Visibility = Visibility.Visible;
                }

            }
        }

        /// <summary>
        /// Handles DevFindAbilityChanged. A hidden view always stops the water animation; a shown
        /// view starts or stops it to match findState. The light animation is left alone.
        /// </summary>
        private void OnDevControlAnimation(bool findState)
        {
            if (!this.IsPlanetViewShowed)
            {
                Logger.Debug("planets view is not show, do not need to open water animation.", nameof(OnDevControlAnimation));
                this.StopWaterAnimation();
                return;
            }

            if (findState)
            {
                this.OpenWaterAnimation();
            }
            else
            {
                this.StopWaterAnimation();
            }
        }

        /// <summary>
        /// Can run before Loaded, because the droplet timer is used only when non-null; the
        /// storyboard resource is expected to exist. The stop-find panel is made visible only when
        /// ControlPlanetsOpen is true and is left as it was otherwise.
        /// </summary>
        private void StopWaterAnimation()
        {
            var waterStoryboard = this.Resources["storyboard"] as Storyboard;
            waterStoryboard.Stop();
            if(this.waterDropletsTimer != null)
            {
                Logger.Debug("PlanetsView waterDropletsTimer Stop", nameof(StopWaterAnimation));
                this.waterDropletsTimer.Stop();
            }

            if(this.stopDevFindStackPanel != null && EltaVel.ViewModels.DevFindManager.GetInstance().ControlPlanetsOpen)
            {
                this.stopDevFindStackPanel.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// The droplet timer starts only once Loaded has created it and the machine is not low
        /// performance; before that, only the main storyboard runs. The stop-find panel is hidden
        /// while the water animates.
        /// </summary>
        private void OpenWaterAnimation()
        {
            Logger.Debug("Open Water Animation.", nameof(OpenWaterAnimation));
            var waterStoryboard = this.Resources["storyboard"] as Storyboard;
            waterStoryboard.Begin();
            if (!this.IsLowPerformance() && this.waterDropletsTimer != null)
            {
                Logger.Debug("PlanetsView waterDropletsTimer Start", nameof(OpenWaterAnimation));
                this.waterDropletsTimer.Start();
            }

            if (this.stopDevFindStackPanel != null)
            {
                this.stopDevFindStackPanel.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Hides the stop-find panel, then publishes FIND_REQING before asking the manager to
        /// reopen device finding and reset its timer.
        /// </summary>
        private void ResetDevFindClick(object sender, RoutedEventArgs e)
        {
            Logger.Debug("PlanetsView ResetDevFindClick Click Reset dev Find", nameof(ResetDevFindClick));
            if (this.stopDevFindStackPanel != null)
            {
                this.stopDevFindStackPanel.Visibility = Visibility.Hidden;
            }

            this.SetLocalStatus(BelvaRel.Util.LocalStatus.FIND_REQING);
            EltaVel.ViewModels.DevFindManager.GetInstance().OpenDevFind();
            EltaVel.ViewModels.DevFindManager.GetInstance().ClickResetTimer();
        }

        /// <summary>
        /// Broadcasts the status over the shared event aggregator; this window keeps no copy of it.
        /// </summary>
        public void SetLocalStatus(LocalStatus localStatus)
        {
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<VelveNia.Core.SuperDevSetLocalStatusEvent>().Publish(localStatus);
        }

        /// <summary>
        /// Runs on Loaded, when the native handle and laid-out sizes exist, so the viewbox size and
        /// the HideAltTab call are used here rather than in the constructor.
        /// </summary>
        private void PlanetsWindwosStart(object sender, RoutedEventArgs e)
        {
            Logger.Debug("PlanetsView PrimaryScreen.ScaleX" + BelvaRel.PrimaryScreen.ScaleX, nameof(PlanetsWindwosStart));

            /* ScaleX缩放小的时候，如果界面太小调整大控制中心 */
            if (SystemParameters.PrimaryScreenWidth < SystemParameters.PrimaryScreenHeight && SystemParameters.PrimaryScreenWidth <= PlanetsOriginWidth * BelvaRel.PrimaryScreen.ScaleX && this.IsAcrylicEffective)
            {
                // Reached only on a portrait screen no wider than 800 times ScaleX, with acrylic
                // on. For example, with ScaleX 1.5 the limit is 1200, so a 1080 by 1920 screen
                // qualifies and the window takes the viewbox's laid-out size.
                this.Width = this.viewbox.ActualWidth;
                this.Height = this.viewbox.ActualHeight;
            }

            this.PCTypeDiscriminate();
            /*
             * 兼容MDCUI原始项目，原ProjectView支持showInTaskbar和方式隐藏窗体
             * 目前ProjectView使用showInTaskbar和的，而SuperDevice使用FirstClassConfigWindowHelper.HideAltTab隐藏
             */
            BelvaRel.WindowHelper.HideAltTab(new WindowInteropHelper(this).Handle);

            // Reset before WaterState is attached to the main storyboard's time changes.
            this.waterAnimaTimeLine = 0.0;

            var waterStoryboard = this.Resources["storyboard"] as Storyboard;
            waterStoryboard.CurrentTimeInvalidated += this.WaterState;

            this.controlFinishWaterDropFirst = true;
            this.controlFinishWaterDropSecond = true;
            this.controlFinishWaterDropThird = true;
            this.controlFinishWaterDropFour = true;

            // The droplet timer exists only from here on, so earlier calls to OpenWaterAnimation
            // or StopWaterAnimation skipped it. It ticks every second into
            // StartWaterDropletsAnimation.
            this.waterDropletsTimer = new DispatcherTimer();
            this.waterDropletsTimer.Interval = new TimeSpan(0, 0, 0, 1);
            //事件委托
            this.waterDropletsTimer.Tick += this.StartWaterDropletsAnimation;

            var waterDropletsStoryboardOne = this.Resources["waterDropletsStoryboardOne"] as Storyboard;
            var waterDropletsStoryboardTwo = this.Resources["waterDropletsStoryboardTwo"] as Storyboard;
            var waterDropletsStoryboardThree = this.Resources["waterDropletsStoryboardThree"] as Storyboard;
            var waterDropletsStoryboardFour = this.Resources["waterDropletsStoryboardFour"] as Storyboard;
            // Each droplet storyboard has its own completion handler.
            waterDropletsStoryboardOne.Completed += this.WaterDropCompleted;
            waterDropletsStoryboardTwo.Completed += this.WaterDropTwoCompleted;
            waterDropletsStoryboardThree.Completed += this.WaterDropThreeCompleted;
            waterDropletsStoryboardFour.Completed += this.WaterDropFourCompleted;

            // Water started by the setter before Loaded ran without the droplet timer. It is
            // started again here now that the timer and completion handlers exist.
            if (this.IsPlanetViewShowed && EltaVel.ViewModels.DevFindManager.GetInstance().DevFindIsOpen)
            {
                this.OpenWaterAnimation();
            }
        }

        private void PCTypeDiscriminate()
        {
            // Codes 10 and 32, and any code not matched below, all get the same image; codes 3 and
            // 13 each get their own. The URIs are relative.
            byte deviceType = MDCUtilsW.GetDeviceType();
            Logger.Debug("PlanetsView detype:" + deviceType, nameof(PCTypeDiscriminate));

            // detype：10 是matebook X Pro 2018，32是matebook X pro 2019 都是13.9英寸的
            if (deviceType == 10 || deviceType == 32)
            {
                ComputerImage.Source = new BitmapImage(new Uri("../Resources/drawable/PlanetsView/ic_matebook_on@2x.png", UriKind.Relative));
            }
            else if (deviceType == 3)
            {
                ComputerImage.Source = new BitmapImage(new Uri("../Resources/drawable/PlanetsView/ic_monitor_on@2x.png", UriKind.Relative));
            }
            else if (deviceType == 13)
            {
                ComputerImage.Source = new BitmapImage(new Uri("../Resources/drawable/PlanetsView/ic_aio_pc_on@2x.png", UriKind.Relative));
            }
            else
            {
                // 默认Matebook 13.9
                ComputerImage.Source = new BitmapImage(new Uri("../Resources/drawable/PlanetsView/ic_matebook_on@2x.png", UriKind.Relative));
            }

        }

        /// <summary>
        /// Backing field of IsPlanetViewShowed. It stays false until the setter runs, and the light
        /// and water starts in this view check it first.
        /// </summary>
        private bool isPlanetViewShowed;

        /// <summary>
        /// Holds PLANETS_NUM_CHANGE_ANIMATION_RUNNING or PLANETS_NUM_CHANGE_ANIMATION_STOP,
        /// starting at the stop value 0.
        /// </summary>
        private long isPlanetsNumChangeAnimationRunning = 0;

        /* 行星数量变化动画运行状态 */
        private const long PLANETS_NUM_CHANGE_ANIMATION_RUNNING = 1;
        /* 行星数量变化动画暂停状态 */
        private const long PLANETS_NUM_CHANGE_ANIMATION_STOP = 0;

        private PlanetVM baseMouseBtnAnimation;
    }
}
