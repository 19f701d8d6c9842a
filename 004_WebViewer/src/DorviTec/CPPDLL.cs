/*
 * Exposes the native crash-handler registration function from DorviTec.dll, using the C calling
 * convention.
 */
using System.Runtime.InteropServices;

namespace DorviTec
{
    class CPPDLL
    {
        [DllImport("DorviTec.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void RegisterCrashHandler(bool isShowDumpWnd, bool ifRestart,int langType);
        
    }
}
