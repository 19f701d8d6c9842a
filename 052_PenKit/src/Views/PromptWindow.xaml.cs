/*
 * Shows a short toast that slides up from below the primary screen to just above the taskbar,
 * stays for 1.5 seconds, and slides back down before closing itself. Loading places the window at
 * the hidden position and starts the upward slide, whose completion starts the close timer. The
 * timer's tick starts the downward slide, whose completion closes the window. The showing flag is
 * true only between the two slides, and while it is true any location change is snapped back to
 * the shown position.
 */
using PenUtils;
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace PenKit.Views
{
    /// <summary>
    /// Interaction logic for PromptWindow.xaml
    /// </summary>
    public partial class PromptWindow : Window
    {
        /// <summary>
        /// True only while the close timer runs. While it is true, OnLocationChanged pins the
        /// window in place.
        /// </summary>
        bool showing = false;
        DispatcherTimer closeTimer;
        public PromptWindow()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Point point = this.GetWindowLocation(false);
            this.Left = point.X;
            this.Top = point.Y;
            StartAnimation(true,
                new Action(() =>
                {
                    this.StartCloseTimer();
                }));
        }

        protected override void OnDeactivated(System.EventArgs e)
        {
            base.OnDeactivated(e);
            // Toggling Topmost when focus is lost lifts the toast back above other topmost
            // windows.
            this.Topmost = false;
            this.Topmost = true;
        }

        protected override void OnLocationChanged(System.EventArgs e)
        {
            base.OnLocationChanged(e);
            if (showing)
            {
                Point point = this.GetWindowLocation();
                this.Left = point.X;
                this.Top = point.Y;
            }
            else
            {
                Logger.LoggerInfo("Animation started to show or hide window");
                return;
            }
        }

        #region checkToastWindowCloseState
        private void StartCloseTimer()
        {
            closeTimer = new DispatcherTimer();
            // Number of seconds the toast stays up before it slides away.
            var toastCloseTime = 1.5;
            Logger.LoggerDebug($"ToastWindowCloseTime is {toastCloseTime}");
            closeTimer.Interval = TimeSpan.FromSeconds(toastCloseTime);
            closeTimer.Tick += TimerTick;
            showing = true;
            closeTimer.Start();
        }

        private void TimerTick(object sender, System.EventArgs e)
        {
            // The timer is stopped and unsubscribed, so the tick runs only once.
            closeTimer.Stop();
            closeTimer.Tick -= TimerTick;
            showing = false;
            StartAnimation(false,
                new Action(() =>
                {
                    Logger.LoggerDebug("ToastWindowCloseTime is Over");
                    showing = false;
                    this.Close();
                }));
        }

        #endregion
        #region Animation  
        private void StartAnimation(bool toShow, Action completed)
        {
            Point point = this.GetWindowLocation(toShow);
            var endTop = point.Y;
            this.Left = point.X;
            Logger.LoggerInfo($"toshow: {toShow}, start:{this.Top}, end:{endTop}");
            // Only Top is animated; Left is set at once. The 0.2 s duration plays at SpeedRatio 2,
            // so the slide takes 0.1 s.
            DoubleAnimation animation = new DoubleAnimation()
            {
                From = this.Top,
                To = endTop,
                Duration = TimeSpan.FromSeconds(0.2),
                FillBehavior = FillBehavior.HoldEnd,
                EasingFunction = new QuarticEase() { EasingMode = EasingMode.EaseInOut },
                AutoReverse = false,
                SpeedRatio = 2,
                AccelerationRatio = 0.5,
                DecelerationRatio = 0.5
            };
            animation.Completed += (object obj, System.EventArgs args) =>
            {
                // The held animation is cleared so the end value of Top can be written as a local
                // value. Left is then re-centred using Width.
                this.BeginAnimation(Window.TopProperty, null);
                this.Top = endTop;
                this.Left = (SystemParameters.PrimaryScreenWidth - this.Width) / 2;
                completed?.Invoke();
            };
            // Cleared at the start of each slide, which keeps OnLocationChanged from pinning the
            // window during that slide.
            this.showing = false;
            this.BeginAnimation(Window.TopProperty, animation);
        }

        private Point GetWindowLocation(bool toShow = true)
        {
            // NaN means the size is not set explicitly, so ActualWidth and ActualHeight are used
            // instead, and 32 is subtracted from the height. Example: screen height 1080, taskbar
            // 40 and Height 132 give a shown top of 1080 - 40 - 24 - 100 = 916. The hidden top is
            // 1080, just below the screen.
            var width = double.IsNaN(this.Width) ?
                (double.IsNaN(this.ActualWidth) ? 0 : this.ActualWidth) : this.Width;

            var height = double.IsNaN(this.Height) ?
                (double.IsNaN(this.ActualHeight) ? 0 : this.ActualHeight - 32) : (this.Height - 32);

            var left = (SystemParameters.PrimaryScreenWidth - width) / 2;
            var top = SystemParameters.PrimaryScreenHeight;
            if (toShow)
            {
                top = SystemParameters.PrimaryScreenHeight - GlobalParameters.TaskbarHeight - 24 - height;
            }
            return new Point(left, top);
        }
        #endregion    
    }
}
