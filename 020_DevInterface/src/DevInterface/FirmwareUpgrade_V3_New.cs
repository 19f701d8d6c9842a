/*
 * Upgrades one device's firmware over HID or I2C, as an AP block plus an optional tuning data
 * block. LocalUpgrade decides which blocks need writing from the device mode, the force flag and a
 * CRC or checksum comparison. It then either only reports that result, or switches the device into
 * BL mode, writes and verifies each block, and switches back to AP mode. Each write runs
 * SetReadyProgram, which announces the block's end address and expected value, then
 * StartProgramCode, which sends the block in packets of iMaxPacketSize bytes. Device state and
 * firmware data come from the global GBV tables indexed by iDev.
 */
using System;
using System.Linq;
using GlobeVariable;
using DrariTra;

namespace DevInterface
{
    public class FirmwareUpgrade_V3_New : FirmwareUpgrade
    {
        /// <summary>
        /// Index into the global GBV.Globe_M and GBV.Firmware_M tables; every per-device access in
        /// this class goes through it.
        /// </summary>
        private int iDev = -1;
        public FirmwareUpgrade_V3_New(int inIndex)
            : base(inIndex)
        {
            this.iDev = inIndex;
            // Packet size handed to StartProgramCode through vbDownload_V3; each WriteData round
            // is given at most this many bytes.
            this.iMaxPacketSize = 32;

        }

