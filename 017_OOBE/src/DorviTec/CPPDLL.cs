using System.Runtime.InteropServices;

namespace DorviTec
{
    /// <summary>
    /// Entry point into the native DorviTec library; Cdecl must match how the export is declared
    /// there.
    /// </summary>
    class CPPDLL
    {
        [DllImport("DorviTec.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void RegisterCrashHandler(bool isShowDumpWnd, bool ifRestart,int langType);
    }
}
