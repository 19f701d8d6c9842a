/*
 * Watches every mouse move system-wide through a low-level hook and counts sideways reversals
 * while the left button is down. Once enough reversals fall within a short time, it asks
 * ShakeWindow, through the UI dispatcher, to show itself. StartMouseHook must run before anything
 * is seen, and StopMouseHook removes the hook and drops the counted turns; a second start or stop
 * does nothing. All tracking state lives in static fields used by the hook callback, which runs on
 * the thread that installed the hook.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;

namespace DalleDex.Common
{
    /// <summary>
    /// A global mouse hook that opens the shake drop target when the mouse is shaken sideways while the
    /// left button holds a drag.
    /// </summary>
    class MouseHookTools
    {
        private const int WH_MOUSE_LL = 14;
        private const int WM_MOUSEMOVE = 0x200;
        private const int VK_LBUTTON = 0x01;
        private const int KEY_DOWN = 0x8000;
        /// <summary>
        /// A stroke counts once it runs this many pixels; this many turns within SHAKE_TIME ms make a shake.
        /// </summary>
        private const int SHAKE_DISTANCE = 20;
        private const int SHAKE_TURNS = 4;
        private const int SHAKE_TIME = 1000;

        [StructLayout(LayoutKind.Sequential)]
        private struct MSLLHOOKSTRUCT
        {
            public UITools.POINT pt;
            public int mouseData;
            public int flags;
            public int time;
            public IntPtr dwExtraInfo;
        }

        private delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hInstance, int threadId);
        [DllImport("user32.dll")]
        private static extern bool UnhookWindowsHookEx(IntPtr hook);
        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hook, int nCode, IntPtr wParam, IntPtr lParam);
        [DllImport("user32.dll")]
        private static extern short GetAsyncKeyState(int key);

        /// <summary>
        /// Held in a field so the delegate is not collected while the hook is installed.
        /// </summary>
        private static HookProc hookProc = MouseHookProc;
        private static IntPtr hook = IntPtr.Zero;
        private static int lastX;
        private static int strokeStartX;
        private static int direction;
        private static List<int> turnTimes = new List<int>();

        public static void StartMouseHook()
        {
            if (hook != IntPtr.Zero)
            {
                return;
            }
            // Thread id 0 makes the hook global; this assembly's module handle is passed as the
            // hook's instance.
            hook = SetWindowsHookEx(WH_MOUSE_LL, hookProc, Marshal.GetHINSTANCE(typeof(MouseHookTools).Module), 0);
            Logger.Debug("StartMouseHook " + (hook != IntPtr.Zero));
        }

        public static void StopMouseHook()
        {
            if (hook == IntPtr.Zero)
            {
                return;
            }
            UnhookWindowsHookEx(hook);
            hook = IntPtr.Zero;
            turnTimes.Clear();
        }

        private static IntPtr MouseHookProc(int nCode, IntPtr wParam, IntPtr lParam)
        {
            // Only moves made with the left button held, and while shaking is allowed, are
            // measured; every event is still passed on at the end.
            if (nCode >= 0 && wParam.ToInt32() == WM_MOUSEMOVE && MainApp.IsAllowShake
                && (GetAsyncKeyState(VK_LBUTTON) & KEY_DOWN) != 0)
            {
                MSLLHOOKSTRUCT info = (MSLLHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(MSLLHOOKSTRUCT));
                int sign = Math.Sign(info.pt.x - lastX);
                if (sign != 0 && sign != direction)
                {
                    // A reversal counts as a turn only when the stroke before it ran at least
                    // SHAKE_DISTANCE pixels. For example, 100 to 125 and then back counts, but 100
                    // to 110 and then back does not.
                    if (Math.Abs(lastX - strokeStartX) >= SHAKE_DISTANCE)
                    {
                        turnTimes.Add(info.time);
                    }
                    direction = sign;
                    strokeStartX = lastX;
                }
                lastX = info.pt.x;
                // Turns more than SHAKE_TIME ms older than this event are dropped, so four turns
                // must fall within one second. The list is cleared on a shake so that one shake
                // fires once.
                turnTimes.RemoveAll(time => info.time - time > SHAKE_TIME);
                if (turnTimes.Count >= SHAKE_TURNS)
                {
                    turnTimes.Clear();
                    // Queued on the dispatcher so the callback returns at once, and the window
                    // opens after the hook has passed the event on.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ShakeWindow.GetInstance().ShowShakeWindowPos();
                    }));
                }
            }
            return CallNextHookEx(hook, nCode, wParam, lParam);
        }
    }
}
