/*
 * Win32 declarations shared by the utilities: structures laid out in order to match their native
 * forms, message and style constants, and user32 and gdi32 imports for low-level mouse hooks,
 * power-setting notices, DPI context, display configuration, window styles, window composition and
 * GDI cleanup. The methods are plain P/Invoke entry points; callers such as MonitorApi,
 * WindowBlur, WindowEx and ScreenshotHelper add the buffer handling and error logging around them.
 */
using System;
using System.Runtime.InteropServices;

namespace PenUtils
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Win32Point
    {
        public int X;
        public int Y;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    /// <summary>
    /// DPI_AWARENESS_CONTEXT, a pointer-sized handle.
    /// </summary>
    public enum DpiAwarenessContext : long
    {
        /// <summary>
        /// The value is a pseudo-handle, not an index; SetThreadDpiAwarenessContext returns the
        /// thread's previous context, which can be passed back to restore it.
        /// </summary>
        PerMonitorAware = -3,
    }

    public static class NativeMethods
    {
        public const int WH_MOUSE_LL = 14;
        public const int WM_MOUSEMOVE = 0x0200;
        public const int WM_LBUTTONDOWN = 0x0201;
        public const int WM_LBUTTONUP = 0x0202;
        public const int WM_POWERBROADCAST = 0x0218;
        public const int PBT_POWERSETTINGCHANGE = 0x8013;
        public const int DEVICE_NOTIFY_WINDOW_HANDLE = 0;
        public const int QDC_DATABASE_CURRENT = 0x4;
        public const int GWL_EXSTYLE = -20;
        public const int WS_EX_TOOLWINDOW = 0x80;
        public const int WS_EX_APPWINDOW = 0x40000;

        /// <summary>
        /// The field is not readonly, which lets it be passed by ref to
        /// RegisterPowerSettingNotification.
        /// </summary>
        public static Guid GUID_CONSOLE_DISPLAY_STATE = new Guid("6FE69556-704A-47A0-8F24-C28D936FDA47");

        /// <summary>
        /// Matches the data that lParam points to in WM_POWERBROADCAST with PBT_POWERSETTINGCHANGE;
        /// DataLength tells how many bytes of Data are valid.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POWERBROADCAST_SETTING
        {
            public Guid PowerSetting;
            public uint DataLength;
            public uint Data;
        }

        /// <summary>
        /// Callback for SetWindowsHookEx; the delegate must stay referenced as long as the hook is
        /// installed, or it can be collected while Windows still calls it.
        /// </summary>
        public delegate int HookProc(int nCode, int wParam, IntPtr lParam);

        /// <summary>
        /// SetLastError lets a failed call be explained through Marshal.GetLastWin32Error; the
        /// returned id is what CallNextHookEx and UnhookWindowsHookEx take.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern int SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hInstance, int threadId);

        [DllImport("user32.dll")]
        public static extern int CallNextHookEx(int idHook, int nCode, int wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern bool UnhookWindowsHookEx(int idHook);

        [DllImport("user32.dll")]
        public static extern bool GetCursorPos(out Win32Point pt);

        [DllImport("user32.dll")]
        public static extern int GetSystemMetrics(int index);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr RegisterPowerSettingNotification(IntPtr hRecipient, ref Guid powerSettingGuid, int flags);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnregisterPowerSettingNotification(IntPtr handle);

        [DllImport("user32.dll")]
        public static extern DpiAwarenessContext SetThreadDpiAwarenessContext(DpiAwarenessContext dpiContext);

        [DllImport("user32.dll")]
        public static extern int GetDisplayConfigBufferSizes(int flags, out int numPathArrayElements, out int numModeInfoArrayElements);

        [DllImport("user32.dll")]
        public static extern int QueryDisplayConfig(int flags, ref int numPathArrayElements, IntPtr pathInfoArray,
            ref int numModeInfoArrayElements, IntPtr modeInfoArray, out int currentTopologyId);

        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hWnd, int index);

        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hWnd, int index, int newLong);

        [DllImport("user32.dll")]
        public static extern int SetWindowCompositionAttribute(IntPtr hwnd, ref WindowCompositionAttributeData data);

        /// <summary>
        /// Together with GetWindowThreadProcessId, this gives the id of the process that owns the
        /// window at a screen point.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr WindowFromPoint(Win32Point point);

        [DllImport("user32.dll")]
        public static extern int GetWindowThreadProcessId(IntPtr hWnd, out int processId);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        [StructLayout(LayoutKind.Sequential)]
        public struct WindowCompositionAttributeData
        {
            public int Attribute;
            public IntPtr Data;
            public int SizeOfData;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct AccentPolicy
        {
            public int AccentState;
            public int AccentFlags;
            public uint GradientColor;
            public int AnimationId;
        }
    }
}
