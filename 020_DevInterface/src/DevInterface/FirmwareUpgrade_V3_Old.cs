/*
 * Drives a firmware upgrade for one device slot: it either checks whether the device's AP and
 * tuning (data flash) code match the loaded hex blocks, or rewrites the blocks that differ.
 * LocalUpgrade decides what to write from checksums read back through IsVerifyCodeSame and
 * CompareVerifyCode. It moves the device to BL mode with BeginProgram, downloads each block
 * through vbDownload_V3, then returns to AP mode with EndProgram. Each transfer branches on
 * interface type: USB bridge devices take the I2C_ methods, which wait for a falling-edge
 * interrupt after each command, and other devices take the HID_ methods, which use queued delays.
 * Device, protocol and firmware state are shared through the GBV globals indexed by iDev, and each
 * command batch is built in a string table and then run by DCS.vbDecode.
 */
using MyTool;
using DrariTra.Protocol;
using System;
using System.Collections.Generic;
using System.Linq;
using GlobeVariable;
using System.Windows.Forms;

namespace DevInterface
{
    public class FirmwareUpgrade_V3_Old : FirmwareUpgrade 
    {
        /// <summary>
        /// Device slot index used for every lookup into GBV.Globe_M, GBV.Firmware_M and
        /// DrariTra.USBHID.lsMain_USBDevInfo; it holds -1 only until the constructor stores the
        /// real index.
        /// </summary>
        private int iDev = -1;

        public FirmwareUpgrade_V3_Old(int inIndex) : base(inIndex)
        {
            this.iDev = inIndex;
            // The 32-byte packet size is the chunk size handed to WriteData and also the modulus
            // for the dummy padding in the SetReadyProgram methods, so changing it changes the end
            // address and verify code sent to the device.
            this.iMaxPacketSize = 32;
        }

