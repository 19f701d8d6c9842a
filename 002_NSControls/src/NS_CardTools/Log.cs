/*
 * Configures log4net from a configuration embedded as an assembly resource. The static constructor
 * writes that resource to a file in the root directory, has log4net load and watch it, and then
 * deletes the file. Setup problems are gathered and written to tmpLogForMinilauncher.txt in the
 * base directory. Other code logs through sm_log.
 */
using System;
using System.IO;
using System.Reflection;

namespace NS_CardTools
{
    public static class Log
    {
        private static string sm_tmpLogPath = AppDomain.CurrentDomain.BaseDirectory + "tmpLogForMinilauncher.txt";
        private static string errorLog = "";
        private static bool init = false;
        private const string m_configFileName = ".log4net.config";

        /// <summary>
        /// Field initializers run before the static constructor body, so this logger exists before
        /// Init configures log4net. log4net loggers pick up appenders once the repository is
        /// configured.
        /// </summary>
        public static log4net.ILog sm_log = getLog("logger_base");
     
        static Log()
        {
            Init();
        }

        private static void Init()
        {
            if (init == false)
            {
                init = true;
                errorLog = "";
                // The file name starts with a dot and is appended directly to the root directory
                // path.
                string strConfigFilePath = GlobalTools.GetRootDir()+ m_configFileName;

                Assembly asm = Assembly.GetExecutingAssembly();
                string resourceName = "DllControl.Resources.log4net.config";
                // A missing resource gives a null stream, and the StreamReader constructor then
                // throws outside the try.
                StreamReader reader = new StreamReader(asm.GetManifestResourceStream(resourceName));
                string log4netConfig = reader.ReadToEnd();
                try
                {
                    File.WriteAllText(strConfigFilePath, log4netConfig);
                }
                catch
                {
                    errorLog += "create config file failed,path:" + strConfigFilePath + "\r\n";
                }
                
                FileInfo configFileInfo = new FileInfo(strConfigFilePath);
                if (configFileInfo.Exists == false)
                {
                    errorLog += "configFileInfo not exist\n";
                }
                else
                {
                    // The settings are read at this call, so deleting the file afterwards keeps
                    // the loaded configuration.
                    log4net.Config.XmlConfigurator.ConfigureAndWatch(configFileInfo);
                    File.Delete(strConfigFilePath);
                }
                if (errorLog.Length>0)
                {
                    // When any problem was recorded, init goes back to false and the messages
                    // replace the contents of the temporary log file.
                    init = false;
                    File.WriteAllText(sm_tmpLogPath, errorLog);
                    errorLog = "";
                }
            }
        }
        public static log4net.ILog getLog(string logName)
        {
            return log4net.LogManager.GetLogger(logName);
        }
    }
}
