/*
 * Shows a small drop-target window next to the mouse cursor with an entrance animation, and hides
 * it again after a drop or when the left button is released outside it. ShowShakeWindowPos
 * positions and shows the window, installs a global low-level mouse hook and starts the
 * animations. MouseHookProc, Grid_Drop and HideShakeWindow each run HideAnimation, clear
 * windowsShow and remove the hook. The windowsShow flag gates both showing and the hook's
 * reaction, and the static hook handle means at most one hook is installed at a time. Drag events
 * are forwarded to DragEventControl, which performs the drop.
 */
using DalleDex.Common;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using TransferStation.Models;

namespace DalleDex
{
    /// <summary>
    /// ShakeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ShakeWindow : Window
    {
        /// <summary>
        /// Created on the first GetInstance call; cleared in Window_Closed so a later call builds a
        /// new window.
        /// </summary>
        private static ShakeWindow instance;
        public CommonFileInfo commonFileInfo;
        /// <summary>
        /// True from the moment the window is shown until a hide starts; ShowShakeWindowPos refuses
        /// to run while it is set, and the mouse hook ignores clicks while it is clear.
        /// </summary>
        bool windowsShow = false;
        private const int WM_LBUTTONUP = 0x202;
        private const int WH_MOUSE_LL = 14;
        /// <summary>
        /// Entrance animation length in milliseconds; HIDE_TIME is used for the window's scale and
        /// fade.
        /// </summary>
        private const double LOAD_TIME = 900;
        private const double HIDE_TIME = 200;

        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern int SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hInstance, int threadId);
        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern bool UnhookWindowsHookEx(int idHook);
        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern int CallNextHookEx(int idHook, int nCode, int wParam, IntPtr lParam);
        public delegate int HookProc(int nCode, int wParam, IntPtr lParam);
        /// <summary>
        /// Kept in a field so the delegate handed to SetWindowsHookEx stays referenced while native
        /// code may call it; a delegate referenced only by native code can be garbage-collected.
        /// </summary>
        HookProc mouseHookProcFunc;
        /// <summary>
        /// Static hook handle; 0 means no hook is installed, and UninstallHooks resets it to 0.
        /// </summary>
        static int handleMouseHook;
        public static ShakeWindow GetInstance()
        {
            if (instance == null)
            {
                instance = new ShakeWindow();
            }
            return instance;
        }

