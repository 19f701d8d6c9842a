/*
 * Runs the floating bar shown during a screen recording. Init stores the selected devices, sizes
 * and places the bar, blocks system sleep, starts the timers through StartTimerCheck and shows the
 * window. Several System.Timers timers fire on pool threads and pass their work to the dispatcher:
 * one refreshes the elapsed-time text, one slides the bar aside once the mouse stays away, one
 * polls the chosen camera, speaker and microphone, and one watches free disk space, while a pool
 * task waits for the audio service to stop. Pause and resume go through a debounce timer and shift
 * the start tick by each paused span. Every stop path ends in ScreenRecordStop, whose visibility
 * check and isStopping flag let it run once per recording.
 */
using System;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WeLook.Common;
using WeLook.Devices;
using WeLook.Views.SimpleControls;

namespace WeLook.Views
{
    /// <summary>
    /// 录屏控制栏
    /// </summary>
    public partial class ScreenRecordControlBar : Window
    {
        #region 成员变量

        // 录制最大时间
        private int SCREEN_RECORD_MAX_TIME = 43200;

        /// <summary>
        /// Holds the one bar that GetInstance hands out; it is created on the first call and then
        /// reused, so Init and StartTimerCheck must reset the per-recording state each time.
        /// </summary>
        private static ScreenRecordControlBar instance;

        // 等待开始录制  
        private bool waitStartSwitch;
        // 摄像头开关
        private bool cameraSwitch;

        // 计时器
        private System.Timers.Timer timer;
        // 隐藏计时器
        private System.Timers.Timer timerHide;
        // 磁盘计时
        private System.Timers.Timer timerDiskSpace;
        // 设备检测计时器
        System.Timers.Timer deviceCheck;
        // 录像时间相关
        private const int NUMBER_SECOND_ONE_HOUR = 3600;
        private const int NUMBER_SECOND_ONE_MINUTE = 60;
        /// <summary>
        /// Period in milliseconds of the hide and disk timers; TimeTickHideWnd counts these ticks,
        /// so HIDE_CONTROL_BAR_TIME of 3 gives about three seconds before the bar slides away.
        /// </summary>
        private const int TIME_INTERVAL = 1000;
        // 摄像头窗口句柄
        private CameraVideo camera;
        // 资源路径
        private const string IMAGE_PATH = "pack://application:,,,/WeLook;component/Resources/Image/";

        // 隐藏控制栏时间
        private const int HIDE_CONTROL_BAR_TIME = 3;

        // 上一次的请求参数
        private ConstDefine.DeviceSelect deviceStatus;

        // 时间
        private int timeSecond = 0;
        /// <summary>
        /// Tick count that elapsed time is measured from; each resume moves it forward by the pause
        /// length, so now minus tickTime covers recorded time only.
        /// </summary>
        private long tickTime = 0;
        // 暂停时间
        private long pauseStartTime = 0;
        /// <summary>
        /// Length of the last pause in ticks, written on resume and added to tickTime by the next
        /// TimeTick, which then sets it back to zero.
        /// </summary>
        private long pauseTime = 0;

        // 30 Millisecond 同步一次时间
        private const int TIME_TICK_TEXT_REFRESH = 30;
        // hide control bar
        // 鼠标是否在控制栏内
        private bool mouseEnter = false;
        // 鼠标进入次数
        private int mouseEnterTime = 0;
        //是否隐藏
        private bool controlBarHide = false;
        // 控制栏显示宽度
        private int controlBarWidth = 0;
        // 控制栏宽度
        private const int CONTROL_BAR_WIDTH = 307;
        // 控制栏无摄像头宽度
        private const int CONTROL_NO_CARMERA_WIDTH = 259;
        // 控制栏隐藏时露出的宽度
        private const int DISPLAY_WIDTH_AFTER_HIDING = 32;
        // 每秒的Tick数
        private const int SECOND_TO_MILLISECOND = 10000000;
        // 隐藏时鼠标位置
        private System.Drawing.Point hidePoint;
        // 混合语言处理
        private bool isRightToLeft;
        // 是否正在停止录制
        private bool isStopping = false;

        //新增防抖timer
        private System.Timers.Timer timerDbc;

        //防抖时间
        private int INTERVAL_PAUSE_TIME = 500;

        //Window显示标志位
        private bool isShow = false;

        #endregion
        /// <summary>
        /// 实例化控制栏的视图计时相关
        /// </summary>
        public ScreenRecordControlBar()
        {
            LogTools.LOGGER_WARN("ScreenRecordControlBar Init Wnd start");
            // Only the XAML is loaded here; sizing, timers and device state are set up by Init, so
            // a bar from GetInstance does nothing until Init runs.
            InitializeComponent();
            LogTools.LOGGER_WARN("ScreenRecordControlBar Init Wnd end");
        }

