/*
 * Wraps user32, dwmapi and related Windows calls to find and describe the top-level window under a
 * point or along a drag line. GetWindowFromPoint and GetNearWindowFromLine walk the top-level
 * windows with FindWindowEx and filter out excluded, minimized, hidden, mouse-transparent,
 * desktop, CoreWindow and cloaked ones. They return the first remaining window whose rectangle
 * contains the point, or whose opposite corners lie near the line ends. WindowInfo carries a
 * handle with the class name, title and WINDOWINFO that GetWindowInfo fills. Other helpers measure
 * the virtual desktop, draw the cursor onto the screen and pin a window topmost.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;

namespace ScreenSnipper.Common
{
    /// <summary>
    /// 描述某个窗口的信息类
    /// </summary>
    public class WindowInfo
    {
        /// <summary>
        /// Two ints, so it can be passed by value to WindowFromPoint the way a native POINT is.
        /// </summary>
        public struct MyPoint
        {
            public int x;
            public int y;
        }
        #region 成员变量
        private IntPtr _Hwnd;
        private string _WindowText;
        private string _ClassName;
        private Win32.WINDOWINFO _WndInfo;
        private Process _Process;
        #endregion
        #region 属性
        /// <summary>
        /// 窗口句柄
        /// </summary>
        public IntPtr Hwnd
        {
            get { return _Hwnd; }
            set { _Hwnd = value; }
        }
        /// <summary>
        /// 窗口的标题文本
        /// </summary>
        public string WindowText
        {
            get { return _WindowText; }
            set { _WindowText = value; }
        }
        /// <summary>
        /// 窗口的类名
        /// </summary>
        public string ClassName
        {
            get { return _ClassName; }
            set { _ClassName = value; }
        }
        /// <summary>
        /// 窗口的WINDOWINFO结构
        /// </summary>
        public Win32.WINDOWINFO WndInfo
        {
            get { return _WndInfo; }
            set { _WndInfo = value; }
        }

        /// <summary>
        /// 窗口属于的进程
        /// </summary>
        public Process Process
        {
            get { return _Process; }
            set { _Process = value; }
        }
        #endregion
        /// <summary>
        /// Only the handle is set here; GetWindowInfo fills the class name, title and WndInfo, and
        /// Process is left to the caller.
        /// </summary>
        public WindowInfo(IntPtr hWnd)
        {
            _Hwnd = hWnd;
        }
    }

    public class Win32
    {
        /// <summary>
        /// Bit masks tested against GetWindowLong results in the window walks below.
        /// </summary>
        public const int GWL_STYLE = -16;
        public const int GWL_EXSTYLE = -20;
        public const long WS_POPUP = 0x80000000L;
        public const long WS_VISIBLE = 0x10000000L;
        public const long WS_DISABLE = 0x80000000L;
        public const long WS_MINIMIZE = 0x20000000L;
        public const long WS_EX_TRANSPARENT = 32L;
        public const int WM_SETCURSOR = 0x0020;//发给窗口，要求设置光标形状
        public const int WM_LBUTTONUP = 0x202FFFE;
        public const int WM_LBUTTONDOWN = 0x201FFFE;
        public const int SW_HIDE = 0;
        public const int SW_SHOW = 5;
        public const int SW_RESTORE = 9;

        /// 指定虚拟屏幕的左上角的 X 坐标。
        public const int SM_XVIRTUALSCREEN = 76;

        /// 指定虚拟屏幕的左上角的 Y 坐标。
        public const int SM_YVIRTUALSCREEN = 77;

        /// 指定虚拟屏幕的宽度（以像素为单位）。虚拟扫描 
        /// 屏幕是包含多个显示监视器的矩形。   
        public const int SM_CXVIRTUALSCREEN = 78;

        /// 指定虚拟屏幕的高度（以像素为单位）。虚拟扫描刷新 
        /// 屏幕是包含多个显示监视器的矩形。  
        public const int SM_CYVIRTUALSCREEN = 79;

        public const int DWMWA_CLOAKED = 14;

        /// <summary>
        /// Shared by the string overloads of GetWindowText and GetClassName. Each call decodes its
        /// bytes before returning, and 256 bytes caps a name at 255 ANSI bytes plus the terminator.
        /// </summary>
        private static byte[] m_byBuffer = new byte[256];

        /// <summary>
        /// Right and Bottom lie outside the rectangle: ToRectangle's width is Right - Left, and
        /// Contains excludes those edges. For Left 0, Top 0, Right 100, Bottom 50 the width is 100,
        /// (99, 49) is inside and (100, 0) is not.
        /// </summary>
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;

            public Rectangle ToRectangle()
            {
                return new Rectangle(this.Left, this.Top, this.Right - this.Left, this.Bottom - this.Top);
            }
            public bool Contains(int x, int y)
            {
                return (x >= Left && x < Right && y >= Top && y < Bottom);
            }
        }


        /// <summary>
        /// Mirrors a native POINT for GetCursorPos and the cursor position in PCURSORINFO.
        /// </summary>
        public struct LPPOINT
        {
            public int X;
            public int Y;
        }


        /// <summary>
        /// cbSize must hold the struct size before GetCursorInfo is called, as DrawCurToScreen sets
        /// it.
        /// </summary>
        public struct PCURSORINFO
        {
            public int cbSize;//大小
            public int flag;//标记是否正在显示
            public IntPtr hCursor;//当前光标句柄.
            public Win32.LPPOINT ptScreenPos;//屏幕上cursor的位置
        }

        /// <summary>
        /// Field order follows the Win32 WINDOWINFO layout that the GetWindowInfo import fills.
        /// </summary>
        public struct WINDOWINFO
        {
            public UInt32 cbSize;//结构的大小
            public RECT rcWindow;//窗口在屏幕上的位置
            public RECT rcClient;//窗口客户区的位置
            public UInt32 dwStyle;//窗口的特有样式，具体含义还不清楚
            public UInt32 dwExStyle;//扩展的样式
            public UInt32 dwWindowStatus;
            public UInt32 cxWindowBorders;//窗口的左右边缘的宽度
            public UInt32 cyWindowBorders;//窗口的上下边缘的高度
            public Int16 atomWindowType;
            public Int16 wCreatorVersion;
        }

        //指明可能需要导进的函数名，好与后面定义的待引用dll函数名而要映射的C#定义同名
        [DllImport("user32.dll", EntryPoint = "GetWindowText")]
        public static extern int GetWindowText(IntPtr hWnd, Byte[] byBuffer, int nMaxCount);
        /// <summary>
        /// These byte-buffer imports give no CharSet, so the ANSI entry points are used, which is
        /// why the wrappers decode with Encoding.Default.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetClassName")]
        public static extern int GetClassName(IntPtr hWnd, Byte[] byBuffer, int nMaxCount);
        [DllImport("user32.dll", EntryPoint = "GetWindowRect")]
        public static extern bool GetWindowRect(IntPtr hWnd, ref Win32.RECT lpRect);
        [DllImport("user32.dll", EntryPoint = "FindWindowEx")]
        public static extern IntPtr FindWindowEx(IntPtr hWndParent, IntPtr hChildAfter, string lpszClass, string lpszWindowText);
        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        public static extern long GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll", EntryPoint = "SetCursorPos")]
        public static extern bool SetCursorPos(int x, int y);
        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = false)]
        public static extern bool GetCursorPos(ref LPPOINT pos);
        [DllImport("user32.dll", EntryPoint = "GetSystemMetrics")]
        public static extern int GetSystemMetrics(int nIndex);
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(
              IntPtr hWnd, // handle to destination window
              uint uMsg, // message
              IntPtr wParam, // first message parameter
              IntPtr lParam // second message parameter
             );
        [DllImport("user32.dll", EntryPoint = "MoveWindow")]
        public static extern bool MoveWindow(IntPtr hWnd, int x, int y, int nWidth, int nHeight, bool bRepaint);
        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
        [DllImport("user32.dll", EntryPoint = "GetCursorInfo")]
        public static extern bool GetCursorInfo(out PCURSORINFO pci);
        //用来返回全局唯一的消息标识符。
        [DllImport("user32.dll", EntryPoint = "RegisterWindowMessage")]
        public static extern int RegisterWindowMessage(string lpString);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]

        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int Width, int Height, UInt32 flags);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]

        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32")]

        public static extern Int32 ShowWindow(IntPtr hwnd, Int32 nCmdShow);

        [DllImport("user32")]

        public static extern bool IsZoomed(IntPtr hwnd);

        [DllImport("user32")]

        public static extern IntPtr WindowFromPoint(WindowInfo.MyPoint point);
        [DllImport("user32")]

        public static extern IntPtr GetDesktopWindow();
        /// <summary>
        /// 获得某个坐标的窗口句柄，可以指定不检测的句柄以及是否穿透
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="hWndExcept">要排除的窗口句柄，当前程序的窗口句柄</param>
        /// <param name="bVisbleOnly">是否检查可见窗口</param>
        /// <param name="bTransparent"></param>
        /// <returns></returns>
        public static IntPtr GetWindowFromPoint(int x, int y, IntPtr hWndExcept, bool bVisbleOnly, bool bTransparent)
        {
            // Walks the children of the desktop with FindWindowEx, passing the last handle back in
            // to get the next. It returns the first window that passes every filter and whose
            // rectangle contains (x, y), or IntPtr.Zero when none does. bVisbleOnly adds the
            // WS_VISIBLE test, and bTransparent keeps windows that have WS_EX_TRANSPARENT.
            IntPtr hDesktopWind = IntPtr.Zero; // 桌面对象的句柄
            IntPtr hNextWnd = IntPtr.Zero;
            Win32.RECT wndRect = new Win32.RECT();
            while ((hNextWnd = FindWindowEx(hDesktopWind, hNextWnd, null, null)) != IntPtr.Zero)
            {
                // continue goes back to the while condition, which calls FindWindowEx again, so a
                // skipped window still advances the walk.
                if (hNextWnd == hWndExcept)
                    continue;
                if ((GetWindowLong(hNextWnd, GWL_STYLE) & WS_MINIMIZE) != 0)
                    continue;//WS_MINIMIZE
                if (bVisbleOnly && (GetWindowLong(hNextWnd, GWL_STYLE) & WS_VISIBLE) == 0)
                {
                    continue;
                }
                if (!bTransparent && (GetWindowLong(hNextWnd, GWL_EXSTYLE) & WS_EX_TRANSPARENT) != 0)
                {
                    continue;//过滤鼠标穿透, GWL_EXSTYLE, WS_EX_TRANSPARENT
                }
                if ((GetWindowLong(hNextWnd, GWL_EXSTYLE) & WS_POPUP) != 0)
                {
                    continue;
                }
                // The desktop's Program Manager window is skipped so it is not returned as the
                // window under the point.
                if (GetClassName(hNextWnd) == "Progman" && GetWindowInfo(hNextWnd).WindowText == "Program Manager")
                {
                    continue;
                }
                // 检测win10菜单问题
                if (GetClassName(hNextWnd) == "Windows.UI.Core.CoreWindow")
                {
                    if ((GetWindowLong(hNextWnd, GWL_STYLE) & WS_POPUP) != 0)
                    {
                        continue;
                    }
                    continue;
                }
                // 过滤掉最小化窗口，掉Cloaked状态的win10应用
                int isCloaked = -1;
                // isCloaked starts at -1, but a failed DwmGetWindowAttribute call (non-zero
                // HRESULT) resets it to 0. A window whose cloak state cannot be read therefore
                // counts as uncloaked, while any non-zero cloak value skips the window.
                if(DwmGetWindowAttribute(hNextWnd,(UInt32)Win32.DWMWA_CLOAKED,ref isCloaked, (UInt32)Marshal.SizeOf(typeof(UInt32))) != 0)
                {
                    // Ignore the DWM_CLOAKED attribution.
                    isCloaked = 0;
                }
                if(isCloaked != 0)
                {
                    continue;
                }
                // Only windows that passed every filter are measured.
                GetWindowRect(hNextWnd, ref wndRect);
                if (wndRect.Contains(x, y))
                {
                    return hNextWnd;
                }
            }

            return IntPtr.Zero;
        }

        public static IntPtr GetNearWindowFromLine(int x1, int y1, int x2, int y2, IntPtr hWndExcept)
        {
            // Uses the same walk as GetWindowFromPoint, with three changes: visibility is always
            // required, mouse-transparent windows are always skipped, and the popup-bit test is
            // left out. A window matches when the two points lie near two opposite corners of its
            // rectangle, on either diagonal and in either order. PointCalculator.IsNearPoints
            // decides what counts as near.
            IntPtr hDesktopWind = IntPtr.Zero; // 桌面对象的句柄
            IntPtr hNextWnd = IntPtr.Zero;
            Win32.RECT wndRect = new Win32.RECT();
            while ((hNextWnd = FindWindowEx(hDesktopWind, hNextWnd, null, null)) != IntPtr.Zero)
            {
                if (hNextWnd == hWndExcept)
                    continue;
                if ((GetWindowLong(hNextWnd, GWL_STYLE) & WS_MINIMIZE) != 0)
                    continue;//WS_MINIMIZE
                if ((GetWindowLong(hNextWnd, GWL_STYLE) & WS_VISIBLE) == 0)
                {
                    continue;
                }
                if ((GetWindowLong(hNextWnd, GWL_EXSTYLE) & WS_EX_TRANSPARENT) != 0)
                {
                    continue;//过滤鼠标穿透, GWL_EXSTYLE, WS_EX_TRANSPARENT
                }
                if (GetClassName(hNextWnd) == "Progman" && GetWindowInfo(hNextWnd).WindowText == "Program Manager")
                {
                    continue;
                }
                // 检测win10菜单问题
                if (GetClassName(hNextWnd) == "Windows.UI.Core.CoreWindow")
                {
                    if ((GetWindowLong(hNextWnd, GWL_STYLE) & WS_POPUP) != 0)
                    {
                        continue;
                    }
                    continue;
                }
                // 过滤掉最小化窗口，掉Cloaked状态的win10应用
                int isCloaked = -1;
                if (DwmGetWindowAttribute(hNextWnd, (UInt32)Win32.DWMWA_CLOAKED, ref isCloaked, (UInt32)Marshal.SizeOf(typeof(UInt32))) != 0)
                {
                    // Ignore the DWM_CLOAKED attribution.
                    isCloaked = 0;
                }
                if (isCloaked != 0)
                {
                    continue;
                }
                GetWindowRect(hNextWnd, ref wndRect);
                // The four cases pair the first and second points with top-left and bottom-right,
                // bottom-right and top-left, bottom-left and top-right, and top-right and
                // bottom-left. A drag from a window's bottom-right to its top-left matches the
                // second case.
                if ((PointCalculator.IsNearPoints(wndRect.Left, wndRect.Top, x1, y1) 
                    && PointCalculator.IsNearPoints(wndRect.Right, wndRect.Bottom, x2, y2))
                    || (PointCalculator.IsNearPoints(wndRect.Right, wndRect.Bottom, x1, y1)
                    && PointCalculator.IsNearPoints(wndRect.Left, wndRect.Top, x2, y2))
                    || (PointCalculator.IsNearPoints(wndRect.Left, wndRect.Bottom, x1, y1)
                    && PointCalculator.IsNearPoints(wndRect.Right, wndRect.Top, x2, y2))
                    || (PointCalculator.IsNearPoints(wndRect.Right, wndRect.Top, x1, y1)
                    && PointCalculator.IsNearPoints(wndRect.Left, wndRect.Bottom, x2, y2)))
                {
                    return hNextWnd;
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Uses its own 256-byte buffer rather than m_byBuffer. dwExStyle is overwritten with
        /// GetWindowLong's value cast to 32 bits, and each reported length is clamped to the buffer
        /// size before decoding.
        /// </summary>
        public static WindowInfo GetWindowInfo(IntPtr hWnd)
        {
            Byte[] byBuffer = new Byte[256];
            WindowInfo WndInfo = new WindowInfo(hWnd);
            Win32.WINDOWINFO winf = new Win32.WINDOWINFO();
            GetWindowInfo(hWnd, ref winf);
            winf.dwExStyle = (UInt32)GetWindowLong(hWnd, GWL_EXSTYLE);
            int nLen = GetClassName(hWnd, byBuffer, byBuffer.Length);
            WndInfo.ClassName = System.Text.Encoding.Default.GetString(byBuffer, 0, nLen > byBuffer.Length ? byBuffer.Length : nLen);
            nLen = GetWindowText(hWnd, byBuffer, byBuffer.Length);
            WndInfo.WindowText = System.Text.Encoding.Default.GetString(byBuffer, 0, nLen > byBuffer.Length ? byBuffer.Length : nLen);
            WndInfo.WndInfo = winf;
            return WndInfo;
        }

        public static string GetWindowText(IntPtr hWnd)
        {
            // Decodes only the nLen bytes the API reports, so a window without a title gives an
            // empty string.
            int nLen = GetWindowText(hWnd, Win32.m_byBuffer, Win32.m_byBuffer.Length);
            return System.Text.Encoding.Default.GetString(Win32.m_byBuffer, 0, nLen);
        }

        public static string GetClassName(IntPtr hWnd)
        {
            int nLen = GetClassName(hWnd, Win32.m_byBuffer, Win32.m_byBuffer.Length);
            return System.Text.Encoding.Default.GetString(Win32.m_byBuffer, 0, nLen);
        }


        /// <summary>    
        /// 获取屏幕大小rect结构    
        /// </summary>    
        /// <returns>屏幕大小</returns>    
        public static System.Drawing.Rectangle GetDesktopRect()
        {
            // Covers the virtual screen across all monitors, so X and Y can be negative. With a
            // 1920-pixel monitor left of a 1920-pixel primary, X is -1920 and Width is 3840.
            System.Drawing.Rectangle rc = new System.Drawing.Rectangle();
            rc.X = GetSystemMetrics(SM_XVIRTUALSCREEN);
            rc.Y = GetSystemMetrics(SM_YVIRTUALSCREEN);
            rc.Width = GetSystemMetrics(SM_CXVIRTUALSCREEN);
            rc.Height = GetSystemMetrics(SM_CYVIRTUALSCREEN);
            return rc;
        }

        /// <summary>    
        /// 将鼠标光标渲染到屏幕上，并获得鼠标光标的位置    
        /// </summary>    
        /// <param name="ptMousePosition">鼠标在屏幕上的位置信息</param>    
        /// <returns>鼠标光标在屏幕上的rect结构</returns>    
        public static Rectangle DrawCurToScreen(System.Drawing.Point ptMousePosition)
        {
            // Draws onto a Graphics for the whole screen (handle zero). It copies the virtual
            // desktop to (0, 0) of that surface, then draws the current cursor image so that its
            // hotspot lands on ptMousePosition. With the mouse at (100, 100), a hotspot of (5, 5)
            // and a 32 x 32 cursor, the returned rectangle is (95, 95, 32, 32).
            Rectangle rectDesktop = Win32.GetDesktopRect();
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                PCURSORINFO ci = new PCURSORINFO();
                ci.cbSize = Marshal.SizeOf(typeof(PCURSORINFO));
                GetCursorInfo(out ci);
                // With no cursor handle reported, nothing is drawn and Rectangle.Empty is
                // returned.
                if (ci.hCursor != IntPtr.Zero)
                {
                    System.Windows.Forms.Cursor cursor = new System.Windows.Forms.Cursor(ci.hCursor);
                    Rectangle rectCursor = new Rectangle(ptMousePosition - (System.Drawing.Size)cursor.HotSpot, cursor.Size);
                    g.CopyFromScreen(rectDesktop.X, rectDesktop.Y, 0, 0, rectDesktop.Size);
                    cursor.Draw(g, rectCursor);
                    return rectCursor;
                }
                else
                {
                    return System.Drawing.Rectangle.Empty;
                }
            }
        }
        [DllImport("user32.dll", EntryPoint = "MessageBeep")]
        public static extern int MessageBeep(UInt32 uType);
        [DllImport("user32.dll", EntryPoint = "SetFocus")]
        public static extern IntPtr SetFocus(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "GetWindowInfo")]
        public static extern bool GetWindowInfo(IntPtr hWnd, ref WINDOWINFO lpWindowInfo);

        [DllImport("Dwmapi.dll", EntryPoint = "DwmGetWindowAttribute")]
        public static extern int DwmGetWindowAttribute(IntPtr hwnd, UInt32 dwAttribute, ref int pvAttribute, UInt32 cbAttribute);

        [DllImport("OLEACC.DLL", EntryPoint = "ObjectFromLresult")]
        public static extern int ObjectFromLresult(int lResult, ref Guid riid, int wParam, [MarshalAs(UnmanagedType.Interface), In, Out] ref object ppvObject);

        [DllImport("shell32.dll",EntryPoint="ShellExecute")]
        public static extern IntPtr ShellExecute(
              IntPtr hwnd, //handle to parent window
              string lpOperation,//pointer to string that specifies operation to perform
              string lpFile,//pointer string thatspecifies filename or folder name
              string lpParameters,//pointer to string that specifies executable-file parameters
              string lpDirectory,//pointer to string that specifies default directory
              int nShowCmd//whether file is shown when opened
             );

        public static void SetWindowUp(IntPtr hwnd)
        {
            // -1 is HWND_TOPMOST. Flags 0x0001 (SWP_NOSIZE) and 0x0002 (SWP_NOMOVE) make
            // SetWindowPos ignore the 500, 500, 100, 100 values, and 0x0040 (SWP_SHOWWINDOW) shows
            // the window. The only effects are topmost order and visibility.
            IntPtr windowHeight = new IntPtr(-1);

            try
            {

                SetWindowPos(hwnd, windowHeight, 500, 500, 100, 100, 0x0040 | 0x0001 | 0x0002);
            }
            catch (Exception ex)
            {
                // An interop exception is logged here and not rethrown.
                LogerHelper.Instance.Error("SetWindowPos fail,error:" + ex.Message);
            }
        }
    }
}
