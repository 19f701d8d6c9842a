/*
 * Win32 helpers for windows addressed by raw handle. One brings a window to the foreground in
 * spite of the system's foreground restrictions. The other drops a window from the Alt+Tab list by
 * adding the tool-window bit to its extended style.
 */
using System;
using System.Runtime.InteropServices;

using BelvaRel.Util;

namespace BelvaRel
{
    public class WindowHelper
    {
        /// <summary>
        /// This is the index passed to GetWindowLong and SetWindowLong to address the extended
        /// window style.
        /// </summary>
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
        /// 强制弹出窗口
        /// </summary>
        public static bool ForceSetForegroundWindow(IntPtr hWnd)
        {
            Logger.Debug("Into ForceSetForegroundWindow Start", nameof(ForceSetForegroundWindow));
            // SetForegroundWindow is normally refused to a thread that does not own the
            // foreground. Temporarily attaching this thread's input to the foreground window's
            // thread lets the call go through.
            uint foreThread = GetWindowThreadProcessId(GetForegroundWindow(), IntPtr.Zero);
            uint appThread = GetCurrentThreadId();
            AttachThreadInput(appThread, foreThread, true);
            bool ret = SetForegroundWindow(hWnd);
            // Detaching right after the call restores separate input queues for the two threads.
            AttachThreadInput(appThread, foreThread, false);
            Logger.Debug("Into ForceSetForegroundWindow End", nameof(ForceSetForegroundWindow));
            return ret;
        }

        /// <summary>
        /// 设置Alt-Tab选择框中不可见
        /// </summary>
        public static void HideAltTab(IntPtr wndHandle)
        {
            Logger.Debug("Hide Window in Alt Tab Operation.", nameof(HideAltTab));

            int exStyle = (int)CommonTools.GetWindowLong(wndHandle, GWL_EXSTYLE);//获取扩展窗口样式
            // The OR leaves every other extended style bit unchanged.
            exStyle |= WS_EX_TOOLWINDOW;//工具窗口不会在Alt+Tab列表中显示，用来修改窗口样式
            CommonTools.SetWindowLong(wndHandle, GWL_EXSTYLE, (IntPtr)exStyle);//设置扩展窗口样式
        }
    }
}
