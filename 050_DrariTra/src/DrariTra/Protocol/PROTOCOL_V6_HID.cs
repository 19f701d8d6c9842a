/*
 * Builds the V6 protocol's device commands as HID reports for the device selected by iDev,
 * overriding the I2C variant it derives from. Each command is written as rows of a string table: a
 * script type plus a comma-separated hex byte list. Globe_M[iDev].DCS.vbDecode executes the rows,
 * and the table is then cleared for reuse. Most exchanges keep one order: raise the wait-ack flag,
 * send a write or query on report 0x03 with 0xA3, and wait for the ack, falling back to busy
 * polling. For raw and short data, a feature report is then read while a CDC_M decode flag is set.
 * WriteData only appends rows and advances inCMDLen, leaving execution to its caller.
 */
using GlobeVariable;
using MelvaDor;
using LibUsbDotNet;
using LibUsbDotNet.LibUsb;
using MyTool;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using USBHID;
using static GlobeVariable.GBV;
namespace DrariTra.Protocol
{
    public class PROTOCOL_V6_HID : PROTOCOL_V6_I2C
    {
        /// <summary>
        /// iDev is stored here as well as passed to the base, because every lookup in Firmware_M,
        /// Globe_M, CDC_M and the USB device list below is indexed by it.
        /// </summary>
        public PROTOCOL_V6_HID(int inIndex)
            : base(inIndex)
        {
            iDev = inIndex;
            ProtocolName = "PROTOCOL_V6_HID";
        }