        protected override bool LocalUpgrade(ref string strmessage, bool bForceUpgrade, bool bFW_CheckOnly)
        {
            bool iResult = false;
            string strErrCode = "";
            bool bAPNeedUpgrade = false;
            bool bDataNeedUpgrade = false;

            // A device not reporting AP mode gets both blocks written, whatever the force flag or
            // the stored checksums say.
            if (GBV.Globe_M[iDev]._DeviceMain_.GetDevMode(GBV.TPStudio.FW_MODE.AP_MODE) == false)
            {
                bAPNeedUpgrade = true;
                bDataNeedUpgrade = true;
            }
            else
            {
                // Forcing rewrites the AP block unconditionally, and the tuning block only when
                // the firmware file carries tuning code.
                if (bForceUpgrade)
                {
                    bAPNeedUpgrade = true;
                    if (GBV.Firmware_M[iDev].bIncludeTuningCode)
                    {
                        bDataNeedUpgrade = true;
                    }
                    else
                    {
                        bDataNeedUpgrade = false;
                    }
                }
                else
                {
                    // Without force, a block is rewritten only when the device's reported value
                    // differs from the file's. Mismatch text collects in strErrCode, which is
                    // reported only in check-only mode.
                    bAPNeedUpgrade = !IsVerifyCodeSame(DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def.DevObject.Master, HEX.APCode, ref strErrCode);
                    if (GBV.Firmware_M[iDev].bIncludeTuningCode)
                    {
                        bDataNeedUpgrade = !IsVerifyCodeSame(DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def.DevObject.Master, HEX.DataCode, ref strErrCode);
                    }
                    else
                    {
                        bDataNeedUpgrade = false;
                    }
                }
            }

            // Check-only mode writes nothing: the result is true only when neither block needs an
            // upgrade.
            if (bFW_CheckOnly)
            {
                strmessage += strErrCode;
                iResult = !bAPNeedUpgrade && !bDataNeedUpgrade;
            }
            else
            {
                // BL mode is entered when either block needs writing, and also when the file has
                // no tuning code, so that the device's tuning area can be erased. A device already
                // out of AP mode skips the switch.
                if (bAPNeedUpgrade || bDataNeedUpgrade || !GBV.Firmware_M[iDev].bIncludeTuningCode)
                {
                    if (GBV.Globe_M[iDev]._DeviceMain_.GetDevMode(GBV.TPStudio.FW_MODE.AP_MODE))
                    {
                        GBV.myconsole.Write("Switch BL Mode\r\n");
                        // A failed switch jumps to the cleanup label with nothing written.
                        iResult = BeginProgram(ref strmessage);
                        if (!iResult) goto iReturn;
                    }

                    if (!GBV.Firmware_M[iDev].bIncludeTuningCode)
                    {
                        BL_EraseTuningCode(ref strmessage);

                    }
                }
                // The tuning block is written before the AP block. Any failed step jumps straight
                // to cleanup, so the AP block is then not attempted.
                if (bDataNeedUpgrade && GBV.Firmware_M[iDev].bIncludeTuningCode)
                {
                    GBV.myconsole.Write("================> Start to Upgrade (Tuning)\r\n");
                    iResult = SetProgramRange(HEX.DataCode, ref strmessage);
                    if (!iResult) goto iReturn;
                    iResult = vbDownload_V3(DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def.DevObject.Master, HEX.DataCode, ref strmessage);
                    if (!iResult) goto iReturn;
                    GBV.myconsole.Write("Verify checksum\r\n");
                    iResult = IsVerifyCodeSame(DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def.DevObject.Master, HEX.DataCode, ref strmessage);
                    if (!iResult) goto iReturn;
                    GBV.myconsole.Write("Checksum OK\r\n");
                    GBV.myconsole.Write("================> End Upgrade (Tuning)\r\n");

                }

                if (bAPNeedUpgrade)
                {
                    GBV.myconsole.Write("================> Start to Upgrade (AP)\r\n");
                    iResult = SetProgramRange(HEX.APCode, ref strmessage);
                    // AP failures do not jump; the nested checks leave iResult false and fall
                    // through to the same cleanup.
                    if (iResult)
                    {
                        GBV.myconsole.Write("");
                        iResult = vbDownload_V3(DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def.DevObject.Master, HEX.APCode, ref strmessage);

                        if (iResult)
                        {
                            GBV.myconsole.Write("Verify AP CRC\r\n");
                            iResult = IsVerifyCodeSame(DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def.DevObject.Master, HEX.APCode, ref strmessage);
                            if (iResult)
                            {
                                GBV.myconsole.Write("CRC OK\r\n");
                            }

                            if (iResult)
                            {
                                GBV.myconsole.Write("================> End Upgrade (AP)\r\n");
                            }
                        }
                    }
                }
                else
                {
                    // No AP write was needed. This counts as success even after a tuning erase, so
                    // the final message can still say no upgrade was needed.
                    iResult = true;
                }
            }

        // Reached on every path, including check-only. A device left in BL mode is switched back
        // to AP mode, and the outcome of that switch does not change iResult.
        iReturn:



            if (GBV.Globe_M[iDev]._DeviceMain_.GetDevMode(GBV.TPStudio.FW_MODE.BL_MODE))
            {
                GBV.myconsole.Write("Switch AP Mode\r\n");
                EndProgram(ref strmessage);
            }

            if (bFW_CheckOnly)
            {
                if (bAPNeedUpgrade)
                {
                    //APCRC compare                    
                    strmessage += (iResult ? "\r\nAP CRC OK!!" : "\r\nAP CRC different!!");
                }

                if (bDataNeedUpgrade && GBV.Firmware_M[iDev].bIncludeTuningCode)
                {

                    strmessage += (bDataNeedUpgrade ? "\r\nTuning Checksum different!!" : "\r\nTuning Checksum OK!!");

                }

            }
            else
            {
                // Example: AP mode, no force, both blocks match. Both flags are false and the else
                // branch set iResult true, so both messages are appended.
                if (bAPNeedUpgrade == false && bDataNeedUpgrade == false && iResult)
                {
                    strmessage += "Don't need to upgrade.\r\n";
                }

                strmessage += (iResult ? "\r\nUpgrade Success!! \r\n" : "\r\nUpgrade Fail!! \r\n");
            }
            return iResult;
        }

