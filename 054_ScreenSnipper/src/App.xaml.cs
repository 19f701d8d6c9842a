/*
 * Starts the snipping tool and routes its command-line arguments to a capture mode. Startup
 * registers the native crash handler and an unhandled-exception handler, and kills any other
 * running copy of the same executable. It then loads the language dictionary and dispatches on the
 * argument count. Two arguments open the main window for a capture type and output path, and three
 * arguments starting with "\t" open it in touch mode after hiding the current foreground window.
 * Every other start exits without a window. The chosen mode, paths and the foreground window
 * handle stay in static fields.
 */
using DorviTec;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using ScreenSnipper.Common;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Windows;
using System.Windows.Interop;
using Point = System.Windows.Point;

namespace ScreenSnipper
{
    /// <summary>
    /// REGION is the rectangle capture under the name the mouse handlers test.
    /// </summary>
    public enum CAPTURE_TYPE {
        RECTANGLE,
        WINDOW,
        FULLSCREEN,
        ARBITARY,
        TOUCH,
        /// <summary>
        /// An alias with the same value as RECTANGLE, so both names compare equal.
        /// </summary>
        REGION = RECTANGLE
    }

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Set to true only when the language resolves to "ar_SA", and never reset.
        /// </summary>
        public static bool reverseDirection = false;

        /// <summary>
        /// Passed as the fallback to StartupArgs.CaptureType in the two-argument start, and set to
        /// TOUCH in the three-argument start.
        /// </summary>
        public static CAPTURE_TYPE capture_type = CAPTURE_TYPE.WINDOW;

        /// <summary>
        /// Replaced by an argument in the two- and three-argument starts; all other starts exit
        /// before any window opens.
        /// </summary>
        public static string image_path = @"d:\capture_{0}.bmp";

        /// <summary>
        /// Set only in the touch start, from the third argument; otherwise it stays empty.
        /// </summary>
        public static string tempPicPath = string.Empty;

        public bool hasHide = false;

        /// <summary>
        /// Holds whatever GetForegroundWindow returned, including the desktop or a shell window
        /// that was left visible; it is Zero only when that window was this app's own or none was
        /// found.
        /// </summary>
        public static IntPtr foreWnd = IntPtr.Zero;
    
