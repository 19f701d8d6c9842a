/*
 * Serves as the base for the hint pop-ups. It measures the DPI scale and primary-screen size when
 * constructed, flashes a border, and hides itself from its two click handlers while re-enabling
 * the main window's closeWindow control. Subclasses build their XAML, size themselves from
 * screenWidth and screenHeight divided by the DPI scales, and point bkimg at their own rectangle
 * so that Flash acts on it.
 */
using System.Windows.Controls;
using ScreenSnipper.Common;
using System.Windows.Shapes;
using ScreenSnipper.Motion;
using System.Windows.Threading;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Media;
using System.Windows.Forms;

namespace ScreenSnipper.View
{
    public class BaseHint : System.Windows.Controls.UserControl
    {
        protected int screenWidth;
        protected int screenHeight;
        protected DispatcherTimer _timer;
        protected bool blue;
        protected bool isFlashing;
        protected int flashTime;
        protected float dpi_x_scale = 1.0f;
        protected float dpi_y_scale = 1.0f;
        protected float zoom_scale = 1.0f;
        protected System.Windows.Shapes.Rectangle bkimg = new System.Windows.Shapes.Rectangle();
        public BaseHint()
        {
            CalcBaseInfo();
        }

        private void CalcBaseInfo()
        {
            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                // 96 DPI gives a scale of 1.0; at 144 DPI both scales are 1.5.
                dpi_x_scale = graphics.DpiX / 96.0f;
                dpi_y_scale = graphics.DpiY / 96.0f;
            }

            screenWidth = (int)Screen.PrimaryScreen.Bounds.Width;
            screenHeight = (int)Screen.PrimaryScreen.Bounds.Height;
            // Because screenWidth equals the bounds width, this works out to dpi_x_scale: 1920 /
            // (1920 / 1.5) = 1.5.
            zoom_scale = screenWidth / (Screen.PrimaryScreen.Bounds.Width / dpi_x_scale);
        }
        public void Flash()
        {
            // A Flash call made while one is already running is ignored, so two timers never
            // toggle the stroke at once.
            if (isFlashing == true)
                return;
            Win32.MessageBeep(0);
            isFlashing = true;

            _timer = new DispatcherTimer();
            _timer.Interval = TimeSpan.FromMilliseconds(80);
            _timer.Tick += LoopTimerTick;
            _timer.Start();
        }

        private void LoopTimerTick(object sender, EventArgs e)
        {
            if (!blue)
            {
                bkimg.Stroke = (System.Windows.Media.Brush)(new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0x36, 0xC9, 0xD9)));
            }
            else
            {
                bkimg.Stroke = null;
            }
            flashTime++;
            blue = !blue;
            // Six 80 ms ticks turn the stroke on and off three times, so a flash lasts about 480
            // ms and always ends with no stroke and blue back to false.
            if (flashTime >= 6)
            {
                _timer.Stop();
                flashTime = 0;
                isFlashing = false;
            }

        }


        public virtual void IKnow_Click(object sender, RoutedEventArgs e)
        {
            Visibility = System.Windows.Visibility.Hidden;
            MainWindow.Global_MainWindow.closeWindow.IsEnabled = true;
        }


        public virtual void closeHint_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Global_MainWindow.closeWindow.IsEnabled = true;
            Visibility = System.Windows.Visibility.Hidden;
        }

    }
}