        /// <summary>
        /// 初始化控制栏的视图
        /// </summary>
        private void InitLanguage()
        {
            // The unboxing cast requires a bool stored under Text_Direction before Init is called;
            // a missing or non-bool entry throws here.
            isRightToLeft = (bool)Application.Current.Properties["Text_Direction"];
            if (isRightToLeft)
            {
                this.FlowDirection = FlowDirection.RightToLeft;
            }
            else
            {
                this.FlowDirection = FlowDirection.LeftToRight;
            }

            // The pixel width of the primary screen is divided by the shared dpi factor to get the
            // device-independent units used by Left and Width; for example 1920 px at 1.5 gives
            // 1280, so a 307-wide bar gets Left 973.
            double dpi = WeLookUIMainWindow.dpi;
            double screenWidth = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width / dpi;
            if (isRightToLeft)
            {
                // Right-to-left layouts pin the bar to the right screen edge, which relies on
                // Width being set from controlBarWidth before Init calls this method.
                this.Left = screenWidth - this.Width;
                this.FlowDirection = FlowDirection.RightToLeft;
                // The icons get the same direction explicitly so they mirror together with the
                // window.
                imageSelect.FlowDirection = FlowDirection.RightToLeft;
                arrowImage.FlowDirection = FlowDirection.RightToLeft;
                imageCamera.FlowDirection = FlowDirection.RightToLeft;
            }
            else
            {
                // Left-to-right layouts keep the bar at the left edge, where the hide animation
                // leaves a strip of it showing.
                this.Left = 0;
            }
        }
        /// <summary>
        /// 获取控制栏实例
        /// </summary>
        public static ScreenRecordControlBar GetInstance()
        {
            if (instance == null)
            {
                instance = new ScreenRecordControlBar();
            }
            return instance;
        }
        /// <summary>
        /// 控制栏窗口加载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs once the window has a native handle, which WindowInteropHelper needs; the
            // extended style at index -20 is read, bit 128 is ORed in, and the value is written
            // back with the other bits kept.
            WindowInteropHelper wnd = new WindowInteropHelper(this);
            int exstyle = (int)WindowAltTabHide.GetWindowLong(wnd.Handle, -20);
            exstyle |= 128;
            WindowAltTabHide.SetWindowLong(wnd.Handle, -20, (IntPtr)exstyle);
        }
        /// <summary>
        /// 录制计时方法/处理录制持续时间
        /// </summary>
        /// <param name="sendeer"></param>
        /// <param name="e"></param>
        private void TimeTick(object sendeer, ElapsedEventArgs e)
        {

            // Elapsed is raised on a pool thread, so the work is queued to the dispatcher because
            // it reads and writes the text block and the shared time fields.
            Action action = () =>
            {
                // 如果暂停过
                long curTicks = DateTime.Now.Ticks;
                // After a resume, pauseTime is added once to tickTime and then cleared, removing
                // the paused span; for example a 5 s pause moves tickTime forward by 50,000,000
                // ticks, so 65 s of wall time shows as 60 s.
                if (pauseTime != 0)
                {
                    tickTime += pauseTime;
                    LogTools.LOGGER_WARN("tickTime" + tickTime.ToString() + " pauseTime:" + pauseTime.ToString());
                }
                pauseTime = 0;
                // 计算时间
                int newtimeSecond = (int)((curTicks - tickTime) / SECOND_TO_MILLISECOND);
                // The timer fires every 30 ms, so most ticks land in the same whole second;
                // returning early skips formatting and setting the text.
                if (timeSecond == newtimeSecond)
                {
                    return;
                }
                // timer 不准，1ms 产生的秒数不变，节约性能只修改值
                timeSecond = newtimeSecond;
                // 超过12小时停止录制
                if (timeSecond >= SCREEN_RECORD_MAX_TIME)
                {
                    LogTools.LOGGER_WARN("More than 12 hours");
                    // At 43200 seconds, which is 12 hours, recording ends with the completion
                    // popup; this final tick still formats and shows the time.
                    ScreenRecordStop(false, true);
                }
                // 转换为H:M:S格式，填充
                string timeFormat = String.Format("{0:D2}:", timeSecond / NUMBER_SECOND_ONE_HOUR);
                // Example: 3725 seconds gives 3725 / 3600 = 1 hour, (3725 % 3600) / 60 = 2 minutes
                // and 3725 % 60 = 5 seconds, shown as 01:02:05.
                timeFormat += String.Format("{0:D2}:", (timeSecond % NUMBER_SECOND_ONE_HOUR) / NUMBER_SECOND_ONE_MINUTE);
                timeFormat += String.Format("{0:D2}", timeSecond % NUMBER_SECOND_ONE_MINUTE);
                // 设置Label
                timeTick.Text = timeFormat;
            };
            this.Dispatcher.BeginInvoke(action, new object[] { });
        }

