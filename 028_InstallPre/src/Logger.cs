/*
 * Appends timestamped lines to a log file under the common application data folder. Each line is
 * tagged with the name of the method that called Log. Any failure while logging is swallowed, so
 * callers never get an exception from it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace InstallPre
{
    internal class Logger
    {
        private static string _logFile = string.Empty;

        private static string logFile
        {
            get
            {
                // The path is built once on first use and then cached in _logFile. The folder is
                // created if it is missing, so the first Log call may also create directories.
                if (string.IsNullOrWhiteSpace(_logFile))
                {
                    string logDir = Path.Combine(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Comms"), "PenKit"), "log");
                    if (!Directory.Exists(logDir))
                    {
                        Directory.CreateDirectory(logDir);
                    }
                    _logFile = Path.Combine(logDir, "InstallLogEx.log");
                }
                return _logFile;
            }
        }

        public static void Log(string msg)
        {
            try
            {
                // Skips this method, so the name logged is the caller's.
                StackFrame frame = new StackTrace(1, true).GetFrame(0);
                string content = string.Format("{0:yyyy-M-dd hh:mm:ss} {1} ({2})", DateTime.Now, msg, frame.GetMethod().Name);
                File.AppendAllLines(logFile, new string[] { content }, Encoding.UTF8);
            }
            catch { }
        }
    }
}
