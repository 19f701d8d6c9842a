/*
 * Reads identification and panel layout data from a connected touch controller over protocol V6
 * and sizes the shared per-device buffers from it. It also powers the link down on disconnect.
 * Both overrides work on the global per-device slots indexed by iDev: the protocol object sends
 * the commands, and the results go into the panel info, console text, CDC buffers, paint and
 * firmware settings. Get_IC_Information reads the version data in a fixed order. UpdatePanelInfo
 * then parses the panel info response, and the protocol version read first decides whether block
 * numbers and block CRCs are read at all.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;
using DrariTra.Protocol;
using static DrariTra.Protocol.CMD_V6;
using static DrariTra.Protocol.PROTOCOL_DEFAULT;
using Field = DrariTra.Robot.FieldVariable;
using GBV = GlobeVariable;
using _TPST_ = GlobeVariable.GBV.TPStudio;
using DrariTra;

namespace DevInterface
{
    /// <summary>
    /// Protocol-V6 specialisation of DeviceMain; every operation reads and writes the global slots
    /// at the index passed to the constructor.
    /// </summary>
    public class DeviceMain_V6 : DeviceMain
    {
        /// <summary>
        /// Index into every GBV.GBV per-device collection (Globe_M, CDC_M, SenTest_M and the rest)
        /// used by this instance; it is fixed once the object is built.
        /// </summary>
        private int iDev;
        public DeviceMain_V6(int inIndex)
            : base(inIndex)
        {
            this.iDev = inIndex;
        }

        #region OVERRIDE_OPERATIONS

        /// <summary>
        /// Returns true on every path. Disconnecting only changes device state; there is no failure
        /// for the caller to report.
        /// </summary>
        public override bool vbDisConnect()
        {
            bool bRes = true;
            // Does nothing when no USB device is listed, so calling this with nothing attached is
            // harmless.
            if (USBHID.lsMain_USBDevInfo.Count > 0)
            {
                // At the FPC sensor-test station the touch mode is left as is; at any other
                // station the device is switched back to normal mode before the protocol is reset.
                if (GBV.GBV.SenTest_M[iDev].NowStation != GBV.GBV.SenTest.SensorTestStation.FPC)
                    GBV.GBV.Globe_M[iDev]._Protocol_.SetTouchMode(GBV.GBV.TPStudio.TouchMode.NormalMode, PROTOCOL_DEFAULT.CMD_Def._SWITCH.Dis);
                // Protocol state is reset after the touch-mode command, so that command still uses
                // the current protocol setup.
                GBV.GBV.Globe_M[iDev]._Protocol_.vfProtocolInit();
                // Only a USB bridge gets the power-off step and the fail-code decode.
                if (USBHID.lsMain_USBDevInfo[iDev].stDeviceType == USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE)
                {
                    int inFailCode = 0;
                    string[,] strFailMSG = new string[20, 2];
                    // Bridge power is cut in OP or RD GUI mode, or when sensor tests are not
                    // triggered by the bridge. Otherwise power stays on, and DCS.vbDecode still
                    // runs with the zero fail code.
                    if (GBV.GBV.Home.GUIMode == GBV.GBV.Home.enMode.OPMode || GBV.GBV.Home.GUIMode == GBV.GBV.Home.enMode.RDMode || !GBV.GBV.SenTest_S.bTriggerByBridge)
                    {
                        GBV.GBV.Globe_M[iDev]._Protocol_.SetBridgePwr_Dis(ref inFailCode, ref strFailMSG, "");
                    }
                    GBV.GBV.Globe_M[iDev].DCS.vbDecode(inFailCode, strFailMSG);
                }
            }
            return bRes;
        }

        /// <summary>
        /// Runs the identification commands in order: protocol, firmware, kernel, then either
        /// module/core (AP mode) or flash layout (BL mode), then tuning, and in AP mode panel info,
        /// modes and CRCs. Returns false early on a blank firmware version or an unknown MCU, and
        /// those early returns skip the final touch-mode reset. Otherwise the result comes only
        /// from the panel-info check.
        /// </summary>
        public override bool Get_IC_Information(bool bReadCRC_En, ref string strErrMessage)
        {
            GBV.GBV.TPConsole_M[iDev].strInforMessage = "";
            GBV.GBV.TPConsole_M[iDev].strErrorMessage = "";
            // A fresh BasePanelInfo replaces the old one, so the version lists filled below start
            // empty on each call.
            GBV.GBV.Globe_M[iDev].DevPanelInfo = new GBV.GBV.BasePanelInfo();
            int inFailcode = 0;
            string[,] strFail = new string[40, 2];
            string strTmp = "";
            int[] arResOut;
            bool bResult = true;

            //0x00 Protocal version
            GBV.GBV.Globe_M[iDev]._Protocol_.Get_ProtocolVersion(out arResOut);
            // Each response byte is shown as two-digit hex joined by dots, e.g. {3,3,2} gives
            // "0x03.0x03.0x02".
            strTmp = string.Join(".", arResOut.Select(x => string.Format("0x{0:X02}", x)).ToArray());
            GBV.GBV.TPConsole_M[iDev].strInforMessage += string.Format("[Protocol Version]\r\n{0}\r\n", strTmp);
            // Builds the enum name from the first three bytes as unpadded hex, e.g. {3,3,2} gives
            // "v332". A name not defined in Protocol_Ver maps to None, which fails the later ">
            // v331" checks.
            string strProtocalTemp = string.Format("v{0:X}{1:X}{2:X}", arResOut[0], arResOut[1], arResOut[2]);
            GBV.GBV.Globe_M[iDev].Protocol_VerNum = Enum.IsDefined(typeof(GBV.GBV.Protocol_Ver),strProtocalTemp) ? (GBV.GBV.Protocol_Ver)Enum.Parse(typeof(GBV.GBV.Protocol_Ver), strProtocalTemp) : GBV.GBV.Protocol_Ver.None;

            //0x01 Firmware version
            GBV.GBV.Globe_M[iDev].DevPanelInfo.FirmwareVer.Clear();
            GBV.GBV.Globe_M[iDev]._Protocol_.Get_FirmwareVersion(out arResOut);
            GBV.GBV.Globe_M[iDev].DevPanelInfo.FirmwareVer.AddRange(arResOut);
            strTmp = string.Join(".", arResOut.Select(x => string.Format("0x{0:X02}", x)).ToArray());
            GBV.GBV.TPConsole_M[iDev].strInforMessage += string.Format("[Firmware Version]\r\n{0}\r\n", strTmp);
            GBV.GBV.myconsole.Write("===> Firmware Version : {0}\r\n", strTmp);

            // A byte sum of zero, such as an all-zero response, is treated as a firmware mismatch
            // and stops the whole read.
            if (arResOut.Sum() == 0)
            {
                strErrMessage += string.Format("Firmware Version not match!!\r\n", strTmp);

                GBV.GBV.TPConsole_M[iDev].strInforMessage += string.Format("Firmware Version not match!!\r\n", strTmp);

                return false;
            }

            //0x02 Kernel version
            GBV.GBV.Globe_M[iDev]._Protocol_.Get_KernelVersion(out arResOut);
            GBV.GBV.Globe_M[iDev].DevPanelInfo.KernelVer.AddRange(arResOut);
            // The MCU id is little-endian across the first two kernel bytes, e.g. bytes 0x34, 0x12
            // give 0x1234, and strKerTmp becomes "1234".
            GBV.GBV.Globe_M[iDev].DevPanelInfo.MCU = (arResOut[1] << 8) + arResOut[0];
            strTmp = string.Format("0x{0:X02}.0x{1:X02}", arResOut[0], arResOut[1]);
            GBV.GBV.TPConsole_M[iDev].strInforMessage += string.Format("[Kernel Version]\r\n{0}\r\n", strTmp);
            string strKerTmp = string.Format("{0:X2}{1:X2}", arResOut[1], arResOut[0]);
            GBV.GBV.SenTest_M[iDev].strIC = strKerTmp;

            GBV.GBV.Home_M[iDev].NowConnectedMCU = ((arResOut[1] << 8) + arResOut[0]);

            // The MCU must be a defined V6_MCU value; otherwise the read stops, and strErrMessage
            // and the console get the hex id.
            if (!Enum.IsDefined(typeof(GBV.GBV.V6_MCU),GBV.GBV.Home_M[iDev].NowConnectedMCU))
            {
                strErrMessage += string.Format("MCU not match!! =>IC:{0}\r\n", strKerTmp);
                GBV.GBV.TPConsole_M[iDev].strInforMessage += string.Format("MCU not match!! {0}\r\n", strKerTmp);
                return false;
            }

            // NowDeviceFW_Mode is a global mode, not a per-device value; it picks between the AP
            // and the BL reads.
            if (GBV.GBV.TPStudio.NowDeviceFW_Mode == GBV.GBV.TPStudio.FW_MODE.AP_MODE)
            {
                //0x03 Module name
                strTmp = "";
                // The module name is taken from bytes 6 to 31 of the kernel-version response still
                // held in arResOut. So that response must be at least 32 ints long in AP mode.
                GBV.GBV.Globe_M[iDev].DevPanelInfo.ModuleName.AddRange(arResOut.ToList().GetRange(6, 26));
                // Zero bytes are skipped rather than ending the string, so padding anywhere in the
                // field is dropped.
                for (int i = 6; i < 32; i++)
                {
                    if (arResOut[i] != 0)
                        strTmp += Convert.ToChar(arResOut[i]);
                }
                GBV.GBV.TPConsole_M[iDev].strInforMessage += string.Format("[Module name]\r\n{0}\r\n", strTmp);

                //0x04  Core version
                GBV.GBV.Globe_M[iDev]._Protocol_.Get_CoreVersion(out arResOut);
                GBV.GBV.Globe_M[iDev].DevPanelInfo.CoreVersion.AddRange(arResOut);
                strTmp = string.Join(".", arResOut.Select(x => string.Format("0x{0:X02}", x)).ToArray());
                GBV.GBV.TPConsole_M[iDev].strInforMessage += string.Format("[Core Version]\r\n{0}\r\n", strTmp);
            }
            else if (GBV.GBV.TPStudio.NowDeviceFW_Mode == GBV.GBV.TPStudio.FW_MODE.BL_MODE)
            {
                // In bootloader mode the same kernel response is read for flash layout: bytes 4,
                // 3, 2 are printed high to low as the start address, and the size is 64 * 2^byte5,
                // e.g. byte5 = 4 gives 1024 bytes.
                strTmp = string.Format("DataFlash_StartAddr : 0x{0:X02}{1:X02}{2:X02}\r\nFlash Size : {3}bytes\r\n", arResOut[4], arResOut[3], arResOut[2], 64d * Math.Pow(2, arResOut[5]));
                GBV.GBV.TPConsole_M[iDev].strInforMessage += string.Format("[Flash] \r\n{0}\r\n", strTmp);
            }
            //0x06  Tuning version
            GBV.GBV.Globe_M[iDev]._Protocol_.Get_TuningVersion(ref inFailcode, ref strFail, out arResOut);
            GBV.GBV.Globe_M[iDev].DevPanelInfo.TuningVersion.AddRange(arResOut);
            strTmp = string.Join(".", arResOut.Select(x => string.Format("0x{0:X02}", x)).ToArray());
            GBV.GBV.TPConsole_M[iDev].strInforMessage += string.Format("[Tuning Version]\r\n{0}\r\n", strTmp);

            if (GBV.GBV.TPStudio.NowDeviceFW_Mode == GBV.GBV.TPStudio.FW_MODE.AP_MODE)
            {
                //0x10 Panel Info
                GBV.GBV.Globe_M[iDev]._Protocol_.Get_PanelInfo(out arResOut);
                string strPanInf;
                // Panel-info failure is ANDed into bResult, so an invalid channel count or key
                // read makes the whole method return false while still appending the text.
                bResult &= UpdatePanelInfo(out strPanInf, arResOut);
                GBV.GBV.TPConsole_M[iDev].strInforMessage += strPanInf;

                //0x14 firmware mode.
                GBV.GBV.Globe_M[iDev]._Protocol_.Get_FWSupportModes(ref inFailcode, ref strFail, out arResOut);
                // The supported-mode count is stored as the constant 3; only byte 2 of the
                // response is used, as the current mode.
                GBV.GBV.TuningVariable.inFWSupportModes = 3;

                GBV.GBV.TuningVariable.inFWCurrentMode = arResOut[2];

                //0x11 Current mode CRC.
                GBV.GBV.Globe_M[iDev]._Protocol_.Get_Multi_FWMode_Check(out arResOut);
                string strTemp_CRC;
                // The CRC text is read separately, one value per chip count, and is matched below
                // by position against the mode-check entries.
                GBV.GBV.Globe_M[iDev]._Protocol_.Read_AP_CRC_C7(GBV.GBV.Firmware_M[iDev].iIC_Counts, out strTemp_CRC);

                string[] arTemp_CRC = strTemp_CRC.Split(' ');
                // Splitting on spaces and dropping empty pieces tolerates repeated or trailing
                // spaces; each remaining piece is parsed as hex, e.g. "1A2B 3C4D " gives {0x1A2B,
                // 0x3C4D}.
                int[] arTool = arTemp_CRC.Where(x => !string.IsNullOrEmpty(x))
                       .Select(x => Convert.ToInt32(x, 16))
                       .ToArray();

                string strWork = "", strCRC_WORK = "";
                // The mode-check response is read in pairs: the first int of each pair is the
                // mode, and its CRC is arTool[i/2]. Only the first pair is labelled Master and
                // every later pair Slave; e.g. a length-4 response yields Master with arTool[0]
                // and Slave with arTool[1].
                for (int i = 0; i < arResOut.Length; i += 2)
                {
                    //Decode
                    _TPST_._IC_STATUS_ stMode = new _TPST_._IC_STATUS_();
                    stMode.ObjType = i == 0 ? PROTOCOL_DEFAULT.CMD_Def.DevObject.Master : PROTOCOL_DEFAULT.CMD_Def.DevObject.Slave;
                    stMode.MODE = (_TPST_.FW_MODE)arResOut[i];
                    stMode.CRC = arTool[i / 2];
                    strWork += string.Format("{0} : {1}\r\n", stMode.ObjType, stMode.MODE);
                    strCRC_WORK += string.Format("{0} : 0x{1:X4}\r\n", stMode.ObjType, stMode.CRC);
                }
                GBV.GBV.TPConsole_M[iDev].strInforMessage += string.Format("\r\n[Current Mode]\r\n{0}\r\n", strWork);
                GBV.GBV.TPConsole_M[iDev].strInforMessage += string.Format("[FW CRC]\r\n{0}\r\n", strCRC_WORK);


                // Block CRCs exist only above protocol v331, and the caller must also ask for them
                // through bReadCRC_En.
                if (GBV.GBV.Globe_M[iDev].Protocol_VerNum > GBV.GBV.Protocol_Ver.v331)
                {
                    //Block CRC read.
                    if (bReadCRC_En)
                    {
                        // Blocks are read from 1 up to BlockNumber - 1, e.g. BlockNumber 4 reads
                        // blocks 1, 2 and 3. BlockNumber comes from UpdatePanelInfo above, so
                        // panel info must be parsed first.
                        for(int iRead_CRC = 1; iRead_CRC < GBV.GBV.Firmware_M[iDev].BlockNumber; iRead_CRC++)
                        {
                            // Each CRC is printed high byte first from a two-byte little-endian
                            // reply. A failed read logs a timeout for that block and the loop
                            // continues.
                            if (GBV.GBV.Globe_M[iDev]._Protocol_.ReadBlockCRC(iRead_CRC, out arResOut))
                                GBV.GBV.TPConsole_M[iDev].strInforMessage +=
                                    string.Format("Block_{0} CRC : 0x{1:X2}{2:X2}\r\n", iRead_CRC, arResOut[1], arResOut[0]);
                            else
                                GBV.GBV.TPConsole_M[iDev].strInforMessage +=
                                    string.Format("Block_{0} Timeout.", iRead_CRC);
                        }

                    }

                }
            }

            // Returns the device to normal touch mode after the information commands, on every
            // path that reaches the end.
            GBV.GBV.Globe_M[iDev]._Protocol_.SetTouchMode(GBV.GBV.TPStudio.TouchMode.NormalMode, PROTOCOL_DEFAULT.CMD_Def._SWITCH.Dis);
            return bResult;
        }
        /// <summary>
        /// Parses the panel-info response into the protocol value table and the shared CDC, paint
        /// and firmware settings. It builds the console text and, when the layout is valid,
        /// allocates every raw-data buffer to the new channel and key counts.
        /// </summary>
        private bool UpdatePanelInfo(out string strOut, int[] ReturnValue)
        {
            bool bResult = true;
            strOut = "";
            // Every enum_PANEL_INFO value is used directly as an index into ReturnValue, so the
            // response must be longer than the largest value in the enum.
            foreach (enum_PANEL_INFO item in (enum_PANEL_INFO[])Enum.GetValues(typeof(enum_PANEL_INFO)))
            {
                GBV.GBV.Globe_M[iDev]._Protocol_.SetVal(item, ReturnValue[((int)item)]);
            }
            // The channel count is big-endian across the H and L entries, e.g. H = 0x01, L = 0x20
            // gives 288.
            GBV.GBV.CDC_M[iDev].iAA_RawData_X = (GBV.GBV.Globe_M[iDev]._Protocol_.GetVal(enum_PANEL_INFO.PANEL_INF_AA_XchNum_H) << 8) + GBV.GBV.Globe_M[iDev]._Protocol_.GetVal(enum_PANEL_INFO.PANEL_INF_AA_XchNum_L);
            // Counts above 512 are forced to 0, and a zero X or Y count clears bResult, which
            // later stops buffer allocation and key parsing.
            GBV.GBV.CDC_M[iDev].iAA_RawData_X = GBV.GBV.CDC_M[iDev].iAA_RawData_X > 512 ? 0 : GBV.GBV.CDC_M[iDev].iAA_RawData_X;
            bResult &= GBV.GBV.CDC_M[iDev].iAA_RawData_X == 0 ? false : true;
            GBV.GBV.CDC_M[iDev].iAA_RawData_Y = (GBV.GBV.Globe_M[iDev]._Protocol_.GetVal(enum_PANEL_INFO.PANEL_INF_AA_YchNum_H) << 8) + GBV.GBV.Globe_M[iDev]._Protocol_.GetVal(enum_PANEL_INFO.PANEL_INF_AA_YchNum_L);
            GBV.GBV.CDC_M[iDev].iAA_RawData_Y = GBV.GBV.CDC_M[iDev].iAA_RawData_Y > 512 ? 0 : GBV.GBV.CDC_M[iDev].iAA_RawData_Y;
            bResult &= GBV.GBV.CDC_M[iDev].iAA_RawData_Y == 0 ? false : true;

            strOut += string.Format("\r\n[Panel Information]\r\n");
            strOut += string.Format(string.Format("X resolution : {0:D}\r\n", (GBV.GBV.Globe_M[iDev]._Protocol_.GetVal(enum_PANEL_INFO.PANEL_INF_X_Res_H) << 8) + GBV.GBV.Globe_M[iDev]._Protocol_.GetVal(enum_PANEL_INFO.PANEL_INF_X_Res_L)));
            strOut += string.Format(string.Format("Y resolution : {0:D}\r\n", (GBV.GBV.Globe_M[iDev]._Protocol_.GetVal(enum_PANEL_INFO.PANEL_INF_Y_Res_H) << 8) + GBV.GBV.Globe_M[iDev]._Protocol_.GetVal(enum_PANEL_INFO.PANEL_INF_Y_Res_L)));
            strOut += string.Format(string.Format("AA X Channel : {0:D}\r\n", GBV.GBV.CDC_M[iDev].iAA_RawData_X));
            strOut += string.Format(string.Format("AA Y Channel : {0:D}\r\n", GBV.GBV.CDC_M[iDev].iAA_RawData_Y));
            // Mutual point count and the Sx/Sy channel counts copy the checked values, so a
            // rejected axis leaves them at 0.
            GBV.GBV.CDC_M[iDev].iAA_MutualRawData_Points = GBV.GBV.CDC_M[iDev].iAA_RawData_X * GBV.GBV.CDC_M[iDev].iAA_RawData_Y;
            GBV.GBV.CDC_M[iDev].iSxChannel = GBV.GBV.CDC_M[iDev].iAA_RawData_X;
            GBV.GBV.CDC_M[iDev].iSyChannel = GBV.GBV.CDC_M[iDev].iAA_RawData_Y;
            GBV.GBV.CDC_M[iDev].iKeyAmounts = GBV.GBV.Globe_M[iDev]._Protocol_.GetVal(enum_PANEL_INFO.TouchKey_Num);
            GBV.GBV.Paint_M[iDev].iKeyAmounts = GBV.GBV.CDC_M[iDev].iKeyAmounts;
            GBV.GBV.Paint_M[iDev].iMaxTouchPoint = GBV.GBV.Globe_M[iDev]._Protocol_.GetVal(enum_PANEL_INFO.MaxFingerPoint);
            GBV.GBV.Firmware_M[iDev].iIC_Counts = GBV.GBV.Globe_M[iDev]._Protocol_.GetVal(enum_PANEL_INFO.Chip_Counts);
            strOut += string.Format(string.Format("Chip Counts : {0}\r\n", GBV.GBV.Firmware_M[iDev].iIC_Counts));
            {
                int tmpVal = GBV.GBV.Globe_M[iDev]._Protocol_.GetVal(enum_PANEL_INFO.MODESWITCH_SUPPORT_MODE);
                // The enabled-mode count is capped at 3, matching the fixed support count set in
                // Get_IC_Information.
                GBV.GBV.TuningVariable.inFWEnabledMode = tmpVal > 3 ? 3 : tmpVal;
                tmpVal = GBV.GBV.Globe_M[iDev]._Protocol_.GetVal(enum_PANEL_INFO.Report_Format);
                // An undefined format value makes Enum.GetName return null, which prints as an
                // empty name.
                strOut += string.Format(string.Format("Report Format : {0}\r\n\n", Enum.GetName(typeof(ReportFormat), tmpVal)));

                //获取wafer die number(文件名里面的扩展码)
                tmpVal = GBV.GBV.Globe_M[iDev]._Protocol_.GetVal(enum_PANEL_INFO.DieNum);
                GBV.GBV.CDC_M[iDev].iDieNum = tmpVal;

                //Get Block Number
                if (GBV.GBV.Globe_M[iDev].Protocol_VerNum > GBV.GBV.Protocol_Ver.v331)
                {
                    // BlockNumber is updated only above v331; on older protocols the earlier value
                    // stays.
                    GBV.GBV.Firmware_M[iDev].BlockNumber = GBV.GBV.Globe_M[iDev]._Protocol_.GetVal(enum_PANEL_INFO.BlockNumber);
                    strOut += string.Format("BlockNumber : {0}\r\n", GBV.GBV.Firmware_M[iDev].BlockNumber);
                }

                if (GBV.GBV.CDC_M[iDev].iKeyAmounts > 0)
                {
                    int[] arResOut;
                    // GetKeyInfo is called whenever keys are reported, but its result is parsed
                    // only if every check so far, including the channel counts, has passed.
                    bResult &= GBV.GBV.Globe_M[iDev]._Protocol_.GetKeyInfo(out arResOut);
                    if (bResult)
                    {
                        PROTOCOL_DEFAULT.CMD_Def.enKey_Mode keymode = (PROTOCOL_DEFAULT.CMD_Def.enKey_Mode)arResOut[0];
                        // The key area width and height are little-endian pairs at bytes 1-2 and
                        // 3-4; byte 0 is the key mode.
                        int keyX = (arResOut[2] << 8) + arResOut[1],
                            keyY = (arResOut[4] << 8) + arResOut[3];

                        List<PROTOCOL_DEFAULT.CMD_Def._Key_Template_> KeyStruct = new List<PROTOCOL_DEFAULT.CMD_Def._Key_Template_>();
                        for (int i = 0; i < GBV.GBV.CDC_M[iDev].iKeyAmounts; i++)
                        {
                            // Each key has a five-byte record starting at byte 6, and the first
                            // four bytes are read as x and y little-endian. E.g. key i = 1 reads x
                            // from bytes 11-12 and y from 13-14, and gets number 2.
                            int keyValue_x = (arResOut[7 + (i * 5)] << 8) + arResOut[6 + (i * 5)],
                                keyValue_y = (arResOut[9 + (i * 5)] << 8) + arResOut[8 + (i * 5)];
                            Point keyValue = new Point(keyValue_x, keyValue_y);
                            KeyStruct.Add(new PROTOCOL_DEFAULT.CMD_Def._Key_Template_(i + 1, keyValue, keyX, keyY));
                        }
                        GBV.GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo = new PROTOCOL_DEFAULT._Key_Prototype_(keymode, KeyStruct);
                        // This stores the parsed positions as an array of the same length.
                        GBV.GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo.Key_ScreenPosition = KeyStruct.ToArray();
                    }
                }
                else
                {
                    // With no keys the mode is NO_Key and the key list is null, so code reading
                    // key positions must check the mode first.
                    GBV.GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo = new PROTOCOL_DEFAULT._Key_Prototype_(PROTOCOL_DEFAULT.CMD_Def.enKey_Mode.NO_Key, null);
                }

                strOut += string.Format("Support {0:D} Fingers\r\nSupport {1:D} Touch Keys\r\n", GBV.GBV.Paint_M[iDev].iMaxTouchPoint, GBV.GBV.Paint_M[iDev].iKeyAmounts);
                // The key mode line is printed only when keys exist, since g_KeyInfo may hold no
                // usable key data otherwise.
                if (GBV.GBV.Paint_M[iDev].iKeyAmounts > 0)
                    strOut += string.Format("Key Mode : ({0})\r\n\n", GBV.GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo.Key_Mode);


                // Buffers are reallocated only for a valid layout; on failure the previous arrays
                // remain.
                if (bResult)
                {
                    //Initial Mutual

                    if (GBV.GBV.Globe_M[iDev]._CDCTool_.IsHW_Key(GBV.GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo.Key_Mode))
                    {
                        // Hardware-key panels get one extra Y column in the live mutual buffer
                        // only; the Max, Min, Delta, Signal and 1stFrame buffers stay at X by Y.
                        GBV.GBV.CDC_M[iDev].iMutualRawData = new int[GBV.GBV.CDC_M[iDev].iAA_RawData_X, GBV.GBV.CDC_M[iDev].iAA_RawData_Y + 1];
                    }
                    else
                    {
                        GBV.GBV.CDC_M[iDev].iMutualRawData = new int[GBV.GBV.CDC_M[iDev].iAA_RawData_X, GBV.GBV.CDC_M[iDev].iAA_RawData_Y];
                    }
                    GBV.GBV.CDC_M[iDev].iMutualRawData_Max = new int[GBV.GBV.CDC_M[iDev].iAA_RawData_X, GBV.GBV.CDC_M[iDev].iAA_RawData_Y];
                    GBV.GBV.CDC_M[iDev].iMutualRawData_Min = new int[GBV.GBV.CDC_M[iDev].iAA_RawData_X, GBV.GBV.CDC_M[iDev].iAA_RawData_Y];
                    GBV.GBV.CDC_M[iDev].iMutualRawData_Delta = new int[GBV.GBV.CDC_M[iDev].iAA_RawData_X, GBV.GBV.CDC_M[iDev].iAA_RawData_Y];
                    GBV.GBV.CDC_M[iDev].iMutualRawData_Signal = new int[GBV.GBV.CDC_M[iDev].iAA_RawData_X, GBV.GBV.CDC_M[iDev].iAA_RawData_Y];
                    GBV.GBV.CDC_M[iDev].iMutualRawData_1stFrame = new int[GBV.GBV.CDC_M[iDev].iAA_RawData_X, GBV.GBV.CDC_M[iDev].iAA_RawData_Y];
                    // Key buffers start at int.MinValue, except Min which starts at int.MaxValue,
                    // so the first real sample replaces any running maximum or minimum.
                    GBV.GBV.CDC_M[iDev].iMutualKeyRawData = new int[GBV.GBV.CDC_M[iDev].iKeyAmounts].Select(x => int.MinValue).ToArray();
                    GBV.GBV.CDC_M[iDev].iMutualKeyRawData_Max = new int[GBV.GBV.CDC_M[iDev].iKeyAmounts].Select(x => int.MinValue).ToArray();
                    GBV.GBV.CDC_M[iDev].iMutualKeyRawData_Min = new int[GBV.GBV.CDC_M[iDev].iKeyAmounts].Select(x => int.MaxValue).ToArray();
                    GBV.GBV.CDC_M[iDev].iMutualKeyRawData_Signal = new int[GBV.GBV.CDC_M[iDev].iKeyAmounts].Select(x => int.MinValue).ToArray();
                    GBV.GBV.CDC_M[iDev].iMutualKeyRawData_1stFrame = new int[GBV.GBV.CDC_M[iDev].iKeyAmounts].Select(x => int.MinValue).ToArray();

                    foreach (GBV.GBV.CDC.enSelf inMode in ThirdPartyTools.EnumTool.EnumToList<GBV.GBV.CDC.enSelf>())
                    {
                        //Initial Self
                        int inDefaultCount = inMode == GBV.GBV.CDC.enSelf.Drive ? GBV.GBV.CDC_M[iDev].iAA_RawData_Y : GBV.GBV.CDC_M[iDev].iAA_RawData_X;

                        // Self Delta and 1stFrame start at int.MaxValue, unlike the mutual arrays,
                        // and Signal starts at zero.
                        GBV.GBV.CDC_M[iDev].iSelfRawData[(int)inMode] = new int[inDefaultCount].Select(x => int.MinValue).ToArray();
                        GBV.GBV.CDC_M[iDev].iSelfRawData_Max[(int)inMode] = new int[inDefaultCount].Select(x => int.MinValue).ToArray();
                        GBV.GBV.CDC_M[iDev].iSelfRawData_Min[(int)inMode] = new int[inDefaultCount].Select(x => int.MaxValue).ToArray();
                        GBV.GBV.CDC_M[iDev].iSelfRawData_Delta[(int)inMode] = new int[inDefaultCount].Select(x => int.MaxValue).ToArray();
                        GBV.GBV.CDC_M[iDev].iSelfRawData_1stFrame[(int)inMode] = new int[inDefaultCount].Select(x => int.MaxValue).ToArray();
                        GBV.GBV.CDC_M[iDev].iSelfRawData_Signal[(int)inMode] = new int[inDefaultCount];
                        // Drive self-key arrays hold one entry, and the other mode holds one per
                        // touch key.
                        inDefaultCount = inMode == GBV.GBV.CDC.enSelf.Drive ? 1 : GBV.GBV.CDC_M[iDev].iKeyAmounts;

                        GBV.GBV.CDC_M[iDev].iSelfKeyRawData[(int)inMode] = new int[inDefaultCount].Select(x => int.MinValue).ToArray();
                        GBV.GBV.CDC_M[iDev].iSelfKeyRawData_Max[(int)inMode] = new int[inDefaultCount].Select(x => int.MinValue).ToArray();
                        GBV.GBV.CDC_M[iDev].iSelfKeyRawData_Min[(int)inMode] = new int[inDefaultCount].Select(x => int.MaxValue).ToArray();
                        GBV.GBV.CDC_M[iDev].iSelfKeyRawData_Signal[(int)inMode] = new int[inDefaultCount].Select(x => int.MaxValue).ToArray();
                        GBV.GBV.CDC_M[iDev].iSelfKeyRawData_1stFrame[(int)inMode] = new int[inDefaultCount].Select(x => int.MaxValue).ToArray();
                        GBV.GBV.CDC_M[iDev].iSelfKeyRawData_Delta[(int)inMode] = new int[inDefaultCount];
                    }
                    // The main form is told to add the panel-information test item only after all
                    // buffers are sized.
                    MyTool.Tool.SendMessage(GBV.GBV.Globe.MainFormHandle, Field.Form_0_WM_ID.WM_USER_ADD_TEST_ITEM, (IntPtr)Mainform.enum_ADD_TEST_ITEM.PANEL_Information, "");
                }
                else
                {
                    // The failure note is appended to the same text, so the console shows the
                    // parsed values followed by the error.
                    strOut += string.Format("(PanelInfo Error) Please Check FW!!\r\n\n");
                }
                return bResult;
            }
        }   
        #endregion //OVERRIDE_OPERATIONS
    }
}