        #region (+) local 
        /// <summary>
        /// Returns true when check-only mode finds nothing to upgrade, or when an upgrade or a
        /// no-op finishes; strmessage is only appended to. Failures jump to END, which skips
        /// EndProgram, the tuning erase and BridgePowerReset, so a failed write leaves the device
        /// in whatever mode it had reached.
        /// </summary>
        protected override bool LocalUpgrade(ref string strmessage, bool bForceUpgrade, bool bFW_CheckOnly)
        {
            bool bolReturn = false;
            string strMsg = "";
            bool bNeedUpgradeAP = false;
            bool bNeedUpgradeData = false;
          
            //  Firmware Mode                                                   Force upgrade Flow
            //  1. AP / Tuning Mode                                             (*) compare and upgrade changed Hex File.
            //  2. BL mode                                                      (*) upgrade ap+tuning code

            if (GBV.Globe_M[iDev]._DeviceMain_.GetDevMode(GBV.TPStudio.FW_MODE.AP_MODE))
            {
                // In AP mode with force set, AP code is always rewritten, and tuning code only
                // when the loaded firmware includes it.
                if (bForceUpgrade)
                {
                    bNeedUpgradeAP = true;
                    bNeedUpgradeData = GBV.Firmware_M[iDev].bIncludeTuningCode ? true : false;
                }
                else
                {       
                    // IsVerifyCodeSame returns true on a checksum match, so the negation marks the
                    // block for upgrade; both checks append details to strMsg, which only reaches
                    // strmessage in check-only mode.
                    bNeedUpgradeAP = !IsVerifyCodeSame(DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def.DevObject.Master, HEX.APCode, ref strMsg);  //Check APCode Same or not.

                    if (GBV.Firmware_M[iDev].bIncludeTuningCode)
                        bNeedUpgradeData = !IsVerifyCodeSame(DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def.DevObject.Master, HEX.DataCode, ref strMsg);  //Check Dataflash code Same or not.
                    else
                        bNeedUpgradeData = false;
                }
            }
            else
            {
                // Outside AP mode no checksum is compared and both blocks are marked; the tuning
                // block is still written only when bIncludeTuningCode is set, as the download step
                // below requires.
                bNeedUpgradeAP = true;
                bNeedUpgradeData = true;
            }

            if (bFW_CheckOnly)
            {
                strmessage += strMsg;
                // Check-only result: true only when neither block differs, and nothing is written
                // to the device.
                bolReturn = (bNeedUpgradeAP == false) && (bNeedUpgradeData == false);
            }
            else
            {
                if ((bNeedUpgradeData == true) || (bNeedUpgradeAP == true))
                {
                    // Only an AP-mode device needs BeginProgram to reach BL mode; a device already
                    // outside AP mode goes straight to the downloads.
                    if (GBV.Globe_M[iDev]._DeviceMain_.GetDevMode(GBV.TPStudio.FW_MODE.AP_MODE))
                    {
                        GBV.myconsole.Write("Switch BL Mode\r\n");
                        bolReturn = BeginProgram(ref strmessage);
                        if (bolReturn == false)
                            goto END;
                    }
                }
                // Tuning code is written before AP code; each block first gets its program range
                // set and is then downloaded, and either step failing aborts to END.
                if ((bNeedUpgradeData == true) && GBV.Firmware_M[iDev].bIncludeTuningCode)
                {
                    GBV.myconsole.Write("================> Start Upgrade (Tuning)\r\n");
                    bolReturn = SetProgramRange(HEX.DataCode, ref strmessage);
                    if (bolReturn == false)
                        goto END;
                    bolReturn = vbDownload_V3(DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def.DevObject.Master, HEX.DataCode, ref strmessage);
                    if (bolReturn == false)
                        goto END;
                    GBV.myconsole.Write("================> End Upgrade (Tuning)\r\n");
                }
               
                if (bNeedUpgradeAP == true)
                {
                    GBV.myconsole.Write("================> Start Upgrade (AP)\r\n");
                    bolReturn = SetProgramRange(HEX.APCode, ref strmessage);
                    if (bolReturn == false)
                        goto END;
                    bolReturn = vbDownload_V3(DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def.DevObject.Master, HEX.APCode, ref strmessage);
                    if (bolReturn == false)
                        goto END;
                    GBV.myconsole.Write("================> End Upgrade (AP)\r\n");
                }
               
                // EndProgram runs whenever the device now reports BL mode, which includes a device
                // that started there; its failure is only logged, and the later steps run with
                // bolReturn false.
                if (GBV.Globe_M[iDev]._DeviceMain_.GetDevMode(GBV.TPStudio.FW_MODE.BL_MODE))
                {
                    GBV.myconsole.Write("Switch AP Mode\r\n");
                    bolReturn = EndProgram(ref strmessage);
                    if (!bolReturn) GBV.myconsole.Write("Switch AP Mode Fail\r\n");
                }

                //  AP only: erase the tuning code.
                if (bolReturn && !GBV.Firmware_M[iDev].bIncludeTuningCode)
                {
                    // Reached only with bolReturn true, so the erase is skipped on an AP-mode
                    // device where no block needed writing, because bolReturn is still false on
                    // that path.
                    AP_EraseTuningCode(ref strmessage);
                }
                // The bridge power reset runs on every path that did not abort, including the one
                // where nothing was written.
                GBV.Globe_M[iDev]._DeviceMain_.BridgePowerReset();
            }
        END:

            //===========================================================================
            if (bFW_CheckOnly)
            {
                if (bNeedUpgradeAP)
                    strmessage += bolReturn ? "\r\nAP Checksum OK!!" : "\r\nAP Checksum different!!";
                if (bNeedUpgradeData && GBV.Firmware_M[iDev].bIncludeTuningCode)
                    strmessage += bNeedUpgradeData ? "\r\nTuning Checksum different!!" : "\r\nTuning Checksum OK!!";
            }
            else
            {
                // With nothing needed and nothing run, bolReturn keeps its initial false; this
                // turns that case into success with an explanatory message.
                if ((!bNeedUpgradeData) && (!bNeedUpgradeAP) && (!bolReturn))
                {
                    bolReturn = true;
                    strmessage += "Don't need to upgrade.\n";
                }
                strmessage += bolReturn ? "Upgrade Success!! \n" : "Upgrade Fail!! \n";
            }

            return bolReturn;
        }

