/*
 * Starts the WPF app only when it is launched with the expected two arguments, allows one instance
 * per session through a named event, loads a language resource, and opens the main window once the
 * clause status check passes. ApplicationStartup drives the whole path. It hooks three
 * unhandled-exception handlers, validates the arguments, probes for an existing event named
 * "VelveNia" and then creates it, so a later launch finds that event and shuts down. The created
 * handle stays in the static openEvent until DisposeEvent releases it. IsAgreeClause creates and
 * caches hwMdcClientWraper, and OpenFirstPage hands it to MainWindow, so IsAgreeClause must run
 * first.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using HwMdcClientW;
using VelveNia.Utils;
using VelveNia.Common;
using WindowHelper = BelvaRel.WindowHelper;
using Microsoft.Win32;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media;
using System.Xaml;
using System.Threading.Tasks;

namespace VelveNia
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Native crash hook, called once during startup after the language is set.
        /// </summary>
        [DllImport("DorviTec.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void RegisterCrashHandler(bool isShowDumpWnd, bool ifRestart, int langType);

        /// <summary>
        /// Created lazily by IsAgreeClause and shared with MainWindow. It stays null if creation
        /// fails.
        /// </summary>
        public HwMdcClientWraper hwMdcClientWraper;

        /// <summary>
        /// Stored before the first argument is checked, so it is set even when startup then shuts
        /// down because that argument is wrong.
        /// </summary>
        public static string mdcCenterPos = string.Empty;
        /// <summary>
        /// Fallback that SetLanguage uses when the requested language is not supported.
        /// </summary>
        private static string defaultLanguage = "en_US";
        /// <summary>
        /// Named event marking a running instance. It is static so DisposeEvent can release it, and
        /// it is null until created and again after disposal.
        /// </summary>
        private static EventWaitHandle openEvent;

        private void ApplicationStartup(object sender, StartupEventArgs e)
        {
            // The handlers are registered first so that failures later in startup are logged.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledException;

            this.DispatcherUnhandledException += App_DispatcherUnhandledException;

            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

            Logger.Warn("[App]VelveNia Open", "ApplicationStartup");

            // Two arguments are required: the literal "VelveNia" first, then a value kept in
            // mdcCenterPos. Anything else ends startup before the single-instance check.
            if (e.Args.Length < 2)
            {
                Logger.Warn("[App]VelveNia Open Loss Cmd Line.", "ApplicationStartup");
                this.Shutdown();
                return;
            }

            string cmdLine = e.Args[0];
            mdcCenterPos = e.Args[1];

            if (cmdLine != "VelveNia")
            {
                Logger.Warn("[App]VelveNia Open Input Wrong Cmd Line." + cmdLine, "ApplicationStartup");
                this.Shutdown();
                return;
            }

            //判断UI是否已经启动
            try
            {
                // OpenExisting throws WaitHandleCannotBeOpenedException when no event of that name
                // exists, which is the normal first-launch case handled below. A returned handle
                // means another instance created it.
                if (null != EventWaitHandle.OpenExisting("VelveNia"))
                {
                    Logger.Warn("[App]VelveNia Already running.", "ApplicationStartup");
                    this.Shutdown();
                    return;
                }
            }
            catch (Exception pf)
            {
                // Only the not-found case lets startup continue. Any other exception shuts down,
                // because it cannot be known whether another instance is running.
                if (pf.GetType() == typeof(System.Threading.WaitHandleCannotBeOpenedException))
                {
                    Logger.Warn("[App]not exsisting EventHandle : " + pf.HResult, "ApplicationStartup");
                }
                else
                {
                    this.Shutdown();
                    return;
                }
            }

            //创建事件
            if (!CreateSystemEvent("VelveNia", out openEvent))
            {
                // Also reached if another process creates the event between the probe and this
                // call, because CreateSystemEvent returns false for a name that already exists.
                this.Shutdown();
                return;
            }

            // Culture names use hyphens, while the language files use underscores, so "en-US"
            // becomes "en_US" before lookup.
            string language = MDCUtilsW.GetCurrentLanguage().Replace("-", "_");

            Logger.Warn("language: [" + language + "]", "ApplicationStartup");

            SetLanguage(language);
            Logger.Warn("[App]start VelveNia success", "ApplicationStartup");

            //添加崩溃捕获功能
            RegisterCrashHandler(true, false, 1);

            CommonTools.SetAlignment();

            // IsAgreeClause creates the wrapper that OpenFirstPage then passes on, so this order
            // must be kept.
            if (IsAgreeClause())
            {
                this.OpenFirstPage();

                DataReporter.FirstPageOpen("FirstPageOpen");
            }
            else
            {
                Logger.Warn("[App]Not Agree Clause", "ApplicationStartup");
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// 记录运算未捕获的异常
        /// </summary>
        void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // Each handler logs the exception with its source name; this one then marks it observed.
            Exception error = e.Exception;

            string errorMsg = "Dump  ****************TaskScheduler_UnobservedTaskException***********************";

            errorMsg += "Unhandled exception:" + error;

            Logger.Error(errorMsg, "TaskScheduler_UnobservedTaskException");

            // Marking the exception observed makes the runtime treat it as handled once it has
            // been logged.
            e.SetObserved();
        }

        /// <summary>
        /// 记录线程抛出的未捕获异常
        /// </summary>
        void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            Exception error = e.Exception;

            string errorMsg = "Dump  ****************App_DispatcherUnhandledException***********************";

            errorMsg += "Unhandled exception:" + error;

            Logger.Error(errorMsg, "App_DispatcherUnhandledException");

            // The handler logs and rethrows without setting e.Handled, so the dispatcher failure
            // still goes ahead.
            throw error;
        }

        /// <summary>
        /// 记录程序抛出的未捕获异常
        /// </summary>
        void CurrentDomainUnhandledException(object sender, System.UnhandledExceptionEventArgs e)
        {
            // ExceptionObject need not be an Exception. In that case error is null and the message
            // holds only the header text.
            Exception error = e.ExceptionObject as Exception;
            
            string errorMsg = "Dump  ****************CurrentDomainUnhandledException***********************";

            errorMsg += "Unhandled exception:" + error;

            Logger.Error(errorMsg, "CurrentDomainUnhandledException");

            throw error;
        }
        //====读注册表获取系统语言
        private string GetLanguage()
        {
            // Reads LocaleName for the current user, keeps an empty string if the key is missing,
            // and passes the result through LanguageFormat.FormatLanguage.
            string language = string.Empty;


            RegistryKey myRegKey = Registry.CurrentUser;
            RegistryKey myKey = myRegKey.OpenSubKey(@"Control Panel\International", true);
            if (myKey != null)
            {
                language = Convert.ToString(myKey.GetValue("LocaleName"));
                myKey.Close();
            }
            myRegKey.Close();

            return LanguageFormat.FormatLanguage(language);
        }

        private void SetLanguage(string language)
        {
            // An unsupported language is replaced with en_US, so a file name is always built.
            if (!LanguageFormat.IsSupportLanguage(language))
            {
                language = defaultLanguage;
            }

            // If the "Lan" resource is missing, the data source keeps whatever the XAML set.
            XmlDataProvider datasource = this.TryFindResource("Lan") as XmlDataProvider;
            if (datasource == null)
            {
                Logger.Debug("VelveNia not found langguage", "SetLanguage");
                return;
            }
            // For "en_US" this loads Language/en_US.xml. Refresh reloads the data so bindings pick
            // up the new strings.
            datasource.Source = new Uri(@"Language/" + language + @".xml", UriKind.Relative);
            datasource.Refresh();
        }

        private bool IsAgreeClause()
        {
            if (null == hwMdcClientWraper)
            {
                // If Create returns null, the clause counts as not agreed and startup shuts down.
                hwMdcClientWraper = HwMdcClientWraper.Create((IntPtr)12713984);
                if (null == hwMdcClientWraper)
                {
                    return false;
                }
            }

            return hwMdcClientWraper.GetClauseStatus();
        }

        //创建服务器同步事件
        private static bool CreateSystemEvent(string str, out EventWaitHandle outEventHandle)
        {
            try
            {
                bool isCreatedNewHandle; 

                // The event is auto-reset and starts unsignaled. When the name already exists, the
                // existing handle is still assigned to the out value, but false is returned.
                outEventHandle = new EventWaitHandle(false, EventResetMode.AutoReset, str, out isCreatedNewHandle);
                if (!isCreatedNewHandle)
                {
                    Logger.Warn("[App]createEventHandle false:" + str, "CreateSystemEvent");
                    return false;
                }
            }
            catch (Exception expPara)
            {
                Logger.Warn("[App]createEventHandle false" + expPara.HResult + str, "CreateSystemEvent");
                // On an exception the out value is set to null so the caller holds no handle.
                outEventHandle = null;
                return false;
            }

            return true;
        }

        public static void DisposeEvent()
        {
            if (null != openEvent)
            {
                // Setting the field to null after Dispose makes repeated calls do nothing.
                openEvent.Dispose();
                openEvent = null;

                Logger.Debug("[App]dispose OpenEvent", "DisposeEvent");
            }
        }

        private void OpenFirstPage()
        {
            // Software rendering applies only while the window is created and shown, and the
            // process goes back to Default afterwards.
            RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;
            MainWindow mainWindow = new MainWindow();
            // The window receives the same wrapper instance that answered the clause check.
            mainWindow.hwMdcClientWraper = hwMdcClientWraper;

            IntPtr hWnd = new WindowInteropHelper(mainWindow).Handle;
            WindowHelper.ForceSetForegroundWindow(hWnd);
            mainWindow.Show();
            RenderOptions.ProcessRenderMode = RenderMode.Default;
        }
    }
}
