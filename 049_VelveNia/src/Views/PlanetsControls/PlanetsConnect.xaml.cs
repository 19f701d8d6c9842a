/*
 * Runs a borderless WPF window that shows this PC in the centre, the connectable phone devices as
 * orbiting "planets" in LeftPanel, and droplet ripple animations while device discovery is
 * running. The constructor hooks the discovery-ability event, session switching and the tip timer,
 * then tries to get DWM rounded corners with an acrylic backdrop, falling back to a drawn shadow
 * image. The Loaded handler wires this window into the SuperDevSetVM singleton, picks the PC
 * picture, starts a one-second droplet timer, loads the device list and starts a background
 * thread. Droplets only start while the main "storyboard" is between 10% and 30% progress, which
 * WaterState records. Closing is cancelled and becomes a delayed hide, and RevConnectData removes
 * planets whose devices have finished the connection interaction, then re-spaces and restarts the
 * orbits of the rest.
 */
using SolvaZaClientW;
using VelveNia.Common;
using VelveNia.Models;
using VelveNia.Utils;
using VelveNia.ViewModels;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Brushes = System.Drawing.Brushes;
using Image = System.Windows.Controls.Image;
using Point = System.Windows.Point;
using Thread = System.Threading.Thread;
using Window = System.Windows.Window;

/// <summary>
/// PlanetsConnect.xaml Interaction Logic
/// </summary>

namespace VelveNia.Views.PlanetsControls
{
    public partial class PlanetsConnect : Window
    {
        private BackgroundWorker backwork = new BackgroundWorker();

        /// <summary>
        /// Width threshold in device-independent units, scaled by the DPI factor when the window
        /// loads; with PrimaryScreen.ScaleX of 1.5 a portrait primary screen 1200 or less wide
        /// counts as narrow.
        /// </summary>
        private const int PlanetsOriginWidth = 800;

        private int renderCount;

        private Window mainWindow;

        public SolvaZaClientWraper solvaZaClientWraper;

        public SolvaZaDevMgrWraper solvaZaDevMgrWraper;

        private Point finallyPoint = new Point(0, 0);

        private Point startPoint = new Point(0, 0);

        private Point clickPos;

        /// <summary>
        /// Planets currently shown; RevConnectData finds entries here by PlantId and removes each
        /// from both this list and LeftPanel, so the two stay in step.
        /// </summary>
        List<PlantsInfo> devCurrentList = new List<PlantsInfo>();

        private const int trackTotalNum = 9;

        private ObservableCollection<BitmapImage> bmList;

        private int index;

        private bool isRendering;

        private Image baseImage;

        private Image baseBackImage;

        private CenterPlanetsDev currentDevStatus = new CenterPlanetsDev();

        private double xPos;

        private double yPos;

        private double offexComputerPointX;

        private double offexComputerPointY;

        private PlantsInfo baseMouseBtnAnimation;

        private bool isConnect;

        private Button connectBtn = new Button();

        public DispatcherTimer rightTextTipTimer;

        DispatcherTimer connectWaitFeatureTimer;

        public int controlTipChangeTime = 0;

        private double initialDistance;

        private bool noFoundPhoneEnter = false;

        private bool popupEnter = false;

        readonly Point Center = new Point(240, 208);

        private XmlDataProvider provider = System.Windows.Application.Current.TryFindResource("Lan") as XmlDataProvider;

        #region Double-finger coordination drag variable
        private double twoPlantLastDis = -1;

        private readonly Point MAX_POINT = new Point(500, 448);
        /// <summary>
        /// Planet coordination status
        /// </summary>
        private DragSynergyStatus planetsDragCollaboration = DragSynergyStatus.NONE;

        /// <summary>
        /// Constructed signalled, so the first WaitOne returns at once and resets the event for the
        /// next waiter.
        /// </summary>
        private AutoResetEvent revDataEvent = new AutoResetEvent(true);
        #endregion

        #region Plants 2.0 Define Variables

        /// <summary>
        /// Whether the acrylic window effect is active
        /// </summary>
        private bool IsAcrylicEffective { get; set; }

        private bool isDragging = false;

        private bool isPursue = false;

        /// <summary>
        ///  drag start point
        /// </summary>
        private Point startPosition = new Point(0, 0);

