/*
 * Code-behind for a microphone window that binds a MicrophoneViewModel, loads a language file and,
 * on Windows 11, switches to rounded acrylic styling. The constructor runs Init, which styles the
 * window, applies the language and then opens RpcClient, recording success in
 * RpcClient.IsInitialized so that closing shuts the client down only when it was opened. Load and
 * unload start and stop the view model. The window closes itself when it loses focus, though a
 * static flag can spare the first deactivation.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using SmartSound.Common;
using System.ComponentModel;
using System.Windows.Resources;
using System.Net.Cache;
using BelvaRel.Util;
using System.Runtime.InteropServices;
using Prism.Mvvm;
using Prism.Ioc;
using Prism.Events;
using Prism.Services.Dialogs;
using System.Diagnostics;
using SmartSound.ViewModels;

namespace SmartSound.Views
{
    /// <summary>
    /// MicroPhonePage.xaml 的交互逻辑
    /// </summary>
    public partial class MicroPhonePage : Window
    {
        private string defaultLanguage = "en_US";
        /// <summary>
        /// Being static, the value is shared by every instance of this window; the constructor
        /// overwrites it from toClose, and WindowDeactivated clears it after sparing one
        /// deactivation.
        /// </summary>
        private static bool notClose = true; // 是否不关闭

        private MicrophoneViewModel microphoneViewModel;
        /// <summary>
        /// With toClose true the first loss of focus closes the window; with false it survives one
        /// deactivation.
        /// </summary>
        public MicroPhonePage(bool toClose)
        {
            notClose = !toClose;
            Logger.Debug("[SmartSoundMicroPhonePage]Start", ".ctor");
            this.InitializeComponent();

            microphoneViewModel = new MicrophoneViewModel(this);
            this.DataContext = microphoneViewModel;

            this.Deactivated += new System.EventHandler(WindowDeactivated);
            this.Closing += new CancelEventHandler(WindowOnClosing);
            Init();
        }
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Logger.Error("[SmartSoundMicroPhonePage]OnLoaded!", "OnLoaded");
            // Reassigned on each load because OnUnLoaded sets DataContext to null, so a window
            // loaded again is bound again before the view model starts.
            this.DataContext = microphoneViewModel;
            this.microphoneViewModel.Init();
        }
        private void OnUnLoaded(object sender, RoutedEventArgs e)
        {
            Logger.Error("[SmartSoundMicroPhonePage]OnUnLoaded!", "OnUnLoaded");
            // Stops the view model before the binding is cleared, matching the Init call made on
            // load.
            this.microphoneViewModel.Uninit();
            this.DataContext = null;
        }

        private void InitLanguage()
        {
            // Hyphens become underscores to match the form of defaultLanguage and the file names
            // SetLanguage builds, e.g. zh-CN becomes zh_CN.
            string stem = Regist.GetCurrentLanguage().Replace('-', '_');

            Logger.Warn("[SmartSoundMicroPhonePage]language: [" + stem + "]", "InitLanguage");
            // set language
            if (!SetLanguage(stem))
            {
                Logger.Error("[SmartSoundMicroPhonePage]SetLanguage Failed!", "InitLanguage");
                // Returning here also skips the right-to-left and Thai font adjustments.
                return;
            }
            // flow direction
            if (Regist.GetCurrentLanguage().StartsWith("ar"))
            {
                // The unconverted tag is tested, so any language code beginning with ar mirrors
                // both WINDOW and More.
                WINDOW.FlowDirection = FlowDirection.RightToLeft;
                More.FlowDirection = FlowDirection.RightToLeft;
            }
            if (stem.Equals("th_TH"))
            {
                this.powerSaveText.FontSize = 10;
            }
        }
        /// <summary>
        /// set language
        /// </summary>
        /// <param name="language">language in string e.g. zh_CN</param>
        /// <returns>result</returns>
        private bool SetLanguage(string language)
        {
            if (!Regist.IsSupportLanguage(language))
            {
                // Unsupported languages fall back to en_US rather than failing.
                language = defaultLanguage;
            }
            string LanguageWithError = "de_DE|ja_JP|nl_NL";
            // This is a substring test against the pipe-joined list, so de_DE, ja_JP or nl_NL each
            // match and both labels drop to font size 12; en_US does not match.
            if (LanguageWithError.Contains(language))
            {
                this.IntelligentNoiseReduction.FontSize = 12;
                this.HD_Fdelity.FontSize = 12;
            }

            // TryFindResource returns null instead of throwing when the resource is missing, in
            // which case nothing is loaded and false is returned.
            XmlDataProvider language_xml = TryFindResource("Language") as XmlDataProvider;
            if (language_xml == null)
            {
                Logger.Error("[SmartSoundMicroPhonePage]SmartSound not found language", "SetLanguage");
                return false;
            }
            try
            {
                // For ja_JP this loads ../Language/ja_JP.xml, and Refresh makes the provider
                // reload; any exception is logged and reported as false.
                language_xml.Source = new Uri("../Language/" + language + ".xml", UriKind.Relative);
                language_xml.Refresh();
                return true;
            }
            catch
            {
                Logger.Error("[SmartSoundMicroPhonePage]set multi language failed!", "SetLanguage");
                return false;
            }
        }

        #region 初始化界面
        // 毛玻璃效果
        private void InitWindows()
        {
            // 対象OSでなければ、処理をスキップ
            if (!WindowAccentCompositor.IsWindows11()) return;

            // EnsureHandle creates the native handle even before the window is shown, which the
            // attribute call needs.
            IntPtr hWnd = new WindowInteropHelper(Window.GetWindow(this)).EnsureHandle();
            var ATTRIBUTE = DWMWINDOWATTRIBUTE.DWMWA_WINDOW_CORNER_PREFERENCE;
            var PREFERENCE = DWM_WINDOW_CORNER_PREFERENCE.DWMWCP_ROUND;
            // Requests rounded corners; only a return of 0 is treated as success and enables the
            // acrylic look below.
            long ret = WindowAccentCompositor.SetWindowAttribute(hWnd, ATTRIBUTE, ref PREFERENCE);
            Logger.Debug($"[SmartSoundMicroPhonePage]InitMainWindows ret:[{ret}];Environment.OSVersion.Version=[{Environment.OSVersion.Version}]", "InitWindows");
            // ターゲットOSバージョンで動作した場合のみ、効果あり
            if (ret == 0L)
            {
                // The fallback background image is hidden, and the border fills the window with
                // 16-unit rounded corners and a nearly transparent fill (alpha 1 of 255).
                backPic.Visibility = Visibility.Hidden;
                Thickness thickness = new Thickness(0, 0, 0, 0);
                BorderRadius.Margin = thickness;
                BorderRadius.CornerRadius = new CornerRadius(16);
                BorderRadius.Background = new SolidColorBrush(Color.FromArgb(1, 250, 250, 250));
                // The compositor is enabled for this window at construction and is not kept in a
                // field.
                WindowAccentCompositor compositor = new WindowAccentCompositor(this) { IsEnabled = true };
                BorderMode.Background = (SolidColorBrush)this.Resources["acrylicbackground"];
                BorderMore.Background = (SolidColorBrush)this.Resources["acrylicbackground"];
                BorderSelect.Background = (SolidColorBrush)this.Resources["acrylicbackground"];
                powerSaveBorder.Background = (SolidColorBrush)this.Resources["acrylicbackground"];
                // Sizing the window to BorderRadius leaves no margin around the rounded border.
                this.Width = BorderRadius.Width;
                this.Height = BorderRadius.Height;
            }
        }
        #endregion
        public void Init()
        {
            // Styling and language are applied before RpcClient is opened; an RPC failure is
            // logged but does not stop the window.
            InitWindows(); // 初始化界面

            InitLanguage(); // 初始化语言

            // 直接初始化
            if (!RpcClient.Initialize())
            {
                Logger.Error("Initialize failed!", "Init");
            }
            else
            {
                // The flag tells WindowOnClosing whether the client must be closed; it stays unset
                // when Initialize fails.
                RpcClient.IsInitialized = true;
            }
            Logger.Debug("[SmartSoundMicroPhonePage]Init", "Init");
        }

        private void WindowDeactivated(object sender, EventArgs e)
        {
            // With notClose set, the first deactivation only clears the flag, so the next one
            // closes the window.
            if (notClose)
            {
                Logger.Debug("[SmartSoundMicroPhonePage]Not_Close", "WindowDeactivated");
                notClose = false;
                return;
            }
            Logger.Debug("[SmartSoundMicroPhonePage]WindowDeactivated Close", "WindowDeactivated");
            Close();
        }
        private void WindowOnClosing(object sender, CancelEventArgs e)
        {
            // Removing the handler first keeps a deactivation during shutdown from calling Close
            // again; a new delegate for the same method and target removes the original.
            this.Deactivated -= new EventHandler(WindowDeactivated);
            Logger.Debug("[SmartSoundMicroPhonePage]Close", "WindowOnClosing");
            // The client is closed only if Init opened it, and the flag is cleared even when Close
            // fails.
            if (RpcClient.IsInitialized)
            {
                if (!RpcClient.Close())
                {
                    Logger.Error("RpcClient Close Failed!", "WindowOnClosing");
                }
                RpcClient.IsInitialized = false;
            }
        }

        private void MoreSetting(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Hiding comes first, so the window leaves the screen even if the launch throws;
                // failures are only logged at debug level.
                Hide();
                Process myProcess = new Process();
                // The executable is expected in the application's base directory and receives the
                // arguments run microphone.
                myProcess.StartInfo.FileName = AppDomain.CurrentDomain.BaseDirectory.ToString() + "PriteRa.exe";
                myProcess.StartInfo.Arguments = "run microphone";
                myProcess.Start();
                DataReporter.OpenBridaFen();
                Logger.Debug("[SmartSoundMicroPhonePage]Start BridaFen", "MoreSetting");
            }
            catch (Exception Err)
            {
                Logger.Debug("[SmartSoundMicroPhonePage]Start BridaFen failed" + Err.ToString(), "MoreSetting");
            }
        }
    }
}
