/*
 * Builds HID command scripts for a touch controller and runs them on one device, reusing the V6
 * I2C protocol base for anything not overridden. Each command is written into a two-column string
 * table (script type, hex payload) and passed to that device's DCS.vbDecode, then ClearBuff is
 * called on the table and its counter. All state is shared through the GBV per-device arrays
 * indexed by iDev. Commands that expect an acknowledgement call SetWaitAckFlag before vbDecode,
 * then WaitAck, with PollingBusy as the fallback. The raw-data reads all follow one round: reset
 * the DCS receive state, query command 0xf2, wait for bContinueDataAllRcved, then decode byReadBuf
 * with a layout string through Trans_Data.
 */
using MyTool;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using GlobeVariable;

namespace DrariTra.Protocol
{
    public class PROTOCOL_V6_HID : PROTOCOL_V6_I2C
    {
        /// <summary>
        /// Device slot used to index GBV.Firmware_M, Globe_M, CDC_M and USBHID arrays; the
        /// constructor sets it to the same index given to the base class.
        /// </summary>
        int iDev = -1;

        public PROTOCOL_V6_HID(int inIndex) : base(inIndex)
        {
            iDev = inIndex;
            ProtocolName = "PROTOCOL_V6_HID";
        }

        /// <summary>
        /// Sends one chunk of firmware code block iCodeBlock, starting at iLastDataAddress, as a
        /// series of 64-byte HID reports. The number of real firmware bytes in the chunk comes back
        /// through iSendPackSize.
        /// </summary>
        public override void WriteData(ref int inCMDLen, ref string[,] strData, int iCodeBlock, int iLastDataAddress, int iDataSize, ref int iSendPackSize)
        {
            List<byte> lstData = new List<byte>();
            List<byte> lstTempData = new List<byte>();
            int iIndex = 0;

            // Bytes left in the block from iLastDataAddress on; the chunk is the smaller of this
            // and iDataSize.
            int iTemp = GBV.Firmware_M[iDev].CodeBlock[iCodeBlock].OneBlockData.Length - iLastDataAddress;
            iSendPackSize = iTemp < iDataSize ? iTemp : iDataSize;
            lstData = GBV.Firmware_M[iDev].CodeBlock[iCodeBlock].OneBlockData.ToList().GetRange(iLastDataAddress, iSendPackSize);

            bool isFirst = true;

            // Pads the buffer with zeros to iDataSize + 25 bytes in total, so a short final chunk
            // is still sent in full-size reports.
            lstData.AddRange(Enumerable.Repeat((byte)0x0, iDataSize - iSendPackSize + 25).ToArray());

            int TransSize = iSendPackSize;
            USBHID.lsMain_USBDevInfo[iDev].Dev_Item_Tag.First(x => TransSize < x.Value.HID_Buff_Size);

            // Payload bytes per continuation report; with the report ID and 0xC3 byte this makes
            // 64 bytes.
            int DataByte = 62;

            // Example with iDataSize 280: the buffer is 305 bytes, the first report carries 57
            // bytes, and three loop reports reach index 243. Because 243 + 62 equals 305, the loop
            // breaks and the last 62 bytes go out after it.
            do
            {
                if (isFirst)
                {
                    // The first report carries six header bytes after the report ID, so 57 data
                    // bytes keep it at 64 bytes.
                    int TotalSendByte = DataByte - 5;
                    lstTempData = lstData.ToList().GetRange(0, TotalSendByte);
                    iIndex += TotalSendByte;
                    strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
                    // The length field is iSendPackSize + 1, low byte first, then high byte. For
                    // 280 bytes that gives 0x19, 0x01.
                    strData[inCMDLen, 1] = string.Format("0x{0:X2},0xC3,0x{1:X2},0x{2:X2},0x00,0x00,0x{3:X2},0x{4}",
                        (byte)GBV.REPORT_ID._0x0E, ((iSendPackSize + 1) & 0xFF), (((iSendPackSize + 1) & 0xFF00) >> 8), 0xc3, BitConverter.ToString(lstTempData.ToArray()).Replace("-", ",0x"));
                    inCMDLen++;
                    // Each report is decoded and sent on its own before the next slice is built.
                    GBV.Globe_M[iDev].DCS.vbDecode(inCMDLen, strData);
                    MyTool.Tool.ClearBuff(ref inCMDLen, ref strData, "");
                    isFirst = false;
                }
                else if (iIndex + DataByte < lstData.Count)
                {
                    lstTempData = lstData.ToList().GetRange(iIndex, DataByte);
                    iIndex += DataByte;
                    strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
                    strData[inCMDLen, 1] = string.Format("0x{0:X2},0x{1:X2},0x{2}",
                        (byte)GBV.REPORT_ID._0x0E, 0xc3, BitConverter.ToString(lstTempData.ToArray()).Replace("-", ",0x"));
                    inCMDLen++;
                    GBV.Globe_M[iDev].DCS.vbDecode(inCMDLen, strData);
                    MyTool.Tool.ClearBuff(ref inCMDLen, ref strData, "");
                }
                else if (iIndex + DataByte == lstData.Count)
                {
                    break;
                }
            } while (true);

            // Sends the final 62-byte slice, the one whose end matched the buffer length when the
            // loop broke.
            lstTempData = lstData.ToList().GetRange(iIndex, DataByte);
            strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
            strData[inCMDLen, 1] = string.Format("0x{0:X2},0x{1:X2},0x{2}",
                (byte)GBV.REPORT_ID._0x0E, 0xc3, BitConverter.ToString(lstTempData.ToArray()).Replace("-", ",0x"));
            inCMDLen++;
            GBV.Globe_M[iDev].DCS.vbDecode(inCMDLen, strData);
            MyTool.Tool.ClearBuff(ref inCMDLen, ref strData, "");
        }

