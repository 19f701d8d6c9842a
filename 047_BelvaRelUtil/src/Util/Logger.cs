/*
 * Wraps one native log entry point in six static methods, three levels each with and without a
 * tag, that build a bracketed prefix string and pass it with a level number to LogMessage.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace BelvaRel.Util
{
    /// <summary>
    /// Sends "[member]message" (or "[tag][member]message") to the native log as UTF-16.
    /// CallerMemberName fills the member only when a caller omits it.
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// Values run from 0 for debug to 3 for error and reach the native side as the enum's
        /// integer value.
        /// </summary>
        private enum LOG_MESSAGE_LEVEL
        {
            LOG_MESSAGE_LEVEL_DEBUG = 0,
            LOG_MESSAGE_LEVEL_INFO,
            LOG_MESSAGE_LEVEL_WARN,
            LOG_MESSAGE_LEVEL_ERROR
        }

        [DllImport("LogHelper.dll")]
        private static extern void LogMessage(LOG_MESSAGE_LEVEL reply_event, [MarshalAs(UnmanagedType.LPWStr)] string message);

        public static void Debug(string message, [CallerMemberName] string memberName = "")
        {
            // A caller that passes memberName explicitly replaces the compiler-filled name:
            // Logger.Warn("[MainWindow] start", "MainWindowLoaded") logs
            // "[MainWindowLoaded][MainWindow] start".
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

        public static void DebugTag(string tag, string message, [CallerMemberName] string memberName = "")
        {
            // The tag comes first: DebugTag("Net", "up") called from Connect logs
            // "[Net][Connect]up"; a null tag concatenates as an empty string, giving
            // "[][Connect]up".
            LogMessage(LOG_MESSAGE_LEVEL.LOG_MESSAGE_LEVEL_DEBUG, "[" + tag + "][" + memberName + "]" + message);
        }

        public static void WarnTag(string tag, string message, [CallerMemberName] string memberName = "")
        {
            LogMessage(LOG_MESSAGE_LEVEL.LOG_MESSAGE_LEVEL_WARN, "[" + tag + "][" + memberName + "]" + message);
        }

        public static void ErrorTag(string tag, string message, [CallerMemberName] string memberName = "")
        {
            LogMessage(LOG_MESSAGE_LEVEL.LOG_MESSAGE_LEVEL_ERROR, "[" + tag + "][" + memberName + "]" + message);
        }
    }
}
