/*
 * Forwards log text to a native logging library at debug, warning or error level, and appends the
 * calling class and method as "(Class::Method)". The public methods find their caller by walking
 * the stack, so the class keeps no state and cannot be instantiated.
 */
using System.Runtime.InteropServices;

namespace ThumbnailWnd.Common
{
    /// <summary>
    /// 日志工具类
    /// </summary>
    public sealed class LogerHelper
    {
        //日志工具dll宿主的函数
        [DllImport("LogHelper.dll")]
        private static extern void LogMessage(LOG_MESSAGE_LEVEL reply_event, [MarshalAs(UnmanagedType.LPWStr)]string message);

        /// <summary>
        /// 禁止实例化
        /// </summary>
        private LogerHelper() { }

        /// <summary>
        /// 获取调用栈中的方法名
        /// </summary>
        private static System.Reflection.MethodBase GetStackTraceMethod()
        {
            var stackTrace = new System.Diagnostics.StackTrace();//创建调用堆栈对象
            // Frame 0 is this method and frame 1 is Debug, Warn or Error, so frame 2 is their
            // caller; calling this from any other depth would name the wrong method.
            var stackFrame = stackTrace.GetFrame(2);//获取调用栈对象
            var methodBase = stackFrame.GetMethod();//获取方法名称
            return methodBase;
        }

        //打印调试信息
        public static void Debug(string message)
        {
            var methodInfo = LogerHelper.GetStackTraceMethod();//获取调用方法
            // For example, Debug("x") called from Thumbnail.ShowWnd logs "x(Thumbnail::ShowWnd)".
            LogMessage(LOG_MESSAGE_LEVEL.LOG_MESSAGE_LEVEL_DEBUG, message + "(" + methodInfo.ReflectedType.Name + "::" + methodInfo.Name + ")");
        }

        //打印警告信息
        public static void Warn(string message)
        {
            var methodInfo = LogerHelper.GetStackTraceMethod();//获取调用方法
            LogMessage(LOG_MESSAGE_LEVEL.LOG_MESSAGE_LEVEL_WARN, message + "(" + methodInfo.ReflectedType.Name + "::" + methodInfo.Name + ")");
        }

        //打印错误信息
        public static void Error(string message)
        {
            var methodInfo = LogerHelper.GetStackTraceMethod();//获取调用方法
            LogMessage(LOG_MESSAGE_LEVEL.LOG_MESSAGE_LEVEL_ERROR, message + "(" + methodInfo.ReflectedType.Name + "::" + methodInfo.Name + ")");
        }
    }
}
