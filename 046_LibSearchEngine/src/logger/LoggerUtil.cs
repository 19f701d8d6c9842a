/*
 * Routes log calls to a native logging function: each public static method picks a level from the
 * enum and passes it, with the message, to the LogMessage export of LogHelper.dll through
 * P/Invoke. No state is kept between calls and no setup call is needed first, but the DLL has to
 * be loadable when the first log call runs.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Diagnostics;

namespace LibSearchEngine.logger
{
    /// <summary>
    /// The underlying values 0 to 3, in this order, are what the native function receives as its
    /// level, so reordering members changes the levels the DLL sees.
    /// </summary>
    enum LOG_MESSAGE_LEVEL
    {
        LOG_MESSAGE_LEVEL_DEBUG,
        LOG_MESSAGE_LEVEL_INFO,
        LOG_MESSAGE_LEVEL_WARN,
        LOG_MESSAGE_LEVEL_ERROR
    };

    class LoggerUtil
    {
        public static String CurrentLogDirectory { get;}

        /// <summary>
        /// The message crosses as a null-terminated UTF-16 string (LPWStr), and the enum is passed
        /// by value as a 32-bit integer.
        /// </summary>
        [DllImport(@"LogHelper.dll", EntryPoint = "LogMessage")]
        static extern void LogMessage(LOG_MESSAGE_LEVEL reply_event, [MarshalAs(UnmanagedType.LPWStr)] string message);

        /// <summary>
        /// Frame 0 is this method and frame 1 is the logging method that called it, so frame 2 is
        /// the code that called Debug, Warn, Error, Info or Exception.
        /// </summary>
        private static MethodBase GetStackTraceMethod()
        {
            StackTrace ss = new StackTrace();
            return ss.GetFrame(2).GetMethod();
        }


        public static void Debug(string message)
        {
            MethodBase trace = GetStackTraceMethod();
            LogMessage(LOG_MESSAGE_LEVEL.LOG_MESSAGE_LEVEL_DEBUG, message);
        }

        public static void Warn(string message)
        {
            MethodBase trace = GetStackTraceMethod();
            LogMessage(LOG_MESSAGE_LEVEL.LOG_MESSAGE_LEVEL_WARN, message);
        }

        public static void Error(string message)
        {
            MethodBase trace = GetStackTraceMethod();
            LogMessage(LOG_MESSAGE_LEVEL.LOG_MESSAGE_LEVEL_ERROR, message);
        }

        public static void Info(string message, Type type)
        {
            MethodBase trace = GetStackTraceMethod();
            LogMessage(LOG_MESSAGE_LEVEL.LOG_MESSAGE_LEVEL_INFO, message);
        }

        public static void Info(string message)
        {
            MethodBase trace = GetStackTraceMethod();
            LogMessage(LOG_MESSAGE_LEVEL.LOG_MESSAGE_LEVEL_INFO, message);
        }

        public static void Exception(string message, Exception e, Type type)
        {
            MethodBase trace = GetStackTraceMethod();
            LogMessage(LOG_MESSAGE_LEVEL.LOG_MESSAGE_LEVEL_INFO, message);
        }

        public static void Exception(string message)
        {
            MethodBase trace = GetStackTraceMethod();
            LogMessage(LOG_MESSAGE_LEVEL.LOG_MESSAGE_LEVEL_INFO, message);
        }

    }
}