        public override bool vfWriteTuning_Data(List<byte> Data, int startadd, int rawdata_size, int packet_size, byte[] sub_cmd, ref string errMessage)
        {
            // Forwards to the shared core with true as its flag argument.
            return WriteTuning_Data_Core(Data, startadd, rawdata_size, sub_cmd, true, ref errMessage);
        }

        public override bool vfPrepareTuning_Data(ref string strErrorMsg, byte[] sub_cmd)
        {
            // Payload length counted from the command code: code 0x65, a zero byte and two sub_cmd
            // bytes. sub_cmd must hold at least two elements.
            int inLength = 4;
            int inCMDLen = 0;
            string[,] strData = new string[20, 2];

            int cmd_start = 0x65;

            // Armed before the write, as in every ack-waiting command in this class.
            GBV.Globe_M[iDev]._Protocol_.SetWaitAckFlag();

            strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
            // In every vsCMDString call here, the third numeric argument equals the count of bytes
            // from the command code onward.
            strData[inCMDLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xa3, inLength, 0, cmd_start, 0, sub_cmd[0], sub_cmd[1]);
            inCMDLen++;

            GBV.Globe_M[iDev].DCS.vbDecode(inCMDLen, strData);
            MyTool.Tool.ClearBuff(ref inCMDLen, ref strData, "");

            int ackTimeout = 3000;

            // If no ack arrives within 3000 ms, the busy poll decides the result. The method
            // returns true if either step succeeds.
            bool isok = WaitAck(ackTimeout, ref strErrorMsg);

            if (!isok)
            {
                int busyTimeout = 3;
                isok = GBV.Globe_M[iDev]._Protocol_.PollingBusy(ref busyTimeout, 1000);
                if (!isok)
                {
                    strErrorMsg += string.Format("PollingBusy Timeout, {0}ms\r\n", ackTimeout);
                }
            }

            return isok;
        }
        
        public override bool vfGetTuning_Data(int iDataSize, byte[] sub_cmd)
        {
            // Forwards to the shared core with true as its flag argument.
            return GetTuning_Data_Core(iDataSize, sub_cmd, true);
        }

