/*
 * Forwards log messages at four levels to a native function in LogHelper.dll; each public method
 * passes its own fixed level and the text marshalled as a wide UTF-16 string.
 */
using System.Runtime.InteropServices;

namespace LogHelper
{
    class Log
    {
        [DllImport("LogHelper.dll")]
        static extern void LogMessage(LOG_MESSAGE_LEVEL reply_event, [MarshalAs(UnmanagedType.LPWStr)]string message);

        public static void Debug(string message)
        {
            // A null message becomes an empty string before marshalling, and the other three
            // levels repeat this check.
            LogMessage(LOG_MESSAGE_LEVEL.LOG_MESSAGE_LEVEL_DEBUG, message==null?"":message);
        }

        public static void Info(string message)
        {
            LogMessage(LOG_MESSAGE_LEVEL.LOG_MESSAGE_LEVEL_INFO, message ==null ? "" : message);
        }

        public static void Warn(string message)
        {
            LogMessage(LOG_MESSAGE_LEVEL.LOG_MESSAGE_LEVEL_WARN, message == null ? "" : message);
        }

        public static void Error(string message)
        {
            LogMessage(LOG_MESSAGE_LEVEL.LOG_MESSAGE_LEVEL_ERROR, message == null ? "" : message);
        }

    }
}
