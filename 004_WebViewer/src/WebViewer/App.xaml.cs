/*
 * Starts the viewer in a fixed order: it registers the native crash handler, parses the
 * command-line arguments into the shared static startup_para, kills any older copy of the same
 * executable, loads a language resource dictionary and shows the main window. If parsing fails,
 * the process exits before any of the later steps run.
 */
using System;
using System.Windows;

using System.Diagnostics;
using WebViewer.common;

namespace WebViewer
{
    public struct APP_STARTUP_PARA
    {
        public APP_STARTUP_PARA(VIDEO_TYPE video_type, int width,
                        int height, string video_url,string nfc_image,string phone_type,string func_url,SwitchState switch_state)
        {
            this.video_type = video_type;
            this.width = width;
            this.height = height;
            this.video_url = video_url;
            this.nfc_image = nfc_image;
            this.phone_type = phone_type;
            this.func_url = func_url;
            this.switch_state = switch_state;
        }
        public VIDEO_TYPE video_type;
        public int width;
        public int height;
        public string video_url;
        public string nfc_image;
        public string phone_type;
        public string func_url;
        public SwitchState switch_state;
    }

    public enum VIDEO_TYPE
    {
        NFC_VIDEO = 0,//显示视频+NFC
        VIDEO_ONLY = 1,//只显示视频
        VIDEO_TIME_BACK = 2,//显示视频+时光倒流
        VIDEO_NET = 3,
    };

    public enum SwitchState
    {
        OFF = 0,
        ON = 1,
    }

    public partial class App : Application
    {
        public static APP_STARTUP_PARA startup_para;

        MainWindow window;

        /// <summary>
        /// Returns the first other process with the same name whose main module path equals this
        /// assembly's location with forward slashes turned into backslashes, or null when none
        /// matches, so a same-named program started from a different folder is not returned.
        /// </summary>
        private Process GetRunningInstance()
        {
            Process currentProcess = Process.GetCurrentProcess();

            Process[] allProcesses = Process.GetProcessesByName(currentProcess.ProcessName);

            for (int i = 0; i < allProcesses.Length; i++)
            {
                if (allProcesses[i].Id != currentProcess.Id)
                {
                    if (System.Reflection.Assembly.GetExecutingAssembly().Location.
                         Replace("/", "\\") == allProcesses[i].MainModule.FileName)

                        return allProcesses[i];
                }
            }
            return null;
        }
        public static bool IsSupportLanguage(string language)
        {
            // Only these two culture names are accepted, and LoadLanguageResource falls back to
            // en_US for anything else.
            if (language == "zh_CN" || language == "en_US")
            {
                return true;
            }
            return false;
        }
        private void LoadLanguageResource()
        {
            string cur_lang = LanguageHelper.GetCurrentLanguage();
            cur_lang = cur_lang.Replace('-', '_');
            // Lower-cases everything but the last two characters and upper-cases those, e.g.
            // "ZH-cn" becomes "zh_cn", then "zh_" + "CN" = "zh_CN".
            cur_lang = cur_lang.Substring(0, cur_lang.Length - 2).ToLower() + cur_lang.Substring(cur_lang.Length - 2, 2).ToUpper();
            if (!IsSupportLanguage(cur_lang))
            {
                cur_lang = "en_US";
            }
            try
            {
                // The dictionary is loaded as a relative resource named after the culture, e.g.
                // en_US.xaml. An exception here jumps to the catch before the existing merged
                // dictionaries are cleared, so they stay as they were.
                ResourceDictionary dict = Application.LoadComponent(
                         new Uri(cur_lang + ".xaml", UriKind.Relative)) as ResourceDictionary;
                if (dict != null)
                {
                    if (Resources.MergedDictionaries.Count > 0)
                    {
                        Resources.MergedDictionaries.Clear();
                    }
                    Resources.MergedDictionaries.Add(dict);
                }
            }
            catch
            {

            }
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            DorviTec.CPPDLL.RegisterCrashHandler(true, false, 1);

            // Fills the static startup_para in place; a false result ends the process with exit
            // code 0 before the old instance is killed or any window is created.
            bool flag = StartupArgs.Parse(e.Args, ref startup_para);

            if (!flag)
            {
                Environment.Exit(0);
            }

            Process proc_old = GetRunningInstance();

            try
            {
                if (proc_old != null)
                {
                    proc_old.Kill();
                }

                LoadLanguageResource();

                window = new MainWindow();
                window.Show();

            }
            catch
            {

            }
        }
    }
}
