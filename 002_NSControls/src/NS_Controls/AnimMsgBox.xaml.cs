/*
 * Shows a text banner that collapses itself after a set number of seconds. showMsg writes the
 * text, shows the banner at full opacity and restarts the shared timer, and each tick stops that
 * timer and collapses the banner.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media;


namespace NS_Controls
{
    public partial class AnimMsgBox : Border
    {
        /// <summary>
        /// One timer per banner; its tick hides the banner the given number of seconds after showMsg starts it.
        /// </summary>
        System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();

        public AnimMsgBox()
        {
            this.InitializeComponent();
            timer.Interval = new TimeSpan(0, 0, 3);
            timer.Tick += onTimeOut;
        }

        private void onTimeOut(object sender, EventArgs e)
        {
            timer.Stop();
            this.Visibility = Visibility.Collapsed;
        }

        public void showMsg(string msg, double sec)
        {
            ui_label.Text = msg;
            this.Visibility = Visibility.Visible;
            // Any opacity animation is cleared first because a finished fade from changeOpacity
            // holds Opacity at 0 and would override the local value set next.
            this.BeginAnimation(OpacityProperty, null);
            this.Opacity = 1;
            // Stopping before the new interval restarts the countdown, so a second call still
            // shows its text for the full sec.
            timer.Stop();
            timer.Interval = TimeSpan.FromSeconds(sec);
            timer.Start();
        }

        public void setFontSize(int size)
        {
            this.ui_label.FontSize = size;
        }

        public void setFontColor(SolidColorBrush name)
        {
            this.ui_label.Foreground = name;
        }

        public void changeOpacity()
        {
            DoubleAnimation animation = new DoubleAnimation()
            {
                To=0,
                Duration = TimeSpan.FromSeconds(0.5),
                EasingFunction = new PowerEase()
                {
                    Power = 1,
                }
            };
            // Fades to 0 over half a second, and Power 1 makes the curve linear. Visibility is
            // left as it is until the timer collapses the banner.
            this.BeginAnimation(OpacityProperty, animation);
        }



    }
}
