/*
 * Changes a window's extended style through GetWindowLong and SetWindowLong.
 */
using System.Windows;
using System.Windows.Interop;

namespace PenUtils
{
    public static class WindowEx
    {
        /// <summary>
        /// Lists the window in the Alt+Tab switcher.
        /// </summary>
        public static void ShowOnAltTabScreen(Window window)
        {
            var handle = new WindowInteropHelper(window).Handle;
            int style = NativeMethods.GetWindowLong(handle, NativeMethods.GWL_EXSTYLE);
            // Tool windows are left out of Alt+Tab; removing WS_EX_TOOLWINDOW and adding
            // WS_EX_APPWINDOW lists the window there.
            style = (style & ~NativeMethods.WS_EX_TOOLWINDOW) | NativeMethods.WS_EX_APPWINDOW;
            NativeMethods.SetWindowLong(handle, NativeMethods.GWL_EXSTYLE, style);
        }
    }
}