        public override void vfSetAllNodeInitial(int[] strSetParameter)
        {
            // One byte per parameter plus the 0xf1 command code.
            int DataSize = strSetParameter.Length + 1;
            {
                string[,] strData = new string[20, 2];

                int Qindex = 0;
                strData[Qindex, 0] = Script_Type.USB_Query.ToString();
                int cmd_ByteIndex = 0;
                int cmd_code = 0xf1;
                // Each int is written as a single big-endian hex byte after the command code.
                strData[Qindex, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xa3, DataSize, cmd_ByteIndex, cmd_code) + "," +
                        string.Join(",", strSetParameter.Select(x => Tool.IntToHexStr(x, 1, HEX_TYPE.BIG_ENDIAN)).ToArray());
                Qindex++;

                strData[Qindex, 0] = Script_Type.USB_QueryRespons.ToString();
                // Expected reply: two bytes echoing 0xf1 with the HID ack status.
                strData[Qindex, 1] = ReturnDataFormat(2, cmd_code, 0x1, PROTOCOL_DEFAULT.CMD_Def.enum_STATUS.HID_ACK);
                Qindex++;

                GBV.Globe_M[iDev].DCS.vbDecode(Qindex, strData);
            }
        }

        /// <summary>
        /// Reads the whole mutual raw-data frame, two bytes per point, in rounds of at most
        /// inMaxDataSize bytes. Each round is trimmed to whole rows of iAA_RawData_X nodes. Setting
        /// bForceStopCDC ends the read after the current round's query.
        /// </summary>
        public override void GetRawData_Mutual(ref int inCMDLen, ref string[,] strData, int inMaxDataSize, bool IsNeedShowUI)
        {
            GBV.REPORT_ID reportID = GBV.REPORT_ID._0x0E;

            int iSendByte = GBV.CDC_M[iDev].iAA_MutualRawData_Points * 2;
            string strNowPara = "";
            int iReadAddr = 0x01;
            int iSendByte_tmp = iSendByte;

            bool isFirst = true;

            do
            {
                //// 初始化
                GBV.Globe_M[iDev]._Protocol_.SetWaitAckFlag();
                // Clears the receive state so this round's reply is assembled from its first
                // packet.
                GBV.Globe_M[iDev].DCS.bFirstPacket = true;
                GBV.Globe_M[iDev].DCS.index = 0;
                GBV.Globe_M[iDev].DCS.bContinueDataAllRcved = false;

                //// 设定读回数据地址
                strData[inCMDLen, 0] = Script_Type.USB_Query.ToString();
                // The third argument is 1 here because only the 0xf2 code follows.
                strData[inCMDLen, 1] = vsCMDString(reportID, 0xa3, iReadAddr, 0, 0xf2);
                inCMDLen++;

                strData[inCMDLen, 0] = Script_Type.USB_QueryRespons.ToString();
                strData[inCMDLen, 1] = ReturnDataFormat(2, 0xf2,
                    0x1, PROTOCOL_DEFAULT.CMD_Def.enum_STATUS.HID_ACK);
                inCMDLen++;

                GBV.Globe_M[iDev].DCS.vbDecode(inCMDLen, strData);
                MyTool.Tool.ClearBuff(ref inCMDLen, ref strData, "");

                if (GBV.CDC_M[iDev].bForceStopCDC)
                {
                    return;
                }

                int iThisTimeDataSize = (iSendByte_tmp > inMaxDataSize) ? inMaxDataSize : iSendByte_tmp;
                int iXByte = GBV.CDC_M[iDev].iAA_RawData_X * 2;
                // Each round is cut down to whole rows of X nodes (2 bytes each). Example: max
                // 1000, X 40 gives 80-byte rows, 12 rows, 960 bytes. If inMaxDataSize is below one
                // row the round stays at inMaxDataSize.
                int tmpCutCount = iThisTimeDataSize / iXByte;

                iThisTimeDataSize = (tmpCutCount > 0) ? tmpCutCount * iXByte : iThisTimeDataSize;

                // Waits in 1 ms steps for the full reply, up to about 1000 steps. After that it
                // decodes whatever byReadBuf holds, whether or not the flag was set.
                long timeout = 0;
                do
                {
                    timeout++;
                    Tool.Delay_ms(1);
                } while (!GBV.Globe_M[iDev].DCS.bContinueDataAllRcved && timeout < 1000);

                // Layout for the decoder: X address in bytes 2–3, Y address in bytes 4–5, data
                // from byte 6, then the checksum. For 960 data bytes, data spans 6~965 and the
                // checksum sits at 966.
                strNowPara = string.Format("0x{0:X2},0:0x{1:X2},1:{2:D}:", (byte)reportID, 0xf2,
                    string.Format("ADDR_X,L{0}~H{1};ADDR_Y,L{2}~H{3};DATA_START,{4}~{5};CHECKSUM,{6}",
                        2, 3, 4, 5, 6, iThisTimeDataSize + 5, iThisTimeDataSize + 6));

                HID_Trans_Data(reportID, GBV.Globe_M[iDev].DCS.byReadBuf, GBV.CDC.enCDC_Type.MUTUAL, strNowPara);

                // The loop ends once the running count reaches zero or below.
                iSendByte_tmp -= iThisTimeDataSize;

            } while (iSendByte_tmp > 0);
        }

