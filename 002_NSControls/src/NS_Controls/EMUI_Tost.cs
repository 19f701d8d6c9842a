/*
 * Shows its content for a limited time: Show makes the control visible and restarts a
 * DispatcherTimer whose tick hides it again. While loaded, the control listens to its ancestor
 * Window's Deactivated event and hides at once, stopping the timer, when that window loses
 * activation. Show is ignored while that window is inactive. The ShowTime property feeds
 * SetShowTime to change the timer interval.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace NS_Controls
{
    public class EMUI_Tost : ContentControl
    {
        public EMUI_Tost()
        {
            m_timer.Tick += M_timer_Tick;
            // Two seconds matches ShowTime's default of 2.0; the property callback fires only on a
            // change, so this line supplies the default interval.
            m_timer.Interval = new TimeSpan(0, 0, 2);

            Loaded += EMUI_Tost_Loaded;
            Unloaded += EMUI_Tost_Unloaded;
        }

        /// <summary>
        /// Unsubscribing on unload drops the window's reference to this handler; Loaded subscribes
        /// again if the control is reloaded.
        /// </summary>
        private void EMUI_Tost_Unloaded(object sender, RoutedEventArgs e)
        {
            if (m_mainWindow !=null)
            {
                m_mainWindow.Deactivated -= Mainwindow_Deactivated;
            }
            
        }

        private void EMUI_Tost_Loaded(object sender, RoutedEventArgs e)
        {
            m_mainWindow = NS_CardTools.ControlTools.FindVisualParent<Window>(this, true) as Window;
            if (m_mainWindow !=null)
            {
                m_mainWindow.Deactivated += Mainwindow_Deactivated;
            }
        }

        private void Mainwindow_Deactivated(object sender, EventArgs e)
        {
            m_timer.Stop();
            Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Tick计时器，提示结束后停止计时器并设置控件隐藏，显示计时计到隐藏
        /// </summary>
        private void M_timer_Tick(object sender, EventArgs e)
        {
            m_timer.Stop();
            Visibility = Visibility.Hidden;
        }

        private DispatcherTimer m_timer = new DispatcherTimer();

        private Window m_mainWindow;


        /// <summary>
        /// The value must be non-negative, because DispatcherTimer rejects a negative Interval.
        /// </summary>
        public void SetShowTime(double seconed)
        {
            m_timer.Interval = TimeSpan.FromSeconds(seconed);
        }

        public void Show()
        {
            // Before Loaded, or when no Window ancestor is found, m_mainWindow is null and the
            // toast shows without the activity check.
            if (m_mainWindow !=null && m_mainWindow.IsActive == false)
            {
                return;
            }
            // Setting Hidden first makes Visibility actually change to Visible even when the toast
            // is already showing.
            Visibility = Visibility.Hidden;
            Visibility = Visibility.Visible;
            // Stop then Start restarts the countdown, so calling Show again while visible gives a
            // full interval from that moment.
            m_timer.Stop();
            m_timer.Start();
            
        }

        public static readonly DependencyProperty ShowTimeProperty =
            DependencyProperty.Register("ShowTime", typeof(double), typeof(EMUI_Tost), new PropertyMetadata(2.0, new PropertyChangedCallback(ShowTimeChanged)));

        public static double GetShowTime(DependencyObject obj)
        {
            return (double)obj.GetValue(ShowTimeProperty);
        }

        public static void SetShowTime(DependencyObject obj, double value)
        {
            obj.SetValue(ShowTimeProperty, value);
        }

        private static void ShowTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EMUI_Tost emui_tost = d as EMUI_Tost;
            if (emui_tost == null)
            {
                return;
            }
            emui_tost.SetShowTime((double)e.NewValue);
        }

        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.RegisterAttached("CornerRadius", typeof(CornerRadius), typeof(EMUI_Tost));

        public static CornerRadius GetCornerRadius(DependencyObject obj)
        {
            return (CornerRadius)obj.GetValue(CornerRadiusProperty);
        }

        public static void SetCornerRadius(DependencyObject obj, CornerRadius value)
        {
            obj.SetValue(CornerRadiusProperty, value);
        }
    }
}
