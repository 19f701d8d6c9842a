/*
 * Runs once as a program: it registers the native crash handler, stops the native logger, then
 * runs a fixed sequence of SetColorDll.dll calls opened by EnterColorObject and closed by
 * ExitColorObject.
 */
using System.Runtime.InteropServices;

namespace MonitorManageUnstall {
    internal class Program {
        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void EnterColorObject();
        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void ExitColorObject();
        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetColorAdjust(uint uColorTemp, uint uColorBlue);
        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetColorEnhance(bool bEnhance);
        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void StopLogger();

        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetTemperatureForNvidia(
            float r, float g, float b, uint eyeProtectValue, double currentBlueProtect);

        private static void Main(string[] args) {
            // The crash handler is registered first, so it is already in place when the later
            // native calls run.
            DorviTec.CPPDLL.RegisterCrashHandler(false, false, 1);
            StopLogger();
            SetColorDll();
        }

        private static void SetColorDll() {
            // The int results of the three setters are discarded, so a failing setter does not
            // stop the sequence and ExitColorObject still runs.
            EnterColorObject();
            SetColorEnhance(true);
            SetColorAdjust(127, 0);
            SetTemperatureForNvidia(1f, 1f, 1f, 0u, 0d);
            ExitColorObject();
        }
    }
}