        private int iDev = -1;
        /// <summary>
        /// Appends two rows, one data packet and the ack it expects, without decoding them. The
        /// packet is the next slice of the code block from iLastDataAddress, capped at iDataSize,
        /// and iSendPackSize reports how many bytes were taken so the caller can advance the
        /// address.
        /// </summary>
        public override void WriteData(ref int inCMDLen, ref string[,] strData, int iCodeBlock, int iLastDataAddress, int iDataSize, ref int iSendPackSize)
        {
            List<byte> data = new List<byte>();
            int leftsize = GBV.Firmware_M[iDev].CodeBlock[iCodeBlock].OneBlockData.Length - iLastDataAddress;
            // Example: a 1000-byte block with iLastDataAddress 960 and iDataSize 256 leaves 40
            // bytes, so iSendPackSize is 40.
            iSendPackSize = (leftsize < iDataSize) ? leftsize : iDataSize;
            data = GBV.Firmware_M[iDev].CodeBlock[iCodeBlock].OneBlockData.ToList().GetRange(iLastDataAddress, iSendPackSize);
            // Packets over 63 bytes use a larger report and a two-byte length; smaller ones fit
            // report 0x03 with a one-byte length.
            if (iSendPackSize > 63)
            {
                int itmpSize = iSendPackSize;
                // First picks the first report in dictionary order whose buffer is strictly larger
                // than the packet, and throws if none is.
                var tmpReport = USBHID.lsMain_USBDevInfo[iDev].Dev_Item_Tag.First(x => itmpSize < x.Value.HID_Buff_Size);//Get report whose buffer fits the data size
                strData[inCMDLen, 0] = Script_Type.USB_Query.ToString();/*Script-Type*/
                // The length counts the data plus the 0xC3 command byte, split low byte then high
                // byte; for 100 bytes it is 101, written as 0x65,0x00. BitConverter gives "AA-BB",
                // so replacing the dashes with ",0x" after the leading "0x" yields "0xAA,0xBB".
                strData[inCMDLen, 1] = string.Format("0x{0:X2},0xA3,0x{1:X2},0x{2:X2},0x00,0x00,0x{3:X2},0x{4}",/*Report_ID*/(byte)tmpReport.Key, iSendPackSize + 1 & 0xff, (iSendPackSize + 1 & 0xff00) >> 8
                                                                                        , 0xC3, BitConverter.ToString(data.ToArray()).Replace("-", ",0x"));
                inCMDLen++;
            }
            else
            {
                strData[inCMDLen, 0] = Script_Type.USB_Query.ToString();/*Script-Type*/
                // Here the length iSendPackSize + 1 is a single byte, which holds because this
                // branch only takes packets of at most 63 bytes.
                strData[inCMDLen, 1] = string.Format("0x03,0xA3,0x{0:X2},0x00,0x{1:X2},0x{2}",/*Report_ID*/
                                                                                        iSendPackSize + 1
                                                                                        , 0xC3
                                                                                        , BitConverter.ToString(data.ToArray()).Replace("-", ",0x"));
                inCMDLen++;
            }
            strData[inCMDLen, 0] = Script_Type.USB_QueryRespons.ToString();/*Script-Type*/
            // Both branches expect the same ack, tied to the 0xC3 command.
            strData[inCMDLen, 1] = ReturnDataFormat(2, 0xC3,/*Report_ID  IS*/1, CMD_Def.enum_STATUS.HID_ACK);
            inCMDLen++;
        }
        public override bool vfWriteTuning_Data(List<byte> Data, int startadd, int rawdata_size, int packet_size, byte[] sub_cmd, ref string errMessage)
        {
            return WriteTuning_Data_Core(Data, startadd, rawdata_size, sub_cmd, true, ref errMessage);
        }
        /// <summary>
        /// Sends the tuning preparation command built from the first two sub_cmd bytes, so sub_cmd
        /// needs at least two elements, and reports whether the device acknowledged it.
        /// </summary>
        public override bool vfPrepareTuning_Data(ref string strErrorMsg, byte[] sub_cmd)
        {
            int iMAX_BUFFERSIZE = 4; //sub_cmd length
            int iStep = 0;
            string[,] strData = new string[20, 2];
            int iCMD_Size = 101;
            // The flag is raised before the command is sent, the same order every exchange in this
            // file keeps ahead of its ack wait.
            Globe_M[iDev]._Protocol_.SetWaitAckFlag();
            strData[iStep, 0] = Script_Type.USB_Write.ToString();/*Script-Type*/
            strData[iStep, 1] = vsCMDString(REPORT_ID._0X03
                                                            , 0xA3
                                                            , iMAX_BUFFERSIZE
                                                            , 0x00
                                                            , iCMD_Size, 0x00
                                                            , sub_cmd[0], sub_cmd[1]);

            iStep += 1;
            Globe_M[iDev].DCS.vbDecode(iStep, strData);
            MyTool.Tool.ClearBuff(ref iStep, ref strData);

            //'USB Wait Ack
            bool bAck = WaitAck(3000, ref strErrorMsg);
            // If no ack arrives within 3000, the busy state is polled up to 3 times at 1000 apart,
            // and only when both fail is a message added to strErrorMsg.
            if (!bAck)
            {
                int iCount = 3;
                bAck = Globe_M[iDev]._Protocol_.PollingBusy(ref iCount, 1000);
                if (!bAck)
                {
                    strErrorMsg += string.Format("PollingBusy Timeout, {0}ms\r\n", 3000);
                }
            }
            return bAck;
        }

        public override bool vfGetTuning_Data(int iDataSize, byte[] sub_cmd)
        {
            return GetTuning_Data_Core(iDataSize, sub_cmd, true);
        }
        /// <summary>
        /// Sends command 0xF1 followed by one hex field per parameter and decodes it at once
        /// together with the expected 0xF1 ack. iData_Size counts the parameters plus the command
        /// byte, so three parameters give 4.
        /// </summary>
        public override void vfSetAllNodeInitial(int[] strSetParameter)
        {
            int iMAX_BUFFERSIZE = 0; //Packet max
            int iData_Size = strSetParameter.Length + 1;//Data_Size
            int inCMD_Index = 0;
            string[,] strData = new string[20, 2];
            strData[inCMD_Index, 0] = Script_Type.USB_Query.ToString();
            strData[inCMD_Index, 1] = vsCMDString(REPORT_ID._0X03
                                                            , 0xA3
                                                            , iData_Size, iMAX_BUFFERSIZE
                                                            , 0xF1)
                                            + "," + string.Join(",", strSetParameter.Select(x => x.IntToHexStr(1, HEX_TYPE.BIG_ENDIAN)).ToArray());
            inCMD_Index++;
            strData[inCMD_Index, 0] = Script_Type.USB_QueryRespons.ToString();
            strData[inCMD_Index, 1] = ReturnDataFormat(2, 0xF1, 1, CMD_Def.enum_STATUS.HID_ACK);
            inCMD_Index++;
            Globe_M[iDev].DCS.vbDecode(inCMD_Index, strData);
        }

