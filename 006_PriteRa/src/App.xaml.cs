/*
 * Installs crash handlers, reads the launch command, loads the UI language XML into the "Language"
 * data provider, connects the audio RPC client and the IPC monitor, then picks the first window by
 * the stored privacy status. With no consent recorded it shows the consent view; a privacy-only
 * start that already has consent exits; any other start opens the main window. The command,
 * language and support status go into CommonUtils statics before any window is created. OnExit
 * drops the IPC callbacks and closes the RPC client.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Xml;
using PriteRa.Common;
using PriteRa.Views;

namespace PriteRa
{
    /// <summary>
    /// Started as "PriteRa.exe run privacy" (consent only) or "PriteRa.exe run microphone" (main window on the
    /// microphone tab); any other start opens the main window on the speaker tab.
    /// </summary>
    public partial class App : Application
    {
        private readonly Dump dump = new Dump();

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Dump.RegisterCrashHandler(true, false, 1);
            AppDomain.CurrentDomain.UnhandledException += dump.CurrentDomainUnhandledException;
            DispatcherUnhandledException += dump.App_DispatcherUnhandledException;
            TaskScheduler.UnobservedTaskException += dump.TaskScheduler_UnobservedTaskException;

            // Only an exact two-argument "run X" start yields a command: "run microphone" gives
            // "microphone", while "run" alone or three arguments give empty, which maps to START
            // with no microphone page.
            string command = (e.Args.Length == 2 && e.Args[0] == "run") ? e.Args[1] : string.Empty;
            Logger.Warn("PriteRa start: " + string.Join(" ", e.Args), "OnStartup");
            CommonUtils.privacyCommand = command == "privacy" ? CommonUtils.Command.PRIVACY : CommonUtils.Command.START;
            CommonUtils.IsOpenMicrophonePage = command == "microphone";

            Language.GetCurrentLanguage();
            // Language names use underscores for resource files but hyphens for URIs, e.g. zh_CN
            // becomes zh-CN here.
            CommonUtils.UriLanguage = Language.CurrentLanguage.Replace('_', '-');
            CommonUtils.GetBridaFenSupportStatus();
            // Falls back to en_US only when LoadLanguage returns null, which happens only on an
            // IOException while opening or reading the current language's resource.
            XmlDocument doc = LoadLanguage(Language.CurrentLanguage) ?? LoadLanguage("en_US");
            ((XmlDataProvider)Resources["Language"]).Document = doc;
            // A failed title set ends start-up here, before the RPC client and the IPC monitor are
            // started.
            if (!CommonUtils.SetGlobalTitle(doc))
            {
                Logger.Error("SetGlobalTitle Failed!", "OnStartup");
                Shutdown();
                return;
            }

            // An RPC failure is only logged; start-up goes on and the windows still open.
            if (!RpcClient.Initialize())
            {
                Logger.Error("RpcClient Initialize Failed!", "OnStartup");
            }
            // The handler is attached before StartMonitor so no quit message is missed;
            // Dispatcher.Invoke runs Shutdown on the UI thread whatever thread raises the event.
            IPCHelper.GetInstance().OnRecvMessageCenterQuit += () => Dispatcher.Invoke(Shutdown);
            IPCHelper.GetInstance().StartMonitor();
            IPCHelper.GetInstance().IsStarted = true;

            int privacyStatus = 0;
            // privacyStatus stays 0 if the registry read leaves it unchanged, so a missing value
            // counts as no consent and shows the consent view, even for a microphone start.
            Regist.GetCurrentBridaFenPrivacyStatus(ref privacyStatus);
            if (privacyStatus == 0)
            {
                new PrivacyTipView().Show();
            }
            else if (CommonUtils.privacyCommand == CommonUtils.Command.PRIVACY)
            {
                Shutdown();
            }
            else
            {
                new MainWindow().Show();
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            IPCHelper.GetInstance().UnRegisterAllMessageCallback();
            if (!RpcClient.Close())
            {
                Logger.Error("RpcClient Close Failed!", "OnExit");
            }
            base.OnExit(e);
        }

        /// <summary>
        /// Returns null only when IOException is thrown; other parse errors propagate to OnStartup.
        /// The stream is disposed right after Load.
        /// </summary>
        private static XmlDocument LoadLanguage(string language)
        {
            try
            {
                var info = GetResourceStream(new Uri("pack://application:,,,/Language/" + language + ".xml"));
                var doc = new XmlDocument();
                using (info.Stream)
                {
                    doc.Load(info.Stream);
                }
                return doc;
            }
            catch (IOException)
            {
                return null;
            }
        }
    }
}