        #region BL_EraseTuningCode
        /// <summary>
        /// Queues a fixed sequence into Send: write enable, a 5 ms wait, the data flash erase and a
        /// 500 ms wait. iCounts tracks the queued rows, and vbDecode runs them. The outcome is not
        /// returned, so LocalUpgrade continues regardless.
        /// </summary>
        private void BL_EraseTuningCode(ref string strmessage)
        {
            int iCounts = 0;
            string[,] Send = new string[20, 2];
            GBV.Globe_M[iDev]._Protocol_.BL_DataCode_Set_ROM_Write_En(ref iCounts, ref Send);
            GBV.Globe_M[iDev]._Protocol_.Set_Delay_ms(ref iCounts, ref Send, "5");
            GBV.Globe_M[iDev]._Protocol_.Set_EraseDataFlash_V3New(ref iCounts, ref Send);
            GBV.Globe_M[iDev]._Protocol_.Set_Delay_ms(ref iCounts, ref Send, "500");
            GBV.Globe_M[iDev].DCS.vbDecode(iCounts, Send);
        }
        #endregion

        /// <summary>
        /// Returns false before touching the device if the firmware format check fails, and true at
        /// once when the device is already in BL mode.
        /// </summary>
        protected override bool HID_BeginProgram(ref string strmessage)
        {
            if (!vbCheckFWFormat(ref strmessage))
            {
                return false;
            }
            else if (GBV.Globe_M[iDev]._DeviceMain_.GetDevMode(GBV.TPStudio.FW_MODE.BL_MODE))
            {
                return true;
            }
            else if (Switch_FW_Mode(GBV.TPStudio.FW_MODE.BL_MODE, ref strmessage, 0) == false)
            {
                return false;
            }
            else
            {
                // The global mode is set from the USB re-enumeration result, but the return value
                // comes from a fresh mode query on the device.
                bool bUSBReEnumLocalRet = ReEnumUSB(ref strmessage);
                GBV.TPStudio.NowDeviceFW_Mode = bUSBReEnumLocalRet ? GBV.TPStudio.FW_MODE.BL_MODE : GBV.TPStudio.FW_MODE.AP_MODE;
                GBV.TPStudio.NowDevStatus = GBV.TPStudio.DevStatus.Connected;
                GBV.Globe_M[iDev].HIDHandle.HID_FLUSH_DATA(iDev);
                return GBV.Globe_M[iDev]._DeviceMain_.GetDevMode(GBV.TPStudio.FW_MODE.BL_MODE);
            }
        }

        protected override bool I2C_BeginProgram(ref string strmessage)
        {
            if (vbCheckFWFormat(ref strmessage) == false)
            {
                return false;
            }
            else if (GBV.Globe_M[iDev]._DeviceMain_.GetDevMode(GBV.TPStudio.FW_MODE.BL_MODE))
            {
                return true;
            }
            else if (Switch_FW_Mode(GBV.TPStudio.FW_MODE.BL_MODE, ref strmessage, 0) == false)
            {
                return false;
            }
            else
            {
                // I2C has no re-enumeration; a 300 ms wait lets the device settle before its mode
                // is read back.
                MyTool.Tool.Delay_ms(300);
                bool b_Mode = GBV.Globe_M[iDev]._DeviceMain_.GetDevMode(GBV.TPStudio.FW_MODE.BL_MODE);
                return b_Mode;
            }
        }

        protected override bool I2C_EndProgram(ref string strmessage)
        {
            if (Switch_FW_Mode(GBV.TPStudio.FW_MODE.AP_MODE, ref strmessage, 0) == false)
            {
                return false;
            }

            MyTool.Tool.Delay_ms(300);
            bool b_Mode = GBV.Globe_M[iDev]._DeviceMain_.GetDevMode(GBV.TPStudio.FW_MODE.AP_MODE);

            // Only after a confirmed AP switch, and with bridge hardware reset enabled, is a reset
            // queued between two 1000 ms waits. Its outcome does not affect the returned value.
            if (b_Mode && GBV.SenTest.bBridge_HW_Reset)
            {
                string[,] Send = new string[20, 2];
                int iCounts = 0;
                GBV.Globe_M[iDev]._Protocol_.Set_Delay_ms(ref iCounts, ref Send, "1000");
                GBV.Globe_M[iDev]._Protocol_.ResetByEn(ref iCounts, ref Send, 5);
                GBV.Globe_M[iDev]._Protocol_.Set_Delay_ms(ref iCounts, ref Send, "1000");
                GBV.Globe_M[iDev].DCS.vbDecode(iCounts, Send);
            }

            return b_Mode;
        }

