/*
 * Quits at once on business-type machines or when the clause is not agreed to. Otherwise it stores
 * the start mode, the record status and the text direction in Application.Properties and builds
 * the single main window. Its ScreenRecordShutdown is registered as the close, free-touch and
 * mirror-start callback before the first argument picks the path. Only the phone path listens for
 * an address, and that address is handed to the window on the UI thread.
 */
using System.Globalization;
using System.Windows;
using WeLook.Common;
using WeLook.Views;

namespace WeLook
{
    /// <summary>
    /// Starts as "WeLook.exe -local" (main window), "WeLook.exe -phone" (records to the phone
    /// whose address arrives over IPC) or with any other argument or none (shortcut recording
    /// with the saved audio settings).
    /// </summary>
    public partial class App : Application
    {
        public static ResourceDictionary oldlangRd = null;
        public static string currentLang = "en-US";
        private WeLookUIMainWindow mainWindow;

        private void ApplicationStartup(object sender, StartupEventArgs e)
        {
            if (BasicTools.IsComsumerTypeToB() || !BasicTools.IsAgreeClause())
            {
                LogTools.LOGGER_WARN("Not Agree Clause");
                Shutdown();
                return;
            }
            // A missing argument becomes an empty string, which falls through to shortcut
            // recording.
            string startUpMode = e.Args.Length > 0 ? e.Args[0] : "";
            LogTools.LOGGER_WARN("start up mode:" + startUpMode);
            Properties["start_up_mode"] = startUpMode;
            Properties["recordstatus"] = ConstDefine.RecordStatus.MAIN_WINDOW_UI;
            LanguageTools.SetLanguage(LanguageTools.GetLanguage());
            // The layout direction comes from the culture's IsRightToLeft for currentLang; the
            // initial en-US gives false.
            bool isRightToLeft = new CultureInfo(currentLang, false).TextInfo.IsRightToLeft;
            Properties["Text_Direction"] = isRightToLeft;

            mainWindow = new WeLookUIMainWindow();
            if (isRightToLeft)
            {
                mainWindow.SetRightToLeft();
            }
            // Each delegate is stored in a BasicTools field as well as being registered, so it
            // stays referenced for as long as that field holds it.
            BasicTools.weLookUIClose = new BasicTools.WeLookUIClose(mainWindow.ScreenRecordShutdown);
            BasicTools.RegisterWndCloseCallback(BasicTools.weLookUIClose);
            BasicTools.weLookUIFreetouch = new BasicTools.WeLookUIFreetouch(mainWindow.ScreenRecordShutdown);
            BasicTools.RegisterWndFreetouchCallback(BasicTools.weLookUIFreetouch);
            BasicTools.hwMirrorStartUp = new BasicTools.HwMirrorStartUp(mainWindow.ScreenRecordShutdown);
            BasicTools.RegisterHwMirrorStartCallback(BasicTools.hwMirrorStartUp);

            if (startUpMode == "-phone")
            {
                BasicTools.weLookUIRecvIpMsg = new BasicTools.WeLookUIRecvIpMsg(RecvIpMsg);
                BasicTools.RegisterRecvIpMsgCallback(BasicTools.weLookUIRecvIpMsg);
                mainWindow.InitWnd();
            }
            else if (startUpMode == "-local")
            {
                // Recorded only in local mode; the other modes never set entry_mode.
                Properties["entry_mode"] = BasicTools.IsUnHaveSmartQuickRecordEntrance();
                mainWindow.Show();
            }
            else
            {
                mainWindow.StartShortCutRecording();
            }
        }

        /// <summary>
        /// The message is the phone's IPv4 address; the recorder picks the port.
        /// </summary>
        private void RecvIpMsg(string ip)
        {
            // The IPC callback may arrive off the UI thread, so the recording is started through
            // the dispatcher. The port stays at its default of 0.
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                mainWindow.StartPhoneRecording(new ConstDefine.LiveServerParam() { iPv4Addr = ip });
            }));
        }
    }
}
