/*
 * Starts the WPF application. If IPCHelper.IsAgreeClause is false it shuts down; otherwise it
 * installs the global exception handlers, loads the language matching the thread culture, and
 * opens the first window named by windowsName. FormatLanguage turns a culture name into a code
 * such as zh_CN, and IsSupportLanguage checks it. SetLanguage then swaps the matching Xaml
 * resource dictionary in and keeps it in oldlangRd. The UI-thread handler can be switched between
 * two modes: one logs, asks IPC to close the window and rethrows; the other only logs and swallows
 * the exception.
 */
global using Logger = BelvaRel.Util.Logger;
using DalleDex.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Resources;
using System.Data.SQLite;


namespace DalleDex
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// 标记app弹出第一个界面是哪个
        /// </summary>
        public static string windowsName = "NoModel";
        public static Window curWindow = null;
        private void ApplicationStartup(object sender, StartupEventArgs e)
        {
            // Shutdown happens before any handler or language resource is installed, so nothing
            // else in startup runs on refusal.
            if (!IPCHelper.IsAgreeClause())
            {
                Shutdown();
                return ;
            }
            // The handlers are attached before SetLanguage and OpenFirstPage, so a failure while
            // loading resources or building the first window is logged and the IPC close message
            // is sent.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledException;
            this.DispatcherUnhandledException += App_DispatcherUnhandledException;
            
            string language = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
            Logger.Warn("language is " + System.Threading.Thread.CurrentThread.CurrentCulture.Name);
            Logger.Warn("e.Args.Length is " + e.Args.Length);

            SetLanguage(language);
            OpenFirstPage();
        }

        /// <summary>
        /// Picks the first window from the static windowsName. Any value other than the three
        /// matched names, including the default NoModel, ends in MainWindow with
        /// ShowIpcWindow(true); the MainWindow and DragWindow cases pass false.
        /// </summary>
        private void OpenFirstPage()
        {
            Logger.Debug("Start OpenFirstPage");
            if (windowsName == "ShakeWindow")
            {
                Logger.Debug("windowsName is ShakeWindow");
                curWindow = ShakeWindow.GetInstance();
                ShakeWindow.GetInstance().Show();
            }
            else if (windowsName == "MainWindow")
            {
                Logger.Debug("windowsName is MainWindow");
                curWindow = DalleDex.MainWindow.GetInstance();
                DalleDex.MainWindow.GetInstance().ShowIpcWindow(false);
            }
            else if(windowsName == "DragWindow")
            {
                Logger.Debug("windowsName is DragWindow");
                // The floating status and the registry key are set before GetInstance and
                // ShowIpcWindow run, so both already hold when the window is built and shown.
                MainControl.Instance().displayStatus = MainControl.DisplayStatus.FLOATINGSTATE;
                UICommonTools.SetStatuRegistryKey();
                curWindow = DalleDex.MainWindow.GetInstance();
                DalleDex.MainWindow.GetInstance().ShowIpcWindow(false);
            }
            else
            {
                Logger.Debug("windowsName is "+windowsName);
                curWindow = DalleDex.MainWindow.GetInstance();
                DalleDex.MainWindow.GetInstance().ShowIpcWindow(true);
            }
        }

        /// <summary>
        /// 全局统一UI线程异常捕获，但是线程异常未做处理，原因是:StripBuntutons.xaml中背景图加载出来是空白
        /// 如果在加载完之后线程异常（背景图为空），重新加载此页面，但是发现重新加载无效，背景图依然是空
        /// 于是只能屏蔽线程异常，想他人请教，没有结果，遂决定使用屏蔽线程异常的解决方法
        /// </summary>
        public void AddUIThreadTryCatch()
        {
            // Removes the rethrowing handler and installs one that marks UI-thread exceptions
            // handled, so the app keeps running after them.
            this.DispatcherUnhandledException -= App_DispatcherUnhandledException;
            this.DispatcherUnhandledException += AppDispatcherUnhandledException;
        }

        /// <summary>
        /// 关闭捕获UI全局异常(如果捕获到异常不处理退出程序)
        /// </summary>
        public void DeleteUIThreadTryCatch()
        {
            // Removing both handlers before adding keeps App_DispatcherUnhandledException from
            // being attached twice; removing a delegate that is not attached does nothing.
            this.DispatcherUnhandledException -= AppDispatcherUnhandledException;
            this.DispatcherUnhandledException -= App_DispatcherUnhandledException;
            this.DispatcherUnhandledException += App_DispatcherUnhandledException;
        }
        /// <summary>
        /// UI全局异常
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void AppDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Logger.Error("[App.xaml]error occur exception is " + e.Exception.HResult);
            e.Handled = true;//App.xaml.cs吞掉了该异常
        }

        /// <summary>
        /// 语言格式化：如果为空的默认设置为en_US,微软要求的语言格式为en-us 或 en-US等格式
        /// 需要转换为en_US
        /// 另外判断是否为西班牙语 不同国家对应的西班牙语缩写也不一样
        /// 国家对应的西班牙语都以es_XX 开头，首字母为小写
        /// 如果第一个字母为大写即可以判定这时候格式化语言
        /// </summary>
        /// <param name="language">待格式化的语言全称 如zh-cn</param>
        /// <returns>返回咱们统一使用的语言代码 如zh_CN</returns>
        public static string FormatLanguage(string language)
        {
            // A name with no separator, such as de, passes this check but reaches the IndexOf test
            // below and also ends as en_US.
            if (language == string.Empty)
            {
                return "en_US";
            }

            // Listed regional Spanish cultures collapse to es-MX, e.g. es-CO becomes es_MX.
            // Unlisted ones such as es-ES keep their region.
            List<string> listSpan = new List<string>{"es-UY","es-GT","es-EC","es-CO",
            "es-CR","es-DO","es-NI", "es-PY","es-PA","es-CL","es-HN", "es-BO","es-PE","es-SV" };
            if (listSpan.Contains(language))
            {
                language = "es-MX";
            }

            // Upper-casing, then lower-casing the part before the first underscore, gives
            // lang_REGION: zh-cn becomes ZH_CN, the index is 2, front is zh and back is _CN,
            // giving zh_CN.
            string newlang = language.Replace('-', '_').ToUpper();
            int iFindIndex = newlang.IndexOf('_');
            if (iFindIndex == -1)
            {
                return "en_US";
            }

            string front = newlang.Substring(0, iFindIndex).ToLower();
            string back = newlang.Substring(iFindIndex);
            newlang = front + back;


            // Every Arabic region maps to ar_SA, e.g. ar-EG becomes ar_EG and then ar_SA.
            if (newlang.StartsWith("ar_"))
            {
                newlang = "ar_SA";
            }

            if(newlang == "ru_KZ")
            {
                newlang = "ru_RU";
            }
            return newlang;
        }
        /// <summary>
        /// 设置语言
        /// </summary>
        /// <param name="language"></param>
        private void SetLanguage(string language)
        {
            // Unsupported results fall back to en_US. For example, zh-Hans-CN formats to
            // zh_HANS_CN, which is not in the list.
            string newlang = FormatLanguage(language);


            //判断语言是否为我们的表之外，是则为英语
            if (!IsSupportLanguage(newlang))
            {
                newlang = "en_US";
            }

            // CultureInfo and currentLang take the hyphen form, e.g. ar-SA, while the Xaml file
            // name keeps ar_SA.
            currentLang = newlang.Replace('_', '-');
            //保存Diretion
            System.Globalization.CultureInfo cif = new System.Globalization.CultureInfo(currentLang, false);
            // Stores whether the chosen culture reads right to left, true for ar-SA.
            Current.Properties["Text_Direction"] = cif.TextInfo.IsRightToLeft;
            //配置新的XAML文件
            ResourceDictionary langRd = App.LoadComponent(new Uri("Xaml/" + newlang + ".xaml", UriKind.Relative)) as ResourceDictionary;

            // Removing the previous dictionary first keeps a single language dictionary merged
            // instead of stacking one per call.
            if (null != oldlangRd)
            {
                App.Current.Resources.MergedDictionaries.Remove(oldlangRd);
            }

            App.Current.Resources.MergedDictionaries.Add(langRd);
            oldlangRd = langRd;
        }

        /// <summary>
        /// Set by SetLanguage so the next call can remove it; null before the first call.
        /// </summary>
        public static ResourceDictionary oldlangRd = null;
        //record current language for MonthCalender
        public static string currentLang = "en_US";
        /// <summary>
        /// 判断语言是否是我们支持的
        /// </summary>
        /// <param name="language"></param>
        /// <returns></returns>
        public static bool IsSupportLanguage(string language)
        {
            // Codes must be in the underscore form FormatLanguage produces; en-US returns false.
            switch (language)
            {
                case "zh_CN":
                case "ar_SA":
                case "da_DK":
                case "cs_CZ":
                case "en_GB":
                case "en_US":
                case "de_DE":
                case "fr_CA":
                case "es_ES":
                case "es_MX":
                case "it_IT":
                case "fi_FI":
                case "fr_FR":
                case "el_GR":
                case "ja_JP":
                case "ko_KR":
                case "pl_PL":
                case "nb_NO":
                case "pt_PT":
                case "ru_RU":
                case "sv_SE":
                case "th_TH":
                case "tr_TR":
                case "nl_NL":
                case "zz_ZX":
                    return true;
                default:
                    return false;

            }
        }

        /// <summary>
        /// 捕获CurrentDomain未处理异常时的处理 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Logs the full exception and sends the IPC window-close message, then throws the same
            // exception again instead of suppressing it.
            Exception ex = e.ExceptionObject as Exception;
            Logger.Error("Dump  ****************CurrentDomainUnhandledException***********************" + "Unhandled exception:" + ex);
            IPCHelper.SendWindowClose();
            throw ex;
        }
        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Unlike AppDispatcherUnhandledException, this leaves e.Handled false and rethrows
            // after logging and sending the IPC close message.
            Exception ex = e.Exception;
            Logger.Error("Dump  ****************App_DispatcherUnhandledException***********************" + "Unhandled exception:" + ex);
            IPCHelper.SendWindowClose();
            throw ex;
        }
    }
}