        /// <summary>
        /// 检查系统服务状态
        /// </summary>
        /// <param name="state"></param>
        private void ServiceStatusCheck(object state)
        {
            // 更新服务状态
            ServiceController audioService = new ServiceController("Audiosrv");
            // Runs once on a pool thread queued by StartTimerCheck; if the audio service is not
            // running at that moment, the method returns and nothing is watched.
            if (audioService.Status == ServiceControllerStatus.Running)
            {
                // WaitForStatus has no timeout, so this pool thread stays blocked until the
                // service reaches Stopped.
                audioService.WaitForStatus(ServiceControllerStatus.Stopped);
                if (audioService.Status == ServiceControllerStatus.Stopped)
                {
                    // Stopping and the dialog are queued to the dispatcher because both touch
                    // windows.
                    Action action = () =>
                    {
                        LogTools.LOGGER_WARN("audio srv stop, record stop");
                        // Stops without the completion popup; if another path already stopped the
                        // recording, ScreenRecordStop returns early.
                        ScreenRecordStop(false, false);
                        // 弹出异常框
                        if (!ExceptionScenario.GetInstance().IsActive)
                        {
                            String msg = LanguageTools.GetResourceValue("IDS_WELOOK_AUDIODEVICEEXCEPTION").ToString();
                            // The microphone message replaces the generic audio-device message
                            // only when the microphone was selected and the speaker was not.
                            if (!deviceStatus.speakerSelect && deviceStatus.micSelect)
                            {
                                msg = LanguageTools.GetResourceValue("IDS_WELOOK_MICROPHONEEXCEPTION").ToString();
                            }
                            ExceptionScenario.GetInstance().SetExceptionScenarioText(msg,
                                LanguageTools.GetResourceValue("IDS_WELOOK_PLAYVIDEO").ToString());
                            LogTools.LOGGER_WARN("audio srv stop");
                            // ShowDialog is modal, so this dispatcher action stays here until the
                            // dialog closes; the IsActive check keeps another error path from
                            // opening it again while it is the active window.
                            ExceptionScenario.GetInstance().ShowDialog();
                        }
                    };
                    this.Dispatcher.BeginInvoke(action, new object[] { });
                }
            }

        }