        /// <summary>
        /// Queues a fixed script in Out, counted by iret: enable test mode, wait 1000 ms, enable
        /// ROM writes, wait 5 ms, erase the data flash, wait 100 ms. Nothing reaches the device
        /// until vbDecode runs the batch.
        /// </summary>
        void AP_EraseTuningCode(ref string strmessage)
        {
            int iret = 0;
            string[,] Out = new string[20, 2];
            GBV.Globe_M[iDev]._Protocol_.SetTestMode(ref iret, ref Out, PROTOCOL_DEFAULT.CMD_Def._SWITCH.En);
            GBV.Globe_M[iDev]._Protocol_.Set_Delay_ms(ref iret, ref Out, "1000");
            GBV.Globe_M[iDev]._Protocol_.Set_ROM_Write_En(ref iret, ref Out);
            GBV.Globe_M[iDev]._Protocol_.Set_Delay_ms(ref iret, ref Out, "5");
            GBV.Globe_M[iDev]._Protocol_.Set_EraseDataFlash(ref iret, ref Out);
            GBV.Globe_M[iDev]._Protocol_.Set_Delay_ms(ref iret, ref Out, "100");
            GBV.Globe_M[iDev].DCS.vbDecode(iret, Out);
        }
        /// <summary>
        /// Waits 1000 ms, returns false if the switch command fails, then waits 300 ms and re-reads
        /// the mode; the result is whether the device now reports AP mode. With
        /// GBV.SenTest.bBridge_HW_Reset set, a switched device also gets a ResetByEn sequence
        /// wrapped in 1000 ms delays, and its outcome does not change the return value.
        /// </summary>
        protected override bool I2C_EndProgram(ref string strmessage)
        {
            Tool.Delay_ms(1000);

            //Switch AP Mode
            if (!Switch_FW_Mode(GBV.TPStudio.FW_MODE.AP_MODE, ref strmessage))
                return false;

            Tool.Delay_ms(300);
            bool bolReturn = GBV.Globe_M[iDev]._DeviceMain_.GetDevMode(GBV.TPStudio.FW_MODE.AP_MODE);
            if (bolReturn && GBV.SenTest.bBridge_HW_Reset)
            {
                int iret = 0;
                string[,] Out = new string[20, 2];
                GBV.Globe_M[iDev]._Protocol_.Set_Delay_ms(ref iret, ref Out, "1000");
                GBV.Globe_M[iDev]._Protocol_.ResetByEn(ref iret, ref Out, 5);
                GBV.Globe_M[iDev]._Protocol_.Set_Delay_ms(ref iret, ref Out, "1000");
                GBV.Globe_M[iDev].DCS.vbDecode(iret, Out);
            }

            return bolReturn;
        }

        /// <summary>
        /// After the switch the USB device is re-enumerated; the global status becomes Connected
        /// and the recorded firmware mode follows the re-enumeration result, but the return value
        /// comes from a fresh AP-mode query.
        /// </summary>
        protected override bool HID_EndProgram(ref string strmessage)
        {
            //Switch AP Mode
            if (!Switch_FW_Mode(GBV.TPStudio.FW_MODE.AP_MODE, ref strmessage))
                return false;

            bool bolReturn = ReEnumUSB(ref strmessage);
            GBV.TPStudio.NowDevStatus = GBV.TPStudio.DevStatus.Connected;
            GBV.TPStudio.NowDeviceFW_Mode = bolReturn ? GBV.TPStudio.FW_MODE.AP_MODE : GBV.TPStudio.FW_MODE.BL_MODE;
            return GBV.Globe_M[iDev]._DeviceMain_.GetDevMode(GBV.TPStudio.FW_MODE.AP_MODE);

        }
        /// <summary>
        /// The firmware format check runs first, so a rejected hex fails before the device is
        /// touched; a device already in BL mode returns true without switching or re-enumerating.
        /// </summary>
        protected override bool HID_BeginProgram(ref string strmessage)
        {
            if (!vbCheckFWFormat(ref strmessage))
                return false;

            if (GBV.Globe_M[iDev]._DeviceMain_.GetDevMode(GBV.TPStudio.FW_MODE.BL_MODE))
                return true;

            //Switch BL Mode         
            if (!Switch_FW_Mode(GBV.TPStudio.FW_MODE.BL_MODE, ref strmessage))
                return false;
            bool bolReturn = ReEnumUSB(ref strmessage);
            GBV.TPStudio.NowDeviceFW_Mode = bolReturn ? GBV.TPStudio.FW_MODE.BL_MODE : GBV.TPStudio.FW_MODE.AP_MODE;
            GBV.TPStudio.NowDevStatus = GBV.TPStudio.DevStatus.Connected;
            return GBV.Globe_M[iDev]._DeviceMain_.GetDevMode(GBV.TPStudio.FW_MODE.BL_MODE);
        }