        /// <summary>
        /// Reads the mutual raw data in chunks until all bytes are read. Each round asks for data
        /// with command 0xF2, waits for the ack, then reads one chunk through HID_Get_CDCData. It
        /// returns early, with the rest unread, when both the ack wait and busy polling fail or
        /// bForceStopCDC is set.
        /// </summary>
        public override void GetRawData_Mutual(ref int inCMDLen, ref string[,] strData, int inMaxDataSize, bool IsNeedShowUI)
        {
            REPORT_ID ReportID = REPORT_ID._0X08;

            // Two bytes per mutual point.
            int iRawDataCount = CDC_M[iDev].iAA_MutualRawData_Points * 2;
            string strget_rValue = "";
            int iStartPos = 1;
            int iGetSize = iRawDataCount;
            bool bFinish = false;
            do
            {
                Globe_M[iDev]._Protocol_.SetWaitAckFlag();
                strData[inCMDLen, 0] = Script_Type.USB_Query.ToString();/*Script-Type*/
                strData[inCMDLen, 1] = vsCMDString(REPORT_ID._0X03, 0xA3, iStartPos, 0x00, 0xF2);/*Report_ID REPORT_ID._0X03*/
                inCMDLen++;
                strData[inCMDLen, 0] = Script_Type.USB_QueryRespons.ToString();/*Script-Type*/
                strData[inCMDLen, 1] = ReturnDataFormat(2, 0xF2,/*Report_ID  IS*/1, CMD_Def.enum_STATUS.HID_ACK);
                inCMDLen++;
                Globe_M[iDev].DCS.vbDecode(inCMDLen, strData);
                MyTool.Tool.ClearBuff(ref inCMDLen, ref strData);
                int iCount;
                //USB Wait Ack
                if (!WaitAck_CDC_(10000, ref strget_rValue))
                {
                    iCount = 100;
                    if (!Globe_M[iDev]._Protocol_.PollingBusy_CDC_(ref iCount, 10))
                    {
                        return;
                    }
                }

                if (CDC_M[iDev].bForceStopCDC)
                {
                    return;
                }

                int iGtePktSize = (inMaxDataSize > iGetSize) ? iGetSize : inMaxDataSize;
                // One column is iAA_RawData_X values of two bytes; the chunk is cut down to whole
                // columns so no column is split across reads.
                int iFullCols = iGtePktSize / (CDC_M[iDev].iAA_RawData_X * 2);
                // If inMaxDataSize is smaller than one column, the chunk stays at inMaxDataSize.
                iGtePktSize = (iFullCols > 0) ? iFullCols * CDC_M[iDev].iAA_RawData_X * 2 : iGtePktSize;
                HID_Get_CDCData(ReportID, CDC.enCDC_Type.MUTUAL, iGtePktSize);
                iGetSize = iGetSize - iGtePktSize;
                // The loop repeats while bytes remain.
                bFinish = (iGetSize > 0) ? true : false;
            } while (bFinish);
        }
        /// <summary>
        /// Reads one chunk of raw data as a feature report, with the mutual decode flag raised for
        /// MUTUAL and the self flag for every other type. The same flag is lowered after the read,
        /// so it is true only for the duration of this decode call.
        /// </summary>
        private void HID_Get_CDCData(REPORT_ID ReportID, CDC.enCDC_Type _CDC_Type, int iThisTimeDataSize)
        {
            string[,] strData = new string[100, 2];
            int inCMD_Index = 0;
            if (_CDC_Type == CDC.enCDC_Type.MUTUAL)
            {
                CDC_M[iDev].CDC_Decode_Type.bMutualRawDataIn = true;
            }
            else
            {
                CDC_M[iDev].CDC_Decode_Type.bSelfRawDataIn = true;
            }
            strData[inCMD_Index, 0] = Script_Type.USBReadFeature.ToString();/*Script-Type*/
            // The layout tells the reader where fields sit: X address in bytes 2 and 3, Y address
            // in 4 and 5, the data from byte 6, and a checksum after it. For an 80-byte chunk the
            // data spans bytes 6 to 85 and the checksum is byte 86.
            strData[inCMD_Index, 1] = string.Format("0x{0:X2},0:0x{1:X2},1:{2:D}:",/*Report_ID*/(byte)ReportID, 0xF2, string.Format("ADDR_X,L{0}~H{1};ADDR_Y,L{2}~H{3};DATA_START,{4}~{5};CHECKSUM,{6}", 2, 3, 4, 5, 6, iThisTimeDataSize + 5, iThisTimeDataSize + 6
                                                      ));
            inCMD_Index++;
            Globe_M[iDev].DCS.vbDecode(inCMD_Index, strData);
            MyTool.Tool.ClearBuff(ref inCMD_Index, ref strData);

            if (_CDC_Type == CDC.enCDC_Type.MUTUAL)
            {
                CDC_M[iDev].CDC_Decode_Type.bMutualRawDataIn = false;
            }
            else
            {
                CDC_M[iDev].CDC_Decode_Type.bSelfRawDataIn = false;
            }
        }


