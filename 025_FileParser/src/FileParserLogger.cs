/*
 * Forwards debug text to a native logging library, appending the calling class and method so each
 * logged line shows where it came from.
 */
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
        /// Frame 1 skips this method, so the tag names its direct caller.
        /// </summary>
        public static void Debug(string message)
        {
            MethodBase stackFrame = new StackTrace().GetFrame(1).GetMethod();
            // For example, Debug("page error") called from PdfParser.Extract sends "page
            // error(PdfParser::Extract)" at level 0.
            LogMessage(LOG_MESSAGE_LEVEL.LOG_MESSAGE_LEVEL_DEBUG, message + "(" + stackFrame.ReflectedType.Name + "::" + stackFrame.Name + ")");
        }
    }
}