        /// <summary>
        /// Initial location of planetary objects
        /// </summary>
        private Point plantObjStartPosition = new Point(0, 0);

        /// <summary>
        ///  Planet drag start central coordinates
        /// </summary>
        private Point plantCenterStartPosition = new Point(0, 0);

        #endregion

        #region  Constant

        private const double PLANTS_CONTROL_RADIUS = 37;

        /// <summary>
        /// Duration passed to BeginRevolveAnimation when orbits restart after a planet is removed.
        /// </summary>
        public const int CIRCLE_TIME = 180;

        /// <summary>
        /// Duration passed to BeginPursueAnimation while the remaining planets move to their new
        /// angles.
        /// </summary>
        public const int PursueTime = 1;

        public const int CIRCLE_ANGLE = 360;

        public const int HALF_CIRCLE_ANGLE = 180;

        public const int QUARTER_CIRCLE_ANGLE = 90;

        private const int THREE_FOURES_CIRCLE_ANGLE = 270;

        private const int MAX_BOTTOM_BUTTON_HEIGHT = 36;

        private const double disError = 0.5;

        private const int EQUIPMENT_PLANET_EDGE_TO_SHELL_DIS = 13;

        private const int EQUIPMENT_SHELL_SIDE_LENGHT = 74;

        private const int EQUIPMENT_RADIUS = 24;

        private const double CENTER_RADIUS = 37.0;

        private const double INSTANCE = 104;

        private const double INNER_LINE = 82;

        private const double RETURN_TIME = 0.5;

        private Boolean isPhaseSuction = false;

        private Boolean isFeatureEnable = false;

        /// <summary>
        /// Lower bound of the main-storyboard progress window, 0.1 to 0.3, in which droplets may
        /// start.
        /// </summary>
        private const double TOTAL_ERROR = 0.1;

        private const double RERUTN_TIME = 0.5;

        private const int POWER = 3;

        private const double DAMP_FIRST = 0.2;

        private const double DAMP_SECOND = 0.0;

        private const double DAMP_THIRD = 0.2;

        private const double DAMP_FOUTH = 1.0;

        private const double LOAD_TIME = 0.5;

        private const double SCALE_BEGIN = 0.8;

        private const double SCALE_MID = 1.05;

        private const double SCALE_END = 1.00;

        private const double REMOVE_TIME = 1.0;

        /// <summary>
        /// Maximum number of connectable phone planets is 8
        /// </summary>
        private const int MAX_PLANT_NUMS = 8;

        private const int THREED_SLEEP_TIMES = 500;

        private const double FEATURE_SCALE = 0.75;

        private const double FEATURED_SCALE = 1.0;

        private const double FEATURE_TIME = 1.0;

        /// <summary>
        /// Created only in the Loaded handler, so it is null before load; OnDevControlAnimation and
        /// the closing handler check for that.
        /// </summary>
        public DispatcherTimer waterDropletsTimer;

        /// <summary>
        /// Progress of the main ripple storyboard from 0 to 1, written by WaterState and read by
        /// AnimationWaterDrop; 0 when that storyboard is not running.
        /// </summary>
        private double waterAnimaTimeLine = 0;

        /// <summary>
        /// The four flags mean "that droplet storyboard is idle": ChooseChangeReStartAnimation
        /// clears one before its storyboard begins, and the matching Completed handler sets it
        /// again.
        /// </summary>
        private bool controlFinishWaterDropFirst;

        private bool controlFinishWaterDropSecond;

        private bool controlFinishWaterDropThird;

        private bool controlFinishWaterDropFour;

        bool planetsDragPreemption = false;

        /// <summary>
        /// The closing cleanup runs only while this is true and clears it; when it is false the
        /// Closing event is not cancelled, so the window really closes.
        /// </summary>
        public bool checkPlanetsActived;

        #endregion

        /// <summary>
        /// Whether the PC click response sound initiates or not
        /// </summary>
        private bool playCollideAudio;

        /// <summary>
        /// Plant object color effect opacity ，0.0 most drak，1.0 Almost imperceptible
        /// </summary>
        public const Double DEFAULT_OPACITY = 1.0;

        private const int RESET_WAIT_TIME = 1000;

        public delegate void DelegateSetLocalStatus(LocalStatus localStatus);

