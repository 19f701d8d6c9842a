/*
 * Switches the firmware tuning mode through the device protocol and records in GBV.TuningVariable
 * the mode the firmware then reports. TuningTool_V3_HID inherits this behaviour unchanged.
 */
using System.Windows.Forms;
using GlobeVariable;
using DrariTra;

namespace DevInterface
{
    //===============================================================================
    /// <summary>
    /// TuningTool based for V3_I2C
    /// </summary>
    //===============================================================================
    public class TuningTool_V3_I2C : TuningTool
    {
        #region TuningTool_V3.csdata

        //=====切換模式逻辑=====
        public override bool vbSwitchTuningMode(byte mode)
        {
            bool bReturn = true;
            int iCounts = 0;
            string[,] strSend = new string[40, 2];

            // When the cached mode already matches, nothing is sent and true is returned.
            if (GBV.TuningVariable.inFWCurrentMode == mode)
            {
                string.Format("Already in mode {0}!\n", mode);
            }
            else
            {
                // The mode is set by a direct call, and a 500 ms delay is queued before the
                // supported modes are read back.
                GBV.Globe_M[0]._Protocol_.Set_FW_Tuning_Mode(mode);
                GBV.Globe_M[0]._Protocol_.Set_Delay_ms(ref iCounts, ref strSend, "500");

                int[] CurrentMode = new int[3];
                GBV.Globe_M[0]._Protocol_.Get_FWSupportModes(ref iCounts, ref strSend, out CurrentMode);
                // If the first two values match the expected pair and the third is not 0xFF, the
                // firmware is taken to support 3 modes and the third value becomes the current
                // mode. False is returned if that mode differs from the requested one.
                if (CurrentMode[0] == 0x55 && CurrentMode[1] == 0xAA && CurrentMode[2] != 0xFF)
                {
                    GBV.TuningVariable.inFWSupportModes = 3;
                    GBV.TuningVariable.inFWCurrentMode = CurrentMode[2];
                    if (GBV.TuningVariable.inFWCurrentMode != mode)
                    {
                        bReturn = false;
                    }
                }
                else
                {
                    // Any other reply records a single supported mode with mode 0 current, and the
                    // call still returns true.
                    GBV.TuningVariable.inFWSupportModes = 1;
                    GBV.TuningVariable.inFWCurrentMode = 0;
                }
            }

            return bReturn;
        }

        #endregion TuningTool_V3
    }



    //===============================================================================
    /// <summary>
    /// TuningTool based for V3_HID
    /// </summary>
    //===============================================================================
    public class TuningTool_V3_HID : TuningTool_V3_I2C
    {

    }
}
