/*
 * Connects to and disconnects from one V3-protocol touch device, identified by the index iDev into
 * the shared per-device arrays in GlobeVariable.GBV (Globe_M, TPConsole_M, CDC_M, Paint_M,
 * SenTest_M, Home_M). Get_IC_Information first reads the protocol, firmware and kernel versions
 * and checks that the MCU is known. In AP mode it then reads the module name, core version and
 * checksums, fetches the raw panel-info buffer and hands it to UpdatePanelInfo. UpdatePanelInfo
 * stores every panel-info value in the protocol object, checks the channel counts, builds the key
 * layout and sizes the CDC raw-data buffers. vbDisConnect sends a bridge power-off command when
 * one applies, then resets the protocol state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace DevInterface
{
    /// <summary>
    /// V3 specialisation of DeviceMain; every member reads and writes global per-device state at
    /// slot iDev rather than fields of its own.
    /// </summary>
    public class DeviceMain_V3 : DeviceMain
    {
        /// <summary>
        /// Slot index shared with the base constructor; selects this device in lsMain_USBDevInfo
        /// and in every GBV ..._M array.
        /// </summary>
        private int iDev;

        public DeviceMain_V3(int inIndex)
            : base(inIndex)
        {
            this.iDev = inIndex;
        }

        /// <summary>
        /// For USB bridge devices it builds a power-off command only in OP or RD GUI mode, or when
        /// tests are not triggered by the bridge. Otherwise inCmdLen stays 0 and vbDecode receives
        /// an empty table. The return value is vbDecode's result, or true when no device is listed.
        /// </summary>
        public override bool vbDisConnect()
        {
            bool re_val = true;
            int inCmdLen = 0;
            // Command table of up to 20 entries with two strings each, filled by SetBridgePwr_Dis;
            // inCmdLen reports how many entries were used.
            string[,] strCmd = new string[20, 2];
            // Guards the lsMain_USBDevInfo[iDev] lookup below when no USB device has been
            // enumerated.
            if (DrariTra.USBHID.lsMain_USBDevInfo.Count == 0)
            {
                return re_val;
            }
            if (DrariTra.USBHID.lsMain_USBDevInfo[iDev].stDeviceType == DrariTra.USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE)
            {
                if (GlobeVariable.GBV.Home.GUIMode == GlobeVariable.GBV.Home.enMode.OPMode || GlobeVariable.GBV.Home.GUIMode == GlobeVariable.GBV.Home.enMode.RDMode || GlobeVariable.GBV.SenTest_S.bTriggerByBridge == false)
                {
                    GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetBridgePwr_Dis(ref inCmdLen, ref strCmd, null);
                }
            }
            // Runs even when no command was built, so non-bridge devices still go through decode
            // with a length of 0.
            re_val = GlobeVariable.GBV.Globe_M[iDev].DCS.vbDecode(inCmdLen, strCmd);
            // The protocol is reinitialised after decode whatever vbDecode returned.
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.vfProtocolInit();
            return re_val;
        }

        /// <summary>
        /// Console messages and DevPanelInfo are reset first, so the report reflects only this
        /// query. Returns false right away on an all-zero firmware version or an unknown MCU,
        /// appending the reason to strErrMessage without clearing it. After that, only
        /// UpdatePanelInfo can make the result false.
        /// </summary>
        public override bool Get_IC_Information(bool bReadCRC_En, ref string strErrMessage)
        {
            GlobeVariable.GBV.TPConsole_M[iDev].strInforMessage = "";
            GlobeVariable.GBV.TPConsole_M[iDev].strErrorMessage = "";
            // A new BasePanelInfo keeps version and name lists from an earlier connection from
            // being appended to.
            GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo = new GlobeVariable.GBV.BasePanelInfo();
            int inRecByte = 0;
            string[,] strCmd = new string[40, 2];
            string strTemp = "";
            int[] inbuf = null;
            bool re_val = true;
            // Protocol version
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Get_ProtocolVersion(out inbuf);
            // Each value is shown as two-digit hex, joined by dots; for example {3, 1} gives
            // "0x03.0x01".
            strTemp = string.Join(".", inbuf.Select(x => string.Format("0x{0:X02}", x)).ToArray());
            GlobeVariable.GBV.TPConsole_M[iDev].strInforMessage += string.Format("[Protocol Version]\r\n{0}\r\n", strTemp);
            // FW Version
            GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.FirmwareVer.Clear();
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Get_FirmwareVersion(out inbuf);
            GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.FirmwareVer.AddRange(inbuf);
            strTemp = string.Join(".", inbuf.Select(x => string.Format("0x{0:X02}", x)).ToArray());
            GlobeVariable.GBV.TPConsole_M[iDev].strInforMessage += string.Format("[Firmware Version]\r\n{0}\r\n", strTemp);
            // An all-zero firmware version counts as a failed read; the kernel, MCU and panel data
            // are then never queried.
            if (inbuf.Sum() == 0)
            {
                strErrMessage += string.Format("Firmware Version not match!!\r\n");
                GlobeVariable.GBV.TPConsole_M[iDev].strInforMessage += string.Format("Firmware Version not match!!\r\n");
                return false;
            }

            // Kernel Version
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Get_KernelVersion(out inbuf);
            GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.KernelVer.AddRange(inbuf);
            // The MCU id is little-endian from the first two bytes: inbuf[0]=0x12 and
            // inbuf[1]=0x23 give 0x2312.
            GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.MCU = ((inbuf[1] << 8) | inbuf[0]);
            strTemp = string.Format("0x{0:X02}.0x{1:X02}", inbuf[0], inbuf[1]);
            GlobeVariable.GBV.TPConsole_M[iDev].strInforMessage += string.Format("[Kernel Version]\r\n{0}\r\n", strTemp);
            // strIC prints the high byte first, so the same bytes give "2312", matching the hex
            // form of the MCU id.
            string strIC = string.Format("{0:X2}{1:X2}", inbuf[1], inbuf[0]);
            GlobeVariable.GBV.SenTest_M[iDev].strIC = strIC;
            GlobeVariable.GBV.Home_M[iDev].NowConnectedMCU = ((inbuf[1] << 8) | inbuf[0]);

            // MCU Check
            if (!Enum.IsDefined(typeof(GlobeVariable.GBV.V3_MCU), GlobeVariable.GBV.Home_M[iDev].NowConnectedMCU))
            {
                strErrMessage += string.Format("MCU not match!! =>IC:{0}\r\n", strIC);
                GlobeVariable.GBV.TPConsole_M[iDev].strInforMessage += string.Format("MCU not match!! {0}\r\n", strIC);
                return false;
            }

            // Module name
            if (GlobeVariable.GBV.TPStudio.NowDeviceFW_Mode == GlobeVariable.GBV.TPStudio.FW_MODE.AP_MODE)
            {
                strTemp = "";
                // Module-name bytes are taken from the kernel-version buffer at positions 6 to 31
                // (26 values), so that buffer must hold at least 32 entries.
                GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.ModuleName.AddRange(inbuf.ToList().GetRange(6, 26));
                // Zero bytes are skipped, not treated as a terminator, so characters after a zero
                // are still appended.
                for (int i = 6; i < 32; i++)
                {
                    if (inbuf[i] != 0)
                        strTemp += Convert.ToChar(inbuf[i]);
                }
                GlobeVariable.GBV.TPConsole_M[iDev].strInforMessage += string.Format("[Module name]\r\n{0}\r\n", strTemp);

                // Core Version
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Get_CoreVersion(out inbuf);
                GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.CoreVersion.AddRange(inbuf);
                strTemp = string.Format("0x{0:X02}.0x{1:X02}.0x{2:X02}.0x{3:X02}", inbuf[0], inbuf[1], inbuf[2], inbuf[3]);
                GlobeVariable.GBV.TPConsole_M[iDev].strInforMessage += string.Format("[Core Version]\r\n{0}\r\n", strTemp);

                // PROJECT ID
                int inProjectID = inbuf[7];
                if (inProjectID == 0xFF)
                    strTemp = "Release Version";
                else if (MyTool.Tool.GetIntegerSomeBit(inProjectID, 7) == 1) // bit type
                    strTemp = "Algorithm provider";
                else // 2 type
                    strTemp = "Application provider";

                // Checksums are read only when GetDevMode confirms AP mode as well as the global
                // AP-mode flag.
                if (GlobeVariable.GBV.Globe_M[iDev]._DeviceMain_.GetDevMode(GlobeVariable.GBV.TPStudio.FW_MODE.AP_MODE))
                {
                    string strACK = "";
                    int[] intACK;
                    // AP ROM Code
                    if (GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.MCU == 0x2312 ||
                        GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.MCU == 0x2315)
                    {
                        // MCUs 0x2312 and 0x2315 use ReadChecksum_C7 with a 500 ms delay and print
                        // four hex digits. All other MCUs use Read_AP_CRC_C7 with the IC count and
                        // print at least two digits.
                        int inDelayms = 500;
                        GlobeVariable.GBV.Globe_M[iDev]._Protocol_.ReadChecksum_C7(inDelayms, out strACK);
                        string[] strAny = strACK.Split(new char[] { ' ' });
                        // The reply is space-separated hex; empty tokens from repeated spaces are
                        // dropped, so "1A  2B" gives {0x1A, 0x2B} and 0x001A is shown.
                        intACK = strAny.Where(x => !string.IsNullOrEmpty(x)).Select(x => Convert.ToInt32(x, 16)).ToArray();
                        GlobeVariable.GBV.TPConsole_M[iDev].strInforMessage += string.Format("[Check Code]\r\nAP: 0x{0:X4}\r\n", intACK[0]);
                    }
                    else
                    {
                        GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Read_AP_CRC_C7(GlobeVariable.GBV.Firmware_M[iDev].iIC_Counts, out strACK);
                        string[] strAny = strACK.Split(new char[] { ' ' });
                        intACK = strAny.Where(x => !string.IsNullOrEmpty(x)).Select(x => Convert.ToInt32(x, 16)).ToArray();
                        GlobeVariable.GBV.TPConsole_M[iDev].strInforMessage += string.Format("[Check Code]\r\nAP: 0x{0:X2}\r\n", intACK[0]);
                    }
                    // AP Data ROM CODE
                    GlobeVariable.GBV.Globe_M[iDev]._Protocol_.ReadChecksum_CA(out strACK);
                    string[] strAny1 = strACK.Split(new char[] { ' ' });
                    intACK = strAny1.Where(x => !string.IsNullOrEmpty(x)).Select(x => Convert.ToInt32(x, 16)).ToArray();
                    GlobeVariable.GBV.TPConsole_M[iDev].strInforMessage += string.Format("DATA: 0x{0:X4}\r\n", intACK[0]);
                }
            }
            // Outside AP mode strTemp still holds the kernel-version text, so that is what appears
            // under this heading.
            GlobeVariable.GBV.TPConsole_M[iDev].strInforMessage += string.Format("[Test Version]\n{0}\r\n", strTemp);

            // Update Panel Information
            if (GlobeVariable.GBV.TPStudio.NowDeviceFW_Mode == GlobeVariable.GBV.TPStudio.FW_MODE.AP_MODE)
            {
                // Panel info is fetched only in AP mode; its validity is folded into re_val.
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Get_PanelInfo(out inbuf);
                string strString = "";
                re_val &= UpdatePanelInfo(out strString, inbuf);
                GlobeVariable.GBV.TPConsole_M[iDev].strInforMessage += strString;
                int[] intAckBuf;
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Get_FWSupportModes(ref inRecByte, ref strCmd, out intAckBuf);
                // A reply starting 85, 170 (0x55, 0xAA) with a third byte other than 255 means
                // mode switching is supported, and that third byte is the current mode.
                if (intAckBuf[0] == 85 && intAckBuf[1] == 170 && intAckBuf[2] != 255)
                {
                    GlobeVariable.GBV.TuningVariable.inFWSupportModes = 3;
                    GlobeVariable.GBV.TuningVariable.inFWCurrentMode = intAckBuf[2];
                    if (GlobeVariable.GBV.Globe_M[iDev].Protocol_VerNum >= GlobeVariable.GBV.Protocol_Ver.v340)
                    {
                        int inMode = GlobeVariable.GBV.Globe_M[iDev]._Protocol_.GetVal(DrariTra.Protocol.CMD_V3.enum_PANEL_INFO.MODESWITCH_SUPPORT_MODE);
                        // From protocol v340 on, the enabled-mode value comes from panel info,
                        // capped at 3: 5 becomes 3 and 2 stays 2. Older protocols assume 3.
                        GlobeVariable.GBV.TuningVariable.inFWEnabledMode = (inMode > 3) ? 3 : inMode;
                    }
                    else
                    {
                        GlobeVariable.GBV.TuningVariable.inFWEnabledMode = 3;
                    }
                }
                else
                {
                    // not support mode switch function
                    GlobeVariable.GBV.TuningVariable.inFWSupportModes = 1;
                    GlobeVariable.GBV.TuningVariable.inFWEnabledMode = 1;
                    GlobeVariable.GBV.TuningVariable.inFWCurrentMode = 0;
                }
            }
            return re_val;
        }


        /// <summary>
        /// Copies every enum_PANEL_INFO entry from ReturnValue, indexed by the enum's integer
        /// value, so the buffer must reach the largest member. Returns false when either channel
        /// count is 0 or above 512. In that case it leaves the CDC buffers unallocated and skips
        /// the main-form notification.
        /// </summary>
        public bool UpdatePanelInfo(out string strOut, int[] ReturnValue)
        {
            bool re_val = true;
            strOut = "";
            foreach (DrariTra.Protocol.CMD_V3.enum_PANEL_INFO item in Enum.GetValues(typeof(DrariTra.Protocol.CMD_V3.enum_PANEL_INFO)))
            {
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetVal(item, ReturnValue[(int)item]);
            }

            GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X = GlobeVariable.GBV.Globe_M[iDev]._Protocol_.GetVal(DrariTra.Protocol.CMD_V3.enum_PANEL_INFO.PANEL_INF_AA_XchNum);
            // Counts above 512 are forced to 0 and then fail the check below; for example 600
            // gives 0, making re_val false.
            GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X = (GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X > 512) ?
                0 : GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X;
            re_val &= (GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X != 0);

            GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y = GlobeVariable.GBV.Globe_M[iDev]._Protocol_.GetVal(DrariTra.Protocol.CMD_V3.enum_PANEL_INFO.PANEL_INF_AA_YchNum);
            GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y = (GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y > 512) ?
                0 : GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y;
            re_val &= (GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y != 0);

            strOut += "\r\n[Panel Information]\r\n";
            // Resolution is high byte shifted left 8 plus low byte: H=0x04, L=0x38 gives 1080.
            strOut += string.Format("X resolution : {0:D}\r\n",
            (GlobeVariable.GBV.Globe_M[iDev]._Protocol_.GetVal(DrariTra.Protocol.CMD_V3.enum_PANEL_INFO.PANEL_INF_X_Res_H) << 8) +
            (GlobeVariable.GBV.Globe_M[iDev]._Protocol_.GetVal(DrariTra.Protocol.CMD_V3.enum_PANEL_INFO.PANEL_INF_X_Res_L)));
            strOut += string.Format("Y resolution : {0:D}\r\n",
            (GlobeVariable.GBV.Globe_M[iDev]._Protocol_.GetVal(DrariTra.Protocol.CMD_V3.enum_PANEL_INFO.PANEL_INF_Y_Res_H) << 8) +
            (GlobeVariable.GBV.Globe_M[iDev]._Protocol_.GetVal(DrariTra.Protocol.CMD_V3.enum_PANEL_INFO.PANEL_INF_Y_Res_L)));
            strOut += string.Format("AA X Channel : {0:D}\r\n", GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X);
            strOut += string.Format("AA Y Channel : {0:D}\r\n", GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y);
            // Mutual point count is X times Y (for example 16 × 28 = 448); Sx/Sy mirror the
            // active-area channel counts.
            GlobeVariable.GBV.CDC_M[iDev].iAA_MutualRawData_Points = GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X * GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y;
            GlobeVariable.GBV.CDC_M[iDev].iSxChannel = GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X;
            GlobeVariable.GBV.CDC_M[iDev].iSyChannel = GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y;

            // Key Info
            GlobeVariable.GBV.CDC_M[iDev].iKeyAmounts = GlobeVariable.GBV.Globe_M[iDev]._Protocol_.GetVal(DrariTra.Protocol.CMD_V3.enum_PANEL_INFO.TouchKey_Num);
            GlobeVariable.GBV.Paint_M[iDev].iKeyAmounts = GlobeVariable.GBV.CDC_M[iDev].iKeyAmounts;
            GlobeVariable.GBV.Paint_M[iDev].iMaxTouchPoint = GlobeVariable.GBV.Globe_M[iDev]._Protocol_.GetVal(DrariTra.Protocol.CMD_V3.enum_PANEL_INFO.MaxFingerPoint);
            DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def.enKey_Mode enKeyMode = DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def.enKey_Mode.NO_Key;
            int Touch_Key_X_Start = 0;
            int Touch_Key_X_End = 0;
            // Key layout is parsed only when the firmware reports at least one touch key.
            if (GlobeVariable.GBV.CDC_M[iDev].iKeyAmounts > 0)
            {
                int[] intTouchKey_Info;
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.GetKeyInfo(out intTouchKey_Info);

                // Both values were set to 0 just above, so this branch always runs. Start and end
                // are read big-endian from key-info positions 0–1 and 2–3.
                if (Touch_Key_X_Start == 0 || Touch_Key_X_End == 0)
                {
                    Touch_Key_X_Start = (intTouchKey_Info[0] << 8) | (intTouchKey_Info[1]);
                    Touch_Key_X_End = (intTouchKey_Info[2] << 8) | (intTouchKey_Info[3]);
                }

                List<DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def._Key_Template_> lsKey_ScreenPosition = new List<DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def._Key_Template_>(); ;
                for (int i = 0; i < GlobeVariable.GBV.CDC_M[iDev].iKeyAmounts; i++)
                {
                    byte inKeyID = 0;
                    // Each key record takes 5 entries from position 5 onward; key i reads X from
                    // 5+5i, 6+5i and Y from 7+5i, 8+5i. Key 1 therefore uses positions 10–13, and
                    // every key gets id 0.
                    int inX_Ch = ((intTouchKey_Info[5 + i * 5] << 8) | intTouchKey_Info[6 + i * 5]);
                    int inY_Ch = ((intTouchKey_Info[7 + i * 5] << 8) | intTouchKey_Info[8 + i * 5]);
                    Point point_KeyPos = new Point(inX_Ch, inY_Ch);
                    lsKey_ScreenPosition.Add(new DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def._Key_Template_(inKeyID, point_KeyPos, Touch_Key_X_Start, Touch_Key_X_End));
                }

                // The AND of the four channel bounds equals 255 when all four are 255, which
                // selects Virtual_Key; any one of them at 0 gives 0 and selects HW_Key_1.
                int TouchKey_Info_2 = GlobeVariable.GBV.Globe_M[iDev]._Protocol_.GetVal(DrariTra.Protocol.CMD_V3.enum_PANEL_INFO.Touch_Channel_Y_Start)
                                    & GlobeVariable.GBV.Globe_M[iDev]._Protocol_.GetVal(DrariTra.Protocol.CMD_V3.enum_PANEL_INFO.Touch_Channel_Y_End)
                                    & GlobeVariable.GBV.Globe_M[iDev]._Protocol_.GetVal(DrariTra.Protocol.CMD_V3.enum_PANEL_INFO.Touch_Channel_X_Start)
                                    & GlobeVariable.GBV.Globe_M[iDev]._Protocol_.GetVal(DrariTra.Protocol.CMD_V3.enum_PANEL_INFO.Touch_Channel_X_End);
                enKeyMode = (TouchKey_Info_2 == 255) ? DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def.enKey_Mode.Virtual_Key : DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def.enKey_Mode.HW_Key_1;
                GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo = new DrariTra.Protocol.PROTOCOL_DEFAULT._Key_Prototype_(enKeyMode, lsKey_ScreenPosition);
                // This stores the parsed positions as an array of the same length.
                GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo.Key_ScreenPosition = lsKey_ScreenPosition.ToArray();
            }
            else
            {
                // With no keys the mode stays NO_Key and no position list is given.
                GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo = new DrariTra.Protocol.PROTOCOL_DEFAULT._Key_Prototype_(enKeyMode, null);
            }

            strOut += string.Format("Support {0:D} Fingers\r\nSupport {1:D} Touch Keys\r\n",
                GlobeVariable.GBV.Paint_M[iDev].iMaxTouchPoint, GlobeVariable.GBV.Paint_M[iDev].iKeyAmounts);
            // The key-mode line is printed only when keys exist.
            if (GlobeVariable.GBV.Paint_M[iDev].iKeyAmounts > 0)
                strOut += string.Format("Key Mode : ({0})\r\n\n", GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo.Key_Mode);

            // Array
            if (re_val == true)
            {
                // Hardware-key panels get one extra Y column in the mutual raw buffer for key
                // data; the Max/Min/Delta/Signal/1stFrame buffers stay X by Y.
                if (GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.IsHW_Key(GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo.Key_Mode) == true)
                {
                    GlobeVariable.GBV.CDC_M[iDev].iMutualRawData = new int[GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X, GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y + 1];
                }
                else
                {
                    GlobeVariable.GBV.CDC_M[iDev].iMutualRawData = new int[GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X, GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y];
                }
                GlobeVariable.GBV.CDC_M[iDev].iMutualRawData_Max = new int[GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X, GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y];
                GlobeVariable.GBV.CDC_M[iDev].iMutualRawData_Min = new int[GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X, GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y];
                GlobeVariable.GBV.CDC_M[iDev].iMutualRawData_Delta = new int[GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X, GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y];
                GlobeVariable.GBV.CDC_M[iDev].iMutualRawData_Signal = new int[GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X, GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y];
                GlobeVariable.GBV.CDC_M[iDev].iMutualRawData_1stFrame = new int[GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X, GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y];

                // Max-type arrays start at Int32.MinValue and Min arrays at Int32.MaxValue, so the
                // first sample always replaces them. With zero keys these arrays are empty.
                GlobeVariable.GBV.CDC_M[iDev].iMutualKeyRawData = Enumerable.Repeat<int>(Int32.MinValue, GlobeVariable.GBV.CDC_M[iDev].iKeyAmounts).ToArray();
                GlobeVariable.GBV.CDC_M[iDev].iMutualKeyRawData_Max = Enumerable.Repeat<int>(Int32.MinValue, GlobeVariable.GBV.CDC_M[iDev].iKeyAmounts).ToArray();
                GlobeVariable.GBV.CDC_M[iDev].iMutualKeyRawData_Min = Enumerable.Repeat<int>(Int32.MaxValue, GlobeVariable.GBV.CDC_M[iDev].iKeyAmounts).ToArray();
                GlobeVariable.GBV.CDC_M[iDev].iMutualKeyRawData_Signal = Enumerable.Repeat<int>(Int32.MinValue, GlobeVariable.GBV.CDC_M[iDev].iKeyAmounts).ToArray();
                GlobeVariable.GBV.CDC_M[iDev].iMutualKeyRawData_1stFrame = Enumerable.Repeat<int>(Int32.MinValue, GlobeVariable.GBV.CDC_M[iDev].iKeyAmounts).ToArray();
                foreach (GlobeVariable.GBV.CDC.enSelf item in ThirdPartyTools.EnumTool.EnumToList<GlobeVariable.GBV.CDC.enSelf>())
                {
                    // For each self-capacitance type, Drive is sized by the Y channel count and
                    // every other type by X. Delta and 1stFrame start at MaxValue, and Signal
                    // starts at zeros.
                    int iSyaSax = (item == GlobeVariable.GBV.CDC.enSelf.Drive) ? GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y : GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X;
                    GlobeVariable.GBV.CDC_M[iDev].iSelfRawData[(int)item] = Enumerable.Repeat<int>(Int32.MinValue, iSyaSax).ToArray();
                    GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_Max[(int)item] = Enumerable.Repeat<int>(Int32.MinValue, iSyaSax).ToArray();
                    GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_Min[(int)item] = Enumerable.Repeat<int>(Int32.MaxValue, iSyaSax).ToArray();
                    GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_Delta[(int)item] = Enumerable.Repeat<int>(Int32.MaxValue, iSyaSax).ToArray();
                    GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_1stFrame[(int)item] = Enumerable.Repeat<int>(Int32.MaxValue, iSyaSax).ToArray();
                    GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_Signal[(int)item] = new int[iSyaSax];// for BG
                }
                // The main form is notified with PanelInfo only after all buffers have been sized
                // to the new dimensions.
                MyTool.Tool.SendMessage(GlobeVariable.GBV.Globe.MainFormHandle, (int)GlobeVariable.GBV.MSG_TOUCH.MSG_TOUCH_MCU_Flow, (IntPtr)GlobeVariable.GBV.TP_Parameter.PanelInfo, "");
            }
            else
            {
                // On failure the buffers keep their earlier sizes, and the message asks for a
                // firmware check.
                strOut += string.Format("(PanelInfo Error) Please Check FW!!\r\n\n");
            }
            return re_val;
        }
    }
}
