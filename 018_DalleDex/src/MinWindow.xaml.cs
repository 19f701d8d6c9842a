/*
 * Shows a small always-on-top window in place of the main window, and brings the main window back
 * when the user hovers over it, clicks it or drags onto it. GetInstance creates the single
 * instance and captures the main window. SetLocation centers this window on the main window's top
 * edge. MainWindowShow does the reverse: it places the main window, starts its slide-in animation
 * and hides this window. LoadCompleted then marks the main window as hideable and restarts its
 * tuck timer. While the window is open, a background thread keeps it topmost and a window-message
 * hook reacts to display and DPI changes.
 */
using DalleDex.Common;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace DalleDex
{
    /// <summary>
    /// MinWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MinWindow : Window
    {
        /// <summary>
        /// Created once by GetInstance under instanceLock.
        /// </summary>
        private static MinWindow instance = null;

        /// <summary>
        /// Main window captured together with the instance; every positioning and show method reads
        /// and moves it, so GetInstance must run before any of them.
        /// </summary>
        private static MainWindow mainWindow = null;

        /// <summary>
        /// Native handle, set in Window_Loaded; the topmost loop compares the foreground window
        /// against it so that this window's own activation does not trigger a re-assert.
        /// </summary>
        private IntPtr curHandle = IntPtr.Zero;
        private static object refreshUI = new object();

        private static object instanceLock = new object();
        private const int ONE_HALF = 2;
        /// <summary>
        /// Primary screen size in physical pixels from Windows Forms; IsDisplayChanged compares
        /// WM_DISPLAYCHANGE sizes against it and overwrites it on each change.
        /// </summary>
        private double initScreenWidth = 0;
        private double initScreenHeight = 0;

        private double initDpi = 1;
        /// <summary>
        /// Scale factor in device pixels per DIP, 1.0 at 96 DPI, passed to the main window's
        /// ResetLocationAndSize; seeded in Window_Loaded and replaced on WM_DPICHANGED.
        /// </summary>
        private double currentDpi = 1;
        /// <summary>
        /// Foreground handle last seen by the topmost loop, so the window is raised again once per
        /// foreground change rather than every 500 ms.
        /// </summary>
        private IntPtr lastForeWnd = IntPtr.Zero;
        private const int WmDisplayChange = 0x007E;
        private const int WM_DPICHANGED = 0x02E0;
        private const int VALUE_RIGHT_SHIFT = 16;

        private const int NORMALWIDTH = 94;
        private const int NORMALHEIGHT = 24;
        private const int FINALCHANGETOP = 200;
        private bool IsHiddenMainWindow = false;
        /// <summary>
        /// Volatile because the background topmost thread reads it while the UI thread sets it in
        /// Window_Closed.
        /// </summary>
        private volatile bool isClosed = false;

        public MinWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Double-checked locking: the outer null test skips the lock after creation, and the inner
        /// test stops two racing callers from each creating a window.
        /// </summary>
        public static MinWindow GetInstance()
        {
            if (instance == null)
            {
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        instance = new MinWindow();
                        mainWindow = MainWindow.GetInstance();
                    }
                }
            }
            return instance;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            PresentationSource presentationSource = PresentationSource.FromVisual(this);
            // M11 of TransformToDevice is the horizontal device-pixel-per-DIP factor, e.g. 1.5 at
            // 144 DPI; only the horizontal factor is kept as the DPI.
            double dpiWidthFactor = presentationSource.CompositionTarget.TransformToDevice.M11;
            double dpiHeightFactor = presentationSource.CompositionTarget.TransformToDevice.M22;
            initDpi = dpiWidthFactor;
            currentDpi = dpiWidthFactor;
            initScreenWidth = Screen.PrimaryScreen.Bounds.Width;
            initScreenHeight = Screen.PrimaryScreen.Bounds.Height;
            double fullScreenHeight = SystemParameters.PrimaryScreenHeight;
            double fullScreenWidth = SystemParameters.FullPrimaryScreenWidth;
            System.Drawing.Rectangle workingScreen = Screen.PrimaryScreen.WorkingArea;
            SetLocation();
            // The hook can only be attached once the HWND exists, which is why it is set up here
            // in Loaded rather than in the constructor.
            curHandle = new WindowInteropHelper(this).Handle;
            HwndSource.FromHwnd(curHandle).AddHook(DpiHook);
            // Every 500 ms, marshals to the UI thread and re-asserts topmost when the foreground
            // window changes. The loop ends when the window closes or an exception reaches the catch.
            Thread thread = new Thread(new ThreadStart(() =>
            {
                try
                {
                    while (!isClosed)
                    {
                        Thread.Sleep(500);
                        this.Dispatcher.Invoke(
                        new Action(
                            () =>
                            {
                                var fore = UITools.GetForegroundWindow();
                                if (fore != curHandle && lastForeWnd != fore)
                                {
                                    lastForeWnd = fore;
                                    Win32.SetWindowPos(
                                      curHandle,
                                      new IntPtr(-1),
                                      0,
                                      0,
                                      0,
                                      0,
                                      3);
                                }
                            }
                        ));
                    };
                } catch (Exception exc)
                {
                    Logger.Error(string.Format("SetForegroundWindow error {0}", exc.HResult));
                }
                
            }));
            // A background thread does not keep the process alive if the window is never closed.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Centers this window on the main window's horizontal midpoint at the same Top; e.g. main
        /// Left 100 and Width 400 with this Width 94 give Left = 100 + 200 - 47 = 253. When the
        /// midpoint is off the left edge, or past the screen width converted from pixels to DIPs by
        /// mainWindow.currentDpi, this window is pinned to that edge. IsHiddenMainWindow is then
        /// set so MainWindowShow leaves the main window's position alone.
        /// </summary>
        public void SetLocation()
        {
            this.Top = mainWindow.Top;
            this.Left = mainWindow.Left + mainWindow.Width / ONE_HALF - this.Width / ONE_HALF;
            IsHiddenMainWindow = false;
            if (mainWindow.Left + mainWindow.Width / ONE_HALF < 0)
            {
                this.Left = 0;
                IsHiddenMainWindow = true;
                return;
            }
            if (mainWindow.Left + mainWindow.Width / ONE_HALF > (mainWindow.mainWindowFloatAtScreen.Width / mainWindow.currentDpi))
            {
                this.Left = (mainWindow.mainWindowFloatAtScreen.Width / mainWindow.currentDpi) - this.Width;
                IsHiddenMainWindow = true;
                return;
            }
        }

        /// <summary>
        /// Starts the mouse hook on every call, but returns right after while isCanHide is set, so
        /// once a show has begun, further events do nothing more.
        /// </summary>
        public void MainWindowShow()
        {
            MouseHookTools.StartMouseHook();
            if (mainWindow.isCanHide)
            {
                return;
            }
            // When SetLocation pinned this window to an edge, the main window keeps its own
            // position instead of being centered on this one; the flag is cleared for the next
            // round.
            if (!IsHiddenMainWindow)
            {
                mainWindow.Top = this.Top;
                mainWindow.Left = this.Left + this.Width / ONE_HALF - mainWindow.Width / ONE_HALF;
            }
            else
            {
                IsHiddenMainWindow = false;
            }

            System.Windows.Forms.Screen[] screens = System.Windows.Forms.Screen.AllScreens;
            bool isMatch = false;
            // Snaps Top to a screen's top edge when it sits exactly on it or one Height above or
            // below it, and sets isMatch if the main window's rectangle overlaps any screen; the
            // snapped Top is used below when the main window is lifted.
            foreach (System.Windows.Forms.Screen screen in screens)
            {
                if (Top == screen.Bounds.Y ||
                    Top - Height == screen.Bounds.Y ||
                    Top + Height == screen.Bounds.Y)
                {
                    Top = screen.Bounds.Y;
                }
                if (mainWindow.Left + mainWindow.Width < screen.Bounds.X)
                {
                    continue;
                }
                if (mainWindow.Left > screen.Bounds.X + screen.Bounds.Width)
                {
                    continue;
                }
                if (mainWindow.Top - mainWindow.Height > screen.Bounds.Y + screen.Bounds.Height)
                {
                    continue;
                }
                if (mainWindow.Top + mainWindow.Height < screen.Bounds.Y)
                {
                    continue;
                }
                isMatch = true;
            }
            // With no overlapping screen, the main window is re-centered on this window even if it
            // was pinned earlier.
            if (!isMatch)
            {
                mainWindow.Left = this.Left + this.Width / ONE_HALF - mainWindow.Width / ONE_HALF;
            }
            // Starts transparent and NORMALHEIGHT above this window's Top so the Top/Opacity
            // animation can slide and fade it in; LoadCompleted runs when the animation finishes.
            mainWindow.Opacity = 0;
            mainWindow.Top = this.Top - mainWindow.NORMALHEIGHT;

            mainWindow.Show();
            Logger.Debug("Top :" + this.Top.ToString() + " Height :" + mainWindow.Height + "Width: " + mainWindow.Width);
            try
            {
                PropertyPath topPath = new PropertyPath(Window.TopProperty);
                PropertyPath opacityPath = new PropertyPath(UIElement.OpacityProperty);

                Animation.ShowHideAnimation(MainWindow.LOAD_TIME, -mainWindow.Height, 0, 1, 1, mainWindow, topPath, opacityPath, LoadCompleted);
            }
            catch (Exception exception)
            {
                Logger.Debug("ShowHideAnimation exception :" + exception.Message);
                Logger.Error($"ShowHideAnimation fail,  result :{exception.HResult}");
            }
            // Runs even if starting the animation threw.
            this.Hide();
        }

        /// <summary>
        /// Posted to the application dispatcher; removes the clip, marks the main window hideable
        /// (which makes later MainWindowShow calls return early), records which screen the mouse is
        /// on and restarts the tuck timer.
        /// </summary>
        private void LoadCompleted()
        {
            Logger.Debug("LoadCompleted");
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                mainWindow.Clip = null;
                mainWindow.isCanHide = true;
                mainWindow.mainWindowAtScreen = mainWindow.MouseAtScreen();
                mainWindow.TuckTimerMainWindowLocation.Start();
            }));
        }

        /// <summary>
        /// Setting isCanHide right after the call means only the first mouse move triggers a show;
        /// MouseDown and DragEnter use the same pattern.
        /// </summary>
        private void Window_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            MainWindowShow();
            mainWindow.isCanHide = true;
        }

        /// <summary>
        /// Does nothing if GetInstance was never called.
        /// </summary>
        public static void CloseInstance()
        {
            if (instance == null)
            {
                return;
            }
            instance.Close();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.MainWindowShow();
            mainWindow.isCanHide = true;
        }

        private void Border_DragEnter(object sender, System.Windows.DragEventArgs e)
        {
            MainWindowShow();
            mainWindow.isCanHide = true;
        }

        /// <summary>
        /// Reacts only while the display status is floating and the window isn't Hidden; it never
        /// sets handled and returns zero, so messages still reach default processing.
        /// </summary>
        private IntPtr DpiHook(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam, ref bool handled)
        {
            if (MainControl.Instance().displayStatus != MainControl.DisplayStatus.FLOATINGSTATE ||
              this.Visibility == Visibility.Hidden)
            {
                return IntPtr.Zero;
            }
            if (msg == WmDisplayChange ||
              msg == WM_DPICHANGED)
            {
                if (msg == WmDisplayChange)
                {
                    // WM_DISPLAYCHANGE carries the new resolution in lParam; the main window is
                    // resized with the current DPI only when that resolution differs from the
                    // stored one.
                    if (IsDisplayChanged((long)lparam))
                    {
                        mainWindow.ResetLocationAndSize(currentDpi);
                    }
                }
                else if (msg == WM_DPICHANGED)
                {
                    // The low word of wParam is the new horizontal DPI; dividing by 96 gives the
                    // scale, e.g. 144 / 96 = 1.5.
                    int dpiWidth = wparam.ToInt32() & 0xffff;
                    float newCurrentDPi = (float)dpiWidth / (float)96;
                    currentDpi = newCurrentDPi;
                    mainWindow.ResetLocationAndSize(currentDpi);
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Splits lParam into width (low 16 bits) and height (next 16 bits), e.g. 1920 x 1080
        /// arrives as (1080 &lt;&lt; 16) | 1920. A match with the stored size returns false;
        /// otherwise the new size is stored so the same change isn't reported twice.
        /// </summary>
        private bool IsDisplayChanged(long lparam)
        {
            //宽
            long recentwScreenWidth = lparam & 0x0000ffff;
            //高
            long recentwScreenHeight = (lparam & 0xffff0000) >> VALUE_RIGHT_SHIFT;
            if (initScreenWidth == recentwScreenWidth && initScreenHeight == recentwScreenHeight)
            {
                Logger.Warn("[IsDisplayChanged] initScreenWidth contains currentwScreenWidth and initScreenHeight contains currentwScreenHeight");
                return false;
            }
            initScreenWidth = recentwScreenWidth;
            initScreenHeight = recentwScreenHeight;
            return true;
        }

        /// <summary>
        /// Ends the topmost loop after its current sleep and forwards the close to the main window.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            isClosed = true;
            mainWindow.Window_Closed(sender, e);
        }
    }
}