        /// <summary>
        /// Reads the short data for the X or Y axis in chunks sized to fit report 0x08, each chunk
        /// preceded by an 0xF2 query and its ack.
        /// </summary>
        public override void vfGetShort_Data_HID(ref int inCMDLen, ref string[,] strData, int DataMaxSize, object ShortDataType)
        {
            REPORT_ID ReportID = REPORT_ID._0X08;

            int iHIDReportSize = USBHID.lsMain_USBDevInfo[iDev].Dev_Item_Tag[ReportID].HID_Buff_Size;
            // Seven header bytes of the report carry no data, so a 64-byte report yields 57 bytes
            // per read.
            int iGtDataMaxSize = iHIDReportSize - 7/*0x08,0x??,0x??,0x00,0x00,0x00,0x00*/;
            string strget_rValue = "";
            int iStartPos = 1;
            int iGetSize = 0;
            string strTmp = ShortDataType.ToString();
            // X is checked first, so a type name containing both letters reads the X count. A name
            // with neither gives zero bytes, and the loop then runs once with an empty chunk.
            if (strTmp.ToUpper().Contains("X"))
            {
                iGetSize += CDC_M[iDev].iAA_RawData_X * 2;
            }
            else if (strTmp.ToUpper().Contains("Y"))
            {
                iGetSize += CDC_M[iDev].iAA_RawData_Y * 2;
            }
            int iGteSize = iGetSize;
            bool bFinish = false;
            do
            {
                Globe_M[iDev]._Protocol_.SetWaitAckFlag();
                strData[inCMDLen, 0] = Script_Type.USB_Query.ToString();/*Script-Type*/
                strData[inCMDLen, 1] = vsCMDString(REPORT_ID._0X03, 0xA3, iStartPos, 0x00, 0xF2);/*Report_ID  IS*/

                inCMDLen++;
                strData[inCMDLen, 0] = Script_Type.USB_QueryRespons.ToString();/*Script-Type*/
                strData[inCMDLen, 1] = ReturnDataFormat(2, 0xF2,/*Report_ID  IS*/1, CMD_Def.enum_STATUS.HID_ACK);

                inCMDLen++;
                Globe_M[iDev].DCS.vbDecode(inCMDLen, strData);
                MyTool.Tool.ClearBuff(ref inCMDLen, ref strData);
                int iCount;
                //USB Wait Ack
                if (!WaitAck_CDC_(10000, ref strget_rValue))
                {
                    iCount = 100;
                    if (!Globe_M[iDev]._Protocol_.PollingBusy_CDC_(ref iCount, 10))
                    {
                        return;
                    }
                }

                // Example: 30 X values are 60 bytes; with 57 per read the chunks are 57 and then
                // 3.
                int iGtePktSizeTmp = (iGtDataMaxSize > iGetSize) ? iGetSize : iGtDataMaxSize;

                CDC_M[iDev].CDC_Decode_Type.bShortRawDataIn = true;

                strData[inCMDLen, 0] = Script_Type.USBReadFeature.ToString();/*Script-Type*/
                // The type name is placed in front of a field layout that matches the one used in
                // HID_Get_CDCData.
                strData[inCMDLen, 1] = vsCMDString_Q((int)ReportID, 0, 0xF2,/*Report_ID  IS Buffer 1:*/1)
                                        + string.Format("{0};ADDR_X,L{1}~H{2};ADDR_Y,L{3}~H{4};DATA_START,{5}~{6};CHECKSUM,{7}:", strTmp, 2, 3, 4, 5, 6, iGtePktSizeTmp + 5, iGtePktSizeTmp + 6
                                      );

                inCMDLen++;
                Globe_M[iDev].DCS.vbDecode(inCMDLen, strData);
                MyTool.Tool.ClearBuff(ref inCMDLen, ref strData);

                CDC_M[iDev].CDC_Decode_Type.bShortRawDataIn = false;

                iGetSize = iGetSize - iGtePktSizeTmp;
                bFinish = (iGetSize > 0) ? true : false;
            } while (bFinish);

        }

