using System;
using MelvaDor;
using DrariTra;
using DrariTra.Protocol;
using ThirdPartyTools;
using GlobeVariable;

namespace MelvaDor
{
    /// <summary>
    /// Static entry points. Each call sets up the connection itself and always tries to disconnect
    /// afterwards, even if setup failed, so a failed disconnect also turns the result to false.
    /// </summary>
    public class API
    {
        /// <summary>
        /// 取消Touch功能
        /// </summary>
        /// <returns>Return <c>true</c> if the screen touch functionality is successfully completed;<c>false</c> otherwise.</returns>
        public static bool API_Disable_Touch()
        {
            bool flag = true;
            if (SubFunc.USBInit())
            {
                SubFunc.m_ConsoleTool.Console_Start();
                // The result of Disable_TouchMode is not checked, so true here only means setup
                // and disconnect succeeded.
                SubFunc.m_ConsoleTool.Disable_TouchMode();
                SubFunc.m_console.Write("Info : Disables the touch mode...\r\n");
            }
            else
            {
                flag = false;
            }
            // This runs whether or not USBInit succeeded, so the device is always released before
            // returning.
            if (!SubFunc.m_main.DisConnection())
            {
                SubFunc.m_console.Write("Error: Dis-Connecting USB device was failure\n");
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// 啟動Touch功能
        /// </summary>
        /// <returns>Return <c>true</c> if the screen touch functionality is successfully completed;<c>false</c> otherwise.</returns>
        public static bool API_Enable_Touch()
        {
            bool flag = true;
            if (SubFunc.USBInit())
            {
                // Enable_TouchMode only puts the chip back into normal touch mode. It is the same
                // call SwitchTuningMode makes at its end.
                if (!SubFunc.m_ConsoleTool.Enable_TouchMode())
                    flag = false;
                else
                    SubFunc.m_console.Write("Info : Enables the touch mode...\r\n");
            }
            else
            {
                flag = false;
            }
            if (!SubFunc.m_main.DisConnection())
            {
                SubFunc.m_console.Write("Error: Dis-Connecting USB device was failure\n");
                flag = false;
            }
            return flag;
        }
        
        /// <summary>
        /// 設定Switch Mode設定模式
        /// </summary>
        /// <param name="mode">The new switch mode.</param>
        /// <returns>Return <c>true</c> if the switch mode functionality is successfully completed;<c>false</c> otherwise.</returns>
        public static bool API_SetSwitchMode(int mode)
        {
            bool flag = true;
            if (SubFunc.USBInit())
            {
                // Only modes 0, 1 and 2 are sent. Any other value is rejected without touching the
                // device, but the device is still disconnected below.
                if (mode >= 0 && mode <= 2)
                {
                    flag = SubFunc.m_ConsoleTool.SwitchTuningMode(mode);
                }
                else
                {
                    flag = false;
                    SubFunc.m_console.Write(string.Format("Error: The setting number({0}) was not supported.\n", mode));
                }
            }
            else
            {
                flag = false;
            }
            if (!SubFunc.m_main.DisConnection())
            {
                SubFunc.m_console.Write("Error: Dis-Connecting USB device was failure.\n");
                flag = false;
            }
            return flag;
        }
        
        /// <summary>
        /// 取得Switch Mode設定模式
        /// </summary>
        /// <param name="now_mode">The current mode.</param>
        /// <returns>Return <c>true</c> if the get switch mode functionality is successfully completed;<c>false</c> otherwise.</returns>
        public static bool API_GetSwitchMode(ref int now_mode)
        {
            bool flag = true;
            if (SubFunc.USBInit())
            {
                // now_mode is written only by GetNowMode. If that call fails early, the caller's
                // value comes back unchanged and is still printed.
                flag = SubFunc.m_ConsoleTool.GetNowMode(ref now_mode);
                SubFunc.m_console.Write(string.Format("Info : The current switchmode is {0}.\n", now_mode));
            }
            else
            {
                flag = false;
            }
            if (!SubFunc.m_main.DisConnection())
            {
                SubFunc.m_console.Write("Error: Dis-Connecting USB device was failure.\n");
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// 韌體更新
        /// </summary>
        /// <param name="file_path">The firmware file path.</param>
        /// <param name="force_upgrade">True is skip the checking of cmd process.</param>
        /// <param name="check_fw">True is check FW </param>
        /// <returns>Return <c>true</c> if the FW upgrade functionality is successfully completed;<c>false</c> otherwise.</returns>
        public static bool API_FWUpgrade(string file_path, bool force_upgrade, bool check_fw)
        {
            bool flag = true;
            if (SubFunc.USBInit())
            {
                SubFunc.m_ConsoleTool.Console_Start();
                // UpgradeFW returns nothing here, so a failed upgrade is not reflected in the
                // result. Only connect and disconnect errors give false.
                SubFunc.m_FWUpdata.UpgradeFW(file_path, force_upgrade, check_fw);
                SubFunc.m_console.Write("Info : Upgrade FW done...\r\n");
            }
            else
            {
                flag = false;
            }
            if (!SubFunc.m_main.DisConnection())
            {
                SubFunc.m_console.Write("Error: Upgrading FW was failure\n");
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// 顯示IC讀取資訊
        /// </summary>
        /// <returns>Return <c>true</c> if the show IC information functionality is successfully completed;<c>false</c> otherwise.</returns>
        public static bool API_ShowICInfo()
        {
            bool flag = true;
            if (SubFunc.USBInit())
            {
                SubFunc.m_ConsoleTool.Console_Start();
                // Prints this assembly's own version before the chip details, so a log shows which
                // library build produced it.
                SubFunc.m_console.Write("[MelvaDor.dll]\n{0}\n", typeof(API).Assembly.GetName().Version);
                MyTool.Tool.GetVersion();
                SubFunc.m_main.ShowICInformation();
                SubFunc.m_console.Write("Info : Showing the IC information was successful...\r\n");
            }
            else
            {
                flag = false;
            }
            if (!SubFunc.m_main.DisConnection())
            {
                SubFunc.m_console.Write("Error: Showing the IC information was was failure...\n");
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// 軟體重置
        /// </summary>
        /// <returns>Return <c>true</c> if the software reset functionality is successfully completed;<c>false</c> otherwise.</returns>
        public static bool API_Software_Reset()
        {
            bool flag = true;
            if (SubFunc.USBInit())
            {
                SubFunc.m_ConsoleTool.Console_Start();
                SubFunc.m_main.soft_reset();
                SubFunc.m_console.Write("Info : Software-reset was successful...\r\n");
            }
            else
            {
                flag = false;
            }
            if (!SubFunc.m_main.DisConnection())
            {
                SubFunc.m_console.Write("Error: Software-reset was was failure...\n");
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// meta自定義CMD
        /// </summary>
        /// <param name="str_cmd">Self-defined command.</param>
        /// <returns>Return <c>true</c> if the self-defined command is successfully completed;<c>false</c> otherwise.</returns>
        public static bool API_CmdCtrl(string str_cmd)
        {
            bool flag = true;
            // Uses CMDInit, not USBInit. The device is enumerated instead of connected, and the
            // console is reset to no log with "ff" as the path.
            if (SubFunc.CMDInit())
            {
                SubFunc.m_ConsoleTool.Console_Start();
                // The command text is not checked here. vfWriteUSB drops badly formatted input
                // without reporting it, so this still returns true.
                SubFunc.m_ConsoleTool.vfWriteUSB(str_cmd);
                SubFunc.m_console.Write(string.Format("Info : CMD({0}) was successful...\r\n", str_cmd));
            }
            else
            {
                flag = false;
            }
            if (!SubFunc.m_main.DisConnection())
            {
                SubFunc.m_console.Write(string.Format("Error : CMD({0}) was failure...\r\n", str_cmd));
                flag = false;
            }
            return flag;
        }
    }
}