        /// <summary>
        /// Follows the same steps as HID_BeginProgram without USB re-enumeration, waiting 200 ms
        /// after the switch before confirming BL mode.
        /// </summary>
        protected override bool I2C_BeginProgram(ref string strmessage)
        {
            //Firmware Upgrade RST PIN Control Flow ================================
            GBV.Globe_M[iDev]._DeviceMain_.BridgeResetMode();
            //======================================================================

            if (!vbCheckFWFormat(ref strmessage))
                return false;

            //BL Mode Check.
            if (GBV.Globe_M[iDev]._DeviceMain_.GetDevMode(GBV.TPStudio.FW_MODE.BL_MODE))
                return true;

            //Switch BL Mode
            if (!Switch_FW_Mode(GBV.TPStudio.FW_MODE.BL_MODE, ref strmessage))
                return false;

            // The mode is re-read after the pause rather than taken from the switch result.
            Tool.Delay_ms(200);
            return GBV.Globe_M[iDev]._DeviceMain_.GetDevMode(GBV.TPStudio.FW_MODE.BL_MODE);
        }

        /// <summary>
        /// USB bridge devices use the interrupt-driven I2C variant; every other interface type
        /// takes the HID variant.
        /// </summary>
        bool SetReadyProgram(int iCodeType, int iSize, ref string strmessage)
        {
            if (DrariTra.USBHID.lsMain_USBDevInfo[iDev].stDeviceType == DrariTra.USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE)
                return I2C_SetReadyProgram(iCodeType, iSize, ref strmessage);
            else
                return HID_SetReadyProgram(iCodeType, iSize, ref strmessage);
        }
        bool HID_SetReadyProgram(int iCodeType, int iSize, ref string strmessage)
        {
            int iRet = 0;
            string[,] Out_Data = new string[20, 2];

            // The command announces the last address after padding and a verify code that counts
            // each pad byte as 255. Example with BlockSize 100, end address 0x1FFF and checksum
            // 0x1234: 100 % 32 = 4, dummy = 32 - 4 + 31 = 59, last address 0x2000 + 59 = 0x203B,
            // verify = 59 * 255 + 0x1234 = 19705 = 0x4CF9. An exact multiple of 32 still gets 31
            // pad bytes.
            uint iCountLastAdd = GBV.Firmware_M[iDev].CodeBlock[iCodeType].HexRealData_EndAddress + 1;
            int iSectionTotalSize = GBV.Firmware_M[iDev].CodeBlock[iCodeType].BlockSize % iMaxPacketSize;
            int iDummyData = iSectionTotalSize == 0 ? 31 : iMaxPacketSize - iSectionTotalSize + 31;
            int iVerifyCode = iDummyData * 255 + GBV.Firmware_M[iDev].CodeBlock[iCodeType].Block_Checksum;

            iCountLastAdd += (uint)iDummyData;
            // Formats as TT:AAAAAA:VVVVVV in hex, with address and verify code split into three
            // bytes each so bits above 24 are dropped; the example above with code type 1 gives
            // "01:00203B:004CF9".
            string strCommand = string.Format("{0:X2}:{1:X2}{2:X2}{3:X2}:{4:X2}{5:X2}{6:X2}",
                             iCodeType,
                             ((iCountLastAdd & 0xFF0000) >> 16),
                             ((iCountLastAdd & 0xFF00) >> 8),
                             (iCountLastAdd & 0xFF),
                             ((iVerifyCode & 0xFF0000) >> 16),
                             ((iVerifyCode & 0xFF00) >> 8),
                             (iVerifyCode & 0xFF));

            // The command is wrapped in 10 ms delays, and the batch result from vbDecode is the
            // return value.
            GBV.Globe_M[iDev]._Protocol_.Set_Delay_ms(ref iRet, ref Out_Data, "10");
            GBV.Globe_M[iDev]._Protocol_.Set_EnabledAP(ref iRet, ref Out_Data, strCommand);
            GBV.Globe_M[iDev]._Protocol_.Set_Delay_ms(ref iRet, ref Out_Data, "10");
            return GBV.Globe_M[iDev].DCS.vbDecode(iRet, Out_Data);
        }
        bool I2C_SetReadyProgram(int iCodeType, int iSize, ref string strmessage)
        {
            // Builds the same padding and command as the HID variant, but sends the code type with
            // bit 0x80 set (type 1 becomes "81") and detects completion by a falling-edge
            // interrupt instead of delays.
            GBV.Globe_M[iDev]._Protocol_.SetBridge_INT_Status(PROTOCOL_DEFAULT.GPIO_INT_TYPE.FALLING_EDGE);

            #region (+) New_SetReadyProgram
        
                // Listening is set up before the command is sent and stays active through
                // Wait_INT_Even below.
                GBV.Globe_M[iDev]._Protocol_.Start_ListenInterrupt(GBV.Globe.enInt_InDataType.OTHER_MODE);
                uint iCountLastAdd = GBV.Firmware_M[iDev].CodeBlock[iCodeType].HexRealData_EndAddress + 1;
                int iSectionTotalSize = GBV.Firmware_M[iDev].CodeBlock[iCodeType].BlockSize % iMaxPacketSize;
                int iDummyData = iSectionTotalSize == 0 ? 31 : iMaxPacketSize - iSectionTotalSize + 31;
                int iVerifyCode = iDummyData * 255 + GBV.Firmware_M[iDev].CodeBlock[iCodeType].Block_Checksum;

                iCountLastAdd += (uint)iDummyData;
                string strCommand = string.Format("{0:X2}:{1:X2}{2:X2}{3:X2}:{4:X2}{5:X2}{6:X2}",
                                 iCodeType | 0x80,
                                 ((iCountLastAdd & 0xFF0000) >> 16),
                                 ((iCountLastAdd & 0xFF00) >> 8),
                                 iCountLastAdd & 0xFF,
                                 ((iVerifyCode & 0xFF0000) >> 16),
                                 ((iVerifyCode & 0xFF00) >> 8),
                                 (iVerifyCode & 0xFF));

                int iRet = 0;
                string[,] Out_Data = new string[20, 2];

        GBV.Globe_M[iDev]._Protocol_.Set_EnabledAP(ref iRet, ref Out_Data, strCommand);
        // The vbDecode result is not used here; only the interrupt wait decides the return value,
        // and ClearBuff hands back a fresh count and table.
        GBV.Globe_M[iDev].DCS.vbDecode(iRet, Out_Data);
        Tool.ClearBuff(out iRet, out Out_Data);

        // iChk is the wait budget passed by reference to Wait_INT_Even; a false result fails the
        // ready step.
        int iChk = 10000;
        bool bolreturn = GBV.Globe_M[iDev]._Protocol_.Wait_INT_Even(ref iChk);

        // The interrupt is disabled on both outcomes before returning.
        GBV.Globe_M[iDev]._Protocol_.SetBridge_INT_Status(PROTOCOL_DEFAULT.GPIO_INT_TYPE.INT_DISABLE);

        return bolreturn;

        #endregion
        }