        /// <summary>
        /// Reads the self raw data for the axes selected in iCDC_Data_Style, in chunks sized to
        /// report 0x08, with the same query, ack and force-stop handling as GetRawData_Mutual.
        /// </summary>
        public override void GetRawData_Self(ref int inCMDLen, ref string[,] strData, int inMaxDataSize)
        {
            REPORT_ID ReportID = REPORT_ID._0X08;

            int iHIDReportSize = USBHID.lsMain_USBDevInfo[iDev].Dev_Item_Tag[ReportID].HID_Buff_Size;
            int iGtDataMaxSize = iHIDReportSize - 7/*0x08,0x??,0x??,0x00,0x00,0x00,0x00*/;

            int iStartPos = 1;
            int iGetSize = 0;
            // Bit 0x0100 adds the Y axis and bit 0x0010 the X axis, two bytes per value. With both
            // set, Y of 20 and X of 30 give 100 bytes, read as 57 and then 43 from a 64-byte
            // report.
            if ((CDC_M[iDev].iCDC_Data_Style & 0x0100) == 0x0100)
            {
                iGetSize += CDC_M[iDev].iAA_RawData_Y * 2;
            }
            if ((CDC_M[iDev].iCDC_Data_Style & 0x0010) == 0x0010)
            {
                iGetSize += CDC_M[iDev].iAA_RawData_X * 2;
            }
            int iGteSize = iGetSize;
            bool bFinish = false;
            do
            {
                Globe_M[iDev]._Protocol_.SetWaitAckFlag();
                // The chunk is fixed before the ack wait, from the bytes still left.
                int iGtePktSizeTmp = (iGtDataMaxSize > iGetSize) ? iGetSize : iGtDataMaxSize;
                strData[inCMDLen, 0] = Script_Type.USB_Query.ToString();/*Script-Type*/
                strData[inCMDLen, 1] = vsCMDString(REPORT_ID._0X03, 0xA3, iStartPos, 0x00, 0xF2);/*Report_ID  IS*/

                inCMDLen++;
                strData[inCMDLen, 0] = Script_Type.USB_QueryRespons.ToString();/*Script-Type*/
                strData[inCMDLen, 1] = ReturnDataFormat(2, 0xF2,/*Report_ID  IS*/1, CMD_Def.enum_STATUS.HID_ACK);

                inCMDLen++;
                Globe_M[iDev].DCS.vbDecode(inCMDLen, strData);
                MyTool.Tool.ClearBuff(ref inCMDLen, ref strData);
                int iCount;
                //USB Wait Ack
                string strget_rValue = "";
                if (!WaitAck_CDC_(10000, ref strget_rValue))
                {
                    iCount = 100;
                    if (!Globe_M[iDev]._Protocol_.PollingBusy_CDC_(ref iCount, 10))
                    {
                        return;
                    }
                }

                if (CDC_M[iDev].bForceStopCDC)
                {
                    return;
                }

                HID_Get_CDCData(ReportID, CDC.enCDC_Type.SELF_XY, iGtePktSizeTmp);
                iGetSize = iGetSize - iGtePktSizeTmp;
                bFinish = (iGetSize > 0) ? true : false;
            } while (bFinish);
        }

