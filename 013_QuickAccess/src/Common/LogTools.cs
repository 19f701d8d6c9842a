/*
 * Forwards log messages at four severity levels to a native logger in MessageCenterUITrans.dll.
 * Each public wrapper calls LogOut, which walks the stack to find the wrapper's caller and appends
 * that caller's class and method name in brackets before passing the text across. StopLogger is
 * exposed straight from the same native library.
 */
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace QuickAccess.Common
{
    public class LogTools
    {
        #region DLLImport
        [DllImport("MessageCenterUITrans.dll")]
        private static extern void Log(LOG_LEVEL reply_event, [MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string message);


        [DllImport("MessageCenterUITrans.dll")]
        public static extern void StopLogger();
        #endregion

        #region VariableDeclaration
        /// <summary>
        /// Values start at 0 and rise by one, and cross to the native Log unchanged.
        /// </summary>
        private enum LOG_LEVEL
        {
            LOG_LEVEL_DEBUG = 0,
            LOG_LEVEL_INFO,
            LOG_LEVEL_WARN,
            LOG_LEVEL_ERROR,
        }
        #endregion

        #region PublicMethod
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
        #endregion

        #region PrivateMethod
        private static void LogOut(LOG_LEVEL level, string message)
        {

            StackTrace stack = new StackTrace();
            // Frame 0 is LogOut, frame 1 the LOGGER_* wrapper, and frame 2 its caller, so calling
            // LogOut from anywhere else would report the wrong method.
            MethodBase method = stack.GetFrame(2).GetMethod();//获取调用者
            string className = method.ReflectedType.Name;//调用者类名
            string MethodName = method.Name;//调用者方法名
            // For example, "Saved" logged from Form1.Load becomes "Saved[Form1.Load]"; 1024 is
            // only the starting capacity, so longer text still fits.
            StringBuilder stringbuilder = new StringBuilder(1024);
            stringbuilder.Append(message);
            stringbuilder.Append("[");
            stringbuilder.Append(className);
            stringbuilder.Append(".");
            stringbuilder.Append(MethodName);
            stringbuilder.Append("]");
            Log(level, stringbuilder.ToString());
        }
        #endregion
    }
}
