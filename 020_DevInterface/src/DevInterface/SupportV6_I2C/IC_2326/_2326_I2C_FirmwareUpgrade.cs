/*
 * Runs a firmware upgrade for a device reached over I2C, in the same master-then-slave order as
 * the HID variant but with 2048-byte master packets. LocalUpgrade upgrades the master and, only on
 * success, suspends touch, refreshes IC information and upgrades the slave. The closing suspend,
 * refresh and normal-mode sequence is skipped when GBV.Globe.bI2C_ERROR_RETURN_HOME is set. For
 * the non-master branch, vbDownload_V6 turns acknowledgement mode off and arms a falling-edge
 * bridge interrupt. It then confirms each of its two commands by waiting for that interrupt, with
 * busy polling as a fallback, before turning acknowledgement mode back on.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace DevInterface.SupportV6_I2C.IC_2326
{
    using GlobeVariable;
    using static GlobeVariable.GBV;
    using static DrariTra.Protocol.PROTOCOL_DEFAULT;
    
    public class _2326_I2C_FirmwareUpgrade : FirmwareUpgrade_V6
    {       
        int iDev = -1;
        public _2326_I2C_FirmwareUpgrade(int inIndex):base (inIndex)
        {
            iDev = inIndex;
            // Packet size handed to I2C_StartProgramCode for master blocks.
            iMaxPacketSize = 2048;
        }
        protected override bool LocalUpgrade( ref string strmessage, bool bForceUpgrade, bool bFW_CheckOnly)
        {
           
            bool bResult = Master_LocalUpgrade(ref strmessage, bForceUpgrade, bFW_CheckOnly);

            if (bResult == true)
            {
                GBV.Globe_M[iDev]._Protocol_.SetTouchMode(TPStudio.TouchMode.SuspendMode , CMD_Def._SWITCH.Dis);
                GBV.Globe_M[iDev]._DeviceMain_.Get_IC_Information(false , ref strmessage);

                bResult = Slave_LocalUpgrade(ref strmessage, bForceUpgrade);

            }
            // Normal mode is set here only after a full success outside the FPC station.
            if ((bResult == true) && (GBV.SenTest_M[iDev].NowStation != SenTest.SensorTestStation.FPC))
            {
                GBV.Globe_M[iDev]._Protocol_.SetTouchMode(TPStudio.TouchMode.NormalMode , CMD_Def._SWITCH.Dis);
            }

            // With the flag set, the device stays in whatever mode the steps above left it, and no
            // final IC information is appended.
            if (GBV.Globe.bI2C_ERROR_RETURN_HOME == false)
            {

                GBV.Globe_M[iDev]._Protocol_.SetTouchMode(TPStudio.TouchMode.SuspendMode, CMD_Def._SWITCH.Dis);
                GBV.Globe_M[iDev]._DeviceMain_.Get_IC_Information(false, ref strmessage);

                GBV.Globe_M[iDev]._Protocol_.SetTouchMode(TPStudio.TouchMode.NormalMode, CMD_Def._SWITCH.Dis);
            }

            strmessage = strmessage + ((bResult == true) ? "\r\nUpgrade Success!! \r\n" : "\r\nUpgrade Fail!! \r\n"); 
            return bResult;
        }
        protected override bool vbDownload_V6(CMD_Def.DevObject obj, Int32 iCodeBlock, ref string strmessage)
        {
            bool bResult = true;
        
            // An object that is neither Master nor numerically 0 skips both branches and returns
            // true.
            if (obj == CMD_Def.DevObject.Master)
            {

                bResult = I2C_StartProgramCode(iCodeBlock, iMaxPacketSize , ref strmessage);
                if (bResult == false) { strmessage += string.Format("[{0}] Program Code Failure!\r\n", obj.ToString()); }

            }
            else if ((int)obj == 0)
            {

                // Acknowledgement mode stays off for this whole branch, which waits on the
                // interrupt instead; it is switched back on at the end of the branch whatever the
                // outcome.
                GBV.Globe_M[iDev]._Protocol_.Switch_AckMode(false);

                Int32 ListCount = 0;
                string[,] ToSendList_AA = new string[20, 2];
                // Interrupt listening is armed before the command is sent, so Wait_INT_Even can
                // catch the device's falling edge.
                GBV.Globe_M[iDev]._Protocol_.SetBridge_INT_Status(GPIO_INT_TYPE.FALLING_EDGE);
                GBV.Globe_M[iDev]._Protocol_.Start_ListenInterrupt(Globe.enInt_InDataType.OTHER_MODE);

                // The slave ID comes from the index of the last IC, e.g. 4 ICs pass 3, and is sent
                // alongside the fixed value 195.
                int ATS = Transform_ALL_SLAVE_ID(GBV.Firmware_M[iDev].iIC_Counts - 1);
                int[] WasArray = new int[2] { ATS, 195 };
            
                GBV.Globe_M[iDev]._Protocol_.SetSlaveID(ref ListCount, ref ToSendList_AA, WasArray);

                if (GBV.Globe_M[iDev].DCS.vbDecode(ListCount, ToSendList_AA) == false)
                {
                    strmessage = strmessage + string.Format("[{0}] SetDieID Fail!\r\n", obj.ToString());
                    bResult = false;
                }
                else
                {
                    MyTool.Tool.ClearBuff(ref ListCount, ref ToSendList_AA, "");

                    int iWaitTime = 3000;
                    // Waits for the interrupt with iWaitTime 3000 passed by ref; if it does not
                    // arrive, PollingBusy gets a second try with 100 and 10 before a timeout line
                    // is logged.
                    bResult = GBV.Globe_M[iDev]._Protocol_.Wait_INT_Even(ref iWaitTime);
                    if (bResult == false)
                    {
                        iWaitTime = 100;
                        bResult = GBV.Globe_M[iDev]._Protocol_.PollingBusy(ref iWaitTime, 10);
                        if (bResult == false) { strmessage += string.Format("Set SlaveID Wait INT Timeout, {0}ms\r\n", 4000); }
                    }
                    // Re-arms listening for the enable command; the sequence carries on here even
                    // when the slave ID wait failed, and bResult is then reassigned by the later
                    // steps.
                    GBV.Globe_M[iDev]._Protocol_.Start_ListenInterrupt(Globe.enInt_InDataType.OTHER_MODE);

                    uint StartAddress = GBV.Firmware_M[iDev].CodeBlock[iCodeBlock].StartAddress;
                    uint EndAddress = GBV.Firmware_M[iDev].CodeBlock[iCodeBlock].HexRealData_EndAddress;

                    // Low 24 bits of each address, low byte first: start 0x012345 and end 0x00ABCD
                    // give "452301:CDAB00".
                    string DividedAddress = string.Format("{0:X2}{1:X2}{2:X2}:{3:X2}{4:X2}{5:X2}",
                        (StartAddress & 0x000000FF),
                        ((StartAddress & 0x0000FF00) >> (8 * 1)),
                        ((StartAddress & 0x00FF0000) >> (8 * 2)),
                        (EndAddress & 0x000000FF),
                        ((EndAddress & 0x0000FF00) >> (8 * 1)),
                        ((EndAddress & 0x00FF0000) >> (8 * 2)));

                    GBV.Globe_M[iDev]._Protocol_.Set_EnabledAP(ref ListCount, ref ToSendList_AA, DividedAddress);

                    if (GBV.Globe_M[iDev].DCS.vbDecode(ListCount, ToSendList_AA) == false)
                    {
                        strmessage = strmessage + string.Format("[{0}] Set_EnabledAP Fail!\r\n", obj.ToString()); 
                        bResult = false;
                    }
                    else
                    {
                        MyTool.Tool.ClearBuff(ref ListCount, ref ToSendList_AA, "");

                        // The enable command gets a longer interrupt wait, 30000, with the same
                        // polling fallback.
                        iWaitTime = 30000;
                        bResult = GBV.Globe_M[iDev]._Protocol_.Wait_INT_Even(ref iWaitTime);
                        if (bResult == false)
                        {
                            iWaitTime = 100;
                            bResult = GBV.Globe_M[iDev]._Protocol_.PollingBusy(ref iWaitTime, 10);
                            if (bResult == false) { strmessage += string.Format("Set EnabledAP Wait INT Timeout, {0}ms\r\n", 11000); }
                            
                        }
                        // Reached only after Set_EnabledAP was sent; if it was not, the bridge
                        // interrupt keeps its falling-edge setting.
                        GBV.Globe_M[iDev]._Protocol_.SetBridge_INT_Status(GPIO_INT_TYPE.INT_DISABLE);
                    }
                }

                GBV.Globe_M[iDev]._Protocol_.Switch_AckMode(true);


            }

            return bResult;
        }

    }
}
