using System.Reflection;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace FileParser
{
    internal enum LOG_MESSAGE_LEVEL : int
    {
        LOG_MESSAGE_LEVEL_DEBUG = 0,
    }

    internal class FileParserLogger
    {
        [DllImport("LogHelper.dll")]
        private static extern void LogMessage(LOG_MESSAGE_LEVEL reply_event, [MarshalAs(UnmanagedType.LPWStr)] string message);

        /// <summary>
        /// Frame 2 skips this method and its direct caller, so the tag names the method one level
        /// above the caller. Fewer than three frames makes GetMethod throw.
        /// </summary>
        public static void Debug(string message)
        {
            MethodBase stackFrame = new StackTrace().GetFrame(2).GetMethod();
            LogMessage(LOG_MESSAGE_LEVEL.LOG_MESSAGE_LEVEL_DEBUG, message + "(" + stackFrame.ReflectedType.Name + "::" + stackFrame.Name + ")");
        }
    }
}