        protected override bool HID_EndProgram(ref string strmessage)
        {
            if (Switch_FW_Mode(GBV.TPStudio.FW_MODE.AP_MODE, ref strmessage, 0) == false)
            {
                return false;
            }
            else
            {
                bool bUSBReEnumLocalRet = ReEnumUSB(ref strmessage);
                GBV.TPStudio.NowDevStatus = GBV.TPStudio.DevStatus.Connected;
                // Mirrors HID_BeginProgram: a failed re-enumeration records BL mode as the current
                // global mode.
                GBV.TPStudio.NowDeviceFW_Mode = bUSBReEnumLocalRet ? GBV.TPStudio.FW_MODE.AP_MODE : GBV.TPStudio.FW_MODE.BL_MODE;
                return GBV.Globe_M[iDev]._DeviceMain_.GetDevMode(GBV.TPStudio.FW_MODE.AP_MODE);
            }

        }

        /// <summary>
        /// Announces the block with SetReadyProgram, then streams it with StartProgramCode. The
        /// second step runs only if the first succeeds, and each failure appends a message naming
        /// the block type.
        /// </summary>
        protected override bool vbDownload_V3(DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def.DevObject Obj, HEX HexCodeType, ref string strmessage)
        {
            bool bResult = true;
            bResult = this.SetReadyProgram((int)HexCodeType);
            if (!bResult)
            {
                strmessage += String.Format("[{0}] SetReadyProgram Fail!\r\n", HexCodeType.ToString());
            }
            else
            {
                bResult = this.StartProgramCode((int)HexCodeType, this.iMaxPacketSize, ref strmessage);
                if (!bResult)
                {
                    strmessage += String.Format("[{0}] Start to Program Code Failue!\r\n", HexCodeType.ToString());
                }
            }
            return bResult;
        }

        /// <summary>
        /// Sends the block in a do-while loop, so at least one packet goes out even for an empty
        /// block. WriteData queues one packet from iStartIndex and reports in iWirteLength how many
        /// bytes it took; the index advances by that amount until it reaches the block length.
        /// </summary>
        private bool StartProgramCode(int iCodeType, int iMaxPacketSize, ref string strErrCode)
        {
            int iWirteLength = 0;
            bool bNotFinish = true;
            UInt32 iStartIndex = 0;
            string[,] Send = new string[1000, 2];
            int iCounts = 0;
            do
            {
                GBV.Globe_M[iDev].IntFlag = false;
                GBV.Globe_M[iDev]._Protocol_.WriteData(ref iCounts, ref Send, iCodeType, (int)iStartIndex, iMaxPacketSize, ref iWirteLength);
                GBV.Globe_M[iDev].DCS.vbDecode(iCounts, Send);
                MyTool.Tool.ClearBuff(ref iCounts, ref Send, "");
                int iWaitms = 100;

                // A busy-poll timeout ends the download at once with false, and no later packets
                // are sent.
                if (GBV.Globe_M[iDev]._Protocol_.PollingBusy(ref iWaitms, 3) == false)
                {
                    strErrCode += "checkbusy time out!\r\n";
                    return false;
                }

                iStartIndex += (UInt32)iWirteLength;
                // Example: a 100-byte block where each round writes 32 bytes gives index 32, 64
                // and 96; the fourth round brings it to at least 100 and ends the loop.
                bNotFinish = iStartIndex >= GBV.Firmware_M[iDev].CodeBlock[iCodeType].OneBlockData.Length ? false : true;


                // Percentage sent so far; for example, 64 of 128 bytes gives 50.
                long iSenRate = (long)(iStartIndex * 100) / GBV.Firmware_M[iDev].CodeBlock[iCodeType].OneBlockData.Length;

                Console.Write(string.Format("", iSenRate.ToString()));
            }
            while (bNotFinish);
            Console.Write("\n");
            return true;
        }

