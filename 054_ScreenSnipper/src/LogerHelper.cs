/*
 * Appends text lines to the file named by the "logFile" app setting through a lazily created
 * singleton. Error writes straight to the file, and Refresh writes the buffered text and then
 * clears it. Writes are serialized on the same lock used for creating the instance. Before each
 * write, a file over 5 MB is deleted so the log starts fresh. Every exception during logging is
 * swallowed.
 */
using System.IO;
using System.Text;
using System.Configuration;

namespace ScreenSnipper
{
    public sealed class LogerHelper
    {
        /// <summary>
        /// Marked volatile for the double-checked creation in Instance, so a thread never sees a
        /// half-built object.
        /// </summary>
        private static volatile LogerHelper instance = null;
        private static readonly object padLock = new object();
        private static readonly object fileLock = new object();
        private const int fileSize = 1024 * 1024 * 5;//5M
        private StringBuilder sb = new StringBuilder();
        private string logFilePath = string.Empty;
        LogerHelper()
        {
            // A missing or empty setting makes every Log call return without writing.
            logFilePath = ConfigurationManager.AppSettings["logFile"];
        }
        public static LogerHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (padLock)
                    {
                        if (instance == null)
                        {
                            instance = new LogerHelper();
                        }
                    }
                }
                return instance;
            }
        }

        public void Error(string message)
        {
            Log(message);
        }
        public void Debug(string message)
        {
        }
        public void Refresh()
        {
            Log(sb.ToString());
            sb.Clear();
        }
        private void Log(string message)
        {
            try
            {
                if (string.IsNullOrEmpty(logFilePath)) return;
                lock (padLock)
                {
                    long fileLength = 0;
                    if (File.Exists(logFilePath))
                    {
                        using (FileStream fileStream = File.OpenRead(logFilePath))
                        {
                            fileLength = fileStream.Length;
                        }
                    }
                    // Size is checked before the write, so the file can pass 5,242,880 bytes by
                    // one message. At 5,242,881 bytes it is deleted and recreated empty.
                    if (fileLength > fileSize)
                    {
                        File.Delete(logFilePath);
                    }
                    if (!File.Exists(logFilePath))
                    {
                        FileStream file = File.Create(logFilePath);
                        file.Close();
                        file.Dispose();
                    }
                    // Opened in append mode, so each message becomes a new line at the end.
                    using (StreamWriter objWrite = new StreamWriter(logFilePath, true))
                    {
                        objWrite.WriteLine(message);
                    }
                }
            }
            catch
            { }
        }
    
    }
}
