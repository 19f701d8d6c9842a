/*
 * Keeps an overlay window aligned with a parent window and shows feedback, share and tip controls
 * above its content. SetParentWindow attaches handlers that copy the parent's position, visibility
 * and window state. A display-settings change hides the overlay; after a 0.2-second timer it is
 * moved to the parent's bounds and shown again if the parent is visible. Sue and not-interested
 * clicks are forwarded to the parent when it is a ChildWindowControl. The reduce-tip banner fades
 * in and is removed by a 2-second timer, and Dispose detaches the handlers before closing.
 */
using log4net;
using Microsoft.Win32;
using NS_CardTools;
using NS_Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using static NS_CardNews.ChildWindowControl;

namespace NS_CardNews
{
    /// <summary>
    /// WebviewOverlayWindow.xaml 的交互逻辑
    /// </summary>
    public partial class WebviewOverlayWindow : Window
    {
        /// <summary>
        /// Window currently followed; null until SetParentWindow is called and again after
        /// RemoveParentWindow.
        /// </summary>
        Window parentwindow = null;
        /// <summary>
        /// Delays repositioning after a display-settings change by 0.2 seconds.
        /// </summary>
        DispatcherTimer DisplaySettingsChangedTimer = new DispatcherTimer()
        {
            Interval = TimeSpan.FromSeconds(0.2)
        };
        /// <summary>
        /// Auto-hide timer for the reduce-tip banner, set to 2 seconds in the constructor.
        /// </summary>
        DispatcherTimer showTimer = new DispatcherTimer();

        public WebviewOverlayWindow()
        {
            InitializeComponent();
            // A resource reference rather than a one-time lookup, so the text follows later
            // changes to that resource.
            this.ui_reduceTipLabel.SetResourceReference(TextBlock.TextProperty, "IDS_News_ReduceSuchContent");
            ui_reduceTipGrid.Visibility = Visibility.Collapsed;
            showTimer.Interval = TimeSpan.FromSeconds(2.0);
            showTimer.Tick += Dptimer_Tick;
            DisplaySettingsChangedTimer.Tick += DisplaySettingsChangedTimer_Tick;
            ShowInTaskbar = false;
        }

        private void DisplaySettingsChangedTimer_Tick(object sender, EventArgs e)
        {
            // Stopped first so the timer acts once per display-settings change instead of firing
            // every 0.2 seconds.
            DisplaySettingsChangedTimer.Stop();
            if (parentwindow == null)
                return;
            double actualwidth = parentwindow.ActualWidth;
            double actualheight = parentwindow.ActualHeight;
            // Falls back to the declared Width and Height when the actual size is NaN.
            if (double.IsNaN(actualwidth) || double.IsNaN(actualheight))
            {
                actualwidth = parentwindow.Width;
                actualheight = parentwindow.Height;
            }
            ControlTools.MoveWindowWPF(this, parentwindow.Left, parentwindow.Top, actualwidth, actualheight);
            // Shows the overlay again only if the parent is visible; otherwise it stays hidden
            // from the earlier Hide.
            if (parentwindow.IsVisible)
            {
                Show();
            }

        }

        public void SetParentWindow(Window window)
        {
            // Detaches any previous parent first, so switching parents does not leave the old
            // parent's handlers attached; a null window then leaves the overlay without a parent.
            RemoveParentWindow();
            if (window == null)
                return;
            this.parentwindow = window;
            // Copies only the position here; the size is taken from the parent in ShowWindow or
            // after a display change.
            Left = window.Left;
            Top = window.Top;
            parentwindow.LocationChanged += OnReLocationWindow;
            SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
            parentwindow.StateChanged += OnWindowStateChanged;
            parentwindow.IsVisibleChanged += OnWindowIsVisibleChanged;
        }
        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            // Hides immediately and lets the timer reposition the overlay once the change has
            // settled.
            Hide();
            DisplaySettingsChangedTimer.Start();
        }
        private void OnWindowIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Window window = sender as Window;
            if (window == null)
                return;

