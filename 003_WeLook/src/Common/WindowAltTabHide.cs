using System;
using System.Runtime.InteropServices;

namespace WeLook.Common
{
    /// <summary>
    /// Extended window style access, used to keep the floating windows out of Alt+Tab.
    /// </summary>
    class WindowAltTabHide
    {
        public enum GetWindowLongFields
        {
            GWL_EXSTYLE = -20
        }

        [Flags]
        public enum ExtendedWindowStyles
        {
            WS_EX_TOOLWINDOW = 0x00000080
        }

        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong);
    }
}