        /// <summary>
        /// 控制栏的初始化，借助录制参数
        /// </summary>
        /// <param name="cameraWindow"> 摄像头窗口 </param>
        /// <param name="isSupportCamera"> 是否支持摄像头 </param>
        /// <param name="deviceSelect"> 录制参数 </param>
        public void Init(ref CameraVideo cameraWindow, bool isSupportCamera, ConstDefine.DeviceSelect deviceSelect)
        {
            LogTools.LOGGER_WARN("ScreenRecordControlBar Init start");
            // Stores the selection for the device checks and then sets its cameraSelect to
            // isSupportCamera, so the camera poll and the audio-service watch follow camera
            // support.
            this.deviceStatus = deviceSelect;
            this.deviceStatus.cameraSelect = isSupportCamera;
            // 摄像头相关
            if (isSupportCamera)
            {
                if (cameraWindow != null)
                {
                    this.camera = cameraWindow;
                    // Passing true makes the camera window the bar's owner so the bar stays above
                    // it; see WindowLayerOrder.
                    WindowLayerOrder(true);
                }
                // The width depends on whether the camera button is shown, 307 with it and 259
                // without; the hide and show animations compute their margins from this value.
                this.controlBarWidth = CONTROL_BAR_WIDTH;
                // cameraSwitch true means the camera preview is hidden; CameraSwitchStatus picks
                // the matching icon from it.
                this.cameraSwitch = !deviceSelect.cameraSelect;
                CameraSwitchStatus(cameraSwitch);
            }
            else
            {
                this.controlBarWidth = CONTROL_NO_CARMERA_WIDTH;
            }
            // 系统睡眠阻止
            SystemSleepManagement.PreventSleep(true);
            // Width is set before InitLanguage because the right-to-left placement subtracts it
            // from the screen width.
            this.Width = this.controlBarWidth;
            // 初始化视图
            InitLanguage();
            // 初始是等待状态
            waitStartSwitch = true;
            // waitStartSwitch true means recording is running and the pause icon applies;
            // isStopping is cleared so a reused bar can be stopped again.
            isStopping = false;
            // 启动计时器
            StartTimerCheck(deviceSelect);
            // ScreenRecordStop returns early while the bar is not visible, so stop requests take
            // effect only after this Show.
            Show();
            LogTools.LOGGER_WARN("Control Bar Init end.");

        }
        /// <summary>
        /// 开启一系列计时器
        /// </summary>
        /// <param name="deviceSelect"></param>
        public void StartTimerCheck(ConstDefine.DeviceSelect deviceSelect)
        {
            // 录制计时开关
            this.timeSecond = 0;
            // Resets the elapsed-time base to now; each call creates fresh timer objects instead
            // of restarting the earlier ones.
            this.tickTime = DateTime.Now.Ticks;
            LogTools.LOGGER_WARN("Start Timer:" + tickTime);
            this.mouseEnterTime = 0;
            timer = new System.Timers.Timer();
            // A 30 ms refresh keeps the shown second close to the wall clock even when a tick
            // arrives late.
            timer.Interval = (TIME_TICK_TEXT_REFRESH);
            timer.Elapsed += new ElapsedEventHandler(TimeTick);
            timer.Start();

            // 隐藏计时开关
            timerHide = new System.Timers.Timer();
            timerHide.Interval = TIME_INTERVAL;
            timerHide.Elapsed += new ElapsedEventHandler(TimeTickHideWnd);
            timerHide.Start();

            // 设备检测
            if (deviceStatus.cameraSelect || deviceStatus.micSelect)
            {
                // The audio-service watch is started only when camera or microphone is selected,
                // using deviceStatus as changed by Init.
                ThreadPool.QueueUserWorkItem(new WaitCallback(ServiceStatusCheck));
            }
            // The once-per-second device poll runs when any of camera, microphone or speaker is
            // selected; otherwise no device timer is created here and ScreenRecordStop skips it
            // when null.
            if (deviceStatus.cameraSelect || deviceStatus.micSelect || deviceStatus.speakerSelect)
            {
                deviceCheck = new System.Timers.Timer();
                deviceCheck.Interval = 1000;
                deviceCheck.Elapsed += new ElapsedEventHandler(DeviceCheck_Elapsed);
                LogTools.LOGGER_DEBUG("DeviceCheck start");
                deviceCheck.Start();
            }

            // 磁盘检测
            if ((string)Application.Current.Properties["start_up_mode"] != "-phone")
            {
                // Disk space is watched in every start-up mode except -phone, the same mode in
                // which ScreenRecordStop skips the message-centre call.
                timerDiskSpace = new System.Timers.Timer();
                timerDiskSpace.Interval = TIME_INTERVAL;
                timerDiskSpace.Elapsed += new ElapsedEventHandler(Timer_Elapsed);
                timerDiskSpace.Start();
            }
        }
        /// <summary>
        /// 隐藏显示控制栏
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimeTickHideWnd(object sender, ElapsedEventArgs e)
        {
            Action action = () =>
            {
                // Counts hide-timer ticks since the bar was last shown or the mouse last left it;
                // both of those paths reset it to zero.
                mouseEnterTime++;

                // Hides only when the mouse is outside, at least HIDE_CONTROL_BAR_TIME ticks have
                // passed and the bar is not already hidden.
                if (mouseEnter == false && mouseEnterTime >= HIDE_CONTROL_BAR_TIME && controlBarHide == false)
                {
                    mouseEnterTime = 0;
                    // The hide timer stays stopped while the bar is hidden; only ControlBarShow's
                    // completion handler starts it again.
                    timerHide.Stop();

                    Storyboard storyHide = new Storyboard();
                    // The storyboard is taken from the window resources, so each hide edits and
                    // replays the same object.
                    storyHide = (Storyboard)this.Resources["HideAction"];
                    ThicknessAnimationUsingKeyFrames thicknessAnimationUsingKeyFrames = (ThicknessAnimationUsingKeyFrames)storyHide.Children[0];
                    EasingThicknessKeyFrame easingThicknessKeyFrame = (EasingThicknessKeyFrame)thicknessAnimationUsingKeyFrames.KeyFrames[1];
                    // The end key frame shifts the bar by its width minus 32, leaving 32 units
                    // showing; for the 307-wide bar the margin becomes (-275, 0, 275, 0).
                    easingThicknessKeyFrame.Value = new Thickness(DISPLAY_WIDTH_AFTER_HIDING - controlBarWidth, 0, controlBarWidth - DISPLAY_WIDTH_AFTER_HIDING, 0);
                    // Records the pointer position at hide time so ShowControlBar_MouseMove can
                    // ignore moves reported with the pointer still there.
                    hidePoint = System.Windows.Forms.Control.MousePosition;
                    storyHide.Completed += ((q, w) =>
                    {
                        // When the slide ends, the exposed strip is shown at 0.4 opacity, the bar
                        // contents are hidden and controlBarHide is set, which enables the show
                        // handlers below.
                        showControlBar.Opacity = 0.4d;
                        controlBar.Visibility = Visibility.Hidden;
                        LogTools.LOGGER_DEBUG("control bar hide");
                        storyHide.Stop();
                        storyHide.Clone();
                        controlBarHide = true;
                    });
                    storyHide.Begin();
                }
            };
            this.Dispatcher.BeginInvoke(action, new object[] { });
        }

        /// <summary>
        /// 设备状态检测
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeviceCheck_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Polls on a pool thread; only the first failing device in the order camera, speaker,
            // microphone gives a message, and when all selected devices pass, the method returns
            // without touching the UI.
            String errorMsg = "";
            if (deviceStatus.cameraSelect && !DeviceDetection.CheckCamera())
            {
                errorMsg = LanguageTools.GetResourceValue("IDS_WELOOK_CAMERAEXCEPTION").ToString();
                LogTools.LOGGER_ERROR("camera exception" + errorMsg);
            }
            else if (deviceStatus.speakerSelect && !DeviceDetection.CheckSpeaker())
            {
                errorMsg = LanguageTools.GetResourceValue("IDS_WELOOK_AUDIODEVICEEXCEPTION").ToString();
                LogTools.LOGGER_ERROR("speaker exception" + errorMsg);
            }
            else if (deviceStatus.micSelect && !DeviceDetection.CheckMicrophone())
            {
                errorMsg = LanguageTools.GetResourceValue("IDS_WELOOK_MICROPHONEEXCEPTION").ToString();
                LogTools.LOGGER_ERROR("Mic exception" + errorMsg);
            }
            else
            {
                return;
            }