        /// <summary>
        /// Decodes one received buffer as mutual or self raw data. Any type other than MUTUAL sets
        /// the self flag. The flag is set only for the Trans_Data call, so the decoder can tell
        /// which data kind it is handling.
        /// </summary>
        void HID_Trans_Data(GBV.REPORT_ID ReportID, byte[] byReadBuf, GBV.CDC.enCDC_Type _CDC_Type, string strNowPara)
        {
            if (_CDC_Type == GBV.CDC.enCDC_Type.MUTUAL)
                GBV.CDC_M[iDev].CDC_Decode_Type.bMutualRawDataIn = true;
            else
                GBV.CDC_M[iDev].CDC_Decode_Type.bSelfRawDataIn = true;

            GBV.Globe_M[iDev].DCS.Trans_Data(byReadBuf, strNowPara);

            if (_CDC_Type == GBV.CDC.enCDC_Type.MUTUAL)
                GBV.CDC_M[iDev].CDC_Decode_Type.bMutualRawDataIn = false;
            else
                GBV.CDC_M[iDev].CDC_Decode_Type.bSelfRawDataIn = false;
        }

        /// <summary>
        /// Reads one block with a USBReadFeature script instead of the query/wait path, using the
        /// same layout string and the same flag bracketing as HID_Trans_Data.
        /// </summary>
        void HID_Get_CDCData(GBV.REPORT_ID ReportID, GBV.CDC.enCDC_Type _CDC_Type, int iThisTimeDataSize)
        {
            int inCMDLen = 0;
            string[,] strData = new string[100, 2];

            if (_CDC_Type == GBV.CDC.enCDC_Type.MUTUAL)
                GBV.CDC_M[iDev].CDC_Decode_Type.bMutualRawDataIn = true;
            else
                GBV.CDC_M[iDev].CDC_Decode_Type.bSelfRawDataIn = true;

            strData[inCMDLen, 0] = Script_Type.USBReadFeature.ToString();
            strData[inCMDLen, 1] = string.Format("0x{0:X2},0:0x{1:X2},1:{2:D}:", (byte)ReportID, 0xf2,
                string.Format("ADDR_X,L{0}~H{1};ADDR_Y,L{2}~H{3};DATA_START,{4}~{5};CHECKSUM,{6}",
                    2, 3, 4, 5, 6, iThisTimeDataSize + 5, iThisTimeDataSize + 6));
            inCMDLen++;

            GBV.Globe_M[iDev].DCS.vbDecode(inCMDLen, strData);
            MyTool.Tool.ClearBuff(ref inCMDLen, ref strData, "");

            if (_CDC_Type == GBV.CDC.enCDC_Type.MUTUAL)
                GBV.CDC_M[iDev].CDC_Decode_Type.bMutualRawDataIn = false;
            else
                GBV.CDC_M[iDev].CDC_Decode_Type.bSelfRawDataIn = false;
        }