        /// <summary>
        /// On a USB bridge, ack mode is switched off before any transfer. Programming starts only
        /// after SetReadyProgram succeeds, and each failure appends a message tagged with the enum
        /// name, for example "[APCode] SetReadyProgram Fail!".
        /// </summary>
        protected override bool vbDownload_V3(DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def.DevObject Obj, FirmwareUpgrade.HEX HexCodeType, ref string strmessage)
        {
            //Add for AP Mode.
            if (DrariTra.USBHID.lsMain_USBDevInfo[iDev].stDeviceType == DrariTra.USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE)
                GBV.Globe_M[iDev]._Protocol_.Switch_AckMode(false);

            //------------------------------------------------------------------------------
            bool bolReturn = true;
            // Because bolReturn starts true, the &= here acts as a plain assignment.
            bolReturn &= SetReadyProgram((int)HexCodeType, iMaxPacketSize, ref strmessage);
            if (bolReturn == false)
            {
                string strMsg = string.Format("[{0}] SetReadyProgram Fail!\n", HexCodeType.ToString());
                strmessage += strMsg;
            }
            else
            {
                bolReturn &= StartProgramCode((int)HexCodeType, ref strmessage);
                if (bolReturn == false)
                {
                    string strMsg = string.Format("[{0}] Program Code Failure!\n", HexCodeType.ToString());
                    strmessage += strMsg;
                }
            }

            return bolReturn;
        }