            // Mirrors the parent's Visibility value directly, so hiding or collapsing the parent
            // does the same to the overlay.
            Visibility = window.Visibility;
        }
        private void OnWindowStateChanged(object sender, EventArgs e)
        {
            Window window = sender as Window;
            if (window == null)
                return;
            // A minimized overlay is shown again when the parent becomes maximized, before the
            // parent's state is copied.
            if (WindowState == WindowState.Minimized && window.WindowState == WindowState.Maximized)
                Show();

            WindowState = window.WindowState;
        }

        /// <summary>
        /// Detaches the four parent handlers and clears the reference; with no parent it only sets
        /// the field to null.
        /// </summary>
        public void RemoveParentWindow()
        {
            if (parentwindow != null)
            {
                parentwindow.SizeChanged -= OnResizeWindow;
                parentwindow.LocationChanged -= OnReLocationWindow;
                parentwindow.StateChanged -= OnWindowStateChanged;
                parentwindow.IsVisibleChanged -= OnWindowIsVisibleChanged;
            }
            parentwindow = null;
        }

        /// <summary>
        /// Copies the sender's full bounds, using its declared Width and Height rather than its
        /// actual size, and logs the new width.
        /// </summary>
        public void OnResizeWindow(object sender, EventArgs e)
        {
            Window window = sender as Window;
            if (window == null)
                return;
            Left = window.Left;
            Top = window.Top;
            Width = window.Width;
            Height = window.Height;
            CardData.sm_log.Info("OnResizeWindow width" + Width);
        }

        public void OnReLocationWindow(object sender, EventArgs e)
        {
            Window window = sender as Window;
            if (window == null)
                return;
            Left = window.Left;
            Top = window.Top;
        }

        private void onSueClicked(object sender, RoutedEventArgs e)
        {
            // Forwards only when the parent is a ChildWindowControl; otherwise the click does
            // nothing. The not-interested handler below follows the same rule.
            ChildWindowControl childwindow = parentwindow as ChildWindowControl;
            if (childwindow != null)
            {
                childwindow.onSueClicked(sender, e);
            }
        }

        public void setContentVisibility(Visibility visibility)
        {
            ui_mainGrid.Visibility = visibility;
        }
        private void onNotInterestedClicked(object sender, RoutedEventArgs e)
        {
            ChildWindowControl childwindow = parentwindow as ChildWindowControl;
            if (childwindow != null)
            {
                childwindow.onNotInterestedClicked(sender, e);
            }
        }

        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            ui_qrCodeGrid.Visibility = Visibility.Visible;

            // Every mouse entry reports a share event, so repeated hovering sends repeated
            // reports.
            DataReportModule.ReportShare();
        }

        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            ui_qrCodeGrid.Visibility = Visibility.Collapsed;
        }

        public void ShowReduceTipGrid()
        {
            CardData.sm_log.Error("ShowReduceTipGrid");
            // Starts from opacity 0 so the 0.1-second fade to 1 plays even when the banner was
            // already showing.
            ui_reduceTipGrid.Opacity = 0;
            ui_reduceTipGrid.Visibility = Visibility.Visible;
            DoubleAnimation doubleAnimation = new DoubleAnimation()
            {
                To = 1,
                Duration = TimeSpan.FromSeconds(0.1),
                EasingFunction = new PowerEase() { Power = 3 }
            };
            ui_reduceTipGrid.BeginAnimation(OpacityProperty, doubleAnimation);
            // Stop before Start restarts the 2-second countdown, so a second call keeps the banner
            // up for another full 2 seconds.
            showTimer.Stop();
            showTimer.Start();

        }

        private void CloseReduceTipGrid()
        {
            // Stopped so the 2-second timer closes the banner once per ShowReduceTipGrid.
            showTimer.Stop();
            DoubleAnimation doubleAnimation = new DoubleAnimation()
            {
                To = 0,
                Duration = TimeSpan.FromSeconds(0.1),
                EasingFunction = new PowerEase() { Power = 3 }
            };
            ui_reduceTipGrid.BeginAnimation(OpacityProperty, doubleAnimation);
            ui_reduceTipGrid.Opacity = 0;
            ui_reduceTipGrid.Visibility = Visibility.Collapsed;
        }

        private void Dptimer_Tick(object sender, EventArgs e)
        {
            CloseReduceTipGrid();
        }
        public void ShowWindow()
        {
            // Takes the parent's actual size only while the parent is visible; otherwise the
            // overlay keeps its current size and is still shown.
            if (this.parentwindow != null)
            {
                if (this.parentwindow.IsVisible)
                {
                    this.Width = this.parentwindow.ActualWidth;
                    this.Height = this.parentwindow.ActualHeight;
                }
            }
            this.Show();
        }

        /// <summary>
        /// With start true, hides the code and runs the loading indicator; with false, shows
        /// shareString as the code and stops the indicator.
        /// </summary>
        public void SetQrCode(bool start,string shareString = "")
        {
            if(start)
            {
                ui_qrcode.Visibility = Visibility.Collapsed;
                EMUI_Loading.SetIsRunning(ui_qrloading, true);
            }
            else
            {
                ui_qrcode.CodeResource = shareString;
                ui_qrcode.Visibility = Visibility.Visible;
                EMUI_Loading.SetIsRunning(ui_qrloading, false);
            }
        }

        public void Dispose()
        {
            // SystemEvents is static and keeps a reference to this handler, so the handler is
            // removed before the window closes.
            SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
            EMUI_Loading.SetIsRunning(ui_qrloading, false);
            RemoveParentWindow();
            this.Close();
        }

        internal void SetLocation(string type)
        {
            // Type "3" gives both the popup border and the QR grid 200 more bottom margin than any
            // other type: 300 against 100, and 360 against 160.
            if (type == "3")
            {
                ui_borderMainpopup.Margin = new Thickness(0, 0, 0, 300);
                ui_qrCodeGrid.Margin = new Thickness(0, 0, 80, 360);
            }
            else
            {
                ui_borderMainpopup.Margin = new Thickness(0, 0, 0, 100);
                ui_qrCodeGrid.Margin = new Thickness(0, 0, 80, 160);
            }
        }
    }
}