        /// <summary>
        /// Reads short-test data for the axis named by ShortDataType's text. A name containing X,
        /// in either case, gives X*2 bytes; otherwise one containing Y gives Y*2 bytes. X is
        /// checked first. If neither matches, the count is 0 and the do-while still runs one round
        /// of size 0.
        /// </summary>
        public override void vfGetShort_Data_HID(ref int inCMDLen, ref string[,] strData, int DataMaxSize, object ShortDataType)
        {
            GBV.REPORT_ID reportID = GBV.REPORT_ID._0x0E;

            int iTempSize = 0x407;

            // 0x407 − 7 = 1024 data bytes per round at most, leaving room for the 7 non-data bytes
            // of the reply layout.
            int nonDataByte = iTempSize - 7;
            string strNowPara;
            int iReadAddr = 0x01;

            int NeedTransByte = 0;
            string strInfo = ShortDataType.ToString();

            if (strInfo.ToUpper().Contains("X"))
                NeedTransByte += GBV.CDC_M[iDev].iAA_RawData_X * 2;
            else if (strInfo.ToUpper().Contains("Y"))
                NeedTransByte += GBV.CDC_M[iDev].iAA_RawData_Y * 2;

            int iReadLength = 0x407;
            byte[] wBuffer = new byte[iReadLength];
            // Fresh receive buffers of 0x407 bytes for the device, with g_InBuffer zero-filled,
            // before any round starts.
            GBV.Globe_M[iDev].DCS.byReadBuf = new byte[iReadLength];
            GBV.Globe_M[iDev].DCS.g_InBuffer = Enumerable.Repeat((byte)0x0, wBuffer.Length).ToArray();

            int iSendByte_tmp = NeedTransByte;

            bool isFirst = true;

            do
            {
                //// 初始化
                GBV.Globe_M[iDev]._Protocol_.SetWaitAckFlag();
                GBV.Globe_M[iDev].DCS.bFirstPacket = true;
                GBV.Globe_M[iDev].DCS.index = 0;
                GBV.Globe_M[iDev].DCS.bContinueDataAllRcved = false;

                //// 设定读回数据地址
                strData[inCMDLen, 0] = Script_Type.USB_Query.ToString();
                strData[inCMDLen, 1] = vsCMDString(reportID, 0xa3, iReadAddr, 0, 0xf2);
                inCMDLen++;

                strData[inCMDLen, 0] = Script_Type.USB_QueryRespons.ToString();
                strData[inCMDLen, 1] = ReturnDataFormat(2, 0xf2,
                    0x1, PROTOCOL_DEFAULT.CMD_Def.enum_STATUS.HID_ACK);
                inCMDLen++;

                GBV.Globe_M[iDev].DCS.vbDecode(inCMDLen, strData);
                MyTool.Tool.ClearBuff(ref inCMDLen, ref strData, "");

                int iThisTimeDataSize = (iSendByte_tmp > nonDataByte) ? nonDataByte : iSendByte_tmp;

                // Set before the wait and cleared after decoding, so the decoder treats this round
                // as short data.
                GBV.CDC_M[iDev].CDC_Decode_Type.bShortRawDataIn = true;
                long timeout = 0;
                do
                {
                    timeout++;
                    Tool.Delay_ms(1);
                } while (!GBV.Globe_M[iDev].DCS.bContinueDataAllRcved && timeout < 1000);

                // Unlike the raw-data reads, the layout string starts with ShortDataType's text,
                // followed by the same address, data and checksum positions.
                strNowPara = vsCMDString_Q((int)reportID, 0, 0xf2, 1) + string.Format("{0};ADDR_X,L{1}~H{2};ADDR_Y,L{3}~H{4};DATA_START,{5}~{6};CHECKSUM,{7}:",
                    strInfo, 2, 3, 4, 5, 6, iThisTimeDataSize + 5, iThisTimeDataSize + 6);
                GBV.Globe_M[iDev].DCS.Trans_Data(GBV.Globe_M[iDev].DCS.byReadBuf, strNowPara);

                GBV.CDC_M[iDev].CDC_Decode_Type.bShortRawDataIn = false;

                iSendByte_tmp -= iThisTimeDataSize;

            } while (iSendByte_tmp > 0);
        }

