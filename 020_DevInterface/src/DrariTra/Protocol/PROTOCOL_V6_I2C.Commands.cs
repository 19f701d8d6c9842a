/*
 * Builds and runs command scripts for a touch controller that is reached either through a
 * USB-to-I2C bridge or over HID. Each command is a row in a two-column string array: the script
 * type, then comma-separated byte text made by vsCMDString, vsCMDString_Q or string.Format. Some
 * methods hand the array back through ref inCMDLen/strData so the caller can run it later. Others
 * run it at once with DCS.vbDecode and then reset it with ClearBuff. Slow firmware operations arm
 * the bridge interrupt first, wait for it, and fall back to PollingBusy if it times out. Results
 * are read back by building "name,offset" response templates and looking each name up with GetVal
 * after decoding.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;
using System.IO.Ports;
using MyTool;
using ThirdPartyTools;
using GlobeVariable;

namespace DrariTra.Protocol
{
    public partial class PROTOCOL_V6_I2C : PROTOCOL_DEFAULT
    {
        /// <summary>
        /// Set I2C address config of the bridge.
        /// </summary>
        /// <param name="inCMDLen"></param>
        /// <param name="strData"></param>
        /// <param name="strSetParameter"></param>
        public override void vfSetI2CAddConfig0(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
            // Length byte placed last in the header. It stays 0x5A whatever strSetParameter holds.
            int iLen = 0x5A;

            strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
            // Header bytes are the report ID, 0xA1, 0x00, the bridge I2C address from
            // BridgeSettings, three 0xFF bytes, then the length. strSetParameter is appended
            // verbatim after a comma, so it must already be comma-separated byte text.
            strData[inCMDLen, 1] = vsCMDString(new object[]{ GBV.REPORT_ID._0x0E, 0xA1, 0x00, GBV.BridgeSettings.iI2CAddress, 
                0xFF, 0xFF, 0xFF,
                iLen}) + "," + strSetParameter;
            // Advancing the shared index stops the caller's next row from overwriting this one.
            inCMDLen++;

            return;
        }

        /// <summary>
        /// Send cmd of prepare tuning data and wait INT.
        /// </summary>
        /// <param name="strErrMsg">Error message.</param>
        /// <param name="sub_cmd">cmd of withc subsystem want to do.</param>
        /// <returns>If INT and polling busy both time out, return false.</returns>
        public override bool vfPrepareTuning_Data(ref string strErrMsg, byte[] sub_cmd)
        {
            // Payload length, written low byte then high byte after 0xA4. A value of 4 becomes
            // 0x04, 0x00, which covers iProtocol, 0 and the two sub_cmd bytes.
            int iDataSize = 0x04;
            int iString = 0x00;

            string[,] strData = new string[20, 2];
            int iProtocol = 0x65;

            // The interrupt is armed and listened for before the query is sent, so Wait_INT_Even
            // below can see an interrupt raised in response to it.
            SetBridge_INT_Status(GPIO_INT_TYPE.FALLING_EDGE);
            Start_ListenInterrupt(GBV.Globe.enInt_InDataType.OTHER_MODE);

            strData[iString, 0] = Script_Type.USB_Query.ToString();
            // sub_cmd must hold at least two bytes. Its first two are copied into the payload.
            strData[iString, 1] = vsCMDString(new object[]{GBV.REPORT_ID._0x0E, 0xA4, (iDataSize & 0x00FF), ((iDataSize >> 8) & 0xFF), 0,
                0, iProtocol, 0, sub_cmd[0], sub_cmd[1] });
            iString++;
            strData[iString, 0] = Script_Type.USB_QueryRespons.ToString();
            // Expected reply row, keyed on report 0x05 and the same protocol byte 0x65.
            strData[iString, 1] = vsCMDString_Q(0x05, 0x00, iProtocol, 0x01);
            iString++;

            // The decode result is not kept. Only the interrupt or polling outcome below decides
            // the return value.
            GBV.Globe_M[iDev].DCS.vbDecode(iString, strData);

            int iTimeOut = 2000;
            bool bFlage;

            // Wait_INT_Even takes its timeout by ref, starting here at 2000.
            bFlage = Wait_INT_Even(ref iTimeOut);

            if (!bFlage)
            {
                // Fallback when no interrupt arrives: PollingBusy gets a count of 3 and a step of
                // 1000. The error text always reports 3000 ms, which is 3 × 1000.
                int iTimeOut_DelayMonitor = 3, iAdd = 1000;

                bFlage = GBV.Globe_M[iDev]._Protocol_.PollingBusy(ref iTimeOut_DelayMonitor, iAdd);
                if (!bFlage) { strErrMsg += string.Format("INT Timeout, {0}ms\r\n", 3000); }
            }

            // True if either the interrupt or the busy polling succeeded.
            return bFlage;
        }

        /// <summary>
        /// Query tuning data through the bridge.
        /// </summary>
        /// <param name="iDataSize">byte amount of sending.</param>
        /// <param name="sub_cmd">cmd of withc subsystem want to do.</param>
        /// <returns>If USB is disconneting,return false.</returns>
        public override bool vfGetTuning_Data(int iDataSize, byte[] sub_cmd)
        {
            // Bridge path only. is_hid is false, so the 0xA4 query form is used.
            return GetTuning_Data_Core(iDataSize, sub_cmd, false);
        }

        /// <summary>
        /// Write Data to Tuning_Data.
        /// Wait INT, then polling busy when INT time out.
        /// </summary>
        /// <param name="Data">~Fixed.</param>
        /// <param name="startadd">Start index in Data.</param>
        /// <param name="rawdata_size">byte amount of sending.</param>
        /// <param name="packet_size">byte amount of one packet. 60 or 63.</param>
        /// <param name="sub_cmd">cmd of withc subsystem want to do.</param>
        /// <param name="errMessage"></param>
        /// <returns>If USB is disconneting,return false.</returns>
        public override bool vfWriteTuning_Data(List<byte> Data, int startadd, int rawdata_size, int packet_size,
            byte[] sub_cmd, ref string errMessage)
        {
            // packet_size is not passed on. The core method chooses its own packet sizes from the
            // device's report table.
            return WriteTuning_Data_Core(Data, startadd, rawdata_size, sub_cmd, false, ref errMessage);
        }

        /// <summary>
        /// Receive tuning data or block box data.
        /// </summary>
        /// <param name="iDataSize">byte amount of receiving.</param>
        /// <param name="sub_cmd">cmd of withc subsystem want to do.</param>
        /// <param name="is_hid">HID interface or bridge.</param>
        /// <returns>If USB is disconneting,return false.</returns>
        public bool GetTuning_Data_Core(int iDataSize, byte[] sub_cmd, bool is_hid)
        {
            // Only vbDecode sets this result. A timeout while waiting for HID data does not change
            // it.
            bool bResult = true;
            int iStartAddr = 0x04;
            int iCMDLen = 0x00;
            string[,] strData = new string[20, 2];

            // sub_cmd {0x02, 0x00} selects the tuning-data flag; any other pair selects the
            // block-box flag. The method has no early return, so the same flag is lowered again
            // after decoding.
            if (sub_cmd[0] == 0x02 && sub_cmd[1] == 0x00)
            {
                GBV.CDC_M[iDev].CDC_Decode_Type.bGetTuningData = true;
            }
            else
            {
                GBV.CDC_M[iDev].CDC_Decode_Type.bGetBlockBox = true;
            }

            string strFormat = "";
            // Read state in DCS is reset before the command: a fresh 1031-byte read buffer, a
            // zeroed input buffer, the first-packet flag set, index 0, and the completion flag
            // cleared. The HID wait loop below depends on that completion flag starting false.
            int iBufLen = 1031;
            byte[] byBuf = new byte[iBufLen];
            GBV.Globe_M[iDev].DCS.byReadBuf = new byte[iBufLen];
            GBV.Globe_M[iDev].DCS.g_InBuffer = Enumerable.Repeat<byte>(0x00, byBuf.Length).ToArray();
            GBV.Globe_M[iDev].DCS.bFirstPacket = true;
            GBV.Globe_M[iDev].DCS.index = 0;
            GBV.Globe_M[iDev].DCS.bContinueDataAllRcved = false;

            int iCmdID = 0x65;
            KeyValuePair<GBV.REPORT_ID, USBHID.DEV_FEATURE_DESCRIPT> mainx;
            int iDataStart = 0;
            // Firmware with protocol version 0x604 or later puts data at byte 6; older firmware
            // puts it at byte 2. For example, 0x603 gives 2.
            if ((int)GBV.Globe_M[iDev].Protocol_VerNum >= 0x604)
            {
                iDataStart = 6;
            }
            else
            {
                iDataStart = 2;
            }

            if (is_hid)
            {
                // HID write row. The script type is stored as the enum's numeric text rather than
                // its name.
                strData[iCMDLen, 0] = ((int)Script_Type.USB_Write).ToString();
                strData[iCMDLen, 1] = vsCMDString(new object[] { GBV.REPORT_ID._0x0E, 0xA3, iStartAddr, 0x00, iCmdID, 0x01, sub_cmd[0], sub_cmd[1] });
                iCMDLen++;
                bResult = GBV.Globe_M[iDev].DCS.vbDecode(iCMDLen, strData);
                MyTool.Tool.ClearBuff(out iCMDLen, out strData);

                // Waits at most about 1000 one-millisecond delays for DCS to report that all
                // continuation data has arrived. On timeout it goes on and parses whatever
                // byReadBuf holds.
                int iWait = 1000;
                do
                {
                    iWait--;
                    MyTool.Tool.Delay_ms(1);
                } while (!GBV.Globe_M[iDev].DCS.bContinueDataAllRcved && iWait > 0);

                // Builds the parse template from the report ID, the command ID, the data range and
                // the checksum position. With version 0x604 and iDataSize 100 it gives
                // DATA_START,6~100;CHECKSUM,106.
                strFormat = string.Format("0x{0:X2},0:0x{1:X2},1:{2:D}:", (byte)GBV.REPORT_ID._0x0E, iCmdID,
                    string.Format("DATA_START,{0}~{1};CHECKSUM,{2}:", iDataStart, iDataSize, (iDataSize + iDataStart)));
                GBV.Globe_M[iDev].DCS.Trans_Data(GBV.Globe_M[iDev].DCS.byReadBuf, strFormat);
            }
            else
            {
                // On 0x604 or later the query asks for 6 extra bytes, so 100 becomes 106. The size
                // is split into low and high bytes.
                int iQuerySize = ((int)GBV.Globe_M[iDev].Protocol_VerNum >= 0x604) ? iDataSize + 6 : iDataSize;

                strData[iCMDLen, 0] = ((int)Script_Type.USB_Query).ToString();
                strData[iCMDLen, 1] = vsCMDString(new object[] { GBV.REPORT_ID._0x0E, 0xA4, (iStartAddr & 0x00FF), ((iStartAddr & 0xFF00) >> 8),
                    (iQuerySize & 0x00FF), ((iQuerySize & 0xFF00) >> 8), iCmdID, 0x01, sub_cmd[0], sub_cmd[1] });
                // Takes the first report whose I2C buffer is larger than the firmware pre-packet
                // size, and uses its key as the reply's report ID. First throws
                // InvalidOperationException if no report qualifies.
                mainx = USBHID.lsMain_USBDevInfo[iDev].Dev_Item_Tag.First(x => USBConnect_forTinyTool.iFW_PrePacketSize < x.Value.I2C_Buff_Size);
                iCMDLen++;

                strData[iCMDLen, 0] = ((int)Script_Type.USB_QueryRespons).ToString();
                // The checksum index is iQuerySize. For old firmware this equals iDataSize, while
                // data starts at byte 2.
                strData[iCMDLen, 1] = vsCMDString_Q((byte)mainx.Key, 0x00, iCmdID, 0x01) +
                    string.Format("DATA_START,{0}~{1};CHECKSUM,{2}:", iDataStart, iDataSize, iQuerySize);
                iCMDLen++;

                bResult = GBV.Globe_M[iDev].DCS.vbDecode(iCMDLen, strData);
                // ClearBuff resets both the row count and the array through its out parameters,
                // leaving them ready for reuse.
                MyTool.Tool.ClearBuff(out iCMDLen, out strData);
            }

            if (sub_cmd[0] == 0x02 && sub_cmd[1] == 0x00)
            {
                GBV.CDC_M[iDev].CDC_Decode_Type.bGetTuningData = false;
            }
            else
            {
                GBV.CDC_M[iDev].CDC_Decode_Type.bGetBlockBox = false;
            }

            return bResult;
        }

        /// <summary>
        /// Write tuning data through HID or bridge.
        /// </summary>
        /// <param name="Data">~Fixed.</param>
        /// <param name="startadd">Start index in Data.</param>
        /// <param name="rawdata_size">byte amount of sending.</param>
        /// <param name="sub_cmd">cmd of withc subsystem want to do.</param>
        /// <param name="is_hid">HID interface or bridge.</param>
        /// <param name="errMessage"></param>
        /// <returns>If USB is disconneting or busy time out,return false.</returns>
        public bool WriteTuning_Data_Core(List<byte> Data, int startadd, int rawdata_size, byte[] sub_cmd, bool is_hid, ref string errMessage)
        {
            // Command ID placed in every packet header, and expected back in the HID
            // acknowledgement.
            int iCmdID = 0x65;
            int iCMDLen = 0x00;
            string[,] strData = new string[20, 2];

            // With no device enumerated the method returns false before any interrupt is armed.
            if (USBHID.lsMain_USBDevInfo.Count == 0) { return false; }

            // Only the bridge path waits on the interrupt. The HID path waits for an ACK report
            // instead.
            if (!is_hid)
            {
                SetBridge_INT_Status(GPIO_INT_TYPE.FALLING_EDGE);
                Start_ListenInterrupt(GBV.Globe.enInt_InDataType.OTHER_MODE);
            }

            List<byte> lsSendData = new List<byte>();
            // Copies rawdata_size bytes starting at startadd and pads with zeros past the end of
            // Data. For example, a 10-byte Data with startadd 8 and size 4 gives Data[8], Data[9],
            // 0, 0.
            for (int i = startadd; i < startadd + rawdata_size; i++)
            {
                if (i < Data.Count) { lsSendData.Add(Data[i]); }
                else { lsSendData.Add(0x00); }
            }

            KeyValuePair<GBV.REPORT_ID, USBHID.DEV_FEATURE_DESCRIPT> mainx;
            if (is_hid)
            {
                // HID uses the last report whose HID buffer is larger than rawdata_size. Last
                // throws InvalidOperationException if none is.
                mainx = USBHID.lsMain_USBDevInfo[iDev].Dev_Item_Tag.Last(x => rawdata_size < x.Value.HID_Buff_Size);
                // Pads the payload up to the report buffer size minus 10. A 64-byte buffer needs
                // at least 54 bytes.
                if (lsSendData.Count < mainx.Value.HID_Buff_Size - 10)
                {
                    int iPadding = mainx.Value.HID_Buff_Size - 10 - lsSendData.Count;
                    for (int i = 0; i < iPadding; i++) { lsSendData.Add(0x00); }
                }

                bool bFirstPacket = true;
                List<byte> lsPacket = new List<byte>();
                int iSentLen = 0;
                // Adds 25 zero bytes after the payload, so the packet loop has trailing bytes to
                // send.
                lsSendData.AddRange(Enumerable.Repeat<byte>(0x00, 25).ToArray());

                // The first pass sends one 54-byte header packet. Later passes send 62-byte
                // continuation packets. The loop exits only when exactly 62 bytes remain, and
                // those go out in the final packet after the loop.
                while (true)
                {
                    // The ACK flag is armed before each packet, so WaitAck below watches for the
                    // reply to the last one.
                    GBV.Globe_M[iDev]._Protocol_.SetWaitAckFlag();
                    if (bFirstPacket)
                    {
                        lsPacket = lsSendData.GetRange(0, 54);
                        iSentLen += 54;
                        strData[iCMDLen, 0] = Script_Type.USB_Write.ToString();
                        // Header packet: report ID, 0x65, the 16-bit length rawdata_size+4 low
                        // byte first, two zeros, the command ID, 0, and both sub_cmd bytes. The
                        // extra 4 covers those last four bytes, so 100 gives 0x68, 0x00.
                        // BitConverter's "AA-BB" text becomes 0xAA,0xBB once each dash is replaced
                        // and the format adds the leading 0x.
                        strData[iCMDLen, 1] = string.Format("0x{0:X2},0x65,0x{1:X2},0x{2:X2},0x00,0x00,0x{3:X2},0x{4:X2},0x{5:X2},0x{6:X2},0x{7}",
                            (byte)GBV.REPORT_ID._0x0E, ((rawdata_size + 4) & 0xFF), (((rawdata_size + 4) & 0xFF00) >> 8), iCmdID, 0, sub_cmd[0], sub_cmd[1],
                            BitConverter.ToString(lsPacket.ToArray()).Replace("-", ",0x"));
                        iCMDLen++;
                        bFirstPacket = false;
                        // Each packet is decoded at once and the array cleared, so the 20-row
                        // array never fills up.
                        GBV.Globe_M[iDev].DCS.vbDecode(iCMDLen, strData);
                        MyTool.Tool.ClearBuff(out iCMDLen, out strData);
                    }
                    else if (iSentLen + 62 < lsSendData.Count)
                    {
                        lsPacket = lsSendData.GetRange(iSentLen, 62);
                        iSentLen += 62;
                        strData[iCMDLen, 0] = Script_Type.USB_Write.ToString();
                        strData[iCMDLen, 1] = string.Format("0x{0:X2},0x{1:X2},0x{2}", (byte)GBV.REPORT_ID._0x0E, iCmdID,
                            BitConverter.ToString(lsPacket.ToArray()).Replace("-", ",0x"));
                        iCMDLen++;
                        GBV.Globe_M[iDev].DCS.vbDecode(iCMDLen, strData);
                        MyTool.Tool.ClearBuff(out iCMDLen, out strData);
                    }
                    else if (iSentLen + 62 == lsSendData.Count)
                    {
                        break;
                    }
                }

                // The final 62 bytes are queued together with the expected HID_ACK reply, so one
                // decode both sends the last packet and matches its acknowledgement.
                lsPacket = lsSendData.GetRange(iSentLen, 62);
                iSentLen += 62;
                strData[iCMDLen, 0] = Script_Type.USB_Write.ToString();
                strData[iCMDLen, 1] = string.Format("0x{0:X2},0x{1:X2},0x{2}", (byte)GBV.REPORT_ID._0x0E, iCmdID,
                    BitConverter.ToString(lsPacket.ToArray()).Replace("-", ",0x"));
                iCMDLen++;

                strData[iCMDLen, 0] = Script_Type.USB_QueryRespons.ToString();
                strData[iCMDLen, 1] = ReturnDataFormat(2, new object[] { iCmdID, 1, PROTOCOL_DEFAULT.CMD_Def.enum_STATUS.HID_ACK });
                iCMDLen++;

                GBV.Globe_M[iDev].DCS.vbDecode(iCMDLen, strData);
                MyTool.Tool.ClearBuff(out iCMDLen, out strData);

                // Waits up to 3000 for the ACK, then falls back to 3 busy polls with step 1000. If
                // both fail, the method appends an error and returns false.
                bool bAck = GBV.Globe_M[iDev]._Protocol_.WaitAck(3000, ref errMessage);
                if (!bAck)
                {
                    int iRetry = 3;
                    bAck = GBV.Globe_M[iDev]._Protocol_.PollingBusy(ref iRetry, 1000);
                    if (!bAck)
                    {
                        errMessage += "Polling busy Time Out!!\n";
                        return false;
                    }
                }
            }
            else
            {
                // The bridge picks the first report whose I2C buffer is larger than the payload.
                mainx = USBHID.lsMain_USBDevInfo[iDev].Dev_Item_Tag.First(x => rawdata_size < x.Value.I2C_Buff_Size);

                // Payloads over 63 bytes use the 0xA4 form on the chosen report with a 16-bit
                // length. Smaller ones use the 0xA3 form on report 0x03 with one length byte; 40
                // bytes gives 0x2C.
                if (rawdata_size > 63)
                {
                    strData[iCMDLen, 0] = Script_Type.USB_Write.ToString();
                    strData[iCMDLen, 1] = string.Format("0x{0:X2},0xA4,0x{1:X2},0x{2:X2},0x00,0x00,0x{3:X2},0x{4:X2},0x{5:X2},0x{6:X2},{7}",
                        (byte)mainx.Key, ((rawdata_size + 4) & 0xFF), (((rawdata_size + 4) & 0xFF00) >> 8), iCmdID, 0, sub_cmd[0], sub_cmd[1],
                        string.Join(",", lsSendData.Select(x => string.Format("0x{0:X2}", x)).ToArray()));
                }
                else
                {
                    strData[iCMDLen, 0] = Script_Type.USB_Write.ToString();
                    strData[iCMDLen, 1] = string.Format("0x{0:X2},0xA3,0x{1:X2},0x00,0x{2:X2},0x{3:X2},0x{4:X2},0x{5:X2},{6}",
                        0x03, (rawdata_size + 4), iCmdID, 0, sub_cmd[0], sub_cmd[1],
                        string.Join(",", lsSendData.Select(x => string.Format("0x{0:X2}", x)).ToArray()));
                }
                iCMDLen++;

                GBV.Globe_M[iDev].DCS.vbDecode(iCMDLen, strData);
                MyTool.Tool.ClearBuff(out iCMDLen, out strData);
                // Pauses 100 ms after sending before waiting for the interrupt.
                MyTool.Tool.Delay_ms(100);

                int iTimeOut = 3000;
                // Waits up to 3000 for the interrupt, then falls back to busy polling. On failure
                // it clears the CDC running status and disables the interrupt before returning
                // false.
                if (!GBV.Globe_M[iDev]._Protocol_.Wait_INT_Even(ref iTimeOut))
                {
                    int iRetry = 3;
                    if (!GBV.Globe_M[iDev]._Protocol_.PollingBusy(ref iRetry, 1000))
                    {
                        errMessage += "Polling busy Time Out!!\n";
                        GBV.CDC_M[iDev].bRunningStatus = false;
                        SetBridge_INT_Status(GPIO_INT_TYPE.INT_DISABLE);
                        return false;
                    }
                }
                // Disables the interrupt on success too, so both exits of the bridge path leave it
                // disabled.
                SetBridge_INT_Status(GPIO_INT_TYPE.INT_DISABLE);
            }

            return true;
        }

        /// <summary>
        /// Read mutual raw data, cut into packets of whole rows.
        /// </summary>
        /// <param name="inCMDLen">Index of strData.</param>
        /// <param name="strData">Commands record array.</param>
        /// <param name="inMaxDataSize">Max data size of one packet.</param>
        /// <param name="IsNeedShowUI">If show the progress bar.</param>
        public override void GetRawData_Mutual(ref int inCMDLen, ref string[,] strData, int inMaxDataSize, bool IsNeedShowUI)
        {
            // With no device enumerated, no rows are added and inCMDLen is left as it was.
            if (USBHID.lsMain_USBDevInfo.Count == 0) { return; }
            #region Variables
            int iOwnPacketSize = GBV.CDC_M[iDev].iAA_MutualRawData_Points * 2;//Pack整包的DataSize, TX * RX * 2 Bytes
            int iAddr = 0x01;
            int iLen = iOwnPacketSize;
            bool bGetAgain;
            int iFw_PackSize, iSendPackSize;
            // Every query asks for inMaxDataSize+6 bytes, including the shorter last packet.
            int iQueryPackSize = inMaxDataSize + 6;
            #endregion

            do
            {
                strData[inCMDLen, 0] = Script_Type.USB_Query.ToString();
                strData[inCMDLen, 1] = vsCMDString(new object[]
                {
                   GBV.REPORT_ID._0x0E, 0xA4, (iAddr & 0x00FF), ((iAddr & 0xFF00) >> 8), (iQueryPackSize & 0x00FF), ((iQueryPackSize & 0xFF00) >> 8),
                   0xF2
                });

                inCMDLen++;

                //每回Packet數 && 最後一包 Length
                iFw_PackSize = iLen > inMaxDataSize ? inMaxDataSize : iLen;
                // The packet is rounded down to whole rows of iAA_RawData_X * 2 bytes. With X=20
                // and a maximum of 1000, 25 rows make 1000 bytes. If the maximum is smaller than
                // one row, the packet stays at the maximum.
                iSendPackSize = iFw_PackSize / (GBV.CDC_M[iDev].iAA_RawData_X * 2);
                iFw_PackSize = (iSendPackSize > 0) ? iSendPackSize * (GBV.CDC_M[iDev].iAA_RawData_X * 2) : iFw_PackSize;

                strData[inCMDLen, 0] = Script_Type.USB_QueryRespons.ToString();
                // Reply layout: ADDR_X in bytes 2–3, ADDR_Y in bytes 4–5, data from byte 6,
                // checksum after the data. A 1000-byte packet gives
                // DATA_START,6~1005;CHECKSUM,1006.
                strData[inCMDLen, 1] = vsCMDString_Q(0x05, 0x00, 0xF2, 0x01) +
                    string.Format("ADDR_X,L{0}~H{1};ADDR_Y,L{2}~H{3};DATA_START,{4}~{5};CHECKSUM,{6}:", 2, 3, 4, 5, 6, (iFw_PackSize + 5), (iFw_PackSize + 6));
                inCMDLen++;

                // Example: 600 points are 1200 bytes. With a maximum of 1000 and X=20, the first
                // packet takes 1000 and the second takes the remaining 200, which is 5 rows. Zero
                // points still produce one query pair.
                iLen -= iFw_PackSize;
                bGetAgain = (iLen > 0);

            } while (bGetAgain);

            return;
        }

        /// <summary>
        /// Read self raw data of X and Y.
        /// </summary>
        /// <param name="inCMDLen">Index of strData.</param>
        /// <param name="strData">Commands record array.</param>
        /// <param name="inMaxDataSize">Max data size of one packet, 0 for 1024.</param>
        public override void GetRawData_Self(ref int inCMDLen, ref string[,] strData, int inMaxDataSize)
        {
            // A maximum of 0 means 1024.
            int iPackSize = (inMaxDataSize == 0) ? 1024 : inMaxDataSize;
            int iAddr = 0x01, iLen = 0;

            // Bit 0x100 of the data style adds Y channels and bit 0x10 adds X channels, two bytes
            // each. When both are set, the total is (X+Y)*2.
            if ((GBV.CDC_M[iDev].iCDC_Data_Style & 0x100) == 0x100)
            {
                iLen += (GBV.CDC_M[iDev].iAA_RawData_Y * 2);
            }

            if ((GBV.CDC_M[iDev].iCDC_Data_Style & 0x10) == 0x10)
            {
                iLen += (GBV.CDC_M[iDev].iAA_RawData_X * 2); ;
            }

            int iOwnPacketSize = iLen;
            bool bGetAgain;
            do
            {
                int iFw_PackSize;
                iFw_PackSize = iOwnPacketSize > iPackSize ? iPackSize : iOwnPacketSize;

                // Only packets smaller than the maximum get the 6 header bytes added. A full-size
                // packet therefore carries only max-6 data bytes once the subtraction below is
                // applied.
                if (iFw_PackSize < iPackSize) { iFw_PackSize += 6; }

                strData[inCMDLen, 0] = Script_Type.USB_Query.ToString();
                strData[inCMDLen, 1] = vsCMDString(new object[]
                {
                   GBV.REPORT_ID._0x0E, 0xA4, (iAddr & 0x00FF), ((iAddr & 0xFF00) >> 8), (iFw_PackSize & 0x00FF), ((iFw_PackSize & 0xFF00) >> 8),
                   0xF2
                });

                inCMDLen++;

                strData[inCMDLen, 0] = Script_Type.USB_QueryRespons.ToString();
                // Data runs from byte 6 to iFw_PackSize-1, and the checksum sits at iFw_PackSize.
                strData[inCMDLen, 1] = vsCMDString_Q(0x05, 0x00, 0xF2, 0x01) +
                    string.Format("ADDR_X,L{0}~H{1};ADDR_Y,L{2}~H{3};DATA_START,{4}~{5};CHECKSUM,{6}:", 2, 3, 4, 5, 6, (iFw_PackSize - 1), (iFw_PackSize));
                inCMDLen++;

                // Example with a maximum of 1024 and 2000 bytes: the first packet is 1024 and
                // leaves 982. The second is 982+6 = 988 and leaves 0. An empty length gives one
                // 6-byte query.
                iOwnPacketSize -= iFw_PackSize - 6;

                bGetAgain = (iOwnPacketSize > 0);

            } while (bGetAgain);

        }

        /// <summary>
        /// Queues the query and reply rows that read one axis of short-test data, split into
        /// packets in the same way as the self raw data read.
        /// </summary>
        public override void vfGetShort_Data_I2C(ref int inCMDLen, ref string[,] strData, int iFW_MaxSize, object ShortDataType)
        {
            int iStartAddr = 0x01;

            int iLen = 0; string tmp_name = ShortDataType.ToString();
            // The check is case-insensitive, and "X" is tested first: a name containing both
            // letters counts X channels only. A name with neither leaves the length at 0, which
            // gives a single 6-byte query.
            if (tmp_name.ToUpper().Contains("X")) { iLen += (GBV.CDC_M[iDev].iAA_RawData_X * 2); }
            else if (tmp_name.ToUpper().Contains("Y")) { iLen += (GBV.CDC_M[iDev].iAA_RawData_Y * 2); }

            int iOwnPacketSize = iLen;
            bool bGetAgain;
            do
            {
                int iPackSize;
                iPackSize = iOwnPacketSize > iFW_MaxSize ? iFW_MaxSize : iOwnPacketSize;

                if (iPackSize < iFW_MaxSize) { iPackSize += 6; }

                strData[inCMDLen, 0] = Script_Type.USB_Query.ToString();
                strData[inCMDLen, 1] = vsCMDString(new object[]
                {
                   GBV.REPORT_ID._0x0E, 0xA4, (iStartAddr & 0x00FF), ((iStartAddr & 0xFF00) >> 8), (iPackSize & 0x00FF), ((iPackSize & 0xFF00) >> 8),
                   0xF2
                });

                inCMDLen++;

                strData[inCMDLen, 0] = Script_Type.USB_QueryRespons.ToString();
                // The ShortDataType text leads the reply template, ahead of the address and data
                // fields.
                strData[inCMDLen, 1] = vsCMDString_Q(0x05, 0x00, 0xF2, 0x01) +
                    string.Format("{0};ADDR_X,L{1}~H{2};ADDR_Y,L{3}~H{4};DATA_START,{5}~{6};CHECKSUM,{7}:", ShortDataType.ToString(), 2, 3, 4, 5, 6, (iPackSize - 1), iPackSize);

                inCMDLen++;
                iOwnPacketSize -= iPackSize - 6;
                bGetAgain = (iOwnPacketSize > 0);
            } while (bGetAgain);

            return;
        }

        /// <summary>
        /// Set touch mode.
        /// </summary>
        /// <param name="TouchMode">Touch, Debug, Nomal, LPWG, Host Download, Demo, ESD</param>
        /// <param name="EngMode_En"></param>
        /// <returns></returns>
        public override bool SetTouchMode(GBV.TPStudio.TouchMode TouchMode,
            PROTOCOL_DEFAULT.CMD_Def._SWITCH EngMode_En)
        {
            string[,] strData = new string[20, 2];
            int iString = 0x00;

            // The engineering switch goes in the high byte and the touch mode in the low byte.
            // Switch 1 with mode 2 gives 0x0102, sent as 0x02 then 0x01.
            int flag = ((int)EngMode_En << 8) | (int)TouchMode;

            strData[iString, 0] = Script_Type.USB_Write.ToString();
            strData[iString, 1] = vsCMDString(new object[]{GBV.REPORT_ID._0x0E, 0xA3, 0x03
                , 0x00, 0xF0
                , ((flag & 0x00FF)), ((flag & 0xFF00) >> 8)});
            iString++;
            // A 100 ms delay row is appended after the write, so the delay runs as part of the
            // same decode.
            GBV.Globe_M[iDev]._Protocol_.Set_Delay_ms(ref iString, ref strData, Convert.ToString(100));

            return GBV.Globe_M[iDev].DCS.vbDecode(iString, strData);
        }

        /// <summary>
        /// Read touch mode.
        /// </summary>
        /// <param name="TouchMode"></param>
        /// <returns></returns>
        public override bool GetTouchMode(ref GBV.TPStudio.TouchMode TouchMode)
        {
            #region Variables
            //Variables
            int inCMDLen = 0x00;
            string[,] strData = new string[40, 2];

            int inDataLen = 0x01;
            int iString = 0x01;

            // Query with command 0xF3 asking for one data byte.
            strData[inCMDLen, 0] = Script_Type.USB_Query.ToString();
            strData[inCMDLen, 1] = vsCMDString(new object[]{ GBV.REPORT_ID._0x0E, 0xA3, iString, inDataLen, 0xF3});
            inCMDLen++;

            #region Response String title generate

            // ReturnCommand builds a "name,offset" template for the TouchMode status, reading from
            // byte 4.
            string tmp = ReturnCommand(typeof(PROTOCOL_DEFAULT.CMD_Def.enum_STATUS),
                PROTOCOL_DEFAULT.CMD_Def.enum_STATUS.TouchMode.ToString(), iDataStartAddr: 4, Counts: inDataLen);

            strData[inCMDLen, 0] = Script_Type.USB_QueryRespons.ToString();
            strData[inCMDLen, 1] = vsCMDString_Q(0xF3, 0x02, iReadDataLength: inDataLen, iReadLen_ByteCounts: 3) + tmp;

            inCMDLen++;
            #endregion
            //Variables End
            #endregion

            GBV.Globe_M[iDev].DCS.vbDecode(inCMDLen, strData);

            MyTool.Tool.ClearBuff(out inCMDLen, out strData);

            // The first field of each template segment is a name. GetVal returns the value decoded
            // under that name, and the first value is cast to TouchMode.
            string[] strSegmentPart = tmp.Split(';');
            string[] strTitle = new string[strSegmentPart.Length];

            Array.Copy(strSegmentPart.Select(x => x.Split(',')[0]).ToArray(), 0, strTitle, 0, strTitle.Length);
            int[] iAnswer = strTitle.Select(x => GBV.Globe_M[iDev]._Protocol_.GetVal(x)).ToArray();

            TouchMode = (GBV.TPStudio.TouchMode)iAnswer[0];

            // Returns true whatever vbDecode reported. TouchMode holds whatever GetVal produced.
            return true;
        }

        /// <summary>
        /// Run AP or BL from code.Or run AP or BL by command.
        /// Hard code in the source of protocol C.
        /// </summary>
        /// <param name="Mode">AP Or BL</param>
        /// <param name="inCMDLen">Index of strData</param>
        /// <param name="strData">Commands record array.</param>
        public override void Set_FW_Mode(GBV.TPStudio.FW_MODE Mode, ref int inCMDLen, ref string[,] strData)
        {
            // AP_MODE sends 0xC1; every other mode sends 0xC2. The row is only queued and runs
            // when the caller decodes it.
            int Data_Mode = (Mode == GBV.TPStudio.FW_MODE.AP_MODE) ? 0xC1 : 0xC2;

            strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
            strData[inCMDLen, 1] = vsCMDString(new object[5] { GBV.REPORT_ID._0x0E, 0xA3, 0x01, 0x00, Data_Mode });
            inCMDLen++;
        }

        /// <summary>
        /// Run AP or BL from code.Or run AP or BL by command.
        /// Hard code in the source of protocol C.
        /// </summary>
        /// <param name="Mode">AP Or BL</param>
        /// <param name="inCMDLen">Index of strData</param>
        /// <param name="strData">Commands record array.</param>
        public override void Set_FW_Mode_DualUSB(GBV.TPStudio.FW_MODE Mode, ref int inCMDLen, ref string[,] strData)
        {
            int Data_Mode = (Mode == GBV.TPStudio.FW_MODE.AP_MODE) ? 0xC1 : 0xC2;

            strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
            // Same mode codes, preceded by 0xCB, 0x80, which is why the length byte is 3.
            strData[inCMDLen, 1] = vsCMDString(new object[7] { GBV.REPORT_ID._0x0E, 0xA3, 0x03, 0x00, 0xCB, 0x80, Data_Mode });
            inCMDLen++;
        }

        public override void Set_FW_Tuning_Mode(byte Mode)
        {
            int iCMDLen = 0x00;
            int inDataLen = 0x04;
            int DataBufferLen = 0x0;

            string[,] strData = new string[20, 2];
            strData[iCMDLen, 0] = Script_Type.USB_Write.ToString();
            // The length of 4 covers 0x68, 0x5A, 0xA5 and Mode. The row runs at once, and its
            // result is not checked.
            strData[iCMDLen, 1] = vsCMDString(new object[]{
               GBV.REPORT_ID._0x0E, 0xA3, inDataLen, DataBufferLen, 0x68, 0x5A, 0xA5, Mode});

            iCMDLen++;

            GBV.Globe_M[iDev].DCS.vbDecode(iCMDLen, strData);
        }
        /// <summary>
        /// Initial all of Enum and HashList.
        /// </summary>
        public override void vfProtocolInit()
        {
            // ICMemory is cleared before registering the enums, so each init starts from only
            // these types. The buffer-size enum is registered with the extra 4096 argument.
            GBV.Globe_M[iDev].ICMemory.Clear();
            ProtocolEnumType(typeof(CMD_V6.enum_PANEL_INFO));
            ProtocolEnumType(typeof(CMD_Def.enum_STATUS));
            ProtocolEnumType(typeof(CMD_Def.enum_VERSION));
            ProtocolEnumType(typeof(CMD_Def.enum_ScanChInfo_v6));
            ProtocolEnumType(typeof(CMD_Def.en_InBufferSize), 4096);
        }

        /// <summary>
        /// Set AP start and end address.
        /// </summary>
        /// <param name="inCMDLen">Index of strData.</param>
        /// <param name="strData">Commands record array.</param>
        /// <param name="Parameter">AP Start Address:AP End Address, E.G 04184B:04CFFF</param>
        public override void Set_EnabledAP(ref int inCMDLen, ref string[,] strData, object Parameter)
        {
            string strParameter = Parameter.ToString();
            string[] strParameterAP = strParameter.Split(':');
            // Expects "SSSSSS:EEEEEE", each six hex digits split high to low; 04184B gives 0x04,
            // 0x18, 0x4B. Shorter text throws from Substring, and non-hex text throws
            // FormatException.
            int iStart_H = System.Convert.ToInt32(strParameterAP[0].Substring(0, 2), 16);
            int iStart_M = System.Convert.ToInt32(strParameterAP[0].Substring(2, 2), 16);
            int iStart_L = System.Convert.ToInt32(strParameterAP[0].Substring(4, 2), 16);

            int iEnd_H = System.Convert.ToInt32(strParameterAP[1].Substring(0, 2), 16);
            int iEnd_M = System.Convert.ToInt32(strParameterAP[1].Substring(2, 2), 16);
            int iEnd_L = System.Convert.ToInt32(strParameterAP[1].Substring(4, 2), 16);

            strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
            // The length of 9 counts 0xCC, 0x5A, 0xA5 plus six address bytes.
            strData[inCMDLen, 1] = vsCMDString(new object[] { GBV.REPORT_ID._0x0E, 0xA3, 0x09, 0x00, 0xCC, 0x5A, 0xA5,
                iStart_H,iStart_M, iStart_L, iEnd_H,iEnd_M, iEnd_L});
            inCMDLen++;
        }

        /// <summary>
        /// Set AP start and end address through dual USB.
        /// </summary>
        /// <param name="inCMDLen">Index of strData.</param>
        /// <param name="strData">Commands record array.</param>
        /// <param name="Parameter">AP Start Address:AP End Address, E.G 04184B:04CFFF</param>
        public override void Set_EnabledAP_DualUSB(ref int inCMDLen, ref string[,] strData, object Parameter)
        {
            string strParameter = Parameter.ToString();
            int iStart_H = System.Convert.ToInt32(strParameter.Split(':')[0].Substring(0, 2), 16);
            int iStart_M = System.Convert.ToInt32(strParameter.Split(':')[0].Substring(2, 2), 16);
            int iStart_L = System.Convert.ToInt32(strParameter.Split(':')[0].Substring(4, 2), 16);

            int iEnd_H = System.Convert.ToInt32(strParameter.Split(':')[1].Substring(0, 2), 16);
            int iEnd_M = System.Convert.ToInt32(strParameter.Split(':')[1].Substring(2, 2), 16);
            int iEnd_L = System.Convert.ToInt32(strParameter.Split(':')[1].Substring(4, 2), 16);

            strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
            // Same address layout as Set_EnabledAP, with a 0xCB, 0x80, 0xC4 prefix.
            strData[inCMDLen, 1] = vsCMDString(new object[] { GBV.REPORT_ID._0x0E, 0xA3, 0x09, 0x00, 0xCB, 0x80, 0xC4,
                iStart_H,iStart_M, iStart_L, iEnd_H,iEnd_M, iEnd_L});
            inCMDLen++;
        }

        /// <summary>
        /// Set slave ID.
        /// </summary>
        /// <param name="inCMDLen">Index of strData.</param>
        /// <param name="strData">Commands record array.</param>
        /// <param name="Parameter">Slave ID.</param>
        public override void SetSlaveID(ref int inCMDLen, ref string[,] strData, int[] Parameter)
        {
            // Parameter must hold at least two values, since the first two are sent after 0xCB.
            // The length byte is the array length plus one.
            int inDataLen = Parameter.Length + 1;
            strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
            strData[inCMDLen, 1] = vsCMDString(new object[]{GBV.REPORT_ID._0x0E, 0xA3, inDataLen, 0x00, 
                0xCB,Parameter[0], Parameter[1]});
            inCMDLen++;
        }

        /// <summary>
        /// Pack information of panel.
        /// </summary>
        /// <param name="returnData"></param>
        /// <returns></returns>
        public override bool Get_PanelInfo(out int[] returnData)
        {
            #region Variables
            //Variables
            int inCMDLen = 0x00;
            string[,] strData = new string[40, 2];

            // The read length is the number of members in the panel-info enum.
            int inDataLen = ThirdPartyTools.EnumTool.EnumToList<CMD_V6.enum_PANEL_INFO>().Count();
            int iString = 0x01;

            strData[inCMDLen, 0] = Script_Type.USB_Query.ToString();
            strData[inCMDLen, 1] = vsCMDString(new object[]{ GBV.REPORT_ID._0x0E, 0xA3, iString, inDataLen, 0x20});
            inCMDLen++;

            #region Response String title generate

            // Passing "all" builds a template entry for every member of the panel-info enum,
            // starting at byte 4.
            string tmp = ReturnCommand(typeof(CMD_V6.enum_PANEL_INFO), "all", iDataStartAddr: 4, Counts: 0);

            strData[inCMDLen, 0] = Script_Type.USB_QueryRespons.ToString();
            strData[inCMDLen, 1] = vsCMDString_Q(0x20, 0x02, inDataLen, 0x03) + tmp;

            inCMDLen++;
            #endregion
            //Variables End
            #endregion

            bool ResultFlag = GBV.Globe_M[iDev].DCS.vbDecode(inCMDLen, strData);

            MyTool.Tool.ClearBuff(out inCMDLen, out strData);

            string[] strSegmentPart = tmp.Split(';');
            string[] strTitle = new string[strSegmentPart.Length];

            Array.Copy(strSegmentPart.Select(x => x.Split(',')[0]).ToArray(), 0, strTitle, 0, strTitle.Length);
            // Values come back in template order, one per enum member.
            returnData = strTitle.Select(x => GBV.Globe_M[iDev]._Protocol_.GetVal(x)).ToArray();

            return ResultFlag;
        }

        /// <summary>
        /// Just Only Init after cdc done.
        /// </summary>
        /// <param name="strSetParameter">DataSize = TX * RX / 8.</param>
        public override void vfSetAllNodeInitial(int[] strSetParameter)
        {
            int inCMDLen = 0x00;
            string[,] strData = new string[20, 2];

            int iString = 0x00;
            // The length counts 0xF1 plus one byte per value. Each value is formatted as one
            // big-endian hex byte and appended to the row.
            int inDataLen = strSetParameter.Length + 1;

            strData[inCMDLen, 0] = Script_Type.USB_WriteAC.ToString();
            strData[inCMDLen, 1] = vsCMDString(new object[]{ GBV.REPORT_ID._0x0E, 0xA3, inDataLen, iString, 0xF1 })
                + "," + string.Join(",", strSetParameter.Select(x => MyTool.Tool.IntToHexStr(x, 1, MyTool.HEX_TYPE.BIG_ENDIAN)).ToArray());

            inCMDLen++;
            GBV.Globe_M[iDev].DCS.vbDecode(inCMDLen, strData);
        }

        /// <summary>
        /// To Bool Status.
        /// </summary>
        /// <param name="inValue"></param>
        /// <param name="index"></param>
        /// <returns>Index Bit is Enable or Disable.</returns>
        private bool GetBitState(byte inValue, int index)
        {
            // BitArray index 0 is the least significant bit, so 0x05 at index 2 gives true. An
            // index outside 0–7 throws ArgumentOutOfRangeException.
            byte[] bytValue = { inValue };
            BitArray b = new BitArray(bytValue);
            return b[index];
        }

        public override bool GetRangeCRC16(uint iStartAddress, uint iEndAddress, out uint OutValue)
        {
            // This length byte counts 0xCD, 0x00 and six address bytes, which is 8.
            int iOwnPacketSize = 0x08;
            int inDataLen = 0x00;

            #region Protocol For Touch

            SetBridge_INT_Status(GPIO_INT_TYPE.FALLING_EDGE);
            Start_ListenInterrupt(GBV.Globe.enInt_InDataType.OTHER_MODE);

            int inCMDLen = 0x00;
            string[,] strData = new string[20, 2];

            strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
            // Only the low 24 bits of each address are sent, low byte first. 0x04184B gives 0x4B,
            // 0x18, 0x04.
            strData[inCMDLen, 1] = vsCMDString(new object[]{ GBV.REPORT_ID._0x0E, 0xA3,
                iOwnPacketSize,inDataLen, 0xCD, 0x00, (uint)(iStartAddress & 0x000000FF), (uint)(iStartAddress & 0x0000FF00) >> 8, (uint)(iStartAddress & 0x00FF0000) >> 16,
                (uint)(iEndAddress & 0x000000FF), (uint)(iEndAddress & 0x0000FF00) >> 8, (uint)(iEndAddress & 0x00FF0000) >> 16});

            inCMDLen++;
            GBV.Globe_M[iDev].DCS.vbDecode(inCMDLen, strData);
            MyTool.Tool.ClearBuff(out inCMDLen, out strData);

            #endregion

            // Waits up to 2000 for the interrupt. If none comes, it polls busy with 100 and step
            // 10.
            int iTimeOut = 2000;
            bool bFlage;

            bFlage = Wait_INT_Even(ref iTimeOut);

            if (!bFlage)
            {
                iTimeOut = 100; bFlage = PollingBusy(ref iTimeOut, 10);
            }

            // The CRC is read with Direct_GetRangeCRC16 only after success; on failure OutValue is
            // 0.
            OutValue = (bFlage) ? (uint)Direct_GetRangeCRC16() : 0;

            return bFlage;
        }

        public override bool ReadBlockCRC(int iBlock, out int[] returnData)
        {

            int iOwnPacketSize = 0x00;
            int inDataLen = 0x0;

            #region Protocol For Touch

            SetBridge_INT_Status(GPIO_INT_TYPE.FALLING_EDGE);
            Start_ListenInterrupt(GBV.Globe.enInt_InDataType.OTHER_MODE);

            #endregion

            int inCMDLen = 0x00;
            string[,] strData = new string[20, 2];

            strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
            // The length of 3 covers 0xCF, 0 and the block number.
            strData[inCMDLen, 1] = vsCMDString(new object[]{ GBV.REPORT_ID._0x0E, 0xA3,
                3,iOwnPacketSize, 0xCF, inDataLen, iBlock});
            inCMDLen++;

            GBV.Globe_M[iDev].DCS.vbDecode(inCMDLen, strData);
            MyTool.Tool.ClearBuff(out inCMDLen, out strData);
            // returnData is set to empty before the wait, so a failure return gives an empty array
            // rather than null.
            returnData = new int[] { };

            int iTimeOut = 5000;
            bool bFlage;
            // Waits up to 5000 for the interrupt, then polls busy with 100 and step 10 before
            // giving up.
            bFlage = Wait_INT_Even(ref iTimeOut);

            if (!bFlage)
            {
                iTimeOut = 100; bFlage = PollingBusy(ref iTimeOut, 10);
                if (!bFlage) { return bFlage; }
            }

            // The second stage queries the two CRC bytes produced by the first.
            iOwnPacketSize = 2;//For Decode Datat In //Return Need Hex 2 Bytes.
            inDataLen = 2;
            int iStartAddr = 0x01;

            strData[inCMDLen, 0] = Script_Type.USB_Query.ToString();
            strData[inCMDLen, 1] = vsCMDString(new object[]{ GBV.REPORT_ID._0x0E, 0xA3,
                iOwnPacketSize, inDataLen, 0xCF, iStartAddr});

            inCMDLen++;

            // The high CRC byte is at offset 4 and the low byte at 5. The trailing ';' is removed
            // and ':' is appended in the reply row.
            string tmpName = string.Format("{0},{1};{2},{3};", PROTOCOL_DEFAULT.CMD_Def.enum_STATUS.GetCRC16_H0, 0x04,
                PROTOCOL_DEFAULT.CMD_Def.enum_STATUS.GetCRC16_L0, 0x05);

            tmpName = tmpName.Remove(tmpName.Length - 1, 1);

            strData[inCMDLen, 0] = Script_Type.USB_QueryRespons.ToString();
            strData[inCMDLen, 1] = vsCMDString_Q(0xCF, 0x02, inDataLen, 0x03) + tmpName + ":";
            inCMDLen++;

            GBV.Globe_M[iDev].DCS.vbDecode(inCMDLen, strData);

            MyTool.Tool.ClearBuff(out inCMDLen, out strData);

            string[] strSegmentPart = tmpName.Split(';');
            string[] strTitle = new string[strSegmentPart.Length];

            Array.Copy(strSegmentPart.Select(x => x.Split(',')[0]).ToArray(), 0, strTitle, 0, strTitle.Length);
            // returnData holds {high, low}. The method returns true whatever the second decode
            // reported.
            returnData = strTitle.Select(x => GetVal(x)).ToArray();

            return true;
        }

        public override bool Read_DualUSB_Checksum_C7(int iDelay, out string returnStrData)
        {
            int inCMDLen = 0x00;
            string[,] strData = new string[40, 2];

            int inDataLen = 0x03;
            int iString = 0x04;

            strData[inCMDLen, 0] = Script_Type.USB_Query.ToString();
            // Query with prefix 0xCB, 0x80, 0xC7 and a length of 3, asking for 4 reply bytes.
            strData[inCMDLen, 1] = vsCMDString(new object[]{ GBV.REPORT_ID._0x0E, 0xA3, inDataLen, iString, 0xCB, 0x80, 0xC7});
            inCMDLen++;

            #region Response String title generate

            // The four checksum bytes are read from offsets 4 to 7.
            string tmp = string.Format("{0},4;{1},5;{2},6;{3},7", CMD_Def.enum_STATUS.GetCheckSum_B0, CMD_Def.enum_STATUS.GetCheckSum_B1
                , CMD_Def.enum_STATUS.GetCheckSum_B2, CMD_Def.enum_STATUS.GetCheckSum_B3);

            strData[inCMDLen, 0] = Script_Type.USB_QueryRespons.ToString();
            strData[inCMDLen, 1] = vsCMDString_Q(0xC7, 0x02, iReadDataLength: iString, iReadLen_ByteCounts: 0x03) + tmp + ":";

            inCMDLen++;
            #endregion

            bool bReturn = GBV.Globe_M[iDev].DCS.vbDecode(inCMDLen, strData);
            MyTool.Tool.ClearBuff(out inCMDLen, out strData);

            string[] strSegmentPart = tmp.Split(';');
            StringBuilder returnTmp = new StringBuilder();

            foreach (string Get_In in strSegmentPart)
            {
                int iGetCheck = GetVal(Get_In.Split(',')[0]);
                // Each byte is inserted at the front, so B3 ends up first. B0..B3 = 11, 22, 33, 44
                // gives "0X44332211".
                returnTmp.Insert(0, iGetCheck.ToString("X2"));
            }

            returnTmp.Insert(0, "0X");
            returnStrData = returnTmp.ToString();

            return bReturn;
        }

        public override void GetRawData_Key(GBV.CDC.enCDC_Type _CDC_Type, ref int inCMDLen, ref string[,] strData)
        {
            // The packet maximum comes from the firmware pre-packet size.
            int inMaxDataSize = USBConnect_forTinyTool.iFW_PrePacketSize;
            int iLen = 0;
            int iOwnPacketSize;
            int iPackSize;
            int iAddr = 0x01;
            bool bGetAgain;

            // Mutual CDC outside the short test reads one value per key. Every other case reads
            // one extra value.
            if (_CDC_Type == GBV.CDC.enCDC_Type.MUTUAL &&
                    GBV.CDC.V6_NowSelect_CDC.Type_Name != DevInterface.V6_CDC_MODE_Define.CDC_Type_Mutual.TEST_MODE_SHORT)
            {
                iLen = GBV.CDC_M[iDev].iKeyAmounts;
            }
            else { iLen = GBV.CDC_M[iDev].iKeyAmounts + 1; }

            // Shifting left by one doubles the value count into bytes. Four keys give 8 bytes, or
            // 10 in the other case.
            iLen <<= 1;
            iOwnPacketSize = iLen;
            do
            {
                iPackSize = iOwnPacketSize > inMaxDataSize ? inMaxDataSize : iOwnPacketSize;
                // As in the self raw data read, only packets below the maximum get the 6 header
                // bytes.
                if (iPackSize < inMaxDataSize) { iPackSize += 6; }

                strData[inCMDLen, 0] = Script_Type.USB_Query.ToString();
                strData[inCMDLen, 1] = vsCMDString(new object[]
                {
                   GBV.REPORT_ID._0x0E, 0xA4, (iAddr & 0x00FF), ((iAddr & 0xFF00) >> 8), (iPackSize & 0x00FF), ((iPackSize & 0xFF00) >> 8),
                   0xF2
                });

                inCMDLen++;

                //USB QUERY RESPONSE
                strData[inCMDLen, 0] = Script_Type.USB_QueryRespons.ToString();
                // The reply template also carries the CDC type and the selected CDC type name
                // after the checksum field.
                strData[inCMDLen, 1] = vsCMDString_Q(0x05, 0x00, 0xF2, 0x01) +
                    string.Format("ADDR_X,L{0}~H{1};ADDR_Y,L{2}~H{3};DATA_START,{4}~{5};CHECKSUM,{6};CDC_Type,{7};CDC_Type_Name,{8}:", 2, 3, 4, 5, 6, (iPackSize - 1), (iPackSize),
                    _CDC_Type, GBV.CDC.V6_NowSelect_CDC.Type_Name);

                inCMDLen++;

                iOwnPacketSize -= (iPackSize - 6);
                bGetAgain = (iOwnPacketSize > 0);

            } while (bGetAgain);

            return;
        }
    }
}