        /// <summary>
        /// Asks the device for the CRC16 over an address range with command 0xCD and waits for the
        /// ack, falling back to busy polling. Only then is the value read through
        /// Direct_GetRangeCRC16. OutValue is 0 when neither succeeds, and the return value says
        /// which case happened.
        /// </summary>
        public override bool GetRangeCRC16(uint iStartAddress, uint iEndAddress, out uint OutValue)
        {
            int inCMD_Index = 0;
            string[,] strData = new string[20, 2];
            int iMAX_BUFFERSIZE = 8;
            int iCMD_SIZE = 0;


            Globe_M[iDev]._Protocol_.SetWaitAckFlag();

            strData[inCMD_Index, 0] = Script_Type.USB_Write.ToString();/*Script-Type*/
            // Each address is sent as three bytes, low byte first, so bits above 24 are dropped;
            // 0x012345 becomes 0x45,0x23,0x01.
            strData[inCMD_Index, 1] = vsCMDString(REPORT_ID._0X03, 0xA3, iMAX_BUFFERSIZE, iCMD_SIZE, 0xCD, 0x00
                                                           , (iStartAddress & 0xFF), ((iStartAddress & 0xFF00) >> 8), ((iStartAddress & 0xFF0000) >> 16)//'StartAddressHex
                                                           , (iEndAddress & 0xFF), ((iEndAddress & 0xFF00) >> 8), ((iEndAddress & 0xFF0000) >> 16) //'EndAddressHex
                                                           );

            inCMD_Index++;
            Globe_M[iDev].DCS.vbDecode(inCMD_Index, strData);
            MyTool.Tool.ClearBuff(ref inCMD_Index, ref strData);

            string strget_rValue = "";
            int iCount = 3000;
            bool bGetVal = Globe_M[iDev]._Protocol_.WaitAck(iCount, ref strget_rValue);

            if (!bGetVal)
            {
                iCount = 100;
                bGetVal = PollingBusy(ref iCount, 10);
            }
            uint ReturnV = (uint)((bGetVal) ? Direct_GetRangeCRC16() : 0);
            OutValue = ReturnV;
            return bGetVal;
        }

        /// <summary>
        /// Switches to normal touch mode, then resets the noise statistics so the first sample sets
        /// every maximum and minimum. The return value stays false, since ReturnV is never changed.
        /// </summary>
        public override bool bNoiseFreTool_Init()
        {
            bool ReturnV = false;
            Globe_M[iDev]._Protocol_.SetTouchMode(TPStudio.TouchMode.NormalMode, CMD_Def._SWITCH.Dis);

            for (int i = 0; i < CDC_M[iDev].iAA_RawData_X; i++)
            {
                for (int j = 0; j < CDC_M[iDev].iAA_RawData_Y; j++)
                {
                    // Starting the maximum at int.MinValue and the minimum at int.MaxValue means
                    // any real reading replaces both.
                    CDC_M[iDev].iMutualRawData_Max[i, j] = int.MinValue;
                    CDC_M[iDev].iMutualRawData_Min[i, j] = int.MaxValue;
                }
            }

            // Index 0 holds the X axis and index 1 the Y axis, each rebuilt at the current axis
            // length.
            CDC_M[iDev].iSelfRawData_Max[0] = Enumerable.Repeat<int>(int.MinValue, CDC_M[iDev].iAA_RawData_X).ToArray();
            CDC_M[iDev].iSelfRawData_Max[1] = Enumerable.Repeat<int>(int.MinValue, CDC_M[iDev].iAA_RawData_Y).ToArray();
            CDC_M[iDev].iSelfRawData_Min[0] = Enumerable.Repeat<int>(int.MaxValue, CDC_M[iDev].iAA_RawData_X).ToArray();
            CDC_M[iDev].iSelfRawData_Min[1] = Enumerable.Repeat<int>(int.MaxValue, CDC_M[iDev].iAA_RawData_Y).ToArray();
            return ReturnV;
        }

