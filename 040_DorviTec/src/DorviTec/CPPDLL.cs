/*
 * Declares one cdecl P/Invoke entry point into the native DorviTec.dll, callable from other
 * assemblies' code.
 */
using System.Runtime.InteropServices;

namespace DorviTec {
    internal class CPPDLL {
        [DllImport("DorviTec.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void RegisterCrashHandler(bool isShowDumpWnd, bool ifRestart, int langType);
    }
}
