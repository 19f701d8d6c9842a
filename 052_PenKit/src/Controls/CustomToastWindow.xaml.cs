/*
 * Shows a short, topmost toast that slides up from below the primary screen to just above the
 * taskbar, stays for 1.5 seconds, then slides back down and closes. When the flag passed in is
 * set, it can also shut the application down. After Loaded, the window slides up and the close
 * timer starts. Each timer tick slides it back down and then closes it. The showing flag is true
 * only between the end of the upward slide and the timer tick, and only then are moves snapped
 * back into place.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using PenKit.Utils;

namespace PenKit.Controls
{
    /// <summary>
    /// Toast window, inherited from Window, because Popup doesn't have Owner property, and it is not suitable.
    /// How to use it:
    /// Call ShowToastWindow() with the text to show it.
    /// </summary>
    public partial class CustomToastWindow : Window
    {
        /// <summary>
        /// Read by OnLocationChanged to decide whether a move should be undone; it is cleared
        /// before each animation so the animated Top changes are left alone.
        /// </summary>
        private bool showing = false;
        private bool closeApplicationAfterDisappear = true;
        private DispatcherTimer closeTimer;

        public static void ShowToastWindow(string info,bool closeApplicationAfterDisappear = true)
        {
            CustomToastWindow customToast = new CustomToastWindow(info, closeApplicationAfterDisappear);
            customToast.Show();
        }

        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);
            // Turning Topmost off and on again puts the toast back above other windows after it
            // loses activation.
            Topmost = false;
            Topmost = true;
        }

        CustomToastWindow(string info, bool closeApplicationAfterDisappear = true)
        {
            InitializeComponent();

            popupText.Text = info;
            this.closeApplicationAfterDisappear = closeApplicationAfterDisappear;
            Loaded += CustomToastWindowLoaded;
        }

        private void CustomToastWindowLoaded(object sender, RoutedEventArgs e)
        {
            PenUtils.Logger.LoggerDebug("CustomToastWindowLoaded start ");
            // Hidden position: horizontally centred, with Top at the screen height, so it starts
            // just below the bottom edge.
            Point showLocatin = GetWindowLocation(false);
            Left = showLocatin.X;
            Top = showLocatin.Y;
            StartAnimation(true, StartCloseTimer);
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            if (!showing)
            {
                PenUtils.Logger.LoggerInfo("Animation started to show or hide window");
                return;
            }

            // While resting, any move puts the window back at its shown position.
            Point pos = GetWindowLocation(true);
            Left = pos.X;
            Top = pos.Y;
        }

        private void StartCloseTimer()
        {
            closeTimer = new DispatcherTimer();
            double closeTime = 1.5d;
            PenUtils.Logger.LoggerDebug("ToastWindowCloseTime is " + closeTime);
            closeTimer.Interval = TimeSpan.FromSeconds(closeTime);
            closeTimer.Tick += TimerTick;
            showing = true;
            closeTimer.Start();
        }

        private void TimerTick(object sender, EventArgs e)
        {
            //toast window disapper animation
            closeTimer.Stop();
            closeTimer.Tick -= TimerTick;
            showing = false;
            // The close action runs only after the downward slide completes.
            StartAnimation(false, () =>
            {
                PenUtils.Logger.LoggerDebug("ToastWindowCloseTime is Over");
                showing = false;
                Close();
                if(closeApplicationAfterDisappear)
                {
                    // Runs only when the caller kept the default true.
                    NavigationBar.CloseApplication();
                }
            });
        }

        private void StartAnimation(bool toShow, Action completed)
        {
            Point targetLocation = GetWindowLocation(toShow);
            double end = targetLocation.Y;
            this.Left = targetLocation.X;
            PenUtils.Logger.LoggerInfo(string.Format("toshow: {0}, start:{1}, end:{2}", toShow, Top, end));
            // A 0.2 second duration with SpeedRatio 2 plays in about 0.1 seconds, with quartic
            // ease-in-out over accelerating and decelerating halves.
            DoubleAnimation storyboard = new DoubleAnimation
            {
                From = Top,
                To = end,
                Duration = TimeSpan.FromSeconds(0.2),
                FillBehavior = FillBehavior.Stop,

                EasingFunction = new QuarticEase() { EasingMode = EasingMode.EaseInOut },
                AutoReverse = false,
                SpeedRatio = 2,
                AccelerationRatio = 0.5,
                DecelerationRatio = 0.5
            };

            // FillBehavior.Stop returns Top to its base value when the animation ends, so the
            // handler sets Top to the end value itself to keep the window there.
            storyboard.Completed += (obj, args) =>
            {
                Top = end;
                // This uses Width, not the ActualWidth fallback, so a window without an explicit
                // Width ends with Left set to NaN.
                this.Left = (SystemParameters.PrimaryScreenWidth - this.Width) / 2;
                completed?.Invoke();
            };
            showing = false;
            this.BeginAnimation(TopProperty, storyboard);
        }

        /// <summary>
        /// Get the location of toast window
        /// </summary>
        /// <param name="toShow">Whether to show the window</param>
        /// <returns>The toastwindow's location</returns>
        /// <remarks>TaskbarHeight is the height of status bar.</remarks>
        private Point GetWindowLocation(bool toShow = true)
        {
            double width = double.IsNaN(this.Width) ? (double.IsNaN(this.ActualWidth) ? 0 : this.ActualWidth) : this.Width;
            // Height is reduced by 32. For a Height of 132 it gives 100, and an auto-sized window
            // falls back to ActualHeight minus 32.
            double height = double.IsNaN(this.Height) ? (double.IsNaN(this.ActualHeight) ? 0 : this.ActualHeight - 32) : this.Height - 32;
            double left = toShow ? (SystemParameters.PrimaryScreenWidth - width) / 2
                                 : (SystemParameters.PrimaryScreenWidth - width) / 2;
            double top = SystemParameters.PrimaryScreenHeight;
            if (toShow)
            {
                // Example: screen height 1080, TaskbarHeight 40 and height 100 give a shown top of
                // 1080 - 40 - 24 - 100 = 916.
                top = SystemParameters.PrimaryScreenHeight - PenUtils.GlobalParameters.TaskbarHeight - 24 - height;
            }
            return new Point(left, top);
        }
    }
}