        /// <summary>
        /// Builds the prefix TT:AAAAAA:VVVVVV from the code type, the end address plus one and the
        /// expected value, with each byte as two hex digits. It sends the prefix with
        /// Set_EnabledAP. Only the low 24 bits of the address and of the value are used.
        /// </summary>
        private bool SetReadyProgram(int iCodeType)
        {
            int iCounts = 0;
            string[,] Send = new string[20, 2];
            uint endAddress = GBV.Firmware_M[iDev].CodeBlock[iCodeType].HexRealData_EndAddress + 1;
            string strSubPrefix = "";
            // Type 1 is sent with Block_Checksum, the value IsVerifyCodeSame checks for DataCode;
            // any other type uses Block_CRC16. Example: type 0, end address 0x00FFFF and CRC
            // 0x1234 give 00:010000:001234.
            if (iCodeType == 1)
            {
                strSubPrefix = string.Format("{0:X2}:{1:X2}{2:X2}{3:X2}:{4:X2}{5:X2}{6:X2}",
                                 iCodeType,
                                 ((endAddress & 0xFF0000) >> 16),
                                 ((endAddress & 0xFF00) >> 8),
                                 ((endAddress & 0xFF) >> 0),
                                 ((GBV.Firmware_M[iDev].CodeBlock[iCodeType].Block_Checksum & 0xFF0000) >> 16),
                                 ((GBV.Firmware_M[iDev].CodeBlock[iCodeType].Block_Checksum & 0xFF00) >> 8),
                                 ((GBV.Firmware_M[iDev].CodeBlock[iCodeType].Block_Checksum & 0xFF) >> 0)
                                 );
            }
            else
            {
                strSubPrefix = string.Format("{0:X2}:{1:X2}{2:X2}{3:X2}:{4:X2}{5:X2}{6:X2}",
                                iCodeType,
                                ((endAddress & 0xFF0000) >> 16),
                                ((endAddress & 0xFF00) >> 8),
                                ((endAddress & 0xFF) >> 0),
                                //Block_CRC16
                                ((GBV.Firmware_M[iDev].CodeBlock[iCodeType].Block_CRC16 & 0xFF0000) >> 16),
                                ((GBV.Firmware_M[iDev].CodeBlock[iCodeType].Block_CRC16 & 0xFF00) >> 8),
                                ((GBV.Firmware_M[iDev].CodeBlock[iCodeType].Block_CRC16 & 0xFF) >> 0)
                                );
            }

            GBV.Globe_M[iDev]._Protocol_.Set_EnabledAP(ref iCounts, ref Send, strSubPrefix);
            return GBV.Globe_M[iDev].DCS.vbDecode(iCounts, Send);
        }

