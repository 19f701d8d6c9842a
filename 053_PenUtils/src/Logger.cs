/*
 * Sends every message to one native logging function, with one method per level, so callers never
 * pass the level numbers themselves.
 */
using System.Runtime.InteropServices;

namespace PenUtils
{
    /// <summary>
    /// Writes through the product's native log writer, LogHelper.dll. Levels: 0 debug, 1 info,
    /// 2 warn, 3 error.
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Cdecl has to match the way LogHelper.dll exports LogMessage; the message is marshalled
        /// as a UTF-16 string.
        /// </summary>
        [DllImport("LogHelper.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void LogMessage(int level, [MarshalAs(UnmanagedType.LPWStr)] string message);

        public static void LoggerDebug(string msg)
        {
            LogMessage(0, msg);
        }

        public static void LoggerInfo(string msg)
        {
            LogMessage(1, msg);
        }

        public static void LoggerWarn(string msg)
        {
            LogMessage(2, msg);
        }

        public static void LoggerError(string msg)
        {
            LogMessage(3, msg);
        }
    }
}