        /// <summary>
        /// Callback for changing the local status; ResetDevFindClick does nothing while it is null.
        /// </summary>
        public DelegateSetLocalStatus delegateSetLocalStatus;

        /// <summary>
        /// Static, so each new PlanetsConnect replaces the queue seen by every instance.
        /// </summary>
        private static Queue<Action> planetsUpdateList;

        public PlanetsConnect()
        {
            InitializeComponent();

            RefreshUiDirection();

            // Discovery turning on or off starts or stops the ripple storyboard and droplet timer
            // through OnDevControlAnimation; this can fire before Loaded, when the timer is still
            // null.
            DevFindManager.GetInstance().DevFindAbilityChanged += OnDevControlAnimation;

            planetsUpdateList = new Queue<Action>();

            // Most wiring is deferred to Loaded, when the viewbox has a real size and the window
            // handle exists for HideAltTab.
            Loaded += PlanetsWindwosStart;
            Closing += ClosingPlanetsEvent;

            //Event Monitoring of PC Wrong Screen, Lock, Unlock
            SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;

            // Close-button tooltip text comes from the localised string table.
            closeTip.Content = this.provider.Document.SelectSingleNode("resources/string[@name='IDS_MCU_MDC_TIPS_CLOSE']").InnerText;

            rightTextTipTimer = new DispatcherTimer();
            // One-second tick for the right-hand tip text.
            rightTextTipTimer.Interval = new TimeSpan(0, 0, 0, 1);
            rightTextTipTimer.Tick += StartRightTextStatus;
            this.tbConnectNowClick.Text = this.tbConnectNowClick.Text.ToUpper();

            // Runs before the window is shown, so the corner style and backdrop are in place for
            // the first frame.
            InitWindows();
        }

