/*
 * Runs a firmware upgrade for a device reached over HID. LocalUpgrade programs the master first
 * and, only if that succeeds, suspends touch, refreshes the IC information and upgrades the slave.
 * It then always ends in normal mode and appends a success or failure line to the message.
 * vbDownload_V6 is the per-block download step: it streams master code in packets of
 * iMaxPacketSize, or sends a slave ID command and then an enable command carrying the block's
 * address range, each confirmed by an acknowledgement. All device state is reached through global
 * per-device arrays indexed by iDev.
 */
using System;
using System.Windows.Forms;



namespace DevInterface.SupportV6_HID.IC_2326
{
    using GlobeVariable;
    using static GlobeVariable.GBV;
    using static DrariTra.Protocol.PROTOCOL_DEFAULT;

    public class _2326_HID_FirmwareUpgrade : FirmwareUpgrade_V6
    {
        /// <summary>
        /// Index into the global per-device arrays Globe_M, Firmware_M and SenTest_M; the
        /// constructor overwrites the -1 with the caller's index.
        /// </summary>
        int iDev = -1;
        public _2326_HID_FirmwareUpgrade(int inIndex):base (inIndex)
        {
            iDev = inIndex;
            // Packet size handed to HID_StartProgramCode for master blocks.
            iMaxPacketSize = 1024;
        }
        protected override bool LocalUpgrade( ref string strmessage, bool bForceUpgrade, bool bFW_CheckOnly)
        {
           
            bool bResult = Master_LocalUpgrade(ref strmessage, bForceUpgrade, bFW_CheckOnly);

            // The slave is upgraded only after the master upgrade returns true, and the IC
            // information is re-read while touch is suspended before that step.
            if (bResult == true)
            {
                GBV.Globe_M[iDev]._Protocol_.SetTouchMode(TPStudio.TouchMode.SuspendMode , CMD_Def._SWITCH.Dis);
                GBV.Globe_M[iDev]._DeviceMain_.Get_IC_Information(false , ref strmessage);

                bResult = Slave_LocalUpgrade(ref strmessage, bForceUpgrade);
            }

            // Normal mode is set here only on full success outside the FPC station; the sequence
            // below ends in normal mode in every case anyway.
            if ((bResult == true) && (GBV.SenTest_M[iDev].NowStation != SenTest.SensorTestStation.FPC))
            {
                GBV.Globe_M[iDev]._Protocol_.SetTouchMode(TPStudio.TouchMode.NormalMode , CMD_Def._SWITCH.Dis);
            }
            // Runs whether or not the upgrade succeeded: suspend, re-read IC information into
            // strmessage, then normal mode.
            GBV.Globe_M[iDev]._Protocol_.SetTouchMode(TPStudio.TouchMode.SuspendMode, CMD_Def._SWITCH.Dis);
            GBV.Globe_M[iDev]._DeviceMain_.Get_IC_Information(false, ref strmessage);
            
            GBV.Globe_M[iDev]._Protocol_.SetTouchMode(TPStudio.TouchMode.NormalMode, CMD_Def._SWITCH.Dis);
            strmessage = strmessage  + ((bResult == true) ? "\r\nUpgrade Success!! \r\n" : "\r\nUpgrade Fail!! \r\n");

            return bResult;
        }
        protected override bool vbDownload_V6(CMD_Def.DevObject obj, Int32 iCodeBlock, ref string strmessage)
        {
            bool bResult = true;

            // An object that is neither Master nor numerically 0 skips both branches and returns
            // true.
            if (obj == CMD_Def.DevObject.Master)
            {


                bResult = HID_StartProgramCode(iCodeBlock, iMaxPacketSize , ref strmessage);
                if (bResult == false) { strmessage += string.Format("[{0}] Program Code Failure!\r\n", obj.ToString()); }


            }
            else if ((int)obj == 0)
            {
                int ListCount = 0;
                string[,] ToSendList_AA = new string[20, 2];

                // The slave ID comes from the index of the last IC, e.g. iIC_Counts of 3 passes 2,
                // and is sent alongside the fixed value 195.
                int ATS = Transform_ALL_SLAVE_ID(GBV.Firmware_M[iDev].iIC_Counts - 1);

                int[] WasArray = new int[2] { ATS, 195 };
             
                GBV.Globe_M[iDev]._Protocol_.SetSlaveID(ref ListCount, ref ToSendList_AA, WasArray);
                // Arms the acknowledgement wait before vbDecode sends the list; WaitAck then waits
                // with a limit of 30000.
                GBV.Globe_M[iDev]._Protocol_.SetWaitAckFlag();

                if (GBV.Globe_M[iDev].DCS.vbDecode(ListCount, ToSendList_AA) == false)
                {
                    strmessage = strmessage + string.Format("[{0}] SetDieID Fail!\r\n", obj.ToString());
                    bResult = false;
                }
                else
                {
                    // Empties the list so ListCount and ToSendList_AA can be reused for the enable
                    // command.
                    MyTool.Tool.ClearBuff(ref ListCount, ref ToSendList_AA, ""); 
                    
                    bResult = GBV.Globe_M[iDev]._Protocol_.WaitAck(30000, ref strmessage);

                    if (bResult == false)
                    {
                        strmessage = strmessage + string.Format("[{0}] WaitAck Time Out!!\r\n", obj.ToString());
                    }
                    else
                    {
                        uint StartAddress = GBV.Firmware_M[iDev].CodeBlock[iCodeBlock].StartAddress;
                        uint EndAddress = GBV.Firmware_M[iDev].CodeBlock[iCodeBlock].HexRealData_EndAddress;

                        // Packs the low 24 bits of each address low byte first, e.g. start
                        // 0x012345 and end 0x00ABCD give "452301:CDAB00"; higher bits are dropped.
                        string DividedAddress = string.Format("{0:X2}{1:X2}{2:X2}:{3:X2}{4:X2}{5:X2}",
                            (StartAddress & 0x000000FF),
                            ((StartAddress & 0x0000FF00) >> (8 * 1)),
                            ((StartAddress & 0x00FF0000) >> (8 * 2)),
                            (EndAddress & 0x000000FF),
                            ((EndAddress & 0x0000FF00) >> (8 * 1)),
                            ((EndAddress & 0x00FF0000) >> (8 * 2)));

                        GBV.Globe_M[iDev]._Protocol_.Set_EnabledAP(ref ListCount, ref ToSendList_AA, DividedAddress);
                        GBV.Globe_M[iDev]._Protocol_.SetWaitAckFlag();
                        
                        if (GBV.Globe_M[iDev].DCS.vbDecode(ListCount, ToSendList_AA) == false)
                        {
                            strmessage = strmessage + string.Format("[{0}] Set_EnabledAP Fail!\r\n", obj.ToString());
                            bResult = false;
                        }
                        else
                        {
                            MyTool.Tool.ClearBuff(ref ListCount, ref ToSendList_AA, "");
                            // Same acknowledgement wait as for the slave ID; a timeout leaves a
                            // tagged line in strmessage and returns false.
                            bResult = GBV.Globe_M[iDev]._Protocol_.WaitAck(30000, ref strmessage);

                            if (bResult == false)
                            {
                                strmessage = strmessage + string.Format("[{0}] WaitAck Time Out!!\r\n", obj.ToString());
                            }
                        }
                    }
                }
            }

            return bResult;
        }

    }
}