        bool StartProgramCode(int iCodeType, ref string strErrCode)
        {
            if (DrariTra.USBHID.lsMain_USBDevInfo[iDev].stDeviceType == DrariTra.USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE)
                return I2C_StartProgramCode(iCodeType, ref strErrCode);
            else
                return HID_StartProgramCode(iCodeType, ref strErrCode);
        }
        /// <summary>
        /// Sends the block in chunks of up to iMaxPacketSize bytes and waits for a falling-edge
        /// interrupt after each one before sending the next; a missed interrupt ends the loop. The
        /// return value is the result of the last interrupt wait.
        /// </summary>
        bool I2C_StartProgramCode(int iCodeType, ref string strErrCode)
        {
            int iRet = 0;
            bool bolNext = true;
            uint iSendPos = 0;
            int ilength = GBV.Firmware_M[iDev].CodeBlock[iCodeType].OneBlockData.Length;
            bool bPullup = false;

            GBV.Globe_M[iDev]._Protocol_.SetBridge_INT_Status(PROTOCOL_DEFAULT.GPIO_INT_TYPE.FALLING_EDGE);
            GBV.Globe_M[iDev]._Protocol_.Start_ListenInterrupt(GBV.Globe.enInt_InDataType.OTHER_MODE);
            int iIndex = 0;
            string[,] send = new string[20, 2];
            do
            {
                GBV.Globe_M[iDev].IntFlag = false;                
                // WriteData adds one write entry for the chunk at iSendPos and reports in iRet how
                // many data bytes it took; iIndex then points past that entry.
                GBV.Globe_M[iDev]._Protocol_.WriteData(ref iIndex, ref send, iCodeType, (int)iSendPos, iMaxPacketSize, ref iRet);
                // On the final chunk the last entry's comma-separated fields are rewritten: the
                // third field becomes 0x21 and 0xFF fillers pad the data to a full packet.
                // Example: a 100-byte block ends with a 4-byte chunk at offset 96, so 28 fillers
                // are appended.
                if ((iSendPos + iRet) >= ilength)   //Avoid AP mode occur timeout.
                {
                    int ilast = iMaxPacketSize - iRet;
                    var lis = new List<string>();
                    lis.AddRange(send[iIndex - 1, 1].Split(','));
                    lis[2] = "0x21";
                    lis.AddRange(Enumerable.Repeat("0xFF", ilast).ToArray());
                    send[iIndex - 1, 1] = string.Join(",", lis.ToArray());
                }
                GBV.Globe_M[iDev].DCS.vbDecode(iIndex, send);
                Tool.ClearBuff(out iIndex, out send);

                int iChk = 10000;
                bPullup = GBV.Globe_M[iDev]._Protocol_.Wait_INT_Even(ref iChk);
                if (bPullup == false)
                    break;

                // iSendPos advances only after the interrupt has arrived for that packet.
                iSendPos += (uint)iRet;
                bolNext = ((iSendPos) < ilength) ? true : false;
                // After the final data packet, one more fixed frame is sent, and it also has to be
                // answered by an interrupt before the loop ends.
                if (bolNext == false)
                {
                    send[iIndex, 0] = "0";
                    send[iIndex, 1] = string.Format("0x03,0xA3,0x21,0x00,0xC3{0}", string.Join("", Enumerable.Repeat(",0xFF", 31).ToArray()));
                    iIndex += 1;
                    GBV.Globe_M[iDev].DCS.vbDecode(iIndex, send);
                    Tool.ClearBuff(out iIndex, out send);

                    iChk = 10000;
                    bPullup = GBV.Globe_M[iDev]._Protocol_.Wait_INT_Even(ref iChk);
                    if (bPullup == false)
                        break;
                }

                long iPercentage = (((iSendPos) * 100) / ilength);
                System.Console.Write(string.Format("", iPercentage.ToString()));
            } while (bolNext);
            System.Console.Write("\n");

            // The interrupt is disabled however the loop ended.
            GBV.Globe_M[iDev]._Protocol_.SetBridge_INT_Status(PROTOCOL_DEFAULT.GPIO_INT_TYPE.INT_DISABLE);
            return bPullup;
        }
        /// <summary>
        /// Builds packets the same way as the I2C variant, but pacing comes from delays queued into
        /// each batch instead of interrupt waits, and the method returns true unconditionally.
        /// </summary>
        bool HID_StartProgramCode(int iCodeType, ref string strErrCode)
        {
            int iRet = 0;
            bool bolNext = true;
            int iIndex = 0;
            string[,] send = new string[20, 2];
            uint iSendPos = 0;
            int ilength = GBV.Firmware_M[iDev].CodeBlock[iCodeType].OneBlockData.Length;
           
            do
            {
                GBV.Globe_M[iDev]._Protocol_.WriteData(ref iIndex, ref send, iCodeType, (int)iSendPos, iMaxPacketSize, ref iRet);
                if ((iSendPos + iRet) >= ilength)   //Avoid AP mode occure timeout.
                {
                    int ilast = iMaxPacketSize - iRet;
                    var lis = new List<string>();
                    lis.AddRange(send[iIndex - 1, 1].Split(','));
                    lis[2] = "0x21";
                    lis.AddRange(Enumerable.Repeat("0xFF", ilast).ToArray());
                    send[iIndex - 1, 1] = string.Join(",", lis.ToArray());
                    // On this path the closing frame goes into the same batch as the final packet,
                    // separated by a 10 ms delay, instead of being sent and answered on its own.
                    GBV.Globe_M[iDev]._Protocol_.Set_Delay_ms(ref iIndex, ref send, "10");
                    send[iIndex ,0] = "0";
                    send[iIndex, 1] = string.Format("0x03,0xA3,0x21,0x00,0xC3{0}", string.Join("", Enumerable.Repeat(",0xFF", 31).ToArray()));
                   iIndex += 1;
                }

                iSendPos += (uint)iRet;
                // The longer delay falls on the first packet and then every 512 bytes: with full
                // 32-byte chunks, iSendPos of 32, 544 and 1056 gives (iSendPos - 32) % 512 == 0
                // and 5 ms, and all other packets get 1 ms.
                string iDelay_ms = (((iSendPos) - iMaxPacketSize) % 512 == 0) ? "5" : "1";
                GBV.Globe_M[iDev]._Protocol_.Set_Delay_ms(ref iIndex, ref send, iDelay_ms);
                GBV.Globe_M[iDev].DCS.vbDecode(iIndex, send);
                Tool.ClearBuff(out iIndex, out send);
                bolNext = ((iSendPos) < ilength) ? true : false;

                long iPercentage = (((iSendPos) * 100) / ilength);
                System.Console.Write(string.Format("", iPercentage.ToString()));

            } while (bolNext);
            System.Console.Write("\n");
            return true;
        }

