using System;
using MelvaDor;
using DrariTra;
using DrariTra.Protocol;
using ThirdPartyTools;
using GlobeVariable;

namespace MelvaDor
{
    /// <summary>
    /// Shared static state for every API call. Objects are created lazily once and reused, so calls
    /// on separate threads would share one device session.
    /// </summary>
    public class SubFunc
    {
        public static MainForm m_main;
        public static MyTool.Console_Ctrl m_console;
        public static Consolefm m_ConsoleTool;
        public static FirmwareUpgradeFm m_FWUpdata;
        public static SensorTestToolFm m_SensorTest;
        /// <summary>
        /// The array has eight slots. Nothing in this class fills them.
        /// </summary>
        public class IXBENIXDevInfo
        {
            public int[] IXBENIX_FWVer = new int[8];
        }
        public static IXBENIXDevInfo IXBENIX_DevInfo = new IXBENIXDevInfo();
        /// <summary>
        /// 自訂Command初始化
        /// </summary>
        /// <returns>Return <c>true</c> if the system initialization is successful;<c>false</c> otherwise.</returns>
        public static bool CMDInit()
        {
            // Replaces any console set up earlier, so logging turns off for raw-command runs until
            // SetConsoleCtrl is called again.
            SetConsoleCtrl(false, "ff");

            bool flag = true;
            if (m_main == null)
            {
                m_main = new MainForm(m_console);
            }
            if (m_FWUpdata == null)
            {
                m_FWUpdata = new FirmwareUpgradeFm();
            }
            if (m_ConsoleTool == null)
            {
                m_ConsoleTool = new Consolefm();
            }
            // Order matters: system_init must succeed before devices are enumerated, and the
            // listener starts only once a device is found.
            if (!m_main.system_init())
            {
                flag = false;
                m_console.Write("Error:Initializing the system was failure\n");
                return flag;
            }
            else if (!m_main.LocalEnumDevice())
            {
                flag = false;
                m_console.Write("Error: No Device\n");
                return flag;
            }
            else
            {
                m_ConsoleTool.Console_Start();
            }
            return flag;
        }

        /// <summary>
        /// USB連線初始化
        /// </summary>
        /// <returns>Return <c>true</c> if the system initialization is successful;<c>false</c> otherwise.</returns>
        public static bool USBInit()
        {
            // m_console must be set through SetConsoleCtrl before this is first called, because
            // MainForm receives it and the errors below are written to it.
            bool flag = true;
            if (m_main == null)
            {
                m_main = new MainForm(m_console);
            }
            if (m_ConsoleTool == null)
            {
                m_ConsoleTool = new Consolefm();
            }
            if (m_FWUpdata == null)
            {
                m_FWUpdata = new FirmwareUpgradeFm();
            }
            if (m_SensorTest == null)
            {
                // The sensor tester is always bound to device index 0.
                m_SensorTest = new SensorTestToolFm(0);
            }
            // Each call runs system_init and a new connection again. Callers pair this with
            // DisConnection.
            if (!m_main.system_init())
            {
                flag = false;
                m_console.Write("[{0}] ==> Error:Initializing the system was failure\r\n\n", DateTime.Now);
                return flag;
            }
            else if (!m_main.LocalConnection())
            {
                flag = false;
                m_console.Write("[{0}] ==> Error: Connecting USB device was failure\r\n\n", DateTime.Now);
                return flag;
            }
            else
            {
                m_ConsoleTool.Console_Start();
            }
            return flag;
        }

        /// <summary>
        /// 開啟Log設定
        /// </summary>
        /// <param name="log">True is enabled to save log.</param>
        /// <param name="log_path">The log directory path.</param>
        /// <param name="show">True is enabled to show console information.</param>
        public static void SetConsoleCtrl(bool log, string log_path, bool show = true)
        {
            if (m_console != null)
            {
                // Dropping the reference does not close its file. Call ConsoleFileClose first if a
                // log was open.
                m_console = null;
            }
            m_console = new MyTool.Console_Ctrl(log, log_path, show);
        }

        /// <summary>
        /// 進行自動化測試的旗標
        /// </summary>
        /// <param name="isUpgrade">True is upgrade FW finish then send CMD.</param>
        public static void TestMode_Check(bool isUpgrade)
        {
            // These setters only change static flags on Console_Ctrl. They take effect on the next
            // read or write that checks them.
            MyTool.Console_Ctrl.isUpgrade = isUpgrade;
        }

        /// <summary>
        /// 進行自動化測試&Log開啟的旗標
        /// </summary>
        /// <param name="UpgradeDebugFlag">True if FW upgrade finish then reset System.</param>
        /// <param name="WriteLog">True is enabled to save log.</param>
        public static void SetUpgradeDebug_Flag(bool UpgradeDebugFlag, bool WriteLog)
        {
            MyTool.Console_Ctrl.UpgradeDebug_Flag = UpgradeDebugFlag;
            MyTool.Console_Ctrl.bWriteTestResult = WriteLog;
        }

        /// <summary>
        /// 自動化能力狀態機模式設定
        /// </summary>
        /// <param name="isUpgrade">True is send cmd to write CMD mode.</param>
        /// <param name="SendCMD_Mode">True is send cmd to IC & record the time.</param>
        public static void Test_CheckIC_Status(bool isUpgrade, bool SendCMD_Mode)
        {
            // The parameter named isUpgrade actually sets isCheckIC_Status, which turns on the
            // busy-status check in Consolefm.Console_Read.
            MyTool.Console_Ctrl.isCheckIC_Status = isUpgrade;
            MyTool.Console_Ctrl.isSendCMD_Mode = SendCMD_Mode;
        }

        /// <summary>
        /// 寫文字於console與文件中
        /// </summary>
        public static void ConsoleWrite(string format, params object[] arg)
        {
            m_console.Write(format, arg);
        }
        
        /// <summary>
        /// 寫文字於Console檔案中
        /// </summary>
        public static void WriteText(string format, params object[] arg)
        {
            // Formats before writing, so a format string with literal braces needs them escaped
            // even when no arguments are passed.
            string strData = string.Format(format, arg);
            m_console.AddText(strData);
        }

        /// <summary>
        /// 關閉Log檔案
        /// </summary>
        public static void ConsoleFileClose()
        {
            m_console.CloseFile();
        }
    }
}
