/*
 * Sends log messages at four severity levels to the native logger in MessageCenterUITrans.dll,
 * each tagged with the calling class and method. The public LOGGER_* methods pass their level to
 * LogOut. LogOut reads the current stack to find the caller and builds the final text. StopLogger
 * comes straight from the same native library.
 */
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace RecentClipboard.Common
{
    public class LogTools
    {
        /// <summary>
        /// The message is marshalled as a UTF-16 wide string pointer, and the level is passed as
        /// the enum's numeric value.
        /// </summary>
        [DllImport("MessageCenterUITrans.dll", EntryPoint = "Log")]
        private static extern void Log(LOG_LEVEL reply_event, [MarshalAs(UnmanagedType.LPWStr)] string message);

        [DllImport("MessageCenterUITrans.dll", EntryPoint = "StopLogger")]
        public static extern void StopLogger();

        public static void LOGGER_DEBUG(string message)
        {
            LogOut(LOG_LEVEL.LOG_LEVEL_DEBUG, message);
        }
        public static void LOGGER_INFO(string message)
        {
            LogOut(LOG_LEVEL.LOG_LEVEL_INFO, message);
        }

        public static void LOGGER_WARN(string message)
        {
            LogOut(LOG_LEVEL.LOG_LEVEL_WARN, message);
        }

        public static void LOGGER_ERROR(string message)
        {
            LogOut(LOG_LEVEL.LOG_LEVEL_ERROR, message);
        }

        private static void LogOut(LOG_LEVEL level, string message)
        {
            StackTrace stackTrace = new StackTrace();
            if (stackTrace.FrameCount <= 0)
            {
                return;
            }

            // Frame 1 is the public LOGGER_* wrapper, so frame 2 is the code that called it.
            var stack = stackTrace.GetFrame(2);
            var method = stack.GetMethod();
            // ReflectedType.Name gives the bare class name, without its namespace.
            string className = method.ReflectedType.Name;
            string methodName = method.Name;
            // For example, "saved" logged from Clipboard.Save becomes "saved[Clipboard.Save]".
            StringBuilder sb = new StringBuilder(1024);
            sb.Append(message);
            sb.Append("[");
            sb.Append(className);
            sb.Append(".");
            sb.Append(methodName);
            sb.Append("]");
            Log(level, sb.ToString());
        }

        /// <summary>
        /// These numbers reach the native Log unchanged, so reordering them changes the level the
        /// native side receives.
        /// </summary>
        private enum LOG_LEVEL
        {
            LOG_LEVEL_DEBUG = 0,
            LOG_LEVEL_INFO = 1,
            LOG_LEVEL_WARN = 2,
            LOG_LEVEL_ERROR = 3,
        }
    }
}