        /// <summary>
        ///   Initialization window
        /// </summary>
        private void InitWindows()
        {
            // EnsureHandle creates the native window without showing it, which
            // DwmSetWindowAttribute needs.
            var hand = new WindowInteropHelper(Window.GetWindow(this)).EnsureHandle();
            var attribute = DWMWINDOWATTRIBUTE.DWMWA_WINDOW_CORNER_PREFERENCE;
            var preference = DWM_WINDOW_CORNER_PREFERENCE.DWMWCP_ROUND;
            // Asks DWM for rounded corners with a 4-byte value; the result is an HRESULT, where 0
            // means success, and a non-zero result selects the shadow-image fallback below.
            var ret = WindowAccentCompositor.DwmSetWindowAttribute(hand, attribute, ref preference, sizeof(uint));
            Logger.Debug($"InitWindows ret:[{ret}];Environment.OSVersion.Version=[{Environment.OSVersion.Version}]", "InitWindows");
            if (ret == 0)
            {
                Logger.Debug("Planets Windows ret:" + ret, "InitWindows");
                // With DWM drawing the rounded frame, the drawn shadow, the margin it needs and
                // the border's own rounding are removed.
                this.shadowImage.Visibility = Visibility.Collapsed;
                Thickness thickness = new Thickness(0.0, 0.0, 0.0, 0.0);
                borderRadius.Margin = thickness;
                borderRadius.CornerRadius = new CornerRadius(0.0);
                // Alpha 1 out of 255 makes the border almost fully transparent, so the acrylic
                // backdrop shows through.
                borderRadius.Background = new SolidColorBrush(Color.FromArgb(1, 250, 250, 250));
                WindowAccentCompositor windowAccentCompositor = new WindowAccentCompositor(this);
                windowAccentCompositor.IsEnabled = true;
                // Droplets are drawn white over the acrylic background.
                this.waterDropletsFill.Color = Color.FromRgb(255, 255, 255);
                this.waterDroplets1Fill.Color = Color.FromRgb(255, 255, 255);
                this.waterDroplets2Fill.Color = Color.FromRgb(255, 255, 255);
                this.waterDroplets3Fill.Color = Color.FromRgb(255, 255, 255);

                // The third child of each droplet storyboard must be a
                // DoubleAnimationUsingKeyFrames with at least two key frames; the second frame is
                // set to 0.5 in the acrylic case, and the cast fails with an exception if the XAML
                // order differs.
                var watetDropletsStoryboard = this.Resources["waterDropletsStoryboardOne"] as Storyboard;
                var watetDropletsStoryboardTwo = this.Resources["waterDropletsStoryboardTwo"] as Storyboard;
                var watetDropletsStoryboardThree = this.Resources["waterDropletsStoryboardThree"] as Storyboard;
                var watetDropletsStoryboardFour = this.Resources["waterDropletsStoryboardFour"] as Storyboard;
                (watetDropletsStoryboard.Children[2] as DoubleAnimationUsingKeyFrames).KeyFrames[1].Value = 0.5;
                (watetDropletsStoryboardTwo.Children[2] as DoubleAnimationUsingKeyFrames).KeyFrames[1].Value = 0.5;
                (watetDropletsStoryboardThree.Children[2] as DoubleAnimationUsingKeyFrames).KeyFrames[1].Value = 0.5;
                (watetDropletsStoryboardFour.Children[2] as DoubleAnimationUsingKeyFrames).KeyFrames[1].Value = 0.5;

                Version current = Environment.OSVersion.Version;
                // Build 22000 is the first Windows 11 build; for example 10.0.22621 compares
                // greater and gets the Windows 11 close-button style, while 10.0.19045 keeps the
                // default.
                Version win11 = new Version(10, 0, 22000);
                if (current >= win11)
                {
                    Logger.Debug("Planets closeBtnStatusStyle is Win11 style", "InitWindows");
                    closeBtn.Style = (Style)this.FindResource("ForWin11_CloseBtnStatusStyle");
                }
                IsAcrylicEffective = true;
                // The shadow margin is gone, so the window is shrunk to the border's size.
                this.Width = borderRadius.Width;
                this.Height = borderRadius.Height;
            }
            else
            {
                // Corner request failed: the drawn shadow image stands in for the DWM frame.
                IsAcrylicEffective = false;
                this.shadowImage.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        ///    Receive animation control for dev searching ability
        /// </summary>
        private void OnDevControlAnimation(Boolean findState)
        {
            // True means discovery is running: the ripple storyboard and droplet timer start and
            // the panel offering to restart discovery is hidden.
            if (findState)
            {
                Logger.Debug("Planets waterDropletsTimer Start", "OnDevControlAnimation");
                (this.Resources["storyboard"] as Storyboard).Begin();
                if (waterDropletsTimer != null)
                {
                    waterDropletsTimer.Start();
                }
                if (stopDevFindStackPanel != null)
                {
                    stopDevFindStackPanel.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                // When discovery stops, the restart panel is shown only while the planets view is
                // marked open in DevFindManager.
                Logger.Debug("Planets waterDropletsTimer Stop", "OnDevControlAnimation");
                (this.Resources["storyboard"] as Storyboard).Stop();
                if (waterDropletsTimer != null)
                {
                    waterDropletsTimer.Stop();
                }
                if (stopDevFindStackPanel != null && DevFindManager.GetInstance().ControlPlanetsOpen)
                {
                    stopDevFindStackPanel.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Click Restore Discover Device
        /// </summary>
        private void ResetDevFindClick(object sender, RoutedEventArgs e)
        {
            // Without the local-status callback the click is ignored and the panel stays visible.
            if (delegateSetLocalStatus == null)
            {
                Logger.Debug("Planets delegateSetLocalStatus is null", "ResetDevFindClick");
                return;
            }
            Logger.Debug("Planets ResetDevFindClick Click Reset dev Find", "ResetDevFindClick");
            if (stopDevFindStackPanel != null)
            {
                stopDevFindStackPanel.Visibility = Visibility.Hidden;
            }
            // The status is set to searching before discovery is reopened and its timer reset.
            delegateSetLocalStatus(LocalStatus.SEARCH_DEVICE);
            DevFindManager.GetInstance().OpenDevFind();
            DevFindManager.GetInstance().ClickResetTimer();
        }

        /// <summary>
        ///   Init UI
        /// </summary>
        private void PlanetsWindwosStart(object sender, RoutedEventArgs e)
        {
            Logger.Debug("Planets PrimaryScreen.ScaleX" + PrimaryScreen.ScaleX, "PlanetsWindwosStart");
            // The window is shrunk to the viewbox only for a portrait primary screen no wider than
            // the scaled threshold, and only in acrylic mode, where the window has no shadow
            // margin.
            if (SystemParameters.PrimaryScreenWidth < SystemParameters.PrimaryScreenHeight && SystemParameters.PrimaryScreenWidth <= PlanetsOriginWidth * PrimaryScreen.ScaleX && IsAcrylicEffective)
            {
                this.Width = viewbox.ActualWidth;
                this.Height = viewbox.ActualHeight;
            }
            // The handle exists by now, so the window can be kept out of Alt+Tab.
            WindowHelper.HideAltTab(new WindowInteropHelper(this).Handle);
            waterAnimaTimeLine = 0;

            (this.Resources["storyboard"] as Storyboard).CurrentTimeInvalidated += WaterState;
            // OnDevControlAnimation only reacts to later changes, so a discovery already running
            // when the window loads has to start the ripple here.
            if (DevFindManager.GetInstance().DevFindIsOpen)
            {
                (this.Resources["storyboard"] as Storyboard).Begin();
            }
            // These two are multicast events, but the callbacks below are plain assignments that
            // replace whatever handler the singleton held before.
            SuperDevSetVM.GetInstance().CurrentDevChanged += RevStatusData;
            SuperDevSetVM.GetInstance().CurrentDevPlanetsChanged += RevConnectData;

            SuperDevSetVM.GetInstance().updatePlanets = ReceiveUpdateDevList;

            SuperDevSetVM.GetInstance().updateDevName = UpdateCurrentDevName;

            SuperDevSetVM.GetInstance().syncCloseAnimation = SyncUpdateCloseAnimation;

            SuperDevSetVM.GetInstance().syncWaitFailMsgTime = SyncConnectFailMessage;

            SuperDevSetVM.GetInstance().syncFeatureWaitFailMsgTime = SyncFeatureFailMessage;

            SuperDevSetVM.GetInstance().syncStartAnimation = ClickSyncConnectAnimation;

            PCTypeDiscriminate();

            // All four droplet storyboards start as idle, so the first tick may begin any of them.
            controlFinishWaterDropFirst = true;
            controlFinishWaterDropSecond = true;
            controlFinishWaterDropThird = true;
            controlFinishWaterDropFour = true;
            waterDropletsTimer = new DispatcherTimer();
            // Each tick tries to start every droplet storyboard; see AnimationWaterDrop for when
            // one really begins.
            waterDropletsTimer.Interval = new TimeSpan(0, 0, 0, 1);
            waterDropletsTimer.Tick += StartWaterDropletsAnimation;
            waterDropletsTimer.Start();

            (this.Resources["waterDropletsStoryboardOne"] as Storyboard).Completed += WaterDropCompleted;
            (this.Resources["waterDropletsStoryboardTwo"] as Storyboard).Completed += WaterDropTwoCompleted;
            (this.Resources["waterDropletsStoryboardThree"] as Storyboard).Completed += WaterDropThreeCompleted;
            (this.Resources["waterDropletsStoryboardFour"] as Storyboard).Completed += WaterDropFourCompleted;

            // Fills the planets once on load; later updates arrive through the updatePlanets
            // callback.
            ReceiveUpdateDevList();

            Thread thread = new Thread(new ThreadStart(ThreadWork));
            // A background thread does not keep the process alive after the main thread exits.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        ///  PC model Resource Differentiation
        /// </summary>
        private void PCTypeDiscriminate()
        {
            #region dev type CENTER PLANETS computer

            // The device-type byte selects the centre image; types 10, 32 and any unlisted value
            // share one image, while 3 and 13 each have their own.
            byte devType = MDCUtilsW.GetDeviceType();

            Logger.Debug("Planets detype:" + devType, "PCTypeDiscriminate");
            if (devType == 10 || devType == 32)//MateBook
            {
                this.ComputerImage.Source = new BitmapImage(new Uri("/Resources/drawable/PlanetsConnect/ic_matebook_on@2x.png", UriKind.Relative));
            }
            else if (devType == 3)//Moniter
            {
                this.ComputerImage.Source = new BitmapImage(new Uri("/Resources/drawable/PlanetsConnect/ic_monitor_on@2x.png", UriKind.Relative));
            }
            else if (devType == 13)//aio
            {
                this.ComputerImage.Source = new BitmapImage(new Uri("/Resources/drawable/PlanetsConnect/ic_aio_pc_on@2x.png", UriKind.Relative));
            }
            else
            {
                this.ComputerImage.Source = new BitmapImage(new Uri("/Resources/drawable/PlanetsConnect/ic_matebook_on@2x.png", UriKind.Relative));
            }

            #endregion
        }

        /// <summary>
        ///   Reset Watter Ripple Animation Lap Control
        /// </summary>
        private void WaterDropCompleted(object sender, EventArgs e)
        {
            // Marks storyboard one idle again so a later timer tick can restart it; the three
            // handlers below do the same for storyboards two to four.
            controlFinishWaterDropFirst = true;
        }

        private void WaterDropTwoCompleted(object sender, EventArgs e)
        {
            controlFinishWaterDropSecond = true;
        }

        private void WaterDropThreeCompleted(object sender, EventArgs e)
        {
            controlFinishWaterDropThird = true;
        }

        private void WaterDropFourCompleted(object sender, EventArgs e)
        {
            controlFinishWaterDropFour = true;
        }

        /// <summary>
        ///   Ripple Animation Node Control
        /// </summary>
        private void WaterState(object sender, EventArgs e)
        {
            // CurrentProgress is null when the clock is not active, for example after Stop;
            // storing 0 then keeps AnimationWaterDrop from starting droplets.
            Clock clock = (Clock)sender;
            if (!clock.CurrentProgress.HasValue)
            {
                waterAnimaTimeLine = 0;
                return;
            }
            waterAnimaTimeLine = (double)clock.CurrentProgress;
        }

        /// <summary>
        ///   Control Waterdrop Animation Start
        /// </summary>
        private void StartWaterDropletsAnimation(object sender, EventArgs e)
        {
            // Called once a second by waterDropletsTimer; any, all or none of the four may begin
            // on a given tick.
            AnimationWaterDrop("waterDropletsStoryboardOne");
            AnimationWaterDrop("waterDropletsStoryboardTwo");
            AnimationWaterDrop("waterDropletsStoryboardThree");
            AnimationWaterDrop("waterDropletsStoryboardFour");
        }

        /// <summary>
        ///   Ripple animation
        /// </summary>
        private void AnimationWaterDrop(String name)
        {
            // Null or empty names are ignored.
            if (name == null || name == string.Empty)
            {
                return;
            }
            double time = waterAnimaTimeLine;
            // Droplets start only between 10% and 30% of the main ripple storyboard; progress 0.2
            // continues, while 0.05 or 0.5 return at once.
            if (time < TOTAL_ERROR || time > 0.3)
            {
                return;
            }
            else
            {
                // Seeding from a new Guid hash gives each Random a different seed even when
                // several are created within the same clock tick.
                var randomGuid = Guid.NewGuid().GetHashCode();
                var random = new Random(randomGuid);
                int randomOne = 0;
                int randomTwo = 0;

                var yGuid = Guid.NewGuid().GetHashCode();
                var yRandom = new Random(yGuid);
                // 0 or 1 picks whether the droplet is placed above or below its reference
                // position.
                int odd = yRandom.Next(0, 2);

                if (odd == 0)
                {
                    // Next excludes the upper bound, so the horizontal offset is 390 to 729 and
                    // the vertical one 70 to 399.
                    randomOne = random.Next(390, 730);
                    randomTwo = random.Next(70, 400);

                    // A second 0-or-1 draw makes each eligible attempt start only about half the
                    // time.
                    int yRandomNum = yRandom.Next(0, 2);
                    if (controlFinishWaterDropFirst && yRandomNum > 0)
                    {
                        // Negative left and top margins shift the droplet left and up; offsets 500
                        // and 200 give Thickness(-500, -200, 0, 0).
                        waterDroplets.Margin = new Thickness(0 - randomOne, 0 - randomTwo, 0, 0);
                        // The idle flag is cleared before Begin, so later ticks skip this
                        // storyboard until its Completed handler runs.
                        ChooseChangeReStartAnimation(name);
                        (this.Resources[name] as Storyboard).Begin();
                    }
                }
                else
                {
                    randomOne = random.Next(390, 730);
                    randomTwo = random.Next(70, 400);
                    int yRandomNum = yRandom.Next(0, 2);
                    if (controlFinishWaterDropFirst && yRandomNum > 0)
                    {
                        // The same placement, except that a positive top margin moves the droplet
                        // down by randomTwo.
                        waterDroplets.Margin = new Thickness(0 - randomOne, randomTwo, 0, 0);
                        ChooseChangeReStartAnimation(name);
                        (this.Resources[name] as Storyboard).Begin();
                    }
                }
            }
        }

        /// <summary>
        ///  Ripple animation starts or ends to set the start time
        /// </summary>
        private void ChooseChangeReStartAnimation(String name)
        {
            // Names that match none of the four storyboards change no flag.
            switch (name)
            {
                case "waterDropletsStoryboardOne":
                    controlFinishWaterDropFirst = false;
                    break;
                case "waterDropletsStoryboardTwo":
                    controlFinishWaterDropSecond = false;
                    break;
                case "waterDropletsStoryboardThree":
                    controlFinishWaterDropThird = false;
                    break;
                case "waterDropletsStoryboardFour":
                    controlFinishWaterDropFour = false;
                    break;
                default:
                    break;
            }
        }

        #region Pipe

        /// <summary>
        ///   Monitor PC system environment changes
        /// </summary>
        private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            // Locking is only logged; any other reason is ignored.
            switch (e.Reason)
            {
                case SessionSwitchReason.SessionLock:
                    Logger.Debug("Planets windows locked", "SystemEvents_SessionSwitch");
                    break;
                case SessionSwitchReason.SessionUnlock:
                    // Save debugging points
                    Logger.Debug("Planets windows unlocked", "SystemEvents_SessionSwitch");

                    // Solving the bug of glitched heads on planets windows failure after windows are locked and unlocked once
                    // Bug located in wpf's PresentationCore.dll's MS.Win32.Win32NativeMethods.SetTopLevelRootVisibility func
                    // An WS_EX_TOOLWINDOW windows  will dismiss after windows unlocks
                    // Solution: avoid Native.SW_RESTORE param in wpf's MS.Win32.HwndWrapper.ctor calling MS.Win32.Win32NativeMethods.ShowWindowAsync
                    ShowInTaskbar = true;
                    // The pair must end on false so that the window stays out of the taskbar
                    // afterwards.
                    ShowInTaskbar = false;
                    break;
            }
        }

        /// <summary>
        ///   Close button to close the window operation
        /// </summary>
        private void CloseBtnClick(object sender, RoutedEventArgs e)
        {
            Logger.Debug("Planets CloseBtnClick close", "CloseBtnClick");
            // Close raises Closing, which ClosingPlanetsEvent normally cancels and turns into a
            // hide.
            Close();
        }
        #endregion

        /// <summary>
        ///   Close the control window event
        /// </summary>
        private void ClosingPlanetsEvent(object sender, CancelEventArgs e)
        {
            // Without an active planets view there is nothing to clean up, and the close goes
            // ahead.
            if (!checkPlanetsActived)
            {
                return;
            }

            checkPlanetsActived = false;

            Logger.Debug("Planets close planets delete dev find ref", "ClosingPlanetsEvent");
            // Tells DevFindManager that the planets view is no longer open, which
            // OnDevControlAnimation checks before showing the restart panel.
            DevFindManager.GetInstance().ResetDeputyTimer();
            DevFindManager.GetInstance().ControlPlanetsOpen = false;
            // The global trigger is started only when the main window is set and not visible.
            if (mainWindow != null && mainWindow.Visibility != Visibility.Visible)
            {
                GlobalTimeTrigger.GetInstance().StartTrigger();
            }
            if (waterDropletsTimer != null)
            {
                waterDropletsTimer.Stop();
            }
            // A non-zero value means the right-hand tip text has been changed, so its timer is
            // stopped and the default description restored.
            if (controlTipChangeTime != 0)
            {
                this.rightTextTipTimer.Stop();
                this.rightTextTipTimer.IsEnabled = false;
                string Context = this.provider.Document.SelectSingleNode("resources/string[@name='IDS_MCU_MDC_HYPER_TERMINAL_DESCRIPTION']").InnerText;
                UpdateStatusRightText(Context, "");
            }
            if (stopDevFindStackPanel != null)
            {
                stopDevFindStackPanel.Visibility = Visibility.Hidden;
            }
            // The hide happens about 100 ms later on the UI thread through the dispatcher, while
            // e.Cancel keeps this window object alive so it can be shown again.
            Task.Run(() =>
            {
                Thread.Sleep(100);
                Application.Current.Dispatcher.Invoke(() => { this.Visibility = Visibility.Hidden; Hide(); });
            });
            e.Cancel = true;
        }

        /// <summary>
        ///   Specifies the parent window
        /// </summary>
        public void SetParentWindow(Window window)
        {
            // Used only by the closing handler to decide whether to start the global trigger.
            mainWindow = window;
        }

        #region Upper Layer Event Response

        /// <summary>
        ///   Receiving connection events and updating page reactors
        /// </summary>
        private void RevConnectData(string devId)
        {
            // The log shows DevList.Count, while the checks and the loop below use SuperDevList.
            Logger.Debug($"Planets RevConnectData Start,devId=[{devId}];Count=[{SuperDevSetVM.GetInstance().DevList.Count}]", "RevConnectData");

            // A null id or an empty SuperDevList leaves the planets unchanged.
            if (devId == null || SuperDevSetVM.GetInstance().SuperDevList.Count <= 0)
            {
                return;
            }
            for (int i = 0; i < SuperDevSetVM.GetInstance().SuperDevList.Count; i++)
            {
                var curDev = SuperDevSetVM.GetInstance().SuperDevList[i];
                // Null entries are logged and skipped, so one bad entry does not stop the scan.
                if (curDev == null)
                {
                    Logger.Error($"dev is null, index:{i}", "RevConnectData");
                    continue;
                }
                if (curDev.DevId == devId)
                {
                    #region connectd = -1,Completion of connection interaction page
                    // A trusted or not-trusted state, or the unsupported-capability value, ends
                    // the connection interaction, so that device's planet is removed.
                    if (curDev.DevTrustState == DevTrustStateW.TRUST_STATE_TRUSTED || curDev.DevTrustState == DevTrustStateW.TRUST_STATE_NOT_TRUSTED || (curDev.VersionCapability == VersionCapabilityInfoW.CAPABILITY_PCTIPS_NOT_SUPPORT_AND_PC_MDC_VERSION_NOT_SUPPORT))
                    {
                        // Null when that device has no planet shown; the loop then just breaks.
                        var UnAbledev = devCurrentList.FirstOrDefault(p => p.PlantId == curDev.DevId);
                        if (UnAbledev != null)
                        {
                            Logger.Error("Planets RevConnectData Unable dev name:" + UnAbledev.DeviceName + " devId:" + UnAbledev.PlantId, "RevConnectData");
                            // During drag preemption the right-hand text is left as the drag set
                            // it.
                            if (planetsDragCollaboration != DragSynergyStatus.DRAG_PREEMPTION)
                            {
                                string Context = this.provider.Document.SelectSingleNode("resources/string[@name='IDS_MCU_MDC_HYPER_TERMINAL_DESCRIPTION']").InnerText;
                                UpdateStatusRightText(Context, "");
                            }

                            // Invoke runs synchronously on the UI thread; orbits stop before the
                            // planet leaves LeftPanel and the list, then angles are recomputed,
                            // the rest pursue their new positions, and only after that do the
                            // orbits restart.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                StopAllRevolveAnimation(devCurrentList);
                                LeftPanel.Children.Remove(UnAbledev.PlantObject);
                                UpdateDeletePlanetsRightText(UnAbledev);
                                devCurrentList.Remove(UnAbledev);
                                GetPlanetAngle(false);
                                BeginPursueAnimation(devCurrentList, PursueTime, () =>
                                {
                                    Logger.Debug("Planets Begin to pursue animation", "RevConnectData");
                                    BeginRevolveAnimation(devCurrentList, CIRCLE_TIME);
                                });
                                Logger.Warn("Planets RevConnectData size:" + devCurrentList.Count, "RevConnectData");
                            });
                        }
                        // The scan ends at the first match once the interaction has ended.
                        break;
                    }
                    #endregion

                    #region connectd = 0,undone
                    Logger.Debug($"Planets Dev Connect Status Rev DevConnectStatus:{curDev.ConnStatus}", "RevConnectData");
                    Logger.Debug($"Planets Dev Connect Status Rev devId:{devId};DevConnStateW:{curDev.ConnStatus}", "RevConnectData");
                    // For any other state the planet is updated in place; the loop keeps going, so
                    // later entries with the same id are handled too.
                    ChangePlantObjectByStatus(curDev.DevId, curDev.ConnStatus);
                    #endregion
                }
            }
        }

        #endregion
    }
}
