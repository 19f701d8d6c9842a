/*
 * Switches the touch firmware into a requested tuning mode by suspending touch, writing the mode,
 * reading back the supported-modes reply into shared tuning state, and then restoring normal touch
 * mode.
 */
using System;

namespace DevInterface
{
    public class TuningTool_V6_I2C : TuningTool
    {
        public override bool vbSwitchTuningMode(byte mode)
        {
            bool vbResult = true;
            int nCnt = 0;
            string[,] cmdArray = new string[40, 2];

            int[] data = new int[3];

            // If the cached mode already matches, it returns true without sending anything to the
            // device.
            if (GlobeVariable.GBV.TuningVariable.inFWCurrentMode == mode)
            {
                String.Format("Already in mode {0}!\n", mode);
                return vbResult;
            }

            GlobeVariable.GBV.Globe_M[0]._Protocol_.SetTouchMode(GlobeVariable.GBV.TPStudio.TouchMode.SuspendMode, DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def._SWITCH.Dis);
            MyTool.Tool.Delay_ms(100);
            GlobeVariable.GBV.Globe_M[0]._Protocol_.Set_FW_Tuning_Mode(mode);
            GlobeVariable.GBV.Globe_M[0]._Protocol_.Set_Delay_ms(ref nCnt, ref cmdArray, "500");
            GlobeVariable.GBV.Globe_M[0]._Protocol_.Get_FWSupportModes(ref nCnt, ref cmdArray, out data);
            // A reply counts as a mode report only if it starts 0x5a, 0xa5 and its third byte is
            // not 0xff; for example, {0x5a, 0xa5, 2} after requesting mode 1 stores mode 2 and
            // returns false.
            if (data[0] == 0x5a && data[1] == 0xa5 && data[2] != 0xff)
            {
                GlobeVariable.GBV.TuningVariable.inFWSupportModes = 3;
                GlobeVariable.GBV.TuningVariable.inFWCurrentMode = data[2];

                if (GlobeVariable.GBV.TuningVariable.inFWCurrentMode != mode)
                {
                    vbResult = false;
                }
            }
            else
            {
                // Any other reply resets the cached mode to 0 but leaves the result true.
                GlobeVariable.GBV.TuningVariable.inFWSupportModes = 1;
                GlobeVariable.GBV.TuningVariable.inFWCurrentMode = 0;
            }

            GlobeVariable.GBV.Globe_M[0]._Protocol_.SetTouchMode(GlobeVariable.GBV.TPStudio.TouchMode.NormalMode, DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def._SWITCH.Dis);
            MyTool.Tool.Delay_ms(100);
            return vbResult;
        }

    }
}