        /// <summary>
        /// Finds the first other process with this process's name whose main module path matches
        /// this assembly's path, or null if there is none.
        /// </summary>
        public static System.Diagnostics.Process GetRunningInstance()
        {
            System.Diagnostics.Process current = System.Diagnostics.Process.GetCurrentProcess();
            foreach (System.Diagnostics.Process process in System.Diagnostics.Process.GetProcessesByName(current.ProcessName))
            {
                if (process.Id != current.Id)
                {
                    // Compares this assembly's path with the other process's module path. So this
                    // returns the first other process that has the same name and location.
                    if (Assembly.GetExecutingAssembly().Location.Replace("/", "\\") == process.MainModule.FileName)
                    {
                        return process;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Handled is set before Shutdown, so WPF's default crash for this exception is suppressed
        /// and the app closes after the message is logged.
        /// </summary>
        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            LogerHelper.Instance.Error("unknown error:" + e.Exception.Message);
            e.Handled = true;
            Shutdown();
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Registered first so the native handler covers the rest of startup; it is set to show
            // its report window and not to restart the process.
            CPPDLL.RegisterCrashHandler(true, false, 1);
            ScreenSnipper.Common.Util.InitCpluLogger();
            //捕获UI线程未处理的异常

            DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);

            LogerHelper.Instance.Debug("Application_Startup");
            // The older copy is killed, so the new start always takes over; the code does not wait
            // for that process to exit.
            System.Diagnostics.Process instance = GetRunningInstance();
            if (instance != null)
            {
                instance.Kill();
            }
            // Runs before any MainWindow is created below, so windows built afterwards find the
            // merged language resources.
            LoadLanguageResource();

            LogerHelper.Instance.Debug("输入参数个数为" + e.Args.Length);
            for(int i=0;i<e.Args.Length;++i)
            {
                LogerHelper.Instance.Debug("e.Args[i]=" + e.Args[i].ToString());
            }

            // The argument count alone picks the mode: 2 means capture, 3 means touch, and 1 may
            // launch a tool; zero or more than three arguments exit.
            switch (e.Args.Length)
            {
                case 2:
                    {
                        capture_type = StartupArgs.CaptureType(e.Args[0], capture_type);
                        image_path = e.Args[1];
                        MainWindow mainwindow = new MainWindow();
                        mainwindow.Show();
                        // Raises the window in three ways: SetForegroundWindow and SetWindowUp on
                        // Global_MainWindow's handle, then WPF Focus and Win32 SetFocus on the new
                        // window.
                        bool bret = Win32.SetForegroundWindow(new WindowInteropHelper(ScreenSnipper.MainWindow.Global_MainWindow).Handle);
                        LogerHelper.Instance.Debug("SetForegroundWindow res is" + bret.ToString());
                        Win32.SetWindowUp(new WindowInteropHelper(ScreenSnipper.MainWindow.Global_MainWindow).Handle);
                        mainwindow.Focus();
                        Win32.SetFocus(new WindowInteropHelper(mainwindow).Handle);
                        LogerHelper.Instance.Debug("window has show");
                    }
                    break;
                case 3:
                    {
                        //touch嵌入，调用\t参数，3个参数，\t 原图 貌似被处理的图 
                        if (e.Args[0].ToLower() == "\\t")
                        {
                            capture_type = CAPTURE_TYPE.TOUCH;
                            tempPicPath = e.Args[2];
                            image_path = e.Args[1];
                            MainWindow mainwindow = new MainWindow();
                            mainwindow.Show();
                            LogerHelper.Instance.Debug("window has show");

                            // Runs after the first Show, so this window has a handle to compare
                            // with the foreground window. Show and Focus are repeated after
                            // another window may have been hidden.
                            JumpOutFullScreen();
                            mainwindow.Show();
                            mainwindow.Focus();
                        }
                        else
                        {
                            Environment.Exit(0);
                        }
                    }
                    break;
                case 1:
                    {
                        // "\c" starts calc and "\n" starts notepad; any single argument ends with
                        // exit code 0.
                        if (e.Args[0].ToLower() == "\\c")
                        {
                            System.Diagnostics.Process.Start("calc");
                        }
                        else if (e.Args[0].ToLower() == "\\n")
                        {
                            System.Diagnostics.Process.Start("notepad");
                        }
                        Environment.Exit(0);
                    }
                    break;
                default:
                    {
                        Environment.Exit(0);
                    }
                    break;
            }
        }
        /// <summary>
        /// Normalizes the culture name. For example, "en-us" becomes "en_us", then "en" + "US" =
        /// "en_US", which loads "en_US.xaml". The code needs a name of at least two characters.
        /// </summary>
        private void LoadLanguageResource()
        {
            LogerHelper.Instance.Debug("LoadLanguageResource");
            string lang = ScreenSnipper.Common.Util.GetCurrentLanguage();

            lang = lang.Replace('-', '_');
            lang = lang.Substring(0, lang.Length - 2).ToLower() + lang.Substring(lang.Length - 2, 2).ToUpper();
            if (lang == "ar_SA")
                reverseDirection = true;
            
            LogerHelper.Instance.Debug("language is " + lang);
            ResourceDictionary ResLang = null;
            try
            {
                // A failed load falls back to root.xaml. The "as" cast yields null for a
                // non-dictionary result, and then nothing is merged.
                ResLang = LoadComponent(new Uri(lang + ".xaml", UriKind.Relative)) as ResourceDictionary;
            }
            catch (Exception ex)
            {
                ResLang = LoadComponent(new Uri("root.xaml", UriKind.Relative)) as ResourceDictionary;
                LogerHelper.Instance.Error("LoadComponent fail,error:" + ex.Message);
            }
            if (ResLang != null)
            {
                // Existing merged dictionaries are cleared first, so only the chosen language's
                // resources remain.
                if (this.Resources.MergedDictionaries.Count > 0)
                    this.Resources.MergedDictionaries.Clear();
                this.Resources.MergedDictionaries.Add(ResLang);
            }
        }
        /// <summary>
        /// 全屏飞书截图需求脱离全屏
        /// </summary>
        private void JumpOutFullScreen()
        {
            // The desktop or a shell desktop window (Progman, SysListView32) is left alone.
            // Another window is hidden with SW_HIDE and its handle kept in foreWnd. This app's own
            // window resets foreWnd to Zero.
            var thisWnd = new WindowInteropHelper(ScreenSnipper.MainWindow.Global_MainWindow);
            IntPtr deskWnd = Win32.GetDesktopWindow();
            foreWnd = Win32.GetForegroundWindow();
            if (foreWnd == deskWnd)
                return;

            string foreWndClassName = Win32.GetClassName(foreWnd);
            string deskWndClassName = Win32.GetClassName(deskWnd);
            LogerHelper.Instance.Debug("desk classname=" + deskWndClassName);
            LogerHelper.Instance.Debug("foreWnd classname=" + foreWndClassName);
            if (foreWndClassName == "Progman" || foreWndClassName == "SysListView32")
            {
                return;
            }
            else if (thisWnd.Handle != foreWnd)
            {
                // A Zero handle never equals this window's handle, so it has to be caught inside
                // this branch.
                if (foreWnd == IntPtr.Zero)
                {
                    LogerHelper.Instance.Debug("foreWnd == IntPtr.Zero");
                    return;
                }
                int nRet = Win32.ShowWindow(foreWnd, Win32.SW_HIDE);
                LogerHelper.Instance.Debug("ShowWindow SW_HIDE ret=" + nRet.ToString());
            }
            else
            {
                foreWnd = IntPtr.Zero;
                LogerHelper.Instance.Debug("foreWnd=thisWnd");
            }
        }
        /// <summary>
        /// 是否为管理员
        /// </summary>
        /// <returns></returns>
        private bool IsAdministrator()
        {
            WindowsIdentity current = WindowsIdentity.GetCurrent();
            WindowsPrincipal windowsPrincipal = new WindowsPrincipal(current);
            return windowsPrincipal.IsInRole(WindowsBuiltInRole.Administrator);
        }        
    }
}