            // Several failing polls may queue this action; the first stops the recording, the
            // isStopping check makes later stop calls return early, and IsActive keeps the dialog
            // from opening twice while active.
            Action action = () =>
            {
                ScreenRecordStop(false, false);
                // 弹出异常框
                if (!ExceptionScenario.GetInstance().IsActive)
                {
                    ExceptionScenario.GetInstance().SetExceptionScenarioText(errorMsg,
                        LanguageTools.GetResourceValue("IDS_WELOOK_PLAYVIDEO").ToString());
                    ExceptionScenario.GetInstance().ShowDialog();
                }
            };
            this.Dispatcher.BeginInvoke(action, new object[] { });
        }

        /// <summary>
        /// 磁盘空间监测，并停止录制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Action action = () =>
            {
                // 输出磁盘空间
                long freeStorage = CommonTools.GetHardDiskSpace();
                // The recording stops once GetHardDiskSpace returns less than 50, in that method's
                // unit; the tip is shown on each such tick until StopTimer halts this timer.
                if (freeStorage < 50)
                {
                    LogTools.LOGGER_WARN("Insufficient disk controls");
                    TipsView.GetInstance().SetTipText(LanguageTools.GetResourceValue("IDS_WELOOK_INSUFFICIENTMEMORYRECORDING").ToString(), true);
                    TipsView.GetInstance().Show();
                    if (this != null)
                    {
                        ScreenRecordStop(false, false);
                    }
                }
            };
            this.Dispatcher.BeginInvoke(action, new object[] { });
        }

        /// <summary>
        /// 调整控制栏与摄像头窗口的层级
        /// </summary>
        /// <param name="layerOrder"> 控制栏是否位于摄像头窗口之上 </param>
        private void WindowLayerOrder(bool layerOrder)
        {
            // Without a camera window there is nothing to order.
            if (camera == null)
            {
                return;
            }
            // 因摄像头句柄的子窗口，因此方向设置相反
            WindowInteropHelper camerahelper = new WindowInteropHelper(this);
            // The helper names are crossed: camerahelper wraps this bar and selfhelper wraps the
            // camera window.
            WindowInteropHelper selfhelper = new WindowInteropHelper(camera);
            // With true the camera window becomes the bar's owner, and an owned window stays above
            // its owner, so the bar is drawn over the camera; false reverses it, and each branch
            // first clears the other window's owner so the two never own each other at once.
            if (layerOrder)
            {
                selfhelper.Owner = IntPtr.Zero;
                camerahelper.Owner = selfhelper.Handle;
            }
            else
            {
                camerahelper.Owner = IntPtr.Zero;
                selfhelper.Owner = camerahelper.Handle;
            }
        }

        /// <summary>
        /// 更新摄像头状态
        /// </summary>
        /// <param name="cameraSwitch"> 摄像头显隐状态 </param>
        private void CameraSwitchStatus(bool cameraSwitch)
        {
            // 更新图片
            string filePath = IMAGE_PATH;
            // True means the preview is hidden, so the crossed-out camera icon is loaded from the
            // application's pack resources.
            if (cameraSwitch)
            {
                filePath = filePath + "ic_public_camera_unvisible@1.5x.png";
            }
            else
            {
                filePath = filePath + "ic_public_camera@1.5x.png";
            }
            imageCamera.Source = new BitmapImage(new Uri(filePath));
        }

        /// <summary>
        /// 点击控制栏的按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string buttonName = string.Empty;

            // 是否是按键点击事件
            bool isToolsButtonControl = sender is ToolsButton;
            // Clicks from anything other than a ToolsButton are ignored; the switch goes by the
            // button's Name, so a renamed button in XAML no longer reaches its case.
            if (isToolsButtonControl == false)
            {
                return;
            }

            ToolsButton toolsButton = sender as ToolsButton;
            if (toolsButton != null)
            {
                buttonName = toolsButton.Name;
            }
            switch (buttonName)
            {
                case "btnStop_Start":
                    // Pause and resume go through Debounce so a second click within 500 ms does
                    // not toggle again.
                    Debounce();
                    break;
                case "btnFinishScreenRecording":
                    LogTools.LOGGER_WARN("btnFinishScreenRecording stop");
                    // Finishing shows the completion popup with a thumbnail.
                    ScreenRecordStop(false, true);
                    break;
                case "btnCamera":
                    // Toggles the camera preview and its icon; see CameraSwitchScreenRecord.
                    CameraSwitchScreenRecord(cameraSwitch);
                    break;
            }
        }

        /// <summary>
        /// Toggles pause or resume once per burst of calls: when timerDbc is null it creates a
        /// one-shot 500 ms timer and toggles at once, while later calls only restart that timer;
        /// after 500 ms without a call, the timer is closed and set back to null, and the button is
        /// enabled again, so the next call toggles.
        /// </summary>
        public void Debounce()
        {
            lock (this)
            {
                    if (timerDbc == null)
                    {
                        timerDbc = new System.Timers.Timer(INTERVAL_PAUSE_TIME);
                        // AutoReset false makes the timer fire once per Start.
                        timerDbc.AutoReset = false;
                        WaitOrStartScreenRecord();

                        timerDbc.Elapsed += (o, e) =>
                        {
                            timerDbc.Stop();
                            timerDbc.Close();
                            timerDbc = null;
                            // Elapsed runs on a pool thread, so re-enabling the button that
                            // WaitOrStartScreenRecord disabled goes through the dispatcher.
                            Application.Current.Dispatcher.BeginInvoke(new Action(() => {  btnStop_Start.IsEnabled = true;  }));
                        };

                    }

                // Stop then Start restarts the 500 ms wait from this call.
                timerDbc.Stop();
                timerDbc.Start();
            }


        }


        /// <summary>
        /// 录制停止
        /// </summary>
        /// <param name="isShutDown"> 是否安全关闭 </param>
        /// <param name="showVideoPopup"> 是否显示录制完成弹窗 </param>
        public void ScreenRecordStop(bool isShutDown = false, bool showVideoPopup = true)
        {
            LogTools.LOGGER_DEBUG("Recorder Stop");
            // 双击停止录制失效
            if (!this.IsVisible || isStopping)
            {
                // The visibility check and isStopping let the method run once per recording; later
                // requests from the timers, dialogs or a double click return here.
                return;
            }
            // 处理标志位
            isStopping = true;
            // 摄像头停止显示
            if (camera != null)
            {
                camera.HideCameraVideo(false);
            }
            // 设备检测开关
            if (deviceCheck != null)
            {
                deviceCheck.Stop();
                // The device poll is stopped and detached so it cannot start another stop.
                deviceCheck.Elapsed -= DeviceCheck_Elapsed;
            }
            // 录制文件名 和 时间 传给消息中台
            string param = CommonTools.filePath + "\\" + CommonTools.fileName + '|' + timeSecond.ToString();
            // The message centre receives the file path and name joined by a backslash, then '|'
            // and the elapsed seconds, so a 90-second recording ends in |90; this is skipped in
            // -phone start-up mode.
            if ((string)Application.Current.Properties["start_up_mode"] != "-phone")
            {
                CommonTools.SendToMessageCenterUi(param);
            }
            if (timer != null)
            {
                LogTools.LOGGER_DEBUG("timer Stop");
                // Stopping the tick timer freezes timeSecond, which was already sent above.
                timer.Stop();
                timer.Elapsed -= TimeTick;
            }

            // 停止录制
            if (showVideoPopup)
            {
                // 获取停止录制缩略图
                ConstDefine.ImageType imageType = ConstDefine.ImageType.THUMBNAIL;
                // The thumbnail for the completion popup is taken before RecorderStop is queued
                // below.
                System.Drawing.Bitmap bitmap = CommonTools.BGRA32ToBitmap(imageType);
                // 显示弹窗(缩略图)
                RecorderVideoPopupWindow.GetInstance().ShowWnd(bitmap);
            }

            // Hiding the bar also makes later calls return at the IsVisible check.
            this.Hide();
            // 录制关闭
            ThreadPool.QueueUserWorkItem((object state) =>
            {
                LogTools.LOGGER_DEBUG("Recorder Stop");
                // RecorderStop runs on a pool thread so the UI thread is free meanwhile; StopTimer
                // and the optional shutdown run on the dispatcher only after it returns.
                CommonTools.RecorderStop();
                // 计时开关取消
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    StopTimer();
                    // 安全关闭程序
                    if (isShutDown)
                    {
                        // With isShutDown true the application exits only after the recorder has
                        // stopped.
                        Application.Current.Shutdown();
                    }
                }));
            });
            // 系统休眠恢复
            SystemSleepManagement.ResotreSleep();
        }
        /// <summary>
        /// 停止相关的计时器
        /// </summary>
        private void StopTimer()
        {
            // 磁盘空间限制停止
            if (timerDiskSpace != null)
            {
                // Only the disk and hide timers are stopped here; the tick and device timers were
                // already stopped in ScreenRecordStop, and StartTimerCheck creates new ones for
                // the next recording.
                timerDiskSpace.Stop();
                timerDiskSpace.Elapsed -= Timer_Elapsed;
            }
            // 控制栏隐藏计时开关
            if (timerHide != null)
            {
                timerHide.Stop();
                timerHide.Elapsed -= TimeTickHideWnd;
            }
        }
        /// <summary>
        /// 摄像头按钮状态
        /// </summary>
        /// <param name="isShow"> 是否显示 </param>
        private void CameraSwitchScreenRecord(bool isShow)
        {
            string filePath = IMAGE_PATH;
            // cameraSwitch false means the preview is showing, so this click hides it; true shows
            // it again, creating a camera window if none exists yet.
            if (cameraSwitch == false)
            {
                if (camera != null)
                {
                    camera.Hide();
                }
                filePath = filePath + "ic_public_camera_unvisible@1.5x.png";
            }
            else
            {
                if (camera == null)
                {
                    camera = new CameraVideo();
                    camera.ShowCameraVideo(true, false);
                }
                else
                {
                    camera.Show();
                }
                filePath = filePath + "ic_public_camera@1.5x.png";
            }
            // The flag flips after the preview changes; MouseEnterSetToolTip reads it to choose
            // the show or hide text.
            cameraSwitch = !cameraSwitch;
            imageCamera.Source = new BitmapImage(new Uri(filePath));
        }

        /// <summary>
        /// 执行开始录制，或暂停录制
        /// </summary>
        private void WaitOrStartScreenRecord()
        {
            string filePath = string.Empty;
            // Before StartTimerCheck has created the tick timer, the toggle does nothing.
            if (timer == null)
            {
                return;
            }
            // The button stays disabled until the Debounce timer fires about 500 ms later, even
            // when a recorder call below fails and returns early.
            btnStop_Start.IsEnabled = false;
            // waitStartSwitch true means recording is running, so this branch pauses.
            if (waitStartSwitch == true)
            {
                // 停止录制计数
                timer.Stop();
                // 暂停录制
                int ret = CommonTools.RecorderPause();
                // A nonzero result is a failure: it is logged, and waitStartSwitch and the icon
                // stay as they were.
                if (ret != 0)
                {
                    LogTools.LOGGER_ERROR("RecorderPause failed");
                    return;
                }
                else
                {
                    // 设置为false:暂停状态
                    waitStartSwitch = false;
                }
                // 暂停录制时间
                pauseStartTime = DateTime.Now.Ticks;
                // 暂停状态 绿色
                filePath = @"pack://application:,,,/WeLook;component/Resources/Image/ic_public_play@1.5x.png";
            }
            else
            {
                // Resume measures the pause as now minus pauseStartTime, for example 3 s gives
                // 30,000,000 ticks, which the next TimeTick adds to tickTime; on a nonzero result
                // nothing changes and the recording stays paused.
                int ret = CommonTools.RecorderResume();
                if (ret != 0)
                {
                    LogTools.LOGGER_ERROR("RecorderResume failed");
                    return;
                }
                // 暂停时间
                pauseTime = DateTime.Now.Ticks - pauseStartTime; // 这里计算出来的时间略小于实际暂停的时间
                // 开始录制计时
                timer.Start();
                // 开始录制状态 红色
                filePath = @"pack://application:,,,/WeLook;component/Resources/Image/ic_public_pause@1.5x.png";
                // 设置为true：等待录制状态
                waitStartSwitch = true;
            }
            // The play icon shows while paused and the pause icon while recording.
            imageSelect.Source = new BitmapImage(new Uri(filePath));
        }
        /// <summary>
        /// 控制栏的响应鼠标滑入事件
        /// </summary>
        private void mouseEnterControlBar(object sender, MouseEventArgs e)
        {
            // While the pointer is over the bar, TimeTickHideWnd does not hide it.
            mouseEnter = true;
        }
        /// <summary>
        /// 控制栏监听鼠标滑离事件
        /// </summary>
        private void mouseLeaveControlBar(object sender, MouseEventArgs e)
        {
            mouseEnter = false;
            // Resetting the count makes the bar hide about three seconds after the pointer leaves.
            mouseEnterTime = 0;
        }
        /// <summary>
        /// 控制栏恢复显示
        /// </summary>
        public void ControlBarShow()
        {
            LogTools.LOGGER_DEBUG("control bar show");

            // isShow stays true while a show animation runs, so repeated moves over the strip do
            // not start it twice; the completion handler clears it.
            if (isShow) { return; }
            isShow = true;

            Storyboard story = (Storyboard)this.Resources["ShowAction"];
            ThicknessAnimationUsingKeyFrames thiknessFrame = (ThicknessAnimationUsingKeyFrames)story.Children[0];
            EasingThicknessKeyFrame easingThicknessKeyFrame = (EasingThicknessKeyFrame)thiknessFrame.KeyFrames[0];
            // The first key frame starts from the margin the hide animation ended at, so the bar
            // slides back out from the 32-unit strip.
            easingThicknessKeyFrame.Value = new Thickness(DISPLAY_WIDTH_AFTER_HIDING - controlBarWidth, 0, controlBarWidth - DISPLAY_WIDTH_AFTER_HIDING, 0);
            controlBar.Visibility = Visibility.Visible;
            // The strip overlay becomes transparent while the bar contents become visible again.
            showControlBar.Opacity = 0.0d;
            story.Completed += ((q, w) =>
            {
                // State is reset only while the hide timer is stopped, as it is after a hide; this
                // restarts the three-second countdown and clears controlBarHide and isShow.
                if (!timerHide.Enabled)
                {
                    this.mouseEnterTime = 0;
                    timerHide.Start();
                    story.Stop();
                    story.Clone();
                    LogTools.LOGGER_DEBUG("control bar show OK");
                    controlBarHide = false;
                    isShow = false;
                }
            });
            story.Begin();

        }
        /// <summary>
        /// 鼠标进入时(显示内容消息)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MouseEnterSetToolTip(object sender, MouseEventArgs e)
        {
            // Tooltip text follows the state at the moment the pointer enters: pause or resume for
            // the start button, show or hide for the camera button.
            ToolsButton toolButton = sender as ToolsButton;
            if (toolButton == null)
            {
                return;
            }
            string buttonName = toolButton.Name;
            switch (buttonName)
            {
                case "btnStop_Start":   // 暂停/继续录制
                    if (waitStartSwitch == true)
                    {
                        SetToolTips(btnStop_Start, LanguageTools.GetResourceValue("IDS_WELOOK_PAUSE").ToString());
                    }
                    else
                    {
                        SetToolTips(btnStop_Start, LanguageTools.GetResourceValue("IDS_WELOOK_RESUME").ToString());
                    }
                    break;
                case "btnFinishScreenRecording":// 完成录制
                    SetToolTips(btnFinishScreenRecording, LanguageTools.GetResourceValue("IDS_WELOOK_STOP").ToString());
                    break;
                case "btnCamera":              // 摄像头开关
                    if (cameraSwitch == true)
                    {
                        SetToolTips(btnCamera, LanguageTools.GetResourceValue("IDS_WELOOK_SHOWCAM").ToString());
                    }
                    else
                    {
                        SetToolTips(btnCamera, LanguageTools.GetResourceValue("IDS_WELOOK_HIDECAM").ToString());
                    }
                    break;
            }
        }
        /// <summary>
        /// 设定用户鼠标滑入时tip的显示消息
        /// </summary>
        /// <param name="elemet"> 按键控件 </param>
        /// <param name="toolTipText"> 控件文本值 </param>
        private void SetToolTips(FrameworkElement elemet, string toolTipText)
        {
            // An empty resource string leaves the button's tooltip unchanged.
            if (toolTipText == "")
            {
                LogTools.LOGGER_ERROR("tool TipText is null");
                return;
            }

            // 关闭菜单右对齐，保证提示框位置正确
            if (SystemParameters.MenuDropAlignment)
            {
                // With right-aligned menus set in Windows, WPF opens popups such as tooltips on
                // the other side; the private static field behind
                // SystemParameters.MenuDropAlignment is set to false by reflection for the whole
                // application so the placement below holds.
                Type t = typeof(SystemParameters);
                FieldInfo field = t.GetField("_menuDropAlignment", BindingFlags.NonPublic | BindingFlags.Static);
                field.SetValue(null, false);
            }

            FrameworkElement frameworkElement = elemet as FrameworkElement;
            ToolTip toolTip = new ToolTip();
            toolTip.Style = this.FindResource("DefaultToolTipStyle") as Style;
            // The placement rectangle starts 8 units left of the button at its bottom edge with
            // Bottom placement; these values reach the tooltip through its DataContext.
            toolTip.DataContext = new ToolTipModel
            {
                ToolTipText = toolTipText,
                TipPlacementRectangle = new Rect(-8, elemet.ActualHeight, 0, 0),
                TipPlacement = PlacementMode.Bottom
            };
            // A new ToolTip replaces the previous one on every mouse entry.
            frameworkElement.ToolTip = toolTip;
        }
        /// <summary>
        /// 鼠标的点击控制栏(左键唤醒隐藏的控制栏)
        /// 属于应用范围内的唤醒
        /// </summary>
        /// <param name="sender"> 鼠标响应sender </param>
        /// <param name="e"> 鼠标事件events </param>
        private void mouseLeftControlBarShow(object sender, MouseButtonEventArgs e)
        {
            // A click restores the bar only while it is hidden.
            if (controlBarHide == false)
            {
                return;
            }

            LogTools.LOGGER_DEBUG("Mouse left show control bar");
            ControlBarShow();
        }
        /// <summary>
        /// 鼠标移入露出区域时唤起控制栏的显示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowControlBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (controlBarHide == false)
            {
                return;
            }
            LogTools.LOGGER_DEBUG("Mouse move show control bar");
            System.Drawing.Point p = System.Windows.Forms.Control.MousePosition;
            // Right after a hide, a move can be reported with the pointer still where it was;
            // comparing with hidePoint keeps the bar hidden until the pointer really moves.
            if (p.X == hidePoint.X && p.Y == hidePoint.Y)
            {
                LogTools.LOGGER_DEBUG("The mouse position is not changed.");
                return;
            }
            ControlBarShow();
        }
    }
}
