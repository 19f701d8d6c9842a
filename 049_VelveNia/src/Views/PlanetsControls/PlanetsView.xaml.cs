/*
 * Code-behind for the planets window. It sets up the window's look (an acrylic backdrop with
 * rounded corners, or a drop-shadow fallback), starts the water-droplet search animations once the
 * window has loaded, and redraws planets as commands arrive. Device-find state changes raised by
 * DevFindManager start or stop the search storyboard and droplet timer, and the reset button
 * reopens device finding. Planet commands reach the view through PlanetsVMEvent only after
 * ReceiveEventDeclare subscribes. Each command is moved onto the dispatcher thread and routed by
 * its command type while the mutex is held.
 */
using HwMdcClientW;
using HwMdcModel;
using VelveNia.Common;
using VelveNia.Controls;
using VelveNia.Core;
using VelveNia.Modules.Message.ViewModels;
using VelveNia.Modules.SuperDevice;
using VelveNia.Modules.SuperDevice.Control;
using VelveNia.Modules.SuperDevice.ViewModel;
using VelveNia.ProjectScreen.ConfirmProject.ProjectConfrim.ViewModels;
using VelveNia.SuperDev;
using VelveNia.SuperDev.DeviceScreenShot;
using VelveNia.UserManagerment.ViewModels;
using VelveNia.Utils;
using BelvaRel;
using BelvaRel.ApiHelper;
using BelvaRel.Util;
using Microsoft.Win32;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace VelveNia.Views.PlanetsControls
{
	/// <summary>
	/// PlanetsView.xaml 的交互逻辑
	/// </summary>
	public partial class PlanetsView : Window
	{
		/// <summary>
		/// Starts at 1 and is replaced in the constructor by PrimaryScreen.ScaleX, the primary
		/// screen's scale factor.
		/// </summary>
		private float initDpi = 1f;
		private const int PlanetsOriginWidth = 800;
		/// <summary>
		/// Held around the command switch in ReceivePlanetsVM, so one planet command is handled at
		/// a time.
		/// </summary>
		private Mutex mutex = new Mutex();
		private int renderCount;
		/// <summary>
		/// 主窗口
		/// </summary>
		private Window mainWindow;
		/// <summary>
		/// 鼠标点击左键位置
		/// </summary>
		private Point clickPos;
		private const int trackTotalNum = 9;
		/// <summary>
		/// Animation列表
		/// </summary>
		private ObservableCollection<BitmapImage> bmList;
		private int index;
		private bool isRendering;
		private Image baseImage;
		private Image baseBackImage;
		private double xPos;
		private double yPos;
		/// <summary>
		/// 起始中心点X
		/// </summary>
		private double offexComputerPointX;
		/// <summary>
		/// 起始中心点Y
		/// </summary>
		private double offexComputerPointY;

		private BackgroundWorker backwork = new BackgroundWorker();

		private PlanetVM baseMouseBtnAnimation;

		private Point finallyPoint = new Point(0.0, 0.0);

		private Point startPoint = new Point(0.0, 0.0);

		private CenterPlanetsDev currentDevStatus = new CenterPlanetsDev();

		private bool isConnect;

		private Button connectBtn = new Button();

		public DispatcherTimer rightTextTipTimer;
		private DispatcherTimer connectWaitFeatureTimer;

		private readonly Point Center = new Point(240.0, 208.0);

		private XmlDataProvider provider = Application.Current.TryFindResource("Lan") as XmlDataProvider;

		public int controlTipChangeTime;
		private double initialDistance;
		private double twoPlantLastDis = -1.0;
		private readonly Point MAX_POINT = new Point(500.0, 448.0);

		/// <summary>
		/// 星盘主体半径37
		/// </summary>
		private const double PLANTS_CONTROL_RADIUS = 37.0;
		/// <summary>
		/// 外环旋转周期
		/// </summary>
		public const int CIRCLE_TIME = 180;
		/// <summary>
		/// 外环纠正周期
		/// </summary>
		public const int PursueTime = 1;
		/// <summary>
		/// 圆的度数
		/// </summary>
		public const int CIRCLE_ANGLE = 360;
		/// <summary>
		/// 半圆度数
		/// </summary>
		public const int HALF_CIRCLE_ANGLE = 180;
		/// <summary>
		/// 四分之一圆度数
		/// </summary>
		public const int QUARTER_CIRCLE_ANGLE = 90;
		private const int THREE_FOURES_CIRCLE_ANGLE = 270;
		private const int MAX_BOTTOM_BUTTON_HEIGHT = 36;
		private bool isDragging;
		/// <summary>
		/// 精准计算比较所使用的误差值
		/// </summary>
		private const double disError = 0.5;
		private const double CENTER_RADIUS = 37.0;
		private const double INSTANCE = 104.0;
		private const double INNER_LINE = 82.0;
		private DragSynergyStatus planetsDragCollaboration = DragSynergyStatus.NONE;
		/// <summary>
		/// 设置删除动画标志位
		/// </summary>
		private bool isPursue;
		/// <summary>
		/// 拖拽时鼠标按下的位置
		/// </summary>
		private Point startPosition;
		private Point plantObjStartPosition;
		private Point plantCenterStartPosition;

		/// <summary>
		/// Created signalled, so the first WaitOne on it passes at once and resets it
		/// automatically.
		/// </summary>
		private AutoResetEvent revDataEvent = new AutoResetEvent(true);

		private bool isPhaseSuction;
		private bool isFeatureEnable;
		/// <summary>
		/// XPath queries into the "Lan" language document, keyed 1 to 3; the keys match the values
		/// of DUAL_DEVICE_FEATURE_NUM, TRI_FEATURE_DEVICE_NUM and FOUR_FEATURE_DEVICE_NUM.
		/// </summary>
		private Dictionary<int, string> enabledRightTextDictionary = new Dictionary<int, string>
		{
			{
				1,
				"resources/string[@name='IDS_MCU_MDC_HYPER_TERMINAL_STATE_ENABLE']"
			},
			{
				2,
				"resources/string[@name='IDS_MCU_MDC_HYPER_TERMINAL_TRI_STATE_ENABLE']"
			},
			{
				3,
				"resources/string[@name='IDS_MCU_MDC_HYPER_TERMINAL_FOUR_STATE_ENABLE']"
			}
		};

		/// <summary>
		/// Unlike the dictionary above, these keys run from 0 to 2, so the same feature count looks
		/// up a different key here.
		/// </summary>
		private Dictionary<int, string> enablingRighTexttDictionary = new Dictionary<int, string>
		{
			{
				0,
				"resources/string[@name='IDS_MCU_MDC_HYPER_TERMINAL_STATE_ENABLEING']"
			},
			{
				1,
				"resources/string[@name='IDS_MCU_MDC_HYPER_TERMINAL_TRI_STATE_ENABLEING']"
			},
			{
				2,
				"resources/string[@name='IDS_MCU_MDC_HYPER_TERMINAL_FOUR_STATE_ENABLEING']"
			}
		};

		/// <summary>
		/// Keys 0 and 1 map to the same resource string; keys 2 and 3 have their own.
		/// </summary>
		private Dictionary<int, string> disablingRightTextDictionary = new Dictionary<int, string>
		{
			{
				0,
				"resources/string[@name='IDS_MCU_FEATURE_STATE_DISABLEING']"
			},
			{
				1,
				"resources/string[@name='IDS_MCU_FEATURE_STATE_DISABLEING']"
			},
			{
				2,
				"resources/string[@name='IDS_MCU_FEATURE_TRI_STATE_DISABLEING']"
			},
			{
				3,
				"resources/string[@name='IDS_MCU_FEATURE_FOUR_STATE_DISABLEING']"
			}
		};

		private const int EQUIPMENT_PLANET_EDGE_TO_SHELL_DIS = 13;
		private const int EQUIPMENT_SHELL_SIDE_LENGHT = 74;
		private const int EQUIPMENT_RADIUS = 24;
		private const double RETURN_TIME = 0.5;
		/// <summary>
		/// 移动时，每次渲染的间隔
		/// </summary>
		private const double RENDER_ACCURACY = 0.1;
		/// <summary>
		/// 设置移动次数，0.5s/2ms；
		/// </summary>
		private const double RERUTN_TIME = 0.5;
		/// <summary>
		/// 阻尼运动公式（陡降）：位移 = (1/pow（上限,幂）)*pow(x-偏移梯度,3）+ 偏移量
		/// </summary>
		private const int POWER = 3;
		private const double DAMP_FIRST = 0.2;
		private const double DAMP_SECOND = 0.0;
		private const double DAMP_THIRD = 0.2;
		private const double DAMP_FOUTH = 1.0;
		/// <summary>
		/// Ring渐显运动，及其中心Plant的显示和离开
		/// </summary>
		private const double LOAD_TIME = 0.5;
		private const double SCALE_BEGIN = 0.8;
		private const double SCALE_MID = 1.05;
		private const double SCALE_END = 1.0;

		private bool IsAcrylicEffective { get; set; }
		/// <summary>
		/// 删除一个星球，及其角度的显示和离开
		/// </summary>
		private const double REMOVE_TIME = 1.0;
		/// <summary>
		/// 设置最大连接设备数
		/// </summary>
		private const int MAX_PLANT_NUMS = 8;
		/// <summary>
		/// 线程sleep
		/// </summary>
		private const int THREED_SLEEP_TIMES = 500;
		private const double FEATURE_SCALE = 0.75;
		private const double FEATURED_SCALE = 1.0;
		private const double FEATURE_TIME = 1.0;

		private double waterAnimaTimeLine;//搜索时，水波纹圆点处于的最后动画时间线

		private bool controlFinishWaterDropFirst = false;//控制搜索时水波纹圆点可进行动画设置

		private bool controlFinishWaterDropSecond = false;

		private bool controlFinishWaterDropThird = false;

		private bool controlFinishWaterDropFour = false;

		/// <summary>
		/// 左右拖拽时，是否触发协同
		/// </summary>
		private bool planetsDragPreemption = false;

		public DispatcherTimer waterDropletsTimer;

		/// <summary>
		/// 用来判断星球是否激活的标志位
		/// </summary>
		public bool checkPlanetsActived = false;
		/// <summary>
		/// 播放Collide音频标志位
		/// </summary>
		private bool playCollideAudio = false;

		public DelegateSetLocalStatus delegateSetLocalStatus;

		public const double DEFAULT_OPACITY = 1.0;

		/// <summary>
		/// Static, so every window instance shares one queue; each constructor call replaces it
		/// with a new, empty queue.
		/// </summary>
		private static Queue<Action> planetsUpdateList;
		/// <summary>
		/// 关闭按钮等待时间
		/// </summary>
		private const int RESET_WAIT_TIME = 1000;

		public const double COORDINATION_RADIUS = 61.0;

		public RightTextType viewRightTextType;

		private const int DUAL_DEVICE_FEATURE_NUM = 1;

		private const int TRI_FEATURE_DEVICE_NUM = 2;

		private const int FOUR_FEATURE_DEVICE_NUM = 3;

		private const double CENTER_PLANET_BACK_TIME = 1.5;

		private bool noFoundPhoneEnter;

		private bool popupEnter;

		/// <summary>
		/// Builds the window, hooks the device-find, session and display events, loads localized
		/// texts and prepares the window frame.
		/// </summary>
		public PlanetsView()
		{
			Logger.Warn("[PlanetsView] ctor start");
			// Must run before any named XAML element, such as closeTip or the guide button, is
			// touched below.
			InitializeComponent();
			RefreshUiDirection();
			// The handler can fire before Loaded, while waterDropletsTimer is still null, which is
			// why OnDevControlAnimation uses null-conditional calls.
			DevFindManager.GetInstance().DevFindAbilityChanged += OnDevControlAnimation;
			planetsUpdateList = new Queue<Action>();
			Loaded += PlanetsWindwosStart;
			Closing += ClosingPlanetsEvent;
			// SystemEvents are static, so these handlers stay attached beyond this window unless
			// they are removed.
			SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;
			SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
			closeTip.Content = provider.Document.SelectSingleNode("resources/string[@name='IDS_MCU_MDC_TIPS_CLOSE']").InnerText;
			Title = provider.Document.SelectSingleNode("resources/string[@name='IDS_MCU_MDC_HYPER_TERMINAL']").InnerText;
			// One-second tick for the right-hand status text; it is only created here, not
			// started.
			rightTextTipTimer = new DispatcherTimer();
			rightTextTipTimer.Interval = new TimeSpan(0, 0, 0, 1);
			rightTextTipTimer.Tick += StartRightTextStatus;
			tbConnectNowClick.Text = tbConnectNowClick.Text.ToUpper();
			resetDevFindButton.Text = resetDevFindButton.Text.ToUpper();
			// Cached before InitWindows, which may resize the window to the border's size.
			initDpi = PrimaryScreen.ScaleX;
			InitWindows();
			InitGuideControl();
			Logger.Warn("[PlanetsView] ctor end");
		}

		private void InitGuideControl()
		{
			// Without a ClientMgr the guide button keeps its XAML cursor.
			if (Singleton<ClientMgr>.GetInstance == null)
			{
				Logger.Error("ClientMgr is null");
				return;
			}
			if (!Singleton<ClientMgr>.GetInstance.IsChinaPC())
			{
				Logger.Warn("[PlanetsView] Not China PC");
				// When IsChinaPC returns false, the guide button shows a plain arrow instead of
				// its XAML cursor.
				guideButton.Cursor = Cursors.Arrow;
			}
		}

		/// <summary>
		/// Picks one of three outcomes: no ClientMgr leaves the window untouched; no acrylic
		/// support or a failed DWM call shows shadowImage; success removes the shadow and border
		/// margin and turns on the acrylic compositor.
		/// </summary>
		private void InitWindows()
		{
			Logger.Warn("[PlanetsView] InitWindows");
			if (Singleton<ClientMgr>.GetInstance == null)
			{
				Logger.Error("ClientMgr is null");
			}
			else if (!Singleton<ClientMgr>.GetInstance.IsSupportAcrylic())
			{
				Logger.Warn("PlanetsView is not support acrylic");
				IsAcrylicEffective = false;
				shadowImage.Visibility = Visibility.Visible;
			}
			else
			{
				// EnsureHandle creates the native window handle even though the window has not
				// been shown yet, which the DWM call needs.
				IntPtr handle = new WindowInteropHelper(Window.GetWindow(this)).EnsureHandle();
				DWM_WINDOW_CORNER_PREFERENCE cornerPreference = DWM_WINDOW_CORNER_PREFERENCE.DWMWCP_ROUND;
				// The last argument is the byte size of the preference value, four for an
				// int-sized enum; the result is an HRESULT, and 0 means success.
				long num = WindowAccentCompositor.DwmSetWindowAttribute(handle, DWMWINDOWATTRIBUTE.DWMWA_WINDOW_CORNER_PREFERENCE, ref cornerPreference, 4u);
				Logger.Debug($"InitWindows ret:[{num}];Environment.OSVersion.Version=[{Environment.OSVersion.Version}]");
				Logger.Warn($"IsSupportAcrylic :{Singleton<ClientMgr>.GetInstance.IsSupportAcrylic()} ret:{num}");
				// Any nonzero HRESULT falls back to the shadow image, the same as having no
				// acrylic support.
				if (num != 0)
				{
					IsAcrylicEffective = false;
					shadowImage.Visibility = Visibility.Visible;
				}
				else
				{
					Logger.Debug($"PlanetsView Windows ret:{num}");
					shadowImage.Visibility = Visibility.Collapsed;
					// With the shadow gone, the border's margin and corner radius are cleared so
					// the border fills the window and DWM supplies the rounded corners.
					Thickness margin = new Thickness(0.0, 0.0, 0.0, 0.0);
					borderRadius.Margin = margin;
					borderRadius.CornerRadius = new CornerRadius(0.0);
					// Alpha 1 keeps the border's fill almost invisible over the acrylic backdrop.
					borderRadius.Background = new SolidColorBrush(Color.FromArgb(1, 250, 250, 250));
					WindowAccentCompositor windowAccentCompositor = new WindowAccentCompositor(this);
					windowAccentCompositor.IsEnabled = true;
					// All four droplet fills become white on the acrylic background.
					waterDropletsFill.Color = Color.FromRgb(byte.MaxValue, byte.MaxValue, byte.MaxValue);
					waterDroplets1Fill.Color = Color.FromRgb(byte.MaxValue, byte.MaxValue, byte.MaxValue);
					waterDroplets2Fill.Color = Color.FromRgb(byte.MaxValue, byte.MaxValue, byte.MaxValue);
					waterDroplets3Fill.Color = Color.FromRgb(byte.MaxValue, byte.MaxValue, byte.MaxValue);
					// Each droplet storyboard is assumed to hold a DoubleAnimationUsingKeyFrames
					// as its third child with at least two key frames; the casts below throw if
					// the XAML differs.
					Storyboard storyboard = Resources["waterDropletsStoryboardOne"] as Storyboard;
					Storyboard storyboard2 = Resources["waterDropletsStoryboardTwo"] as Storyboard;
					Storyboard storyboard3 = Resources["waterDropletsStoryboardThree"] as Storyboard;
					Storyboard storyboard4 = Resources["waterDropletsStoryboardFour"] as Storyboard;
					((DoubleAnimationUsingKeyFrames)storyboard.Children[2]).KeyFrames[1].Value = 0.5;
					((DoubleAnimationUsingKeyFrames)storyboard2.Children[2]).KeyFrames[1].Value = 0.5;
					((DoubleAnimationUsingKeyFrames)storyboard3.Children[2]).KeyFrames[1].Value = 0.5;
					((DoubleAnimationUsingKeyFrames)storyboard4.Children[2]).KeyFrames[1].Value = 0.5;
					Version version = Environment.OSVersion.Version;
					// Build 10.0.22000 or later gets the alternative close-button style; earlier
					// builds keep the XAML style.
					if (version >= new Version(10, 0, 22000))
					{
						Logger.Debug("PlanetsView closeBtnStatusStyle is Win11 style");
						closeBtn.Style = (Style)FindResource("ForWin11_CloseBtnStatusStyle");
					}
					// PlanetsWindwosStart reads this flag later to decide whether the window may
					// shrink to the viewbox.
					IsAcrylicEffective = true;
					// The window takes the border's size because the margin around it was removed
					// above.
					Width = borderRadius.Width;
					Height = borderRadius.Height;
				}
			}
		}



		/// <summary>
		/// 收到SuperDev开启关闭可控状态
		/// </summary>
		/// <param name="findState"></param>
		private void OnDevControlAnimation(bool findState)
		{
			// true starts the search storyboard and droplet timer and hides the reset panel; false
			// stops both and shows the panel, but only while DevFindManager reports
			// ControlPlanetsOpen.
			if (findState)
			{
				Logger.Debug("PlanetsView waterDropletsTimer Start");
				(Resources["storyboard"] as Storyboard).Begin();
				waterDropletsTimer?.Start();
				if (stopDevFindStackPanel != null)
				{
					stopDevFindStackPanel.Visibility = Visibility.Hidden;
					return;
				}
				return;
			}
			Logger.Debug("PlanetsView waterDropletsTimer Stop");
			(Resources["storyboard"] as Storyboard).Stop();
			waterDropletsTimer?.Stop();
			if (stopDevFindStackPanel != null && DevFindManager.GetInstance().ControlPlanetsOpen)
			{
				stopDevFindStackPanel.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// 重置功能按钮
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ResetDevFindClick(object sender, RoutedEventArgs e)
		{
			// delegateSetLocalStatus is a public field set from outside; until then the click does
			// nothing.
			if (delegateSetLocalStatus == null)
			{
				Logger.Debug("PlanetsView delegateSetLocalStatus is null");
				return;
			}
			Logger.Debug("PlanetsView ResetDevFindClick Click Reset dev Find");
			if (stopDevFindStackPanel != null)
			{
				stopDevFindStackPanel.Visibility = Visibility.Hidden;
			}

			// The local status moves to SEARCH_DEVICE before device finding reopens and its reset
			// timer restarts.
			delegateSetLocalStatus(LocalStatus.SEARCH_DEVICE);
			DevFindManager.GetInstance().OpenDevFind();
			DevFindManager.GetInstance().ClickResetTimer();
		}

		/// <summary>
		/// Loaded handler: window layout, the Alt+Tab hide and all droplet animation wiring happen
		/// here, because they need a handle and loaded resources.
		/// </summary>
		private void PlanetsWindwosStart(object sender, RoutedEventArgs e)
		{
			Logger.Debug($"PlanetsView PrimaryScreen.ScaleX{PrimaryScreen.ScaleX}");
			// Only a portrait primary screen no wider than 800 × ScaleX, with acrylic active,
			// shrinks the window; for example, with ScaleX 1.5 the limit is 1200, so a 1080 × 1920
			// screen passes and the window takes the viewbox's actual size.
			if (SystemParameters.PrimaryScreenWidth < SystemParameters.PrimaryScreenHeight &&
				SystemParameters.PrimaryScreenWidth <= 800f * PrimaryScreen.ScaleX && IsAcrylicEffective)
			{
				Width = viewbox.ActualWidth;
				Height = viewbox.ActualHeight;
			}
			// The native handle exists by Loaded, so the window can be kept out of the Alt+Tab
			// list.
			WindowHelper.HideAltTab(new WindowInteropHelper(this).Handle);
			// Resets the droplet timeline before WaterState starts receiving time changes from the
			// search storyboard.
			waterAnimaTimeLine = 0.0;
			(Resources["storyboard"] as Storyboard).CurrentTimeInvalidated += WaterState;
			// The search storyboard starts here only if device finding is already open; later
			// changes arrive through OnDevControlAnimation.
			if (DevFindManager.GetInstance().DevFindIsOpen)
			{
				(Resources["storyboard"] as Storyboard).Begin();
			}
			PCTypeDiscriminate();
			// All four droplets begin in the ready state, so the first timer tick may animate each
			// of them.
			controlFinishWaterDropFirst = true;
			controlFinishWaterDropSecond = true;
			controlFinishWaterDropThird = true;
			controlFinishWaterDropFour = true;
			// The droplet timer is created only here, so until Loaded the null-conditional calls
			// in OnDevControlAnimation skip it.
			waterDropletsTimer = new DispatcherTimer();
			waterDropletsTimer.Interval = new TimeSpan(0, 0, 0, 1);
			waterDropletsTimer.Tick += StartWaterDropletsAnimation;
			waterDropletsTimer.Start();
			(Resources["waterDropletsStoryboardOne"] as Storyboard).Completed += WaterDropCompleted;
			(Resources["waterDropletsStoryboardTwo"] as Storyboard).Completed += WaterDropTwoCompleted;
			(Resources["waterDropletsStoryboardThree"] as Storyboard).Completed += WaterDropThreeCompleted;
			(Resources["waterDropletsStoryboardFour"] as Storyboard).Completed += WaterDropFourCompleted;
		}

		private void PCTypeDiscriminate()
		{
			// Codes 10 and 32 use the same image as the default case; 3 and 13 each get their own
			// image.
			byte deviceType = MDCUtilsW.GetDeviceType();
			Logger.Debug($"PlanetsView detype:{deviceType}");
			switch (deviceType)
			{
				case 10:
				case 32:
					ComputerImage.Source = new BitmapImage(new Uri("/Modules/SuperDevice/Resources/drawable/PlanetsView/ic_matebook_on@2x.png", UriKind.Relative));
					break;
				case 3:
					ComputerImage.Source = new BitmapImage(new Uri("/Modules/SuperDevice/Resources/drawable/PlanetsView/ic_monitor_on@2x.png", UriKind.Relative));
					break;
				case 13:
					ComputerImage.Source = new BitmapImage(new Uri("/Modules/SuperDevice/Resources/drawable/PlanetsView/ic_aio_pc_on@2x.png", UriKind.Relative));
					break;
				default:
					ComputerImage.Source = new BitmapImage(new Uri("/Modules/SuperDevice/Resources/drawable/PlanetsView/ic_matebook_on@2x.png", UriKind.Relative));
					break;
			}
		}

		public void ReceiveEventDeclare()
		{
			// The only place the view subscribes to PlanetsVMEvent; until the owner calls this, no
			// planet command reaches ReceivePlanetsVM.
			Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<PlanetsVMEvent>().Subscribe(ReceivePlanetsVM);
		}

		private void ReceivePlanetsVM(ControlPlanetsView controlPlanetsView)
		{
			// The event may be published from any thread, so handling is queued onto this window's
			// dispatcher and the caller does not wait for it.
			Dispatcher.InvokeAsync(delegate
			{
				// A null message or a null planetVM is logged and dropped before the mutex is
				// taken.
				if (controlPlanetsView == null || controlPlanetsView.planetVM == null)
				{
					Logger.Error("PlanetsView ReceivePlanetsVM is null");
					return;
				}
				Logger.Warn($"PlanetsView ReceivePlanetsVM Start Command:{controlPlanetsView.controlViewCommand}");
				Logger.Debug("PlanetsView ReceivePlanetsVM DevId:" + controlPlanetsView.planetVM.superDevInfo.DevId);
				// The mutex wraps the whole switch; ReleaseMutex runs after the chosen branch has
				// returned.
				mutex.WaitOne();
				switch (controlPlanetsView.controlViewCommand)
				{
					case ControlViewCommand.ADD_NEW_PLANET:
						{
							Logger.Debug("PlanetsView ReceivePlanetsVM command is add new planet");
							// New and old planets share AddPlanetToViews; isReconnect alone tells
							// them apart.
							AddPlanetToViews(controlPlanetsView.planetVM, isReconnect: false);
							break;
						}
					case ControlViewCommand.ADD_OLD_PLANET:
						{
							Logger.Debug("PlanetsView ReceivePlanetsVM command is add old planet");
							AddPlanetToViews(controlPlanetsView.planetVM, isReconnect: true);
							break;
						}
					case ControlViewCommand.DELETE_PLANET:
						{
							Logger.Debug("PlanetsView ReceivePlanetsVM command is delete planet");
							DeletePlanetsFromView(controlPlanetsView.planetVM);
							break;
						}
					case ControlViewCommand.STATUE_CHANGE:
						{
							Logger.Debug("PlanetsView ReceivePlanetsVM command is status change");
							UpdateDevStatusToView(controlPlanetsView.planetVM, controlPlanetsView.trend);
							break;
						}
					case ControlViewCommand.UPDATE_RIGHT_TEXT:
						{
							Logger.Debug("PlanetsView ReceivePlanetsVM command is update rightText");
							UpdateRightTextDevName(controlPlanetsView.tipText);
							break;
						}
					case ControlViewCommand.UPDATE_ANIMATION:
						{
							Logger.Debug("PlanetsView ReceivePlanetsVM command is update animation");
							UpdateAnimationToView(controlPlanetsView.planetVM, controlPlanetsView.animationType);
							break;
						}
					case ControlViewCommand.ERROR_CHANGE_RADIUS:
						{
							Logger.Debug("PlanetsView ReceivePlanetsVM command is error change radius");
							ErrorUpdatePlanetTrackRadius(controlPlanetsView.planetVM, controlPlanetsView.failType, controlPlanetsView.tipText);
							break;
						}
					default:
						Logger.Error("PlanetsView ControlViewCommand is none");
						break;
				}
				mutex.ReleaseMutex();
				Logger.Warn($"PlanetsView ReceivePlanetsVM End Command:{controlPlanetsView.controlViewCommand}");
			});
		}

		/// <summary>
		/// 更新右侧"连接成功"提示内容，并发送动画等操作
		/// </summary>
		/// <param name="devNewName">设备新水印名称</param>
		private void UpdateRightTextDevName(string devNewName)
		{
			// Connection, feature and other error texts are left as they are, so a name update
			// cannot overwrite a failure message.
			if (viewRightTextType == RightTextType.CONNECT_FAIL_TEXT ||
				viewRightTextType == RightTextType.FEATURE_FAIL_TEXT
				|| viewRightTextType == RightTextType.OHTER_ERROR_TEXT)
			{
				Logger.Debug("current Right Text do not need update");
				return;
			}
			// Re-renders the text type already shown, with the new device name and an empty third
			// argument.
			UpdatetRightText(viewRightTextType, devNewName, "");
		}

		/// <summary>
		/// 星球增加至星球View
		/// </summary>
		/// <param name="planetVM">被添加的星球ViewModel</param>
		private void AddPlanetsToView(PlanetVM planetVM)
		{
			// A null view model is logged and ignored, so the planet list stays as it was.
			if (planetVM == null)
			{
				Logger.Error("PlanetsView AddPlanetsToView planetsVM is null");
				return;
			}
			Logger.Debug("Add Planet viewModel Id:" + planetVM.superDevInfo.DevId);
			// The running revolve animations are stopped before the list is reordered and the
			// planets move.
			StopAllRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList);
			// The list is in ascending PlantCurrentAngle order when AddPlanetsToTrack runs.
			PlanetsSetVM.GetInstance().planetsDevList.Sort((PlanetVM a, PlanetVM b) => a.PlantCurrentAngle.CompareTo(b.PlantCurrentAngle));
			AddPlanetsToTrack(planetVM);
			// Sorting again puts the new planet in angle order too, so SetLocation lays out the
			// whole list in ascending angle order.
			PlanetsSetVM.GetInstance().planetsDevList.Sort((PlanetVM a, PlanetVM b) => a.PlantCurrentAngle.CompareTo(b.PlantCurrentAngle));
			SetLocation(PlanetsSetVM.GetInstance().planetsDevList);
			// The add animation starts only after every planet has been given its location.
			BeginAddDevAnimation(planetVM);
		}
	}
}
