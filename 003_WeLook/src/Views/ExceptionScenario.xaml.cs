/*
 * Shows a short-lived exception notice and then ends the application. On load the window places
 * itself horizontally centred and three quarters of the way down the screen, dividing by the
 * shared dpi factor. It then counts down 3500 ms in 500 ms timer ticks, repositioning on each
 * tick, and hides and shuts the application down when the count reaches zero. Hovering pauses the
 * countdown and leaving restarts it from the full 3500 ms. Clicking the border opens the recorded
 * file and closes the application at once.
 */
using System;
using System.Diagnostics;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WeLook.Common;

namespace WeLook.Views
{
    /// <summary>
    /// ExceptionScenario.xaml 的交互逻辑
    /// </summary>
    public partial class ExceptionScenario : Window
    {
        /// <summary>
        /// Single shared window returned by GetInstance; it is created on first request and never
        /// cleared here.
        /// </summary>
        private static ExceptionScenario instance;
        private Timer timer;
        private const int INTERVAL = 500;
        private const int CLOSE_WND = 3500;
        /// <summary>
        /// Remaining display time in ms; it starts at CLOSE_WND and drops by INTERVAL on each tick,
        /// so seven ticks (3500 / 500) close the window.
        /// </summary>
        private int closeWnd;
        private const double TOP_DISTANCE_SCALE = 0.75;
        private const int ONE_HALF = 2;
        private bool isRightToLeft;
        public ExceptionScenario()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            double dpi = WeLookUIMainWindow.dpi;
            // Example: a screenHeight of 1080 and a dpi of 1.5 give 1080 * 0.75 / 1.5 = 540.
            this.Top = WeLookUIMainWindow.screenHeight * TOP_DISTANCE_SCALE / dpi;
            isRightToLeft = (bool)Application.Current.Properties["Text_Direction"];
            if (isRightToLeft)
            {
                this.FlowDirection = FlowDirection.RightToLeft;
            }
            // Centres the window: a screenWidth of 1920, a dpi of 1.5 and a Width of 400 give
            // (1280 - 400) / 2 = 440.
            this.Left = (WeLookUIMainWindow.screenWidth / dpi - this.Width) / ONE_HALF;
            LogTools.LOGGER_DEBUG("scale :" + dpi);
            this.branch.TextDecorations = null;

            this.timer = new System.Timers.Timer();
            this.closeWnd = CLOSE_WND;
            this.timer.Interval = INTERVAL;
            this.timer.Elapsed += new ElapsedEventHandler(Timer_Elapsed);
            this.timer.Start();
        }

        public static ExceptionScenario GetInstance()
        {
            if (instance == null)
            {
                instance = new ExceptionScenario();
            }
            return instance;
        }

        public void SetExceptionScenarioText(string content1, string content2)
        {
            this.exceptionContent.Text = content1;
            this.branch.Text = content2;
            // Records in the shared application properties that the exception window is the
            // current state.
            Application.Current.Properties["recordstatus"] = ConstDefine.RecordStatus.EXCEPTION_WND;
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed fires on a thread-pool thread, so the countdown and window updates are
            // queued to the UI Dispatcher and the counter is only touched on that thread.
            Action action = () =>
            {
                this.closeWnd -= INTERVAL;
                double dpi = WeLookUIMainWindow.dpi;
                this.Top = WeLookUIMainWindow.screenHeight * TOP_DISTANCE_SCALE / dpi;
                this.Left = (WeLookUIMainWindow.screenWidth / dpi - this.Width) / ONE_HALF;
                LogTools.LOGGER_DEBUG("scale :" + dpi);
                if (this.closeWnd <= 0)
                {
                    timer?.Stop();
                    timer.Elapsed -= new ElapsedEventHandler(Timer_Elapsed);
                    this.Hide();
                    System.Windows.Application.Current.Shutdown();
                }
            };
            this.Dispatcher.BeginInvoke(action);

        }

        private void Border_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string arguments = "\"" + CommonTools.filePath + "\\" + CommonTools.fileName + "\"";
            try
            {
                // The path is wrapped in quotes so that a folder or file name containing spaces
                // stays one argument; a failure is only logged and the window still closes.
                Process.Start(arguments);
            }
            catch
            {
                LogTools.LOGGER_ERROR("System.Diagnostics.Process.Start fail.");
            }
            LogTools.LOGGER_DEBUG("Open screen record file." + arguments);
            timer?.Stop();
            timer.Elapsed -= new ElapsedEventHandler(Timer_Elapsed);
            this.Hide();
            System.Windows.Application.Current.Shutdown();
        }

        private void Text_MouseEnter(object sender, MouseEventArgs e)
        {
            this.branch.TextDecorations = System.Windows.TextDecorations.Underline;
        }

        private void Text_MouseLeave(object sender, MouseEventArgs e)
        {
            this.branch.TextDecorations = null;
        }
        private void MouseEnterWnd(object sender, MouseEventArgs e)
        {
            timer?.Stop();
            // The handler is removed here and added back in MouseLeaveWnd, so alternating enter
            // and leave events keep a single subscription.
            timer.Elapsed -= new ElapsedEventHandler(Timer_Elapsed);
        }

        private void MouseLeaveWnd(object sender, MouseEventArgs e)
        {
            this.closeWnd = CLOSE_WND;
            timer.Elapsed += new ElapsedEventHandler(Timer_Elapsed);
            timer.Start();
        }
    }
}
