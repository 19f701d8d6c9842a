/*
 * Sends messages to the native LogMessage in LogHelper.dll at debug, warning or error level, each
 * prefixed with the member name in brackets. CallerMemberName supplies that name, but an explicit
 * second argument replaces it, so Logger.Warn("x", "Start") logs "[Start]x".
 */
using System.Runtime.CompilerServices;

namespace PriteRa.Common
{
    class Logger
    {
        [System.Runtime.InteropServices.DllImport("LogHelper.dll")]
        private static extern void LogMessage(LOG_MESSAGE_LEVEL reply_event, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string message);


        public static void Debug(string message, [CallerMemberName] string memberName = "")
        {
            LogMessage(LOG_MESSAGE_LEVEL.LOG_MESSAGE_LEVEL_DEBUG, "[" + memberName + "]" + message);
        }

        public static void Warn(string message, [CallerMemberName] string memberName = "")
        {
            LogMessage(LOG_MESSAGE_LEVEL.LOG_MESSAGE_LEVEL_WARN, "[" + memberName + "]" + message);
        }

        public static void Error(string message, [CallerMemberName] string memberName = "")
        {
            LogMessage(LOG_MESSAGE_LEVEL.LOG_MESSAGE_LEVEL_ERROR, "[" + memberName + "]" + message);
        }
    }
}
