using BelvaRel.Util;
using System;
using System.Runtime.InteropServices;

namespace BelvaRel
{
    public class WindowHelper
    {
        private const int GWL_EXSTYLE = (-20);
        private const int WS_EX_TOOLWINDOW = 0x00000080;
        [DllImport("User32.dll", SetLastError = true)]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
        [DllImport("User32.dll")]
        private static extern IntPtr GetForegroundWindow();
        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, IntPtr ProcessId);
        [DllImport("kernel32.dll")]
        private static extern uint GetCurrentThreadId();
        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool AttachThreadInput(uint idAttach, uint idAttachTo, bool fAttach);

        /// <summary>
        /// Brings hWnd to the front by sharing input state with the foreground thread for the call.
        /// </summary>
        public static bool ForceSetForegroundWindow(IntPtr hWnd)
        {
            Logger.Debug("Into ForceSetForegroundWindow Start", nameof(ForceSetForegroundWindow));
            uint foreThread = GetWindowThreadProcessId(GetForegroundWindow(), IntPtr.Zero);
            uint appThread = GetCurrentThreadId();
            AttachThreadInput(appThread, foreThread, true);
            bool ret = SetForegroundWindow(hWnd);
            AttachThreadInput(appThread, foreThread, false);
            Logger.Debug("Into ForceSetForegroundWindow End", nameof(ForceSetForegroundWindow));
            return ret;
        }

        /// <summary>
        /// A tool window is left out of the Alt+Tab list.
        /// </summary>
        public static void HideAltTab(IntPtr wndHandle)
        {
            Logger.Debug("Hide Window in Alt Tab Operation.", nameof(HideAltTab));
            int exStyle = (int)CommonTools.GetWindowLong(wndHandle, GWL_EXSTYLE);
            exStyle |= WS_EX_TOOLWINDOW;
            CommonTools.SetWindowLong(wndHandle, GWL_EXSTYLE, (IntPtr)exStyle);
        }
    }
}
