using System.Runtime.InteropServices;

namespace DorviTec
{
    /// <summary>
    /// Wraps the native crash handler exported by DorviTec.dll; the export uses the cdecl
    /// convention, so the declaration must keep it.
    /// </summary>
    class CPPDLL
    {
        //4.0各种功能：④界面显示崩溃报告窗口[是(显示崩溃窗口)/否(直接崩溃)];⑤收集完崩溃报告后是否重启进程[是/否]
        [DllImport("DorviTec.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "RegisterCrashHandler")]
        public static extern void RegisterCrashHandler(bool isShowDumpWnd, bool ifRestart, int langType);
    }
}