        /// <summary>
        /// Reads a block's CRC in two steps. First it writes 0xCF with sub-command 0x00 and the
        /// block number; after the ack, a 0xCF query with sub-command 1 returns a response that
        /// fills the CRC high and low parts.
        /// </summary>
        public override bool ReadBlockCRC(int iBlock, out int[] returnData)
        {
            int iCMD_SIZE = 0;
            int iMAX_BUFFERSIZE = 3;


            int inCMD_Index = 0;
            string[,] strData = new string[20, 2];
            strData[inCMD_Index, 0] = Script_Type.USB_Write.ToString();/*Script-Type*/
            strData[inCMD_Index, 1] = vsCMDString(REPORT_ID._0X03, 0xA3, iMAX_BUFFERSIZE, iCMD_SIZE, 0xCF, 0x00
                                                           , (iBlock));
            inCMD_Index++;
            Globe_M[iDev]._Protocol_.SetWaitAckFlag();
            Globe_M[iDev].DCS.vbDecode(inCMD_Index, strData);
            MyTool.Tool.ClearBuff(ref inCMD_Index, ref strData);

            string strget_rValue = "";
            // returnData is assigned before the ack wait, so the out parameter holds an empty
            // array when the method returns false.
            returnData = new int[] { };
            var iDelayTime = 100;
            // The second check runs only if the 5000 wait fails; polling 100 times at 10 is the
            // fallback.
            if (!Globe_M[iDev]._Protocol_.WaitAck(5000, ref strget_rValue) && !Globe_M[iDev]._Protocol_.PollingBusy(ref iDelayTime, 10))
                return false;

            iMAX_BUFFERSIZE = 2;
            iCMD_SIZE = 2;
            int iSUB_CMD = 1;
            strData[inCMD_Index, 0] = Script_Type.USB_Query.ToString();/*Script-Type*/
            strData[inCMD_Index, 1] = vsCMDString(REPORT_ID._0X03, 0xA3, iMAX_BUFFERSIZE, iCMD_SIZE, 0xCF, iSUB_CMD);

            inCMD_Index++;
            string strReturnFormat = string.Format("{0},{1};{2},{3};", CMD_Def.enum_STATUS.GetCRC16_H0, 4, CMD_Def.enum_STATUS.GetCRC16_L0, 5);
            // Removing the trailing semicolon keeps the later split from yielding an empty third
            // entry.
            strReturnFormat = strReturnFormat.Remove(strReturnFormat.Length - 1, 1);
            strData[inCMD_Index, 0] = Script_Type.USB_QueryRespons.ToString();/*Script-Type*/
            strData[inCMD_Index, 1] = vsCMDString_Q(0xCF, 2, iCMD_SIZE, 3)
                                    + strReturnFormat + ":";
            inCMD_Index++;
            Globe_M[iDev].DCS.vbDecode(inCMD_Index, strData);
            MyTool.Tool.ClearBuff(ref inCMD_Index, ref strData);
            string[] _get_rValue = strReturnFormat.Split(new char[] { ';' });
            string[] strReturnValue = new string[_get_rValue.Length];
            // Each entry keeps only the status name before the comma, so returnData holds the high
            // part then the low part, each read back through GetVal.
            Array.Copy(_get_rValue.Select(x => x.Split(new char[] { ',' })[0]).ToArray(), 0, strReturnValue, 0, strReturnValue.Length);
            returnData = strReturnValue.Select(x => GetVal(x)).ToArray();
            return true;
        }


    }
}