        /// <summary>
        /// Reads self raw data in rounds of up to 1024 bytes. The byte count depends on
        /// iCDC_Data_Style: bit 0x100 adds Y*2 bytes and bit 0x10 adds X*2. With both bits set and
        /// X 40, Y 30, that is 140 bytes in one round. With neither bit, one round of size 0 runs.
        /// </summary>
        public override void GetRawData_Self(ref int inCMDLen, ref string[,] strData, int inMaxDataSize)
        {
            GBV.REPORT_ID reportID = GBV.REPORT_ID._0x0E;

            int iTempSize = 0x407;

            int nonDataByte = iTempSize - 7;
            string strNowPara;

            int iReadAddr = 0x01;

            int iSendByte = 0;

            if ((GBV.CDC_M[iDev].iCDC_Data_Style & 0x100) == 0x100)
            {
                iSendByte += GBV.CDC_M[iDev].iAA_RawData_Y * 2;
            }

            if ((GBV.CDC_M[iDev].iCDC_Data_Style & 0x10) == 0x10)
            {
                iSendByte += GBV.CDC_M[iDev].iAA_RawData_X * 2;
            }

            int iSendByte_tmp = iSendByte;

            bool isFirst = true;

            do
            {
                //// 初始化
                GBV.Globe_M[iDev]._Protocol_.SetWaitAckFlag();
                GBV.Globe_M[iDev].DCS.bFirstPacket = true;
                GBV.Globe_M[iDev].DCS.index = 0;
                GBV.Globe_M[iDev].DCS.bContinueDataAllRcved = false;

                // Computed before the query here, but otherwise the round matches
                // GetRawData_Mutual, minus the row trimming.
                int iThisTimeDataSize = (iSendByte_tmp > nonDataByte) ? nonDataByte : iSendByte_tmp;

                //// 设定读回数据地址
                strData[inCMDLen, 0] = Script_Type.USB_Query.ToString();
                strData[inCMDLen, 1] = vsCMDString(reportID, 0xa3, iReadAddr, 0, 0xf2);
                inCMDLen++;

                strData[inCMDLen, 0] = Script_Type.USB_QueryRespons.ToString();
                strData[inCMDLen, 1] = ReturnDataFormat(2, 0xf2,
                        0x1, PROTOCOL_DEFAULT.CMD_Def.enum_STATUS.HID_ACK);
                inCMDLen++;

                GBV.Globe_M[iDev].DCS.vbDecode(inCMDLen, strData);
                MyTool.Tool.ClearBuff(ref inCMDLen, ref strData, "");

                if (GBV.CDC_M[iDev].bForceStopCDC)
                {
                    return;
                }

                long timeout = 0;
                do
                {
                    timeout++;
                    Tool.Delay_ms(1);
                } while (!GBV.Globe_M[iDev].DCS.bContinueDataAllRcved && timeout < 1000);

                strNowPara = string.Format("0x{0:X2},0:0x{1:X2},1:{2:D}:", (byte)reportID, 0xf2,
                    string.Format("ADDR_X,L{0}~H{1};ADDR_Y,L{2}~H{3};DATA_START,{4}~{5};CHECKSUM,{6}",
                        2, 3, 4, 5, 6, iThisTimeDataSize + 5, iThisTimeDataSize + 6));

                HID_Trans_Data(reportID, GBV.Globe_M[iDev].DCS.byReadBuf, GBV.CDC.enCDC_Type.SELF_XY, strNowPara);

                iSendByte_tmp -= iThisTimeDataSize;

            } while (iSendByte_tmp > 0);
        }