        /// <summary>
        /// Bits of the description attribute of HexCodeType pick the checks: bit 0 compares the AP
        /// CRC of CodeBlock[0], and bit 1 the tuning checksum of CodeBlock[1]. Results are ANDed,
        /// so any mismatch makes the whole result false. A null strmessage skips the report text.
        /// </summary>
        public override bool IsVerifyCodeSame(DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def.DevObject obj, HEX HexCodeType, ref string strmessage)
        {
            // One chip is expected, so CompareVerifyCode needs exactly one matching value.
            int iIC_Counts = 1; //I2C count                      
            int[] iFirmwareVerifyCode = new int[iIC_Counts];
            bool iResult = true;

            int strDisp = (int)ThirdPartyTools.EnumTool.GetEnumDescription_Bit(HexCodeType, 0);
            if (MyTool.Tool.GetIntegerSomeBit(strDisp, 0) == 1)
            {
                UInt32 VerifyCode = GBV.Firmware_M[iDev].CodeBlock[0].Block_CRC16;
                iResult &= this.CompareVerifyCode(iIC_Counts, VerifyCode, HEX.APCode, out iFirmwareVerifyCode);
                if (strmessage != null)
                {
                    if (!iResult)
                    {
                        for (int i = 0; i < iFirmwareVerifyCode.Length; ++i)
                        {
                            strmessage += string.Format("[{0}] \r\nFW : 0x{1:X}, Hex : 0x{2:X}\r\n", HEX.APCode, iFirmwareVerifyCode[i], GBV.Firmware_M[iDev].CodeBlock[0].Block_CRC16);
                            if (iFirmwareVerifyCode[i] != (int)GBV.Firmware_M[iDev].CodeBlock[0].Block_CRC16)
                            {
                                strmessage += string.Format("[{0}] \r\nCRC not match!\r\n", HEX.APCode);
                            }
                        }
                    }
                    else
                    {
                        strmessage += string.Format("[{0}] \r\nCRC OK\r\n", HEX.APCode);
                    }
                }
                strmessage += "\r\n";
            }

            if (MyTool.Tool.GetIntegerSomeBit(strDisp, 1) == 1)
            {
                int VerifyCode = GBV.Firmware_M[iDev].CodeBlock[1].Block_Checksum;
                iResult &= this.CompareVerifyCode(iIC_Counts, VerifyCode, HEX.DataCode, out iFirmwareVerifyCode);
                if (strmessage != null)
                {
                    // iResult is cumulative, so an earlier AP mismatch also sends this section
                    // into the detailed branch. The per-value comparison then decides whether the
                    // not-match line is added.
                    if (!iResult)
                    {
                        for (int i = 0; i < iFirmwareVerifyCode.Length; ++i)
                        {
                            strmessage += string.Format("[{0}] \r\nFW : 0x{1:X}, Hex : 0x{2:X}\r\n", HEX.DataCode, iFirmwareVerifyCode[i], GBV.Firmware_M[iDev].CodeBlock[1].Block_Checksum);
                            if (iFirmwareVerifyCode[i] != GBV.Firmware_M[iDev].CodeBlock[1].Block_Checksum)
                            {
                                strmessage += string.Format("[{0}] \r\nChecksum not match!\r\n", HEX.DataCode);
                            }
                        }

                    }
                    else
                    {
                        strmessage += string.Format("[{0}] \r\nChecksum OK\r\n", HEX.DataCode);
                    }
                }
            }



            return iResult;
        }

        /// <summary>
        /// In AP mode, the AP CRC and the tuning checksum come from separate reads; outside AP
        /// mode, one read serves either type. Any other _Hex in AP mode leaves the text empty,
        /// which yields no values and a false result.
        /// </summary>
        protected override bool CompareVerifyCode(int iIC_Counts, long HexVerifyCode, HEX _Hex, out int[] FWVerifyCode)
        {
            string outValueStr = "";
            if (GBV.Globe_M[iDev]._DeviceMain_.GetDevMode(GBV.TPStudio.FW_MODE.AP_MODE))
            {
                if (_Hex == HEX.APCode)
                {
                    GBV.Globe_M[iDev]._Protocol_.Read_AP_CRC_C7(iIC_Counts, out outValueStr);
                }
                else if (_Hex == HEX.DataCode)
                {
                    GBV.Globe_M[iDev]._Protocol_.ReadChecksum_CA(out outValueStr);
                }
            }
            else
            {
                GBV.Globe_M[iDev]._Protocol_.ReadChecksum_C7(200, out outValueStr);
            }



            // The reply is space-separated hex: empty tokens are dropped, and a non-hex token
            // makes Convert.ToInt32 throw. Example: " 1A2B " parses to one value 0x1A2B; with that
            // expected value and one chip the result is true, while two matching values would give
            // false.
            string[] strSps = outValueStr.Split(' ');
            FWVerifyCode = strSps.Where(x => !string.IsNullOrEmpty(x)).Select(x => Convert.ToInt32(x, 16)).ToArray();
            var Match_Qty = FWVerifyCode.Where(item => item.Equals((int)HexVerifyCode));
            return Match_Qty.Count() == iIC_Counts;

        }
    }
}
