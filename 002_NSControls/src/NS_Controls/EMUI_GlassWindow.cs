using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using NS_CardTools;

namespace NS_Controls
{
    /// <summary>
    /// Base of the launcher's large windows: acrylic glass (unless isShowGlass is cleared before
    /// the window is shown), the system commands, right-to-left layout for mirrored languages and
    /// sizing to the current screen.
    /// </summary>
    public class EMUI_GlassWindow : MinilauncherWindowBase
    {
        private const int MONITOR_DEFAULTTONEAREST = 2;

        public static bool isMirro = false;

        public bool isShowGlass = true;

        private Size m_defaultSize = Size.Empty;

        public EMUI_GlassWindow()
        {
            FlowDirection = isMirro ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            if (isShowGlass)
            {
                WindowAccentCompositor.SetBlur(this, true);
            }
            WindowAccentCompositor.WindowBinding(this, true, isShowGlass);
        }

        public static void SetAllWindowMirro(bool mirro)
        {
            isMirro = mirro;
            if (Application.Current == null)
            {
                return;
            }
            foreach (Window window in Application.Current.Windows)
            {
                if (window is EMUI_GlassWindow)
                {
                    window.FlowDirection = mirro ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
                }
            }
        }

        /// <summary>
        /// The work area of the screen the window is on, in device pixels.
        /// </summary>
        public static Size GetCurScreenSize(Window window)
        {
            return WindowAccentCompositor.GetCurScreenSize(window);
        }

        public double GetCurrentDpiScale()
        {
            return GlobalTools.scale(this);
        }

        /// <summary>
        /// Gives the window its default size, shrunk to fit the screen, and centres it there.
        /// </summary>
        public void ChangeSizeByScreenSize(Size screenSize, double dpiScale)
        {
            if (dpiScale <= 0)
            {
                dpiScale = 1.0;
            }
            if (m_defaultSize.IsEmpty)
            {
                if (this is IArrangeWindow arrangeWindow)
                {
                    m_defaultSize = arrangeWindow.GetDefaultSize();
                }
                else
                {
                    m_defaultSize = new Size(double.IsNaN(Width) ? 1280 : Width, double.IsNaN(Height) ? 800 : Height);
                }
            }
            double screenWidth = screenSize.Width / dpiScale;
            double screenHeight = screenSize.Height / dpiScale;
            Width = Math.Min(m_defaultSize.Width, screenWidth);
            Height = Math.Min(m_defaultSize.Height, screenHeight);
            Left = Math.Max((screenWidth - Width) / 2, 0);
            Top = Math.Max((screenHeight - Height) / 2, 0);
        }

        /// <summary>
        /// Lets the maximised window cover the whole screen, taskbar included (full-screen video).
        /// </summary>
        public void FixMaximizedWindowSizeNotShowTaskBar()
        {
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            if (hwnd == IntPtr.Zero)
            {
                return;
            }
            IntPtr monitor = WindowAccentCompositor.MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);
            WindowAccentCompositor.MONITORINFO monitorInfo = new WindowAccentCompositor.MONITORINFO();
            monitorInfo.cbSize = Marshal.SizeOf(typeof(WindowAccentCompositor.MONITORINFO));
            WindowAccentCompositor.GetMonitorInfo(monitor, ref monitorInfo);
            WindowAccentCompositor.RECT rc = monitorInfo.rcMonitor;
            WindowAccentCompositor.MoveWindow(hwnd, rc.left, rc.top, Math.Abs(rc.right - rc.left), Math.Abs(rc.bottom - rc.top), true);
        }

        /// <summary>
        /// Brings the maximised window back to the work area, leaving the taskbar visible.
        /// </summary>
        public void CancelFixMaximizedWindowSizeNotShowTaskBar()
        {
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            if (hwnd != IntPtr.Zero)
            {
                WindowAccentCompositor.FixMaximizedWindowSize(hwnd);
            }
        }
    }
}