        /// <summary>
        /// Asks the device for a CRC16 over an address range, then fetches the value. Each address
        /// goes out as three bytes, low byte first, so bits above 23 are dropped. For example,
        /// 0x012345 becomes 0x45, 0x23, 0x01.
        /// </summary>
        public override bool GetRangeCRC16(uint iStartAddress, uint iEndAddress, out uint OutValue)
        {
            int inCMDLen = 0;
            string[,] strData = new string[20, 2];

            // Code 0xcd, one zero byte and six address bytes make 8.
            int inCMDLength = 0x08;
            int cmd_byte_index = 0;
            int cmd_code = 0xcd;

            GBV.Globe_M[iDev]._Protocol_.SetWaitAckFlag();

            strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
            strData[inCMDLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xa3, inCMDLength, cmd_byte_index, cmd_code, 
                0, (iStartAddress & 0xff), ((iStartAddress & 0xff00) >> 8), ((iStartAddress & 0xff0000) >> 16)
                , (iEndAddress & 0xff), ((iEndAddress & 0xff00) >> 8), ((iEndAddress & 0xff0000) >> 16));
            inCMDLen++;

            GBV.Globe_M[iDev].DCS.vbDecode(inCMDLen, strData);
            MyTool.Tool.ClearBuff(ref inCMDLen, ref strData, "");

            //// Timeout 以及 Busy Timeout

            string outMessage = "";
            int waitAckTimeout = 3000;

            // The ack wait is 3000 ms. The fallback busy poll is 100 with step 10.
            bool isok = GBV.Globe_M[iDev]._Protocol_.WaitAck(waitAckTimeout, ref outMessage);
            if (!isok)
            {
                int PollingBusy_Timeout_ms = 100;
                isok = PollingBusy(ref PollingBusy_Timeout_ms, 10);
            }

            // The CRC is read only once the command has completed. On failure OutValue is 0 and
            // false is returned.
            uint value = (isok == true) ? Direct_GetRangeCRC16() : 0;
            OutValue = value;

            return isok;
        }

        /// <summary>
        /// Switches the device to normal mode with the switch set to Dis, then resets the noise
        /// statistics. Every max starts at int.MinValue and every min at int.MaxValue, so the first
        /// sample replaces both. The result is always false.
        /// </summary>
        public override bool bNoiseFreTool_Init()
        {
            bool bErrorFlag = false;
            GBV.Globe_M[iDev]._Protocol_.SetTouchMode(GBV.TPStudio.TouchMode.NormalMode, PROTOCOL_DEFAULT.CMD_Def._SWITCH.Dis);

            for (int MX = 0; MX < GBV.CDC_M[iDev].iAA_RawData_X; MX++)
            {
                for (int MY = 0; MY < GBV.CDC_M[iDev].iAA_RawData_Y; MY++)
                {
                    GBV.CDC_M[iDev].iMutualRawData_Max[MX, MY] = int.MinValue;
                    GBV.CDC_M[iDev].iMutualRawData_Min[MX, MY] = int.MaxValue;
                }
            }

            // Index 0 of the self arrays is sized by X and index 1 by Y; the arrays are rebuilt at
            // the current node counts.
            GBV.CDC_M[iDev].iSelfRawData_Max[0] = Enumerable.Repeat(int.MinValue, GBV.CDC_M[iDev].iAA_RawData_X).ToArray();
            GBV.CDC_M[iDev].iSelfRawData_Max[1] = Enumerable.Repeat(int.MinValue, GBV.CDC_M[iDev].iAA_RawData_Y).ToArray();

            GBV.CDC_M[iDev].iSelfRawData_Min[0] = Enumerable.Repeat(int.MaxValue, GBV.CDC_M[iDev].iAA_RawData_X).ToArray();
            GBV.CDC_M[iDev].iSelfRawData_Min[1] = Enumerable.Repeat(int.MaxValue, GBV.CDC_M[iDev].iAA_RawData_Y).ToArray();

            return bErrorFlag;
        }

