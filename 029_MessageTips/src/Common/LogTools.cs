/*
 * Sends log messages at four levels to a native logging function in an unmanaged DLL, appending
 * the calling class and method name taken from the stack trace. Each public LOGGER_* method
 * forwards to LogOut, whose fixed frame index only names the right caller when it is reached
 * through one of those wrappers. StopLogger is exposed straight from the same DLL.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace MessageTips.Common
{
    public class LogTools
    {
        /// <summary>
        /// Marshalled as its underlying int, so the numbers 0 to 3 are what the native side
        /// receives.
        /// </summary>
        private enum LOG_LEVEL
        {
            LOG_LEVEL_DEBUG = 0,
            LOG_LEVEL_INFO = 1,
            LOG_LEVEL_WARN = 2,
            LOG_LEVEL_ERROR = 3,
        };

        /// <summary>
        /// StdCall with an LPWStr string, so the message crosses as a pointer to UTF-16 text.
        /// </summary>
        [DllImport("MessageCenterUITrans.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void Log(LOG_LEVEL reply_event, [MarshalAs(UnmanagedType.LPWStr)]string message);

        [DllImport("MessageCenterUITrans.dll", CallingConvention = CallingConvention.StdCall)]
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
            //得到类名和方法名称
            System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace();
            // Frame 1 is the public LOGGER_* wrapper, so frame 2 is the code that called it.
            System.Reflection.MethodBase info = trace.GetFrame(2).GetMethod();
            string className = info.ReflectedType.Name;
            string methodName = info.Name;
            // LOGGER_INFO("started") called from method Run of class App sends "started[App.Run]";
            // 1024 is only the starting capacity.
            StringBuilder buffer = new StringBuilder(1024);
            buffer.Append(message);
            buffer.Append("[");
            buffer.Append(className);
            buffer.Append(".");
            buffer.Append(methodName);
            buffer.Append("]");
            Log(level, buffer.ToString());
        }
    }
}
