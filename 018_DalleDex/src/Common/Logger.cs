using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DalleDex.Common
{
    class Logger
    {
        private enum LOG_MESSAGE_LEVEL
        {
            LOG_MESSAGE_LEVEL_DEBUG = 0,
            LOG_MESSAGE_LEVEL_INFO,
            LOG_MESSAGE_LEVEL_WARN,
            LOG_MESSAGE_LEVEL_ERROR
        }

        [DllImport("LogHelper.dll")]
        private static extern void LogMessage(LOG_MESSAGE_LEVEL level, [MarshalAs(UnmanagedType.LPWStr)] string message);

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
