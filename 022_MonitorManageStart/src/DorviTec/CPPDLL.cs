using System.Runtime.InteropServices;

namespace DorviTec
{
    class CPPDLL
    {
        /// <summary>
        /// Native crash-handler entry in DorviTec.dll; both flags are marshalled as 4-byte Win32
        /// BOOL values.
        /// </summary>
        [DllImport("DorviTec.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void RegisterCrashHandler(
      [MarshalAs(UnmanagedType.Bool)] bool isShowDumpWnd,
      [MarshalAs(UnmanagedType.Bool)] bool ifRestart, int langType);
    }
}
