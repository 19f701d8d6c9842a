/*
 * Shows a bar docked at the top right of the work area that slides in, offers an annotate and a
 * snippet button, and hides or shuts the application down when the user clicks elsewhere. The
 * constructor checks the display topology; Window_Loaded parks the bar off-screen, builds both
 * storyboards and runs the show animation, whose Completed handler installs a low-level mouse
 * hook. The hook callback and Window_Deactivated both react to focus leaving the bar, while the
 * click handlers reuse hideAnimation and attach one-shot Completed handlers that start the chosen
 * function window. The flags isAnnimating, annotateButtonPress and snippetButtonPress are shared
 * by all of these paths. The static rootWindowHandle and buttonChanged let CloseApplication decide
 * from outside whether the process should exit.
 */
using System.Windows.Controls;
using PenKit.Annotate;
using PenKit.Controls;
using PenUtils;
using PenKit.Snippet;
using PenKit.Utils;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace PenKit
{
    /// <summary>
    /// The navigation bar of the main window
    /// </summary>
    public partial class NavigationBar : Window
    {
        //System metric index for the number of display monitors
        private const int SM_CMONITORS = 80;

        // Low-level mouse hook id
        private const int WH_MOUSE_LL = 14;

        // Left mouse button down message
        private const int WM_LBUTTONDOWN = 0x0201;

        // Animation when Navigation bar displays
        private Storyboard showAnimation;

        // Animation when Navigation bar is hidden
        private Storyboard hideAnimation;

        // Annotate功能Window实例
        private PenKit.Annotate.Annotate annotateWindow;

        // Snippet功能Window实例
        private PenKit.Snippet.Snippet snippetWindow;

        /// <summary>
        /// Seconds used by the slide and scale animations; the fade-in uses its own fixed 0.1 s.
        /// </summary>
        private double annimationTime = .3;      // Animation Duration

        /// <summary>
        /// Static so CloseApplication can reach the bar; the constructor assigns it, so the most
        /// recently constructed bar is the one used.
        /// </summary>
        public static NavigationBar rootWindowHandle;      // Save the pointer to this Window

        // Whether the annotate function is active
        private bool annotateButtonPress;

        // Whether the snippet function is active
        private bool snippetButtonPress;

        // Counts the function switches since the last close request
        private static int buttonChanged;

        // Whether the show or hide animation is running
        private bool isAnnimating;

        // Whether the display topology was refused at construction
        private bool unsupportedTopology;

        // Handle of the installed mouse hook
        private static int handleMouseHook;

        // Keeps the hook callback alive while the hook is installed
        private NativeMethods.HookProc mouseHookProcFunc;

        /// <summary>
        /// The topology check runs before the window mode is set, so an unsupported setup already
        /// has the bar hidden and unsupportedTopology set when Window_Loaded fires.
        /// </summary>
        public NavigationBar()
        {
            this.InitializeComponent();

            // Publishes this instance for the static CloseApplication.
            rootWindowHandle = this;


            // 检查显示器拓扑
            CheckMonitors();

            // 设置窗口模式并检查激活
            WindowControl.SetWindowModeAndCheck(this, WindowControl.WindowOpenMode.Interactive, null);
        }
        
        /// <summary>
        /// Refuses to run on any display topology other than the built-in screen alone or an
        /// extended desktop. The bar is only hidden here and is not closed, so construction carries
        /// on; the Loaded handler still runs but keeps the bar hidden.
        /// </summary>
        private void CheckMonitors()
        {
            // Only Internal and Extend pass; any other topology value logs an error, shows the
            // toast and hides the bar.
            DisplayConfigTopology topology = MonitorApi.QueryDisplayConfigTopology();
            if ((topology != DisplayConfigTopology.Internal) && (topology != DisplayConfigTopology.Extend))
            {
                Logger.LoggerError($"The current display config topology {topology} is not supported");
                CustomToastWindow.ShowToastWindow(LanguageManager.GetString("Toast_not_supported_func"), true);
                this.Visibility = Visibility.Hidden;
                // Read by Window_Loaded, which then skips the animations, so the mouse hook is
                // never installed.
                unsupportedTopology = true;
            }
        }

        /// <summary>
        /// Closes the application unless the bar is displayed or a function has just been switched
        /// </summary>
        public static void CloseApplication()
        {
            // rootWindowHandle is only set by the constructor, so null means no bar exists yet.
            if (rootWindowHandle == null)
            {
                Logger.LoggerError("rootWindowHandle is null.");
                return;
            }

            // A visible bar takes precedence: its pressed buttons are reset and the application
            // stays alive.
            if (rootWindowHandle.Visibility == Visibility.Visible)
            {
                // ShowHideButton only clears the press flags and re-enables the buttons; the bar
                // stays where it is.
                rootWindowHandle.ShowHideButton();
                Logger.LoggerInfo("rootWindowHandle is displayed,Current application does not exit");
                return;
            }

            // buttonChanged > 0 means CloseExistWindow closed a function window since the last
            // reset, so one close request is swallowed while the new annotate window is not
            // hidden. Example: switching from snippet to annotate makes the counter 1; the next
            // call resets it to 0 and returns, and a later call goes on to shut down.
            if (buttonChanged > 0 && rootWindowHandle.annotateWindow != null &&
                rootWindowHandle.annotateWindow.Visibility != Visibility.Hidden)
            {
                Logger.LoggerDebug($"annotateWindow.Visibility is {rootWindowHandle.annotateWindow.Visibility}");
                buttonChanged = 0;
                return;
            }

            // Same one-time guard for a snippet window started after a switch.
            if (buttonChanged > 0 && rootWindowHandle.snippetWindow != null &&
                rootWindowHandle.snippetWindow.Visibility != Visibility.Hidden)
            {
                Logger.LoggerDebug($"snippetWindow.Visibility is {rootWindowHandle.snippetWindow.Visibility}");
                buttonChanged = 0;
                return;
            }

            Logger.LoggerInfo("Application Closed.");
            // The bar is closed first, then the application is shut down through ApplicationEx.
            rootWindowHandle.Close();
            ApplicationEx.Shundown(Application.Current);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Logger.LoggerInfo("MainWindowLoaded Start");
            // With a refused topology the bar stays hidden and no animation runs.
            if (unsupportedTopology)
            {
                Hide();
                return;
            }

            // Must run before any handler touches showAnimation or hideAnimation, since this is
            // where both are built.
            SetWindowLoadedAnimation();
            SetBarAdjustedFont();
        }

        // Install a mouse hook to detect clicks outside the bar
        private void SetMouseHookForDeactivated()
        {
            // The delegate is recreated on every call, but a hook is installed only while
            // handleMouseHook is zero, so repeated show animations never stack hooks.
            mouseHookProcFunc = new NativeMethods.HookProc(MouseHookProc);
            if (handleMouseHook == 0)
            {
                // WH_MOUSE_LL with thread id 0 makes the callback see mouse input for the whole
                // desktop, not just this window.
                IntPtr moduleHandle = Marshal.GetHINSTANCE(Assembly.GetExecutingAssembly().GetModules()[0]);
                handleMouseHook = NativeMethods.SetWindowsHookEx(WH_MOUSE_LL, mouseHookProcFunc, moduleHandle, 0);
            }
        }

        private bool IsClickedOutTargetButton(Win32Point p, CustomButton btn)
        {
            // Maps the screen point into the button's own coordinates; it is outside when X or Y
            // falls below 0 or beyond ActualWidth/ActualHeight. Example: on an 80-wide button a
            // point mapping to X = 95 counts as outside, while X = 80 still counts as inside.
            Point pointInButton = btn.PointFromScreen(new Point(p.X, p.Y));
            Logger.LoggerDebug($"PressButtonPoint: {pointInButton.X},{pointInButton.Y}");
            return pointInButton.X < 0 || pointInButton.Y < 0 ||
                   pointInButton.Y > btn.ActualHeight || pointInButton.X > btn.ActualWidth;
        }

        //Detect whether the mouse is down outside the target window
        private void CheckDownPointIsDeactivated()
        {
            // Presses during a slide are ignored so hideAnimation is not restarted mid-run.
            if (isAnnimating)
            {
                Logger.LoggerInfo("Window is animating to show or hide");
                return;
            }

            Win32Point downPoint;
            downPoint = new Win32Point();
            // The position is read from the cursor, not from the hook's lParam.
            if (!NativeMethods.GetCursorPos(ref downPoint))
            {
                Logger.LoggerError("GetCursorPos error.");
                return;
            }

            // Only a press outside both buttons counts; a press on either leaves the work to the
            // click handlers.
            if (IsClickedOutTargetButton(downPoint, snippetButton) &&
                IsClickedOutTargetButton(downPoint, annotateButton))
            {
                Logger.LoggerDebug("Mouse Click out of PenKit TargetButton.");

                // With a function active the bar only hides and the application lives on;
                // otherwise the hide animation ends in close and shutdown.
                if (annotateButtonPress || snippetButtonPress)
                {
                    isAnnimating = true;

                    // Deactivated hidden animation
                    hideAnimation.Begin();
                }
                else
                {
                    CloseWindowWithAnimation();
                }
            }
        }

        private int MouseHookProc(int nCode, int wParam, IntPtr lParam)
        {
            // Negative nCode values are passed straight on; only a left-button press while the bar
            // is visible triggers the check.
            if (nCode >= 0 && this.Visibility == Visibility.Visible && wParam == WM_LBUTTONDOWN)
            {
                CheckDownPointIsDeactivated();
            }

            // Every message is chained on so other hooks in the system still receive input.
            return NativeMethods.CallNextHookEx(handleMouseHook, nCode, wParam, lParam);
        }

        private void UnsetWindowsHook()
        {
            // Zero marks "no hook"; resetting it lets the next show animation install a new one.
            if (handleMouseHook != 0)
            {
                NativeMethods.UnhookWindowsHookEx(handleMouseHook);
                Logger.LoggerInfo("Unmount hook complete.");
                handleMouseHook = 0;
            }
        }

        // Both buttons use the smaller of their minimal text sizes
        private void SetBarAdjustedFont()
        {
            double annotateFontSize = annotateButton.MinTextFonstSize;
            double snippetFontSize = snippetButton.MinTextFonstSize;
            // Picks the smaller size, e.g. 14 and 12 give 12 for both buttons, so the two labels
            // match.
            double fontSize = annotateFontSize > snippetFontSize ? snippetFontSize : annotateFontSize;
            annotateButton.FontSize = fontSize;
            snippetButton.FontSize = fontSize;
        }

        private void InitShowAnimation()
        {
            showAnimation = new Storyboard();
            // The work area is captured once; the Completed handler reuses this value when it pins
            // the bar.
            Rect deskWorkArea = SystemParameters.WorkArea;
            Duration duration = TimeSpan.FromSeconds(annimationTime);

            // Slide down from above the screen
            var topAnimation = new DoubleAnimation(-this.Height, 0, duration, FillBehavior.Stop);
            // FillBehavior.Stop releases the animated values when done, which is why Completed
            // writes Top and Left explicitly.
            topAnimation.AutoReverse = false;
            Storyboard.SetTarget(topAnimation, this);
            Storyboard.SetTargetProperty(topAnimation, new PropertyPath("Top"));
            showAnimation.Children.Add(topAnimation);

            // Slide in from the right edge of the work area
            var leftAnimation = new DoubleAnimation(deskWorkArea.Right, deskWorkArea.Right - this.Width, duration,
                FillBehavior.Stop);
            leftAnimation.AutoReverse = false;
            Storyboard.SetTarget(leftAnimation, this);
            Storyboard.SetTargetProperty(leftAnimation, new PropertyPath("Left"));
            showAnimation.Children.Add(leftAnimation);

            // Shrink the circle to its normal size
            var scaleXAnimation = new DoubleAnimation(1.6, 1, duration, FillBehavior.Stop);
            // The property path needs PathCircle's RenderTransform to expose ScaleX and ScaleY;
            // the circle starts at 1.6 times its size.
            Storyboard.SetTarget(scaleXAnimation, PathCircle);
            Storyboard.SetTargetProperty(scaleXAnimation, new PropertyPath("RenderTransform.ScaleX"));
            showAnimation.Children.Add(scaleXAnimation);

            var scaleYAnimation = new DoubleAnimation(1.6, 1, duration, FillBehavior.Stop);
            Storyboard.SetTarget(scaleYAnimation, PathCircle);
            Storyboard.SetTargetProperty(scaleYAnimation, new PropertyPath("RenderTransform.ScaleY"));
            showAnimation.Children.Add(scaleYAnimation);

            // Fade in the content
            var opacityAnimation = new DoubleAnimation(0, 1, TimeSpan.FromSeconds(0.1), FillBehavior.HoldEnd);
            // The fade lasts 0.1 s and HoldEnd keeps the canvas at full opacity afterwards.
            Storyboard.SetTarget(opacityAnimation, myCanvas);
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath("Opacity"));
            showAnimation.Children.Add(opacityAnimation);

            // The hook is installed only once the bar has fully arrived, so presses during the
            // slide-in are never seen.
            showAnimation.Completed += (sender, e) =>
            {
                SetMouseHookForDeactivated();
                isAnnimating = false;
                Top = 0;
                this.Left = deskWorkArea.Right - this.Width;
            };
        }

        private void InitHideAnimation()
        {
            hideAnimation = new Storyboard();
            Rect deskWorkArea = SystemParameters.WorkArea;
            Duration duration = TimeSpan.FromSeconds(annimationTime);

            // Slide up out of the screen
            var topAnimation = new DoubleAnimation(0, -this.Height, duration, FillBehavior.HoldEnd);
            // HoldEnd keeps the bar at its off-screen end values after the run.
            topAnimation.AutoReverse = false;
            Storyboard.SetTarget(topAnimation, this);
            Storyboard.SetTargetProperty(topAnimation, new PropertyPath("Top"));
            hideAnimation.Children.Add(topAnimation);

            // Slide out to the right edge of the work area
            var leftAnimation = new DoubleAnimation(deskWorkArea.Right - this.Width, deskWorkArea.Right, duration,
                FillBehavior.HoldEnd);
            leftAnimation.AutoReverse = false;
            Storyboard.SetTarget(leftAnimation, this);
            Storyboard.SetTargetProperty(leftAnimation, new PropertyPath("Left"));
            hideAnimation.Children.Add(leftAnimation);

            // Every run of the hide animation removes the hook, parks the bar above and right of
            // the work area and hides it; handlers attached elsewhere run in addition to this one.
            hideAnimation.Completed += (sender, e) =>
            {
                UnsetWindowsHook();
                Logger.LoggerDebug(" hideAnimation Completed.");
                isAnnimating = false;
                Top = -this.Height;
                this.Left = SystemParameters.WorkArea.Right;
                Hide();
            };
        }

        private void SetWindowLoadedAnimation()
        {
            // The bar is parked off-screen before Show so it does not appear at its docked spot
            // before the slide.
            this.Left = SystemParameters.WorkArea.Right;
            Top = -this.Height;
            Show();
            // Both storyboards take Width, Height and the work area as they are now; later changes
            // are not picked up.
            InitShowAnimation();
            InitHideAnimation();
            // Set before Begin so Window_LocationChanged does not snap the bar back while it
            // slides.
            isAnnimating = true;
            showAnimation.Begin();
        }

        // Disable the buttons whose function is active
        private void ChangeButtonState()
        {
            // A disabled button is also drawn at half opacity.
            if (snippetButtonPress)
            {
                Logger.LoggerDebug("snippetButtonPress is true");
                snippetButton.IsEnabled = false;
                snippetButton.Opacity = 0.5;
            }
            else
            {
                Logger.LoggerDebug("snippetButtonPress is false");
                snippetButton.IsEnabled = true;
                snippetButton.Opacity = 1;
            }

            if (annotateButtonPress)
            {
                Logger.LoggerDebug("annotateButtonPress is true");
                annotateButton.IsEnabled = false;
                annotateButton.Opacity = 0.5;
            }
            else
            {
                Logger.LoggerDebug("annotateButtonPress is false");
                annotateButton.IsEnabled = true;
                annotateButton.Opacity = 1;
            }
        }

        // Reset the pressed buttons
        private void ShowHideButton()
        {
            // Only pressed buttons are touched and their flags cleared; any open function window
            // stays open.
            if (snippetButtonPress)
            {
                snippetButton.Opacity = 1;
                snippetButton.IsEnabled = true;
                snippetButtonPress = false;
            }

            if (annotateButtonPress)
            {
                annotateButton.Opacity = 1;
                annotateButton.IsEnabled = true;
                annotateButtonPress = false;
            }
        }

        private void CloseWindowWithAnimation()
        {
            Logger.LoggerInfo("CloseWindowWithAnimation");
            // Skipped before Window_Loaded has built the storyboard or while a slide runs, so no
            // second shutdown handler is attached mid-run.
            if (hideAnimation == null || isAnnimating)
            {
                Logger.LoggerDebug("exit CloseWindowWithAnimation.");
                return;
            }

            // Runs alongside the default hide handler, so the hook is also removed and the bar
            // hidden before close and shutdown.
            hideAnimation.Completed += (s, args) =>
            {
                Close();
                ApplicationEx.Shundown(Application.Current);
            };
            isAnnimating = true;
            hideAnimation.Begin();
        }

        private void CloseExistWindow()
        {
            // Closes whichever function window is active, clears its flag and counts the switch
            // for CloseApplication.
            if (annotateButtonPress)
            {
                // The field can still be null when its creation is waiting for a toast to close.
                annotateWindow?.Close();
                annotateWindow = null;
                annotateButtonPress = false;
                buttonChanged++;
            }

            if (snippetButtonPress)
            {
                snippetWindow?.Close();
                snippetWindow = null;
                snippetButtonPress = false;
                buttonChanged++;
            }
        }

        // Start the annotate window once a displayed toast has closed
        private void StartAnnotateCheckToastWindow(Window obj)
        {
            // While a toast window is open, creation waits for its Closed event, so annotateWindow
            // stays null until then.
            CustomToastWindow toastWindow = FrameworkElementHelper.GetWindow<CustomToastWindow>(Application.Current);
            if (toastWindow != null)
            {
                toastWindow.Closed += (sender, e) =>
                {
                    Logger.LoggerDebug("start Annotate");
                    annotateWindow = new PenKit.Annotate.Annotate();
                    annotateWindow.Show();
                };
                return;
            }

            annotateWindow = new PenKit.Annotate.Annotate();
            annotateWindow.Show();
        }

        // Start the snippet window once a displayed toast has closed
        private void StartSnippetCheckToastWindow(Window obj)
        {
            // Same deferral for the snippet window.
            CustomToastWindow toastWindow = FrameworkElementHelper.GetWindow<CustomToastWindow>(Application.Current);
            if (toastWindow != null)
            {
                toastWindow.Closed += (sender, e) =>
                {
                    Logger.LoggerDebug("start Snippet");
                    snippetWindow = new PenKit.Snippet.Snippet();
                    snippetWindow.Show();
                };
                return;
            }

            snippetWindow = new PenKit.Snippet.Snippet();
            snippetWindow.Show();
        }

        private void StartAnnotateWindow(object sender, EventArgs eventArgs)
        {
            // Unsubscribes first so the handler fires once per click; a later hide, e.g. from an
            // outside click, starts no second window.
            hideAnimation.Completed -= StartAnnotateWindow;
            Hide();
            StartAnnotateCheckToastWindow(annotateWindow);
        }

        private void StartSnippeWindow(object sender, EventArgs eventArgs)
        {
            // Same one-shot unsubscribe as StartAnnotateWindow.
            hideAnimation.Completed -= StartSnippeWindow;
            Hide();
            StartSnippetCheckToastWindow(snippetWindow);
        }

        private void OnAnnotateClick(object sender, RoutedEventArgs e)
        {
            // A second click on an active function does nothing.
            if (annotateButtonPress)
            {
                Logger.LoggerInfo("Annotate btn has clicked.");
                return;
            }

            // Closes an active snippet window first, which also raises buttonChanged.
            CloseExistWindow();
            annotateButtonPress = true;
            // The one-shot handler is attached before Begin, and isAnnimating makes the hook and
            // deactivation ignore events during the slide.
            hideAnimation.Completed += StartAnnotateWindow;
            isAnnimating = true;
            hideAnimation.Begin();
        }

        private void OnSnippetClick(object sender, RoutedEventArgs e)
        {
            // A second click on an active function does nothing.
            if (snippetButtonPress)
            {
                Logger.LoggerInfo("Snippet btn has clicked.");
                return;
            }

            CloseExistWindow();
            snippetButtonPress = true;
            // Same attach-then-Begin order as OnAnnotateClick.
            hideAnimation.Completed += StartSnippeWindow;
            isAnnimating = true;
            hideAnimation.Begin();
        }

        /// <summary>
        /// Same decision as the hook's outside-press path, triggered by losing activation instead.
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            Logger.LoggerInfo("Window_Deactivated");
            if (isAnnimating)
            {
                Logger.LoggerInfo("animation started to show or hide window");
                return;
            }

            if (annotateButtonPress || snippetButtonPress)
            {
                isAnnimating = true;
                // Null-conditional because deactivation can come before Window_Loaded has built
                // the storyboard.
                hideAnimation?.Begin();
                return;
            }

            // No function active, so the bar closes and the application shuts down.
            CloseWindowWithAnimation();
        }

        // Keep the bar docked at the top right of the work area
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            // Any move outside a slide snaps the bar back; e.g. work area right edge 1920 and
            // Width 200 give Left 1720.
            if (!isAnnimating)
            {
                Top = 0;
                this.Left = SystemParameters.WorkArea.Right - this.Width;
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            Logger.LoggerInfo("Window_Closing Event.");
            // Removes the desktop-wide hook so it does not outlive the bar.
            UnsetWindowsHook();
        }
    }
}
