/*
 * Launches a setup executable from a fixed folder under the user's roaming application data,
 * forwarding any extra command-line arguments, and records each step in a timestamped log under
 * the same root. Main resolves the log path first, then takes the executable name from the first
 * argument or a default, quotes and joins the remaining arguments, starts the process and logs the
 * outcome. Logging errors are swallowed so they cannot stop the launch.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace PersonalCenterUpdate
{
    /// <summary>
    /// Install
    /// </summary>
    public class Install
    {
        private static string LogName = @"PersonalCenter\log\usr\UpdateLog1.log";
        private static string logPath = string.Empty;

        private static string SET_UP_EXE_NAME = @"PersonalCenterSetup.exe";
        private static string SET_UP_EXE_FOLDER = @"\PersonalCenter\PersonalCenterUpdate\";

        private static string GetTimeNow()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// Returns the argument unchanged when it is non-empty with no space, tab or quote;
        /// otherwise wraps it in quotes using Windows command-line escaping, where backslashes are
        /// doubled only before a quote. For example, a b\ becomes "a b\\", and an empty string
        /// becomes "".
        /// </summary>
        private static string QuoteArgument(string arg)
        {
            if (arg.Length > 0 && arg.IndexOfAny(new[] { ' ', '\t', '"' }) < 0)
            {
                return arg;
            }
            var sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in arg)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (c == '"')
                {
                    // A quote after n backslashes needs 2n+1: n pairs for the literal backslashes
                    // plus one escaping the quote.
                    sb.Append('\\', backslashes * 2 + 1).Append('"');
                }
                else
                {
                    sb.Append('\\', backslashes).Append(c);
                }
                backslashes = 0;
            }
            // Trailing backslashes are doubled so the closing quote is not escaped.
            sb.Append('\\', backslashes * 2).Append('"');
            return sb.ToString();
        }

        private static void InitLog()
        {
            try
            {
                // If this throws, logPath stays empty and every later WriteLog fails inside its
                // own catch, so nothing is logged.
                logPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), LogName);
            }
            catch (Exception)
            {
            }
        }

        private static void WriteLog(string msg)
        {
            try
            {
                // The message follows the timestamp with no separator.
                string finalMsg = new StringBuilder().Append(GetTimeNow()).Append(msg).AppendLine().ToString();
                string logFolder = Path.GetDirectoryName(logPath);
                if (!Directory.Exists(logFolder))
                {
                    Directory.CreateDirectory(logFolder);
                }
                File.AppendAllText(logPath, finalMsg);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Install program.
        /// </summary>
        /// <param name="args">exeName arg1 arg2 ...</param>
        public static void Main(string[] args)
        {
            InitLog();

            string input = string.Empty;
            try
            {
                string exeName = SET_UP_EXE_NAME;
                if (null != args && args.Length > 0)
                {
                    exeName = args[0];
                }
                // Plain concatenation: the folder constant starts and ends with a backslash, so
                // exeName is appended directly after it.
                string exePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + SET_UP_EXE_FOLDER + exeName;

                // args is not null-checked here, so a null array throws and is logged as a failed
                // install; arguments are joined with a trailing space and quoted where needed,
                // so an argument containing spaces arrives whole.
                for (var i = 1; i < args.Length; i++)
                {
                    input += QuoteArgument(args[i].ToString()) + " ";
                }

                WriteLog(@"Start install.");
                var process = new Process();
                process.StartInfo.FileName = exePath;
                process.StartInfo.Arguments = input;

                // Start does not wait for setup to exit, so the success entry only means the
                // process launched.
                process.Start();
                WriteLog(@"exeName: " + exeName);
                WriteLog(@"arguments: " + input);
                WriteLog(@"Install success.");
            }
            catch (Exception e)
            {
                WriteLog(@"arguments: " + input);
                WriteLog(@"Install failed." + e.ToString());
            }

            // Reached after both the success and the failure path.
            WriteLog(@"End update.");
        }
    }
}