        //FW Checksum====================================
        public override bool IsVerifyCodeSame(DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def.DevObject obj, FirmwareUpgrade.HEX HexCodeType, ref string strmessage)
        {
            // Returns true when the device checksum for the block matches the hex block's
            // Block_Checksum, whatever the canUpgrade name suggests; only APCode and DataCode are
            // handled, and any other type returns false. Mismatch details are appended only when
            // strmessage is not null, and a line break is always appended at the end.
            int iIC_Counts = 1;
            int[] FW_Verify = new int[iIC_Counts];
            bool canUpgrade = false;

            if (HexCodeType == FirmwareUpgrade.HEX.APCode)
            {
                int iVerifyCode32 = GBV.Firmware_M[iDev].CodeBlock[(int)HexCodeType].Block_Checksum;
                // iIC_Counts of 1 means exactly one checksum in the device reply must match.
                canUpgrade = CompareVerifyCode(iIC_Counts, iVerifyCode32, HexCodeType, out FW_Verify);
                if ((strmessage != null) && (!canUpgrade))
                {
                    for (int i = 0; i < FW_Verify.Length; i++)
                    {
                        strmessage += string.Format("[{0}] \r\nFW : 0x{1:X}, Hex : 0x{2:X}", HexCodeType, FW_Verify[i], GBV.Firmware_M[iDev].CodeBlock[(int)HexCodeType].Block_Checksum);
                        if (FW_Verify[i] != GBV.Firmware_M[iDev].CodeBlock[(int)HexCodeType].Block_Checksum)
                            strmessage += string.Format("[{0}] \r\nChecksum not match!\r\n", HexCodeType);
                    }
                }
            }
            else if (HexCodeType == FirmwareUpgrade.HEX.DataCode)
            {
                int iVerifyCode32 = GBV.Firmware_M[iDev].CodeBlock[(int)HexCodeType].Block_Checksum;
                canUpgrade = CompareVerifyCode(iIC_Counts, iVerifyCode32, HexCodeType, out FW_Verify);
                if ((strmessage != null) && (!canUpgrade))
                {
                    for (int i = 0; i < FW_Verify.Length; i++)
                    {
                        strmessage += string.Format("[{0}] \r\nFW : 0x{1:X}, Hex : 0x{2:X}\r\n", HexCodeType, FW_Verify[i], GBV.Firmware_M[iDev].CodeBlock[(int)HexCodeType].Block_Checksum);
                        if (FW_Verify[i] != GBV.Firmware_M[iDev].CodeBlock[(int)HexCodeType].Block_Checksum)
                            strmessage += string.Format("[{0}] \r\nChecksum not match!\r\n", HexCodeType);
                    }
                }
            }
            strmessage += "\r\n";

            return canUpgrade;
        }

