using MyTool;
using System;
using System.Collections.Generic;
using System.Linq;
using ThirdPartyTools;

namespace ITS_Studio
{
    /// <summary>
    /// Reads bridge-board settings from Config\Setting.ini into the shared
    /// GlobeVariable.GBV.BridgeSettings fields.
    /// </summary>
    public class BridgeSetting
    {
        /// <summary>
        /// TCAD IC Develop board = 0; Production Board = 1
        /// </summary>
        static readonly int inDev = 0;
        /// <summary>
        /// Setting.ini instance
        /// </summary>
        public INI_Tool My_INI;

        public BridgeSetting()
        {
            
        }
        #region Load Settings From INI file...
        /// <summary>
        /// The function is used to load the settings from INI file.
        /// </summary>
        public void Load_INI_Settings()
        {
            // The path is built from the current working directory, so the file found depends on
            // where the process was started, not where the executable lives.
            GlobeVariable.GBV.BridgeSettings.strSettingIniPath = System.IO.Directory.GetCurrentDirectory() + @"\Config\Setting.ini";

            My_INI = new INI_Tool(GlobeVariable.GBV.BridgeSettings.strSettingIniPath);

            // The INI instance must exist before this call, because every read below goes through
            // My_INI.
            LoadBridgeSettings();
        }
        /// <summary>
        /// The function is used to load bridge settings from INI file.
        /// </summary>
        /// <returns></returns>
        bool LoadBridgeSettings()
        {
            bool bOK = false;

            // Load I2C Clock...
            List<string> I2C_Para = new List<string>();
            // The description list is built from the enum but is never used; the clock itself is
            // read below as a raw index.
            foreach (string name in Enum.GetNames(typeof(GlobeVariable.GBV.BridgeSettings.I2CCLK)))
            {
                I2C_Para.Add(EnumTool.GetEnumDescription((GlobeVariable.GBV.BridgeSettings.I2CCLK)Enum.Parse(typeof(GlobeVariable.GBV.BridgeSettings.I2CCLK), name)));
            }
            // The value is stored as a byte, so INI values above 255 wrap around. A missing key
            // falls back to 4.
            GlobeVariable.GBV.BridgeSettings.byI2CClock_CM = (byte)My_INI.IniReadInt("Setting_Bridge", "I2C_Clock", 4);
            
            // I2C Address...
            GlobeVariable.GBV.BridgeSettings.iI2CAddress = Convert.ToInt32(My_INI.IniReadValue("Setting_Bridge", "I2C_Add", "41"), 16) << 1;

            // Load Power Supply values....
            GlobeVariable.GBV.BridgeSettings.VDD_CMD = My_INI.IniReadInt("Setting_Bridge", "VDD", 0);
            // A VDDIO value such as "V330" becomes 330 once the "V" is removed.
            string strVDDIO = My_INI.IniReadValue("Setting_Bridge", "VDDIO", "V330");
            // If parsing fails, TryParse leaves VDDIO_CMD at 0 and does not throw.
            int.TryParse(strVDDIO.Replace("V", ""), out GlobeVariable.GBV.BridgeSettings.VDDIO_CMD);

            // 2.12.1.0, added "Wait time between write and read" feature...
            GlobeVariable.GBV.BridgeSettings.HostDelay = My_INI.IniReadInt("Main", "I2C_W_R_GapTime", 1);

            // 2.14.4.1, added "Repeat Start" option...
            GlobeVariable.GBV.BridgeSettings.bRepeatStart = My_INI.IniReadBool("Main", "I2C_RepeatStart", false);

            // 2.15.1.1, added "Disable POWERON_RESET" option...
            GlobeVariable.GBV.BridgeSettings.bPOWERON_RESET = My_INI.IniReadBool("Setting_Bridge", "POWERON_RESET", false);

            // Always returns false, whatever was read.
            return bOK;
        }
        #endregion Load Settings From INI file...
    }
}