        /// <summary>
        /// Places the window one window-width right of the cursor, dividing the physical cursor
        /// position by the DPI scale to get DIPs: at scale 1.5 with the cursor at x 1500 and Width
        /// 200, Left = 1000 + 200 = 1200.
        /// </summary>
        private ShakeWindow()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(ShakeWindow_Loaded);
            mouseHookProcFunc = new HookProc(MouseHookProc);
            UITools.POINT point = new UITools.POINT();
            UITools.GetCursorPos(ref point);
            DpiScale dpi = VisualTreeHelper.GetDpi(this);
            Logger.Debug("POINT : X " + point.x + "Y :" + point.y);
            this.Left = point.x / dpi.DpiScaleX + this.Width;
            this.Top = point.y / dpi.DpiScaleY;
            ContentSaveHelper.GetInstance().Init();
        }

        private void InitLanguage()
        {
            // The unboxing cast needs the application property to hold a bool; a missing entry or
            // a value of another type throws here.
            bool isRtoL = (bool)Application.Current.Properties["Text_Direction"];
            FlowDirection = isRtoL ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            if (isRtoL)
            {
                this.imageJoin1.FlowDirection = FlowDirection.RightToLeft;
            }
        }

        /// <summary>
        /// Posted with BeginInvoke, so it can be called from any thread and runs later on the
        /// window's dispatcher.
        /// </summary>
        public void ShowShakeWindowPos()
        {
            Action mAction = () =>
            {
                if (windowsShow)
                {
                    Logger.Error("this Is Active return");
                    return;
                }
                UITools.POINT point = new UITools.POINT();
                UITools.GetCursorPos(ref point);
                DpiScale dpi = VisualTreeHelper.GetDpi(this);
                Logger.Debug("POINT : X " + point.x + "Y :" + point.y + "dpi.DpiScaleX :" + dpi.DpiScaleX + "dpi.DpiScaleY :" + dpi.DpiScaleY);
                this.Left = point.x / dpi.DpiScaleX + this.Width;
                this.Top = point.y / dpi.DpiScaleY;
                // The right edge is converted back to physical pixels; if it lies beyond every
                // screen, the window is flipped to sit one width left of the cursor instead. The
                // bottom check does the same vertically.
                if (CheckShakeWindowOutRight((this.Left + this.Width) * dpi.DpiScaleX))
                {
                    this.Left = point.x / dpi.DpiScaleX - this.Width;
                }
                if (CheckShakeWindowOutBottom((this.Top + this.Height) * dpi.DpiScaleY))
                {
                    this.Top = point.y / dpi.DpiScaleY - this.Height;
                }
                this.Show();
                // In window mode with the main window visible, the main window is made topmost and
                // this one isn't; otherwise this window is topmost.
                if (MainControl.Instance().displayStatus == MainControl.DisplayStatus.WINDOWSTATE &&
                  MainWindow.GetInstance().Visibility == Visibility.Visible)
                {
                    MainWindow.GetInstance().Topmost = true;
                    Topmost = false;
                }
                else
                {
                    Topmost = true;
                }
                windowsShow = true;
                // Installs a global low-level mouse hook (thread id 0) only when none exists, so
                // repeated shows don't stack hooks.
                if (handleMouseHook == 0) handleMouseHook = SetWindowsHookEx(WH_MOUSE_LL, mouseHookProcFunc, Marshal.GetHINSTANCE(Assembly.GetExecutingAssembly().GetModules()[0]), 0);
                // The first run also scales and fades the window and reveals imageJoin2; its
                // completion starts a second run with only imageJoin1, which loops forever.
                BeginLoadAnimation(imageJoin1, imageJoin2, () =>
                {
                    BeginLoadAnimation(imageJoin1, null, null);
                });

            };
            this.Dispatcher.BeginInvoke(mAction);
        }

        /// <summary>
        /// Returns false as soon as any screen's right edge is beyond the given coordinate, so true
        /// means the point is past the right edge of every screen; e.g. with screens ending at 1920
        /// and 3840, a right edge of 2500 is still inside.
        /// </summary>
        private bool CheckShakeWindowOutRight(double left)
        {
            foreach (var screen in System.Windows.Forms.Screen.AllScreens)
            {
                Logger.Debug("screen.Bounds.X:" + screen.Bounds.X + "screen.Bounds.Width:" + screen.Bounds.Width);
                if (left < screen.Bounds.X + screen.Bounds.Width)
                {
                    Logger.Warn("ShakeWindow is out right");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The same test vertically but with a 10-pixel margin, so a bottom edge within 10 pixels
        /// of the lowest screen bottom, or below it, counts as out.
        /// </summary>
        private bool CheckShakeWindowOutBottom(double top)
        {
            foreach (var screen in System.Windows.Forms.Screen.AllScreens)
            {
                Logger.Debug("screen.Bounds.Y:" + screen.Bounds.Y + "screen.Bounds.Height:" + screen.Bounds.Height);
                if (top + 10 < screen.Bounds.Y + screen.Bounds.Height)
                {
                    Logger.Warn("ShakeWindow is out bottom");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// ShowShakeWindowPos only posts its work, so the language direction and font size below
        /// are applied before that posted action positions the window and starts its own animation.
        /// </summary>
        private void ShakeWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ShowShakeWindowPos();
            this.InitLanguage();
            BeginLoadAnimation(this.imageJoin1, this.imageJoin2, () =>
            {
                BeginLoadAnimation(this.imageJoin1, null, null);
            });

            this.shakeText.FontSize = UITools.GetTextSize(14, 12, this.shakeText);
        }

        /// <summary>
        /// Applies the hover highlight that Grid_DragLeave replaces with a transparent brush; the
        /// forward to DragEventControl is posted to run after this handler returns.
        /// </summary>
        private void Grid_DragEnter(object sender, DragEventArgs e)
        {
            this.overDrop.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0D000000")); ;
            Action mAction = () =>
            {
                DragEventControl.GetInstance().DragEnter(e);
            };
            this.Dispatcher.BeginInvoke(mAction);
        }

        /// <summary>
        /// Removes the hook, clears the instance only if it is still this window, and detaches the
        /// Loaded handler; a new delegate for the same method and target compares equal, so the
        /// removal matches the one added in the constructor.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            UninstallHooks();
            windowsShow = false;
            if (instance == this)
            {
                instance = null;
            }
            this.Loaded -= new RoutedEventHandler(ShakeWindow_Loaded);
        }

        /// <summary>
        /// The drop itself runs synchronously inside the event; its result is shown as a toast and
        /// the hide work is posted, so ScrollViewerToTop runs before the posted hide.
        /// </summary>
        private void Grid_Drop(object sender, DragEventArgs e)
        {
            if (MainWindow.GetInstance() == null)
            {
                Logger.Error("MainWindow instance fail");
                return;
            }
            string ret = DragEventControl.GetInstance().Drop(OperationType.SHAKE);
            Action mAction = () =>
            {
                MainWindow.GetInstance().ShowIpcWindow(false);
                MainWindow.GetInstance().ShowToastTip(ret);
                windowsShow = false;
                HideAnimation(() =>
                {
                    this.Hide();
                });
                UninstallHooks();
            };
            this.Dispatcher.BeginInvoke(mAction);
            MainWindow.GetInstance().ScrollViewerToTop();
        }

        /// <summary>
        /// Acts only on left-button releases while the window is shown, hiding it when the release
        /// is outside the window or DragEventControl says nothing can be dropped. CallNextHookEx is
        /// called in every case, including negative codes, so other hooks still see the event.
        /// </summary>
        private int MouseHookProc(int nCode, int wParam, IntPtr lParam)
        {
            if (nCode >= 0 && windowsShow && (wParam == WM_LBUTTONUP))
            {
                if (IsMouseClickOutWnd() || !DragEventControl.GetInstance().canDrop)
                {
                    // Deferred with BeginInvoke so the hook callback returns without waiting for
                    // the animation or removing the hook from inside itself.
                    Action mAction = () =>
                    {
                        Logger.Debug("Mouse Click out of MainWindow.");
                        HideAnimation(() =>
                        {
                            this.Hide();
                        });
                        windowsShow = false;
                        UninstallHooks();
                    };
                    this.Dispatcher.BeginInvoke(mAction);
                }
            }
            return CallNextHookEx(handleMouseHook, nCode, wParam, lParam);
        }

        /// <summary>
        /// PointToScreen gives device pixels, the same units as GetCursorPos, so no DPI conversion
        /// is needed; e.g. corners (300,200)-(600,400) with the cursor at (650,300) count as
        /// outside. A zero size or a failed cursor read returns false, which keeps the window open.
        /// </summary>
        private bool IsMouseClickOutWnd()
        {
            if (this.ActualWidth == 0 || this.ActualHeight == 0)
            {
                Logger.Warn(string.Format("ActualWidth is {0} ActualHeight is {1}", this.ActualWidth, this.ActualHeight));
                return false;
            }
            System.Windows.Point p1 = new System.Windows.Point(0, 0);
            System.Windows.Point p2 = new System.Windows.Point(this.ActualWidth, this.ActualHeight);
            p1 = this.PointToScreen(p1);
            p2 = this.PointToScreen(p2);

            UITools.POINT ms;
            ms = new UITools.POINT();
            bool bGetCursorPos = UITools.GetCursorPos(ref ms);
            if (!bGetCursorPos)
            {
                Logger.Warn(string.Format("succeeded : {0}", bGetCursorPos));
                return false;
            }

            if ((ms.x < p1.X) || (ms.y > p2.Y) || (ms.y < p1.Y) || (ms.x > p2.X))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Can be called repeatedly: the zero check makes later calls do nothing, and the reset
        /// lets the next show install a fresh hook.
        /// </summary>
        private void UninstallHooks()
        {
            if (handleMouseHook != 0)
            {
                UnhookWindowsHookEx(handleMouseHook);
                handleMouseHook = 0;
            }
        }

        private void Grid_DragLeave(object sender, DragEventArgs e)
        {
            this.overDrop.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00000000"));
        }

        /// <summary>
        /// Animates image1's margin from (-48,-36) to (0,-5), a rotation from -120 to 0 degrees and
        /// opacity from 0 to 1 over LOAD_TIME. With image2, the window also scales from 0.8 to 1
        /// and fades from 0.6 to 1 over HIDE_TIME, and image2 fades in during the second half.
        /// </summary>
        void BeginLoadAnimation(Image image1, Image image2, Action loadCompleted = null)
        {
            Logger.Debug("Enter BeginLoadAnimation");
            Storyboard storyBoard = new Storyboard();
            Animation.MarginAnimationUsingKey(storyBoard, LOAD_TIME,
              new Thickness(-48, -36, 0, 0), new Thickness(0, -5, 0, 0),
              image1, new PropertyPath(FrameworkElement.MarginProperty),
              true);
            Animation.RotateAnimationUsingKey(storyBoard, LOAD_TIME, -120, 0, image1);
            Animation.DoubleKeyAnimation(storyBoard, image1, 0, 1, LOAD_TIME,
                    new PropertyPath(Window.OpacityProperty), false);

            DoubleAnimationUsingKeyFrames opacityOfJion2 = new DoubleAnimationUsingKeyFrames();
            SetOpacityAnimation(opacityOfJion2, LOAD_TIME);

            // The else branch casts the first three children to the types the three Animation
            // helpers above add, in that order, and makes them repeat forever; a storyboard whose
            // children repeat forever never completes, so the looping run needs no callback.
            if (image2 != null)
            {
                Animation.ScaleAnimation(storyBoard, HIDE_TIME, 0.8, 1, this);
                Animation.DoubleAnimationByPropertyPath(storyBoard, HIDE_TIME, 0.6, 1, this, new PropertyPath(Window.OpacityProperty), false);
                Storyboard.SetTarget(opacityOfJion2, image2);
                Storyboard.SetTargetProperty(opacityOfJion2, new PropertyPath(Window.OpacityProperty));
                storyBoard.Children.Add(opacityOfJion2);
            }
            else
            {
                ((ThicknessAnimationUsingKeyFrames)storyBoard.Children[0]).RepeatBehavior = RepeatBehavior.Forever;
                ((DoubleAnimationUsingKeyFrames)storyBoard.Children[1]).RepeatBehavior = RepeatBehavior.Forever;
                ((DoubleAnimationUsingKeyFrames)storyBoard.Children[2]).RepeatBehavior = RepeatBehavior.Forever;
            }

            storyBoard.Completed += new EventHandler((object sender, EventArgs e) =>
            {
                Logger.Debug("BeginLoadAnimation is completed");
                loadCompleted?.Invoke();
            });
            storyBoard.Begin();
        }

        /// <summary>
        /// Holds opacity at 0 for the first half, then eases to 1: with LOAD_TIME 900 the image
        /// stays hidden until 450 ms and is fully visible at 900 ms.
        /// </summary>
        private void SetOpacityAnimation(DoubleAnimationUsingKeyFrames opacity, double time)
        {
            SplineDoubleKeyFrame key1 = new SplineDoubleKeyFrame
            {
                Value = 0,
                KeyTime = TimeSpan.FromMilliseconds(0),
                KeySpline = new System.Windows.Media.Animation.KeySpline(0.2, 0, 0.2, 1)
            };
            SplineDoubleKeyFrame key2 = new SplineDoubleKeyFrame
            {
                Value = 0,
                KeyTime = TimeSpan.FromMilliseconds(time / 2),
                KeySpline = new System.Windows.Media.Animation.KeySpline(0.2, 0, 0.2, 1)
            };
            SplineDoubleKeyFrame key3 = new SplineDoubleKeyFrame
            {
                Value = 1,
                KeyTime = TimeSpan.FromMilliseconds(time),
                KeySpline = new System.Windows.Media.Animation.KeySpline(0.2, 0, 0.2, 1)
            };
            opacity.KeyFrames.Add(key1);
            opacity.KeyFrames.Add(key2);
            opacity.KeyFrames.Add(key3);
        }

        private void Grid_DragOver(object sender, DragEventArgs e)
        {
            DragEventControl.GetInstance().DragOver(e);
        }

        /// <summary>
        /// Does nothing when the window isn't shown; otherwise the flag and hook are cleared at
        /// once, while the window is hidden only when the fade finishes.
        /// </summary>
        public void HideShakeWindow()
        {
            Logger.Debug("Main window drop grid then hide shake window");
            if (!windowsShow)
            {
                Logger.Debug("Sheke window is not show, no need hide");
                return;
            }
            HideAnimation(() =>
            {
                Hide();
            });
            windowsShow = false;
            UninstallHooks();
        }

        /// <summary>
        /// Shrinks the window from 1 to 0.8 and fades it to 0 over HIDE_TIME (200 ms), then runs
        /// the callback, which callers use to hide the window.
        /// </summary>
        public void HideAnimation(Action loadCompleted)
        {
            Storyboard storyBoard = new Storyboard();
            Animation.ScaleAnimation(storyBoard, HIDE_TIME, 1, 0.8, this);
            Animation.DoubleAnimationByPropertyPath(storyBoard, HIDE_TIME, 1, 0, this, new PropertyPath(Window.OpacityProperty), false);
            storyBoard.Completed += new EventHandler((object s, EventArgs a) =>
            {
                Logger.Debug("HideAnimation is completed");
                loadCompleted?.Invoke();
            });
            storyBoard.Begin();
        }
    }
}