        protected override bool CompareVerifyCode(int iIC_Counts, long HexVerifyCode, FirmwareUpgrade.HEX _Hex, out int[] FWVerifyCode)
        {
            // Picks the read command from device mode and block type: in AP mode, AP code uses
            // ReadChecksum_C7 and data code uses ReadChecksum_CA; outside AP mode, C7 is used for
            // every block type.
            string strRet = "";

            if (GBV.Globe_M[iDev]._DeviceMain_.GetDevMode(GBV.TPStudio.FW_MODE.AP_MODE))
            {
                if (_Hex == HEX.APCode)
                {
                    GBV.Globe_M[iDev]._Protocol_.ReadChecksum_C7(500, out strRet);
                }
                else if (_Hex == HEX.DataCode)
                {
                    GBV.Globe_M[iDev]._Protocol_.ReadChecksum_CA(out strRet);
                }
            }
            else
            {
                GBV.Globe_M[iDev]._Protocol_.ReadChecksum_C7(500, out strRet);
            }

            // The reply is split on spaces, empty tokens are dropped and each token is parsed as
            // hexadecimal, so "00001A2B" becomes 0x1A2B; a token that is not hex makes
            // Convert.ToInt32 throw a FormatException.
            var strsplit = strRet.Split(' ');
            FWVerifyCode = strsplit.Where(x => !string.IsNullOrEmpty(x))
                                  .Select(x => Convert.ToInt32(x, 16))
                                  .ToArray(); //Match String Pattern

            // The match count must equal iIC_Counts exactly: with expected 0x1A2B and iIC_Counts
            // 1, a reply "1A2B" passes, while "1A2B 1A2B" (two matches) or a reply with no tokens
            // fails.
            var verify = FWVerifyCode.Where(item => item.Equals((int)HexVerifyCode));
            return verify.Count() == iIC_Counts;
        }
        #endregion  
    }
}
