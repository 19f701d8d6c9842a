/*
 * Shows and hides a corner pop-up bar with two buttons in response to pen events, display power
 * messages, session lock changes and a global low-level mouse hook. Pen events arrive through the
 * Prism event aggregator into HandleThpEvent, which starts EnterAnimation or ExitAnimation. Both
 * of these run Animate, which sets the state to Animating and, when it completes, pins the final
 * position and moves the state to Shown or Ready. While the bar is shown or being dragged, the
 * mouse hook sends button-down, move and button-up messages to handlers that dismiss, drag or
 * settle it. Every window position comes from CalculateLocation, which maps a point near the
 * top-right corner to the window's top-left corner.
 */
using Microsoft.Win32;
using PenKit.Controls;
using PenKit.Event;
using PenUtils;
using Prism.Ioc;
using Prism.Events;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace PenKit.Views
{
    /// <summary>
    /// Interaction logic for NavigationBar.xaml
    /// </summary>
    public partial class NavigationBar : Window
    {
        /// <summary>
        /// States of the bar. HandleThpEvent acts only in Ready and Shown, so pen events that
        /// arrive during Animating or a drag (MouseMove) are dropped.
        /// </summary>
        private enum State
        {
            Ready,
            Shown,
            Animating,
            MouseMove,
            Closed
        }

        #region Property
        /// <summary>
        /// Milliseconds for the position and scale parts of the enter and exit animations. The
        /// opacity parts are given their own, shorter durations.
        /// </summary>
        private const double AnimationDuration = 400;
        /// <summary>
        /// Scale of the circle when it is fully hidden. During a drag the scale is interpolated
        /// between this value and 1 according to opacity.
        /// </summary>
        private const double Scale = 1.6;
        private State state;

        /// <summary>
        /// Hidden anchor at the top-right corner of the work area. CalculateLocation turns it into
        /// a window position that lies mostly above the screen.
        /// </summary>
        private Point OriginalPoint
        {
            get => new Point(SystemParameters.WorkArea.Right, 0);
        }

        /// <summary>
        /// Shown anchor on the corner's diagonal, the same distance from the right edge and from
        /// the top: 41 × √50 ≈ 289.9 units each way.
        /// </summary>
        private Point FinalPoint
        {
            get => new Point(
                SystemParameters.WorkArea.Right - Math.Sqrt(41 * 41 * 50),
                Math.Sqrt(41 * 41 * 50));
        }

        /// <summary>
        /// Every assignment is logged. When the state changes to Shown or MouseMove, Topmost is
        /// switched off and on again on the UI thread to lift the window back above other topmost
        /// windows. Assigning the value the state already has only logs.
        /// </summary>
        private State NavigationState
        {
            get => state;
            set
            {
                Logger.LoggerInfo(string.Format("previouse state:{0}, new state: {1}", state, value));
                if (state != value)
                {   
                    if (value == State.Shown || value == State.MouseMove)
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            this.Topmost = false;
                            this.Topmost = true;
                        });
                    }
                    state = value;
                }
            }
        }
        /// <summary>
        /// Handle returned by SetWindowsHookEx. A value of 0 means no hook is installed, and both
        /// AddMouseHook and RemoveMouseHook test for it.
        /// </summary>
        private int handleMouseHook;
        /// <summary>
        /// Keeps the hook delegate referenced, so the garbage collector cannot reclaim it while
        /// native code still holds the callback.
        /// </summary>
        private NativeMethods.HookProc mouseHookProcFunc;
        /// <summary>
        /// Event that is replayed through HandleThpEvent when the window finishes loading.
        /// </summary>
        internal ThpEventTypes thpEventType;
        private IContainerProvider container;
        public event EventHandler NavigationBarShown;
        /// <summary>
        /// Cleared when a power notification reports that the display is off. While it is false,
        /// HandleThpEvent ignores every pen event.
        /// </summary>
        private bool isMonitorOn = true;
        #endregion

        #region function  
        public NavigationBar(IEventAggregator aggregator, IContainerProvider container)
        {
            Logger.LoggerInfo("Initialize NavigationBar");
            InitializeComponent();
            this.container = container;
            // The handler runs on the UI thread. The final true keeps a strong reference, so the
            // subscription is not dropped by garbage collection.
            aggregator.GetEvent<ThpEvent>().Subscribe(HandleThpEvent, ThreadOption.UIThread, true);
        }

        HwndSource source;

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The window handle exists only from this point, so the message hook and the
            // display-state power notification are registered here rather than in the constructor.
            source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(WndProc);
            NativeMethods.RegisterPowerSettingNotification(source.Handle, ref NativeMethods.GUID_CONSOLE_DISPLAY_STATE, NativeMethods.DEVICE_NOTIFY_WINDOW_HANDLE);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            IntPtr resultPtr = IntPtr.Zero;
            try
            {
                switch (msg)
                {
                    // Returning 1 with handled set stops WPF from passing the power broadcast on.
                    // An exception leaves the message unhandled with a result of 0.
                    case NativeMethods.WM_POWERBROADCAST:
                        ProcessPowerSettingEvent(hwnd, wParam, lParam);
                        handled = true;
                        resultPtr = new IntPtr(1);
                        break;
                    default:
                        handled = false;
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.LoggerError("NavigationBar-WndProc-Error:" + ex.Message);
                handled = false;
            }
            // Marks the message as processed
            return resultPtr;
        }
        /// <summary>
        /// Processes the power setting event.
        /// </summary>
        /// <param name="hwnd">The window handle.</param>
        /// <param name="wParam">if wParam is 32787 then lParam is pointer to POWERBROADCAST_SETTING struct, else lParam is null</param>
        /// <param name="lParam"> Call of RegisterPowerSettingNotification with uint.guid = GUID_CONSOLE_DISPLAY_STATE, else lParam is null </param>
        private void ProcessPowerSettingEvent(IntPtr hwnd, IntPtr wParam, IntPtr lParam)
        {
            try
            {
                // Only PBT_POWERSETTINGCHANGE carries a POWERBROADCAST_SETTING in lParam; other
                // power events are ignored.
                var eventType = wParam.ToInt64();
                if (eventType == NativeMethods.PBT_POWERSETTINGCHANGE)
                {
                    if (Marshal.PtrToStructure(lParam, typeof(NativeMethods.POWERBROADCAST_SETTING)) is NativeMethods.POWERBROADCAST_SETTING fields)
                    {
                        if (NativeMethods.GUID_CONSOLE_DISPLAY_STATE == fields.PowerSetting)
                        {   
                            // Bool pointer, point to display state, 
                            // 0: screen is off; 
                            // 1: screen is on; 
                            // 2: dimmed; 
                            isMonitorOn = ((uint)fields.Data) != 0;
                            // Dimmed (2) counts as on, so only 0 closes the bar. No animation is
                            // started when the display comes back on.
                            if (!isMonitorOn)
                            {
                                ExitAnimation();
                            }
                            Logger.LoggerInfo($"Monitor state changed: {fields.Data} " + "(0x0 = off, 0x1 = on, ox2 = dimmed)");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LoggerError("NavigationBar-ProcessPowerSettingEvent-Error:" + ex.Message);
            }

        }
        /// <summary>
        /// Window loaded event hanlder
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event args</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Logger.LoggerInfo("MainWindowLoaded Start");
                // Subscribed here and removed in OnClosing, because the static SystemEvents event
                // would otherwise keep the window alive.
                SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;
                SetBarAdjustedFont();
                // Parks the window at the hidden anchor before any event is handled.
                Point loactionPoint = CalculateLocation(OriginalPoint);
                Left = loactionPoint.X;
                Top = loactionPoint.Y;
                HandleThpEvent(thpEventType);
                WindowEx.ShowOnAltTabScreen(this);
            }
            catch (Exception ex)
            {
                Logger.LoggerError(ex.GetType().Name + " thrown while loading navigation bar, exception message:\n" + ex.Message);
            }
        }
        /// <summary>
        /// System_Event触发的事件
        /// 锁屏幕和解锁屏幕的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            Logger.LoggerInfo(string.Format("SessionSwitch reason: {0}, navigationbar window state: {1}", e.Reason, state));
            // Only a bar in Shown is affected. Locking drops it from the topmost layer, and
            // unlocking restores it.
            if (this.NavigationState != State.Shown)
            {
                return;
            }

            // SystemEvents can raise this event on another thread. When the call is not on the UI
            // thread, the method calls itself again through the dispatcher.
            if (this.Dispatcher.CheckAccess())
            {
                switch (e.Reason)
                {
                    case SessionSwitchReason.SessionLock:
                        this.Topmost = false;
                        break;
                    case SessionSwitchReason.SessionUnlock:
                        this.Topmost = true;
                        break;
                    default: break;
                }
            }
            else
            {
                this.Dispatcher.Invoke(() =>
                {
                    SystemEvents_SessionSwitch(sender, e);
                });
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            Logger.LoggerInfo("Closing navigationbar windows, removing SessionSwitch event handler");
            SystemEvents.SessionSwitch -= SystemEvents_SessionSwitch;
        }
        /// <summary>
        /// ThpEvent触发的函数
        /// </summary>
        /// <param name="thpEvent">ThpEvent触发的枚举类型，包含了笔在PenCentral中的按压和移动</param>
        public void HandleThpEvent(ThpEventTypes thpEvent)
        {
            Logger.LoggerWarn($"Current state = {NavigationState}," +
                $" event: {thpEvent}, LeftButton: {Mouse.LeftButton}");
            // A display reported off blocks every event, including a double-click that would close
            // the bar.
            if (!isMonitorOn)
            {
                Logger.LoggerWarn("isMonitorOn=false, Operation blocked.");
                return;
            }

            // Enter, Disconnect and Erase are dropped here, as is any event arriving while the bar
            // is animating, being dragged or closed.
            if (thpEvent == ThpEventTypes.Enter ||
                thpEvent == ThpEventTypes.Disconnect ||
                thpEvent == ThpEventTypes.Erase ||
                (NavigationState != State.Ready && NavigationState != State.Shown))
                return;
            // The display topology is checked only before opening. An unsupported topology shows a
            // PromptWindow resolved from the container instead of the bar.
            if (NavigationState == State.Ready)
            {
                if (!ValidateMonitors())
                {
                    this.container?.Resolve<PromptWindow>()?.Show();
                    return;
                }
            }

            switch (thpEvent)
            {
                // A double-click toggles the bar: Ready opens it and Shown closes it. A touch-down
                // only opens it.
                case ThpEventTypes.DoubleClick:
                    if (NavigationState == State.Ready)
                    {
                        this.EnterAnimation();
                    }
                    else
                    {
                        this.ExitAnimation();
                    }
                    break;
                case ThpEventTypes.TouchDown:
                case ThpEventTypes.Enter:
                    if (NavigationState == State.Ready)
                    {
                        this.EnterAnimation();
                    }
                    break;
                case ThpEventTypes.Move:
                case ThpEventTypes.Out:
                    break;
                default:
                    break;
            }
        }

        private bool ValidateMonitors()
        {
            // Accepts only the external and PC-screen topologies reported by MonitorApi. Any other
            // value is logged and rejected.
            DisplayConfigTopology displayConfigTopology = MonitorApi.QueryDisplayConfigTopology();
            if (displayConfigTopology == DisplayConfigTopology.DISPLAYCONFIG_TOPOLOGY_EXTERNAL ||
                displayConfigTopology == DisplayConfigTopology.DISPLAYCONFIG_TOPOLOGY_PC_SCREEN_COIL)
            {
                return true;
            }
            else
            {
                Logger.LoggerError($"The current display config topology {displayConfigTopology} is not supported");
                return false;
            }
        }
        /// <summary>
        /// 将PenKit移动到指定位置
        /// </summary>
        private void ShowToMousePoint()
        {
            // Places the bar under the pen, offset 50 left and 50 down, and starts a drag in
            // MouseMove. Opacity and scale are set from how far the bar sticks out above the
            // screen. Example with Height 200: Top = -141.4 gives opacity 1 - 141.4/200 ≈ 0.29 and
            // scale 1.6 - 0.6 × 0.29 ≈ 1.42.
            InitializeButtons();
            Show();
            Point mousePoint = this.GetMousePoint();
            Point point = this.CalculateLocation(mousePoint) + new Vector(-50, 50);
            this.Left = point.X;
            this.Top = point.Y;
            double opacity = 1 - Math.Abs(this.Top) / this.Height;
            this.myCanvas.Opacity = opacity;
            this.scaleTransform.ScaleX = Scale - (Scale - 1) * opacity;
            this.scaleTransform.ScaleY = Scale - (Scale - 1) * opacity;
            NavigationState = State.MouseMove;
            // The hook must be running so that moves and the button release reach HandleMouseMove
            // and HandleMouseLeftButtonUp.
            AddMouseHook();
            Logger.LoggerInfo($"Navigate to {point}, opacity={opacity}, scale={Scale - (Scale - 1) * opacity}");
        }

        private void HandleMouseMove()
        {
            try
            {
                // Hook messages arrive in every state, but only a drag moves the window.
                if (NavigationState != State.MouseMove) return;
                Point mousePoint = this.GetMousePoint();
                Point point = CalculateLocation(mousePoint) + new Vector(-50, 50);
                // The drag ends once the computed position has its top inside the screen (Y ≥ 0)
                // or sits a full width left of the work area's right edge. The bar then snaps to
                // the shown anchor at full opacity and scale 1, without animation.
                if (point.Y >= 0 || point.X <= SystemParameters.WorkArea.Right - this.Width)
                {
                    // When the pen is moved to the bar, go into Shown state.
                    point = CalculateLocation(FinalPoint);
                    this.Top = point.Y;
                    this.Left = point.X;
                    this.myCanvas.Opacity = 1;
                    this.scaleTransform.ScaleX = 1;
                    this.scaleTransform.ScaleY = 1;
                    NavigationState = State.Shown;
                    // Shown is entered here without Animate, so the deactivation handler and the
                    // hook are attached here, as EnterAnimation does on completion.
                    this.Deactivated += Window_Deactivated;
                    AddMouseHook();
                }
                else
                {
                    this.Left = point.X;
                    this.Top = point.Y;
                    // Uses the same fade and scale rule as ShowToMousePoint: the higher the bar
                    // sits above the screen, the fainter and larger it is.
                    double opacity = 1 - Math.Abs(this.Top) / this.Height;
                    this.myCanvas.Opacity = opacity;
                    this.scaleTransform.ScaleX = Scale - (Scale - 1) * opacity;
                    this.scaleTransform.ScaleY = Scale - (Scale - 1) * opacity;
                }
            }
            catch (Exception ex)
            {
                Logger.LoggerError(ex.GetType().Name + " thrown while handling pen moving, exception message:\n" + ex.Message);
            }
        }

        private void HandleMouseLeftButtonUp()
        {
            Logger.LoggerInfo($"LeftButton.State={Mouse.LeftButton}, " +
                $"Mouse.Position={GetMousePoint()}, Top={Top}, Left={Left}");
            if (NavigationState != State.MouseMove)
                return;
            Point point;
            Action action;
            double opacity = 0;
            // Height - |Top| > ¾·Height means less than a quarter of the bar is above the screen.
            // With Height 200, Top = -40 gives 160 > 150, so the bar settles at the shown anchor.
            // Top = -80 gives 120, so it slides back and hides.
            if (this.Height - Math.Abs(this.Top) > this.Height / 4 * 3)
            {
                Logger.LoggerInfo("Enter animation");
                point = CalculateLocation(FinalPoint);
                opacity = 1;
                action = () =>
                {
                    NavigationState = State.Shown;
                    AddMouseHook();
                };
            }
            else
            {
                Logger.LoggerInfo("exit animation");
                point = CalculateLocation(OriginalPoint);
                opacity = 0;
                action = () =>
                {
                    NavigationState = State.Ready;
                    RemoveMouseHook();
                    this.Deactivated -= Window_Deactivated;
                    Hide();
                };
            }
            // Both outcomes animate over 100 ms to scale 1. Only the target position, the opacity
            // and the completion step differ.
            Animate(point, 100, 100, 1, opacity, action);
        }
        /// <summary>
        /// 获取鼠标的位置
        /// </summary>
        /// <returns>鼠标所在的位置</returns>
        private Point GetMousePoint()
        {
            double xValue = 0;
            double yValue = 0;
            // GetCursorPos returns pixels, so the result is divided by the GlobalParameters scale
            // factors to match the units of Left and Top. The WPF mouse position, divided the same
            // way, is the fallback when the call fails.
            if (NativeMethods.GetCursorPos(out Win32Point windowsPoint))
            {
                xValue = windowsPoint.X / GlobalParameters.ScaleFactorInXAxis;
                yValue = windowsPoint.Y / GlobalParameters.ScaleFactorInYAxis;
            }
            else
            {
                Point point = this.PointToScreen(Mouse.GetPosition(this));
                xValue = point.X / GlobalParameters.ScaleFactorInXAxis;
                yValue = point.Y / GlobalParameters.ScaleFactorInYAxis;
            }
            return new Point(xValue, yValue);
        }
        /// <summary>
        /// 计算笔按下的位置
        /// </summary>
        /// <param name="point">鼠标的位置</param>
        /// <returns>窗口最左上角所在的位置</returns>
        private Point CalculateLocation(Point point)
        {
            // d is the pen's distance from the corner: the smaller of its distances to the right
            // edge and to the top, clamped to 0..Height. r is Height/√2. Example for a 200 × 200
            // window, where r ≈ 141.4: OriginalPoint gives d = 0 and a result of (Right - 58.6,
            // -141.4), mostly above the screen. FinalPoint gives d = 289.9, clamped to 200, and a
            // result of (Right - 258.6, 58.6).
            double d = SystemParameters.WorkArea.Right - point.X;
            d = Math.Min(Math.Max(0, Math.Min(Math.Abs(d), Math.Abs(point.Y))), this.Height);
            double r = Math.Sqrt(this.Height * this.Height / 2);
            return new Point(
                SystemParameters.WorkArea.Right - (this.Width - r + d), d - r);
        }

        private DoubleAnimation GenerateAnimation(
            double from,
            double to,
            double duration,
            DependencyObject target,
            PropertyPath targetProperty,
            FillBehavior fillBehavior = FillBehavior.HoldEnd,
            EasingFunctionBase easingFunction = null
            )
        {
            // HoldEnd keeps the end value after the animation finishes, until Animate's completion
            // handler clears it.
            DoubleAnimation doubleAnimation = new DoubleAnimation()
            {
                From = from,
                To = to,
                Duration = TimeSpan.FromMilliseconds(duration),
                AutoReverse = false,
                FillBehavior = fillBehavior,
                EasingFunction = easingFunction
            };
            Storyboard.SetTarget(doubleAnimation, target);
            Storyboard.SetTargetProperty(doubleAnimation, targetProperty);
            return doubleAnimation;
        }

        /// <summary>
        /// 道标移动的函数
        /// </summary>
        /// <param name="targetPoint">道标移动的目标位置</param>
        /// <param name="opacity">最终的不透明度</param>
        /// <param name="scale">最终缩放的大小</param>
        /// <param name="onCompleted">动画播放完成的回调函数</param>
        private void Animate(Point targetPoint, double duration, double opacityDuration, double scale, double opacity, Action onCompleted = null)
        {
            // Position and scale share the duration and the cubic easing. Opacity runs linearly
            // over its own duration, which for the exit animation (250 ms) is shorter than the
            // motion (400 ms).
            CubicEase cubicEase = new CubicEase() { EasingMode = EasingMode.EaseInOut };
            Storyboard storyboard = new Storyboard();

            DoubleAnimation toTop = GenerateAnimation(this.Top, targetPoint.Y, duration, this, new PropertyPath(Window.TopProperty), easingFunction: cubicEase);
            storyboard.Children.Add(toTop);

            DoubleAnimation toLeft = GenerateAnimation(this.Left, targetPoint.X, duration, this, new PropertyPath(Window.LeftProperty), easingFunction: cubicEase);
            storyboard.Children.Add(toLeft);

            DoubleAnimation toOpacity = GenerateAnimation(myCanvas.Opacity, opacity, opacityDuration, myCanvas, new PropertyPath(Canvas.OpacityProperty));
            storyboard.Children.Add(toOpacity);

            DoubleAnimation toScaleX = GenerateAnimation(scaleTransform.ScaleX, scale, duration, PathCircle, new PropertyPath("RenderTransform.ScaleX"), easingFunction: cubicEase);
            storyboard.Children.Add(toScaleX);

            DoubleAnimation toScaleY = GenerateAnimation(scaleTransform.ScaleY, scale, duration, PathCircle, new PropertyPath("RenderTransform.ScaleY"), easingFunction: cubicEase);
            storyboard.Children.Add(toScaleY);

            Logger.LoggerInfo(string.Format("ScreenSize={0}, ", SystemParameters.WorkArea.Size) +
                $"Left({this.Left} => {targetPoint.X}), Top({this.Top} => {targetPoint.Y}), " +
                $"Scale({this.scaleTransform.ScaleX} => {scale}), Opacity({this.myCanvas.Opacity} => {opacity})");

            // Set before the storyboard starts, so pen events, hook messages, deactivation and
            // location snapping are all ignored while it runs.
            NavigationState = State.Animating;
            storyboard.Completed += (object sender, System.EventArgs e) =>
            {
                // The animations are cleared first because a held animation value overrides local
                // values. The final values are then written as local values, and only after that
                // does the callback set the next state.
                this.BeginAnimation(Window.TopProperty, null);
                this.BeginAnimation(Window.LeftProperty, null);
                this.myCanvas.BeginAnimation(Window.OpacityProperty, null);
                this.scaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, null);
                this.scaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, null);
                this.Top = targetPoint.Y;
                this.Left = targetPoint.X;
                this.myCanvas.Opacity = opacity;
                this.scaleTransform.ScaleX = scale;
                this.scaleTransform.ScaleY = scale;
                onCompleted?.Invoke();
            };
            storyboard.Begin();
        }
        /// <summary>
        /// 根据Snnipet界面和Annotate界面的可视情况，对PenKit上按钮的Enable属性进行设置
        /// 初始状态下点击按钮应该为可点击的状态
        /// 显示Snippet界面，将截图模板置灰
        /// 显示Annotate界面，将注释模板置灰
        /// </summary>
        private void InitializeButtons()
        {
            // Checked in the order Annotate, Snippet, Topping, and the first visible window
            // decides. A visible Annotate disables the annotate button; a visible Snippet or
            // Topping disables the snippet button; if none is visible, both buttons are enabled.
            Annotate annotate = FrameworkElementHelper.GetWindow<Annotate>(Application.Current);
            if (annotate != null && annotate.IsVisible == true)
            {
                this.annotateButton.IsEnabled = false;
                this.snippetButton.IsEnabled = true;
                Logger.LoggerWarn("Annotate window is visible");
                return;
            }

            Snippet snippet = FrameworkElementHelper.GetWindow<Snippet>(Application.Current);
            if (snippet != null && snippet.IsVisible == true)
            {
                this.annotateButton.IsEnabled = true;
                this.snippetButton.IsEnabled = false;
                Logger.LoggerWarn("Snippet window is visible");
                return;
            }

            Topping topping = FrameworkElementHelper.GetWindow<Topping>(Application.Current);
            if (topping != null && topping.IsVisible == true)
            {
                this.annotateButton.IsEnabled = true;
                this.snippetButton.IsEnabled = false;
                Logger.LoggerWarn("Topping window is visible");
                return;
            }

            Logger.LoggerWarn("No window is visible");
            this.annotateButton.IsEnabled = true;
            this.snippetButton.IsEnabled = true;
        }

        private void EnterAnimation()
        {
            // The buttons are set and NavigationBarShown is raised before the window slides from
            // its current position to the shown anchor at full opacity and scale 1.
            InitializeButtons();
            this.Show();
            NavigationBarShown?.Invoke(this, new System.EventArgs());
            Point point = CalculateLocation(FinalPoint);
            Animate(point, AnimationDuration, 100, 1, 1, () =>
            {
                // The hook and the deactivation handler start only after the animation, so clicks
                // and focus loss during the slide do not close the bar.
                NavigationState = State.Shown;
                AddMouseHook();
                this.Deactivated += Window_Deactivated;
            });
        }
        internal void ExitAnimation(Action onCompleted = null)
        {
            // Slides to the hidden anchor, grows to Scale and fades out over 250 ms. Only when
            // that finishes does the bar return to Ready, drop the hook and handler, hide, and
            // then run onCompleted.
            Point point = CalculateLocation(OriginalPoint);
            Animate(point, AnimationDuration, 250, Scale, 0, () =>
            {
                NavigationState = State.Ready;
                RemoveMouseHook();
                this.Deactivated -= Window_Deactivated;
                this.Hide();
                onCompleted?.Invoke();
            });
        }
        #endregion
        #region HookMouseMove
        /// <summary>
        /// 添加鼠标勾子
        /// </summary>
        private void AddMouseHook()
        {
            /// WH_MOUSE_LL = 14; 钩子类型，鼠标低级钩子
            /// mouseHookProcFunc 即 HOOKPROC 函数委托，对于 WH_MOUSE_LL 类型而言，定义的一个鼠标的本质处理函数
            /// 
            /// GetHINSTANCE(): 返回加载指定模块的 HINSTANCE（运行库实例句柄，非 Winform 界面实例句柄）
            /// Assembly.GetExecutingAssembly().GetModules()[0]: 返回 Assembly 中的第一个模块（没有重载则返回全部模块）
            /// GetExecutingAssembly(): 返回当前执行代码的 Assembly
            /// 
            /// threadID = 0: 线程标识符，将 hook 程序应用于 thread，则传递加载指定模块的线程 Id ，若为 0 则表示 windows hook 程序对应于所有存在的线程
            if (handleMouseHook != 0)
            {
                return;
            }
            // A hook that is already installed is never doubled. The delegate is created once and
            // reused for every later install.
            if (mouseHookProcFunc == null)
            {
                mouseHookProcFunc = new NativeMethods.HookProc(MouseHookProc);
            }
            // Thread id 0 makes this a global low-level hook. Its callback is delivered through
            // this thread's message loop, so the handlers run on the UI thread.
            handleMouseHook = NativeMethods.SetWindowsHookEx(
                NativeMethods.WH_MOUSE_LL,
                mouseHookProcFunc,
                Marshal.GetHINSTANCE(Assembly.GetExecutingAssembly().GetModules()[0]),
                0);
        }
        /// <summary>
        /// 卸载鼠标钩子
        /// </summary>
        private void RemoveMouseHook()
        {
            if (handleMouseHook == 0)
            {
                return;
            }
            // Resetting the handle to 0 lets AddMouseHook install a new hook later.
            NativeMethods.UnhookWindowsHookEx(handleMouseHook);
            Logger.LoggerInfo("Unmount hook complete.");
            handleMouseHook = 0;
        }
        /// <summary>
        /// 判断鼠标点击是否在PenKit的两个btn之外
        /// </summary>
        /// <param name="p">当前屏幕上的点击坐标</param>
        /// <param name="btn">自定义的按钮</param>
        /// <returns>bool类型，标识该点是否在按钮之外</returns>
        bool IsClickedOutTargetButton(Win32Point p, CustomButton btn)
        {
            // PointFromScreen turns the screen position into the button's own coordinates. The
            // point counts as outside if it falls beyond 0..ActualWidth or 0..ActualHeight on
            // either axis.
            System.Windows.Point point = new Point(p.X, p.Y);
            point = btn.PointFromScreen(point);
            Logger.LoggerDebug($"PressButtonPoint: { point.X},{ point.Y}");
            // 控件和鼠标当前位置的坐标差值
            if (point.X < 0 || point.Y < 0 || point.Y > btn.ActualHeight || point.X > btn.ActualWidth)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 用来监测鼠标的按压操作
        /// </summary>
        private void CheckDownPointIsDeactivated()
        {
            // Reads the field directly rather than the property. Only a fully shown bar is closed
            // by a click.
            if (state != State.Shown)
            {
                Logger.LoggerInfo("Window is animating to show or hide");
                return;
            }
            if (!NativeMethods.GetCursorPos(out Win32Point p))
            {
                Logger.LoggerError("GetCursorPos error.");
                return;
            }

            bool isOuterSnippetBtn = IsClickedOutTargetButton(p, this.snippetButton);
            bool isOuterAnnotateBtn = IsClickedOutTargetButton(p, this.annotateButton);
            // A press inside either button leaves the bar open, so the button can handle it. A
            // press anywhere else starts ExitAnimation.
            if (isOuterSnippetBtn && isOuterAnnotateBtn)
            {
                Logger.LoggerDebug("Mouse Click out of PenKit TargetButton.");
                ExitAnimation();
                return;
            }
        }
        /// <summary>
        /// 钩子函数，传入的参数：wParam，表示按下的鼠标键；lParam 是提供系统事件具体数据的结构体指针
        /// </summary>
        /// <param name="nCode">进行鼠标钩取的 HookProc 函数代码</param>
        /// <param name="wParam">键盘所按下的按键值</param>
        /// <param name="lParam">发生事件的信息</param>
        /// <returns>调用当前钩子处理过程中的下一个钩子</returns>
        private int MouseHookProc(int nCode, int wParam, IntPtr lParam)
        {
            // Negative codes are not processed. Every message, handled or not, is passed to
            // CallNextHookEx, so other hooks and applications still receive the mouse input.
            if (nCode >= 0)
            {
                switch (wParam)
                {
                    case NativeMethods.WM_LBUTTONDOWN:
                        CheckDownPointIsDeactivated();
                        break;
                    case NativeMethods.WM_MOUSEMOVE:
                        HandleMouseMove();
                        break;
                    case NativeMethods.WM_LBUTTONUP:
                        HandleMouseLeftButtonUp();
                        break;
                }
            }
            return NativeMethods.CallNextHookEx(handleMouseHook, nCode, wParam, lParam);
        }
        #endregion
        #region checkToastWindowCloseState
        // 设置由于界面的缩放，导致控件的Content显示不全
        private void SetBarAdjustedFont()
        {
            // Both buttons get the smaller of their two minimum font sizes, so the text is the
            // same size on each.
            var snippetBtnTextFontSize = this.snippetButton.MinTextFonstSize;
            var annotateBtnTextFontSize = this.annotateButton.MinTextFonstSize;
            // 两个按钮选择最小的字体进行设置
            var fontSize = snippetBtnTextFontSize > annotateBtnTextFontSize ? annotateBtnTextFontSize : snippetBtnTextFontSize;
            this.annotateButton.FontSize = fontSize;
            this.snippetButton.FontSize = fontSize;
        }
        /// <summary>
        /// 当PenKit不为焦点时，自动退出PenKit
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Deactivated(object sender, System.EventArgs e)
        {
            Logger.LoggerInfo("Window_Deactivated");
            // Ignored unless the state is Shown, so losing focus during a slide or a drag does not
            // start a second animation.
            if (state != State.Shown)
            {
                Logger.LoggerInfo("animation started to show or hide window");
                return;
            }
            //  退出特效
            ExitAnimation();
        }

        /// <summary>
        /// 浮标位置改变时候触发
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void Window_LocationChanged(object sender, System.EventArgs e)
        {
            // In Ready and Shown, any move is undone by snapping back to the matching anchor.
            // During Animating and MouseMove the window moves freely.
            switch (NavigationState)
            {
                case State.Ready:
                    Point point = CalculateLocation(OriginalPoint);
                    this.Top = point.Y;
                    this.Left = point.X;
                    break;
                case State.Shown:
                    point = CalculateLocation(FinalPoint);
                    this.Top = point.Y;
                    this.Left = point.X;
                    break;
            }
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Undoes OnSourceInitialized: stops the power notification, removes the message hook
            // and releases the source.
            if (source != null)
            {
                NativeMethods.UnregisterPowerSettingNotification(source.Handle);
                source?.RemoveHook(WndProc);
                source?.Dispose(); source = null;
            }
        }
        #endregion
    }
}
