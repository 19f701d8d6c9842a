/*
 * Sends log lines to the native LogHelper.dll at levels 0 to 3 for debug, info, warn and error.
 * The calling method's name and line number are appended to each message.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace LCDUtil
{
    public class Logger
    {
        [DllImport("LogHelper.dll", CallingConvention = CallingConvention.Cdecl )]
        public static extern void LogMessage(int level, [MarshalAs(UnmanagedType.LPWStr)] string message);

        /// <summary>
        /// 获取堆栈的信息：函数名+行数
        /// </summary>
        /// <returns></returns>
        public static String GetMethod()
        {
            // Skipping one frame drops GetMethod itself, and GetFrame(1) then skips the Logger
            // wrapper, so the report names whoever called that wrapper. Calling GetMethod from
            // anywhere else shifts the result. The line number is 0 when no symbol file is
            // available.
            StackTrace st = new StackTrace(1, true);
            StackFrame frame = st.GetFrame(1);

            return string.Format("({0}:{1})", frame.GetMethod().Name, frame.GetFileLineNumber());
        }

        public static void LoggerDebug(string msg)
        {
            LogMessage(0 , msg + GetMethod());
        }

        public static void LoggerInfo(string msg)
        {
            LogMessage(1 , msg + GetMethod());
        }
        public static void LoggerWarn(string msg)
        {
            LogMessage(2 , msg + GetMethod());
        }
        public static void LoggerError(string msg)
        {
            LogMessage(3 , msg + GetMethod());
        }
    }

}
