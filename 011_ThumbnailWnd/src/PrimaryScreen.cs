/*
 * Reads primary-display metrics through user32 and gdi32: resolution and DPI from a whole-screen
 * device context, scale factors, and a work area derived from the taskbar window's rectangle. Each
 * device-context getter obtains the screen DC with GetDC(IntPtr.Zero) and releases it before
 * returning. WorkArea combines ScreenSize, TaskbarRect and GetTaskBarLayout, and as a side effect
 * stores the detected taskbar edge, which TaskBarLayout reports afterwards. Errors in the scale
 * and work-area getters are logged and replaced by default results.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using ThumbnailWnd.Common;
namespace ThumbnailWnd
{
    public class PrimaryScreen
    {
        /// <summary>
        /// HORZRES through DESKTOPHORZRES are GetDeviceCaps indices; the SM_ values are
        /// GetSystemMetrics indices.
        /// </summary>
        private const int HORZRES = 8;
        private const int VERTRES = 10;
        private const int LOGPIXELSX = 88;
        private const int LOGPIXELSY = 90;
        private const int DESKTOPVERTRES = 117;
        private const int DESKTOPHORZRES = 118;
        private const int SM_CXSCREEN = 0;
        private const int SM_CYSCREEN = 1;
        [DllImport("user32.dll", EntryPoint = "GetSystemMetrics")]
        private static extern int GetSystemMetrics(int nIndex);

        [DllImportAttribute("user32.dll", EntryPoint = "FindWindow")]
        private static extern System.IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImportAttribute("user32.dll", EntryPoint = "GetWindowRect")]
        private static extern bool GetWindowRect(System.IntPtr hWnd, out WindowRect lpRect);
        /// <summary>
        /// Field order matches the Win32 RECT layout (left, top, right, bottom as four ints), so
        /// GetWindowRect can fill it directly.
        /// </summary>
        public struct WindowRect
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        [DllImport("user32.dll")]
        static extern IntPtr GetDC(IntPtr ptr);
        [DllImport("gdi32.dll")]
        static extern int GetDeviceCaps(IntPtr hdc, int nIndex);
        [DllImport("user32.dll")]
        static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDc);

        /// <summary>
        /// 获取屏幕分辨率
        /// </summary>
        public static Size WorkingArea
        {
            get
            {

                IntPtr hdc = GetDC(System.IntPtr.Zero);
                Size workingArea = new Size();
                workingArea.Width = GetDeviceCaps(hdc, HORZRES);
                workingArea.Height = GetDeviceCaps(hdc, VERTRES);
                ReleaseDC(System.IntPtr.Zero, hdc);
                return workingArea;
            }
        }

        /// <summary>
        /// 获取DPI
        /// </summary>
        public static int DpiX
        {
            get
            {
                IntPtr hdc = GetDC(System.IntPtr.Zero);
                int dpiX = GetDeviceCaps(hdc, LOGPIXELSX);
                ReleaseDC(System.IntPtr.Zero, hdc);
                return dpiX;
            }
        }

        public static int DpiY
        {
            get
            {
                IntPtr hdc = GetDC(System.IntPtr.Zero);
                int dpiY = GetDeviceCaps(hdc, LOGPIXELSY);
                ReleaseDC(System.IntPtr.Zero, hdc);
                return dpiY;
            }
        }

        /// <summary>
        /// 获取屏幕实际分辨率
        /// </summary>
        public static Size Desktop
        {
            get
            {

                IntPtr hdc = GetDC(System.IntPtr.Zero);
                Size desktop = new Size();
                // DESKTOPHORZRES and DESKTOPVERTRES give the desktop's physical size, which for a
                // process without DPI awareness can differ from the HORZRES and VERTRES values in
                // WorkingArea.
                desktop.Width = GetDeviceCaps(hdc, DESKTOPHORZRES);
                desktop.Height = GetDeviceCaps(hdc, DESKTOPVERTRES);
                ReleaseDC(System.IntPtr.Zero, hdc);
                return desktop;

            }
        }

        public static float ScaleX
        {
            get
            {
                float scale = 1;
                try
                {
                    // Example: Desktop.Width 1920, WorkingArea.Width 1920 and DpiX 144 give 1 *
                    // (144 / 96) = 1.5. If WorkingArea.Width is 0, the integer division throws
                    // DivideByZeroException, and the logged fallback of 1 is returned.
                    scale = (float)((Desktop.Width / WorkingArea.Width) * (DpiX / DPIBASE));
                }
                catch (Exception e)
                {
                    LogerHelper.Warn(string.Format("Get WorkArea error, HResult:{0}", e.HResult));
                }
                return scale;
            }
        }

        public static float ScaleY
        {
            get
            {
                try
                {
                    // Same formula on the vertical axis; a zero WorkingArea.Height also ends in
                    // the catch, which returns 1.
                    return (float)((Desktop.Height / WorkingArea.Height) * (DpiY / DPIBASE));
                }
                catch (Exception)
                {
                    LogerHelper.Warn("Get ScaleY error");
                    return 1;
                }
            }
        }

        public enum TaskBarPos
        {
            Left,
            Top,
            Right,
            Bottom
        }

        /// <summary>
        /// Written only by the WorkArea getter; until WorkArea is first read it holds the enum
        /// default, Left.
        /// </summary>
        private static TaskBarPos taskBarLayout;
        private const double DPIBASE = 96;

        /// <summary>
        /// 获取工作区
        /// </summary>
        public static Rect WorkArea
        {
            get
            {
                Rect workarea = new Rect();
                try
                {
                    Size screenSize = ScreenSize;
                    WindowRect taskbarRect = TaskbarRect;
                    // GetTaskBarLayout decides which screen edge is cut away below; its result is
                    // also kept in taskBarLayout.
                    taskBarLayout = GetTaskBarLayout(taskbarRect);
                    switch (taskBarLayout)
                    {
                        case TaskBarPos.Left:
                            // Left taskbar: the work area starts at the taskbar's width. Example:
                            // a taskbar of right 60, left 0 on a 1920x1080 screen gives origin
                            // (60,0) and size 1860x1080.
                            workarea.Location = new Point(taskbarRect.right - taskbarRect.left, 0);
                            workarea.Size = new Size(screenSize.Width - (taskbarRect.right - taskbarRect.left), screenSize.Height);

                            break;
                        case TaskBarPos.Top:
                            workarea.Location = new Point(0, taskbarRect.bottom - taskbarRect.top);
                            workarea.Size = new Size(screenSize.Width, screenSize.Height - (taskbarRect.bottom - taskbarRect.top));
                            break;
                        case TaskBarPos.Right:
                            // Right and Bottom taskbars leave the origin at (0,0) and only shrink
                            // the width or height by the taskbar's thickness.
                            workarea.Location = new Point(0, 0);
                            workarea.Size = new Size(screenSize.Width - (taskbarRect.right - taskbarRect.left), screenSize.Height);
                            break;
                        case TaskBarPos.Bottom:
                            workarea.Location = new Point(0, 0);
                            workarea.Size = new Size(screenSize.Width, screenSize.Height - (taskbarRect.bottom - taskbarRect.top));
                            break;
                    }
                }
                catch (Exception e)
                {
                    // The WPF Size constructor rejects negative dimensions, so a taskbar larger
                    // than the screen also ends here; the returned Rect is then the empty default.
                    LogerHelper.Warn(string.Format("Get WorkArea error, HResult:{0}", e.HResult));
                }
                return workarea;

            }
        }

        private static WindowRect TaskbarRect
        {
            get
            {
                // Looks up the taskbar by window class Shell_TrayWnd; a null title matches any
                // window name.
                IntPtr taskbarHwnd = FindWindow("Shell_TrayWnd", null);
                WindowRect taskbarRect;
                GetWindowRect(taskbarHwnd, out taskbarRect);
                return taskbarRect;
            }
        }

        private static Size ScreenSize
        {
            get
            {
                int width = GetSystemMetrics(SM_CXSCREEN);
                int height = GetSystemMetrics(SM_CYSCREEN);
                LogerHelper.Warn($"ScreenSize: {width}, {height}");
                return new Size(width, height);
            }
        }

        /// <summary>
        /// A taskbar narrower than tall is vertical and is put on the right when its left edge is
        /// past 0. Example: rect (0,1040,1920,1080) is 1920 wide and 40 high, so it is horizontal;
        /// top 1040 &gt; 0 gives Bottom.
        /// </summary>
        private static TaskBarPos GetTaskBarLayout(WindowRect taskbarRect)
        {
            double workWidth = taskbarRect.right - taskbarRect.left;
            double workHeight = taskbarRect.bottom - taskbarRect.top;
            if (workWidth < workHeight)
            {
                return taskbarRect.left > 0 ? TaskBarPos.Right : TaskBarPos.Left;
            }
            else
            {
                return taskbarRect.top > 0 ? TaskBarPos.Bottom : TaskBarPos.Top;
            }
        }

        /// <summary>
        /// Returns the edge found by the most recent WorkArea read, not a fresh query.
        /// </summary>
        public static TaskBarPos TaskBarLayout { get { return taskBarLayout; } }
    }
}