        /// <summary>
        /// CRC 擷取
        /// </summary>
        public override bool ReadBlockCRC(int iBlock, out int[] returnData)
        {
            // Two steps. First write 0xcf with index 0 and the block number, then wait up to 5000
            // ms for an ack, falling back to a 100/10 busy poll. If both fail, false is returned
            // with an empty returnData. On success, query 0xcf with index 1 and read the CRC
            // bytes.
            int inCMDLen = 0;

            int iDataSize = 3;
            int offset = 0;
            int cmd_index = 0;
            string[,] strData = new string[20, 2];
            int gcrc_block = 0xcf;
            strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
            strData[inCMDLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xa3, iDataSize, offset, gcrc_block, cmd_index, iBlock);
            inCMDLen++;

            GBV.Globe_M[iDev]._Protocol_.SetWaitAckFlag();
            GBV.Globe_M[iDev].DCS.vbDecode(inCMDLen, strData);
            MyTool.Tool.ClearBuff(ref inCMDLen, ref strData, "");

            string strErrorMsg = "";
            returnData = new int[0];

            int waitAckTimeout = 5000;
            if (!GBV.Globe_M[iDev]._Protocol_.WaitAck(waitAckTimeout, ref strErrorMsg))
            {
                int PollingBusy_Timeout_ms = 100;
                if (!GBV.Globe_M[iDev]._Protocol_.PollingBusy(ref PollingBusy_Timeout_ms, 10))
                {
                    return false;
                }
            }

            iDataSize = 2;
            offset = 2;
            cmd_index = 1;
            strData[inCMDLen, 0] = Script_Type.USB_Query.ToString();
            strData[inCMDLen, 1] = vsCMDString(GBV.REPORT_ID._0x0E, 0xa3, iDataSize, offset, gcrc_block, cmd_index);
            inCMDLen++;

            string sTemp;
            // Reply bytes 4 and 5 carry the CRC high and low parts. After the trailing ';' is
            // removed, the string is "GetCRC16_H0,4;GetCRC16_L0,5".
            sTemp = string.Format("{0},{1};{2},{3};", PROTOCOL_DEFAULT.CMD_Def.enum_STATUS.GetCRC16_H0, 4,
                PROTOCOL_DEFAULT.CMD_Def.enum_STATUS.GetCRC16_L0, 5);
            // Removing the trailing separator keeps Split(';') from producing an empty third
            // entry.
            sTemp = sTemp.Remove(sTemp.Length - 1, 1);

            strData[inCMDLen, 0] = Script_Type.USB_QueryRespons.ToString();
            strData[inCMDLen, 1] = vsCMDString_Q(gcrc_block, 2, offset, 3) + sTemp + ":";
            inCMDLen++;

            GBV.Globe_M[iDev].DCS.vbDecode(inCMDLen, strData);
            MyTool.Tool.ClearBuff(ref inCMDLen, ref strData, "");

            // CRC L/H
            string[] acFailItem = sTemp.Split(';');

            string[] ret_columns = new string[acFailItem.Length];

            Array.Copy(acFailItem.Select(x => x.Split(',')[0]).ToArray(), 0, ret_columns, 0, ret_columns.Length);

            // Takes the name before each comma and looks up its decoded value, so returnData is
            // {high part, low part} in that order.
            returnData = ret_columns.Select(x => GetVal(x)).ToArray();

            return true;
        }
    }
}
