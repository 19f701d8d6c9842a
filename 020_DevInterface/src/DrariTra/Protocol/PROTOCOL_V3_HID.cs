/*
 * Builds HID command scripts for one device index by appending rows to a caller's two-column
 * string table (script type and packet text) and advancing inCMDLen past each row written. The
 * raw-data methods read sizes from GBV.CDC_M[iDev] and the selected CDC mode, work out how many
 * fixed-size packets cover the data, and put that count in a DecodeCuts suffix. ReadChecksum_C7
 * instead fills its own table, hands it to DCS.vbDecode, clears it and assembles a hex string from
 * four decoded bytes. bNoiseFreTool_Init switches the touch mode and resets the per-device max/min
 * arrays. Callers must pass a table with enough free rows from inCMDLen onward.
 */
using DevInterface;
using GlobeVariable;
using static DrariTra.Protocol.PROTOCOL_DEFAULT;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DrariTra.Protocol
{
    public class PROTOCOL_V3_HID : PROTOCOL_V3_I2C
    {
        /// <summary>
        /// Index into the GBV per-device arrays (CDC_M, Globe_M); the constructor sets it to the
        /// same index given to the base class.
        /// </summary>
        private int iDev = -1;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="inIndex"></param>
        public PROTOCOL_V3_HID(int inIndex) : base(inIndex)
        {
            this.iDev = inIndex;
            this.ProtocolName = "PROTOCOL_V3_HID";
        }
        #region "Command Job "

        /// <summary>
        /// Writes two rows: a USB_CDCData request, then a Continue_Interrupt_In row telling the
        /// decoder how many packets to split the mutual data into.
        /// </summary>
        public override void GetRawData_Mutual(ref int inCMDLen, ref string[,] strData, int SetParameter, bool IsNeedShowUI)
        {
            // SetParameter counts two bytes besides the payload, which are added back in the
            // packet strings; for example SetParameter 64 gives 62 payload bytes per packet.
            int inTest_Packet_Size = SetParameter - 2;
            int inUart_Header_DataIndex = 230;
            int inRawData_Len = 0;
            int inFingerMaxNum = 0;
            bool bIsHasKey = false;
            GlobeVariable.GBV.REPORT_ID _0x0E = GlobeVariable.GBV.REPORT_ID._0x0E;

            // Key values are counted only in open test mode without UI, and only when keys exist
            // and the key mode is hardware keys.
            if (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.Type_Name.Equals(V3_CDC_MODE_Define.CDC_Type_Mutual.TEST_MODE_OPEN) && !IsNeedShowUI)
            {
                if (GlobeVariable.GBV.CDC_M[iDev].iKeyAmounts > 0 && GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.IsHW_Key(GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo.Key_Mode))
                    bIsHasKey = true;
            }
            inRawData_Len = (bIsHasKey) ? GlobeVariable.GBV.CDC_M[iDev].iAA_MutualRawData_Points + GlobeVariable.GBV.CDC_M[iDev].iKeyAmounts : GlobeVariable.GBV.CDC_M[iDev].iAA_MutualRawData_Points;

            // 16-bit resolution doubles the byte count; for example 500 points plus 4 keys gives
            // 504, then 1008 bytes.
            if (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.DATA_Resolution_Mutual == V3_CDC_MODE_Define._DATA_Resolution._16_Bits)
                inRawData_Len *= 2;

            //取得要讀的包數
            inFingerMaxNum = inRawData_Len / inTest_Packet_Size;
            // Ceiling division: 1008 bytes over 62-byte packets is 16 with remainder 16, so 17
            // packets.
            inFingerMaxNum += ((inRawData_Len % inTest_Packet_Size).Equals(0)) ? 0 : 1;

            strData[inCMDLen, (int)Step_Inf.Script_Type] = PROTOCOL_DEFAULT.Script_Type.USB_CDCData.ToString();
            strData[inCMDLen, (int)Step_Inf.Packet] = this.vsCMDString(_0x0E, 0xA3, 1, inTest_Packet_Size + 2, inUart_Header_DataIndex);
            inCMDLen++;

            if (GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bV3OpenDataIn)
            {
                // Takes the last element of the init-parameter array, so an empty array throws
                // IndexOutOfRangeException here.
                int inInpTim = GlobeVariable.GBV.CDC_M[iDev].iSetAllNodeInitParameter_mutual[GlobeVariable.GBV.CDC_M[iDev].iSetAllNodeInitParameter_mutual.Length - 1];
                strData[inCMDLen, (int)Step_Inf.Script_Type] = PROTOCOL_DEFAULT.Script_Type.Continue_Interrupt_In.ToString();
                strData[inCMDLen, (int)Step_Inf.Packet] = this.ReturnDataFormat((int)packet.Format2, inUart_Header_DataIndex, inTest_Packet_Size + 2, "X_ADD", "Y_ADD", "STARTBYTE_6", "16Bits")
                    + string.Format("DecodeCuts_{0}:Volt_{1}:", inFingerMaxNum, inInpTim);
                inCMDLen++;
            }
            else
            {
                strData[inCMDLen, (int)Step_Inf.Script_Type] = PROTOCOL_DEFAULT.Script_Type.Continue_Interrupt_In.ToString();
                strData[inCMDLen, (int)Step_Inf.Packet] = this.ReturnDataFormat((int)packet.Format2, inUart_Header_DataIndex, inTest_Packet_Size + 2, "X_ADD", "Y_ADD", "STARTBYTE_6", "16Bits")
                   + string.Format("DecodeCuts_{0}", inFingerMaxNum);
                inCMDLen++;
            }
        }

        /// <summary>
        /// Key data uses fixed 32-byte packets and two bytes per key, and emits one query/response
        /// pair whose DecodeCuts carries the packet count.
        /// </summary>
        public override void GetRawData_Key(GlobeVariable.GBV.CDC.enCDC_Type _CDC_Type, ref int inCMDLen, ref string[,] strData)
        {
            int inTest_Packet_Size = 32;
            int inKeyPanelRxSupport_Key = GlobeVariable.GBV.CDC_M[iDev].iKeyAmounts;
            int inRawData_Len_Key = inKeyPanelRxSupport_Key * 2;
            int inFingerMaxNum = 0;
            int inData_Length = 0;
            int inUart_Header_DataIndex = 232;
            GlobeVariable.GBV.REPORT_ID _0x0E = GlobeVariable.GBV.REPORT_ID._0x0E;

            //取得要讀的包數
            inFingerMaxNum = inRawData_Len_Key / inTest_Packet_Size;
            // For example 20 keys give 40 bytes, so 1 full packet plus 1 partial one makes 2 cuts;
            // zero keys give 0 cuts.
            inFingerMaxNum += ((inRawData_Len_Key % inTest_Packet_Size).Equals(0)) ? 0 : 1;

            // The query length is capped at one packet: 40 bytes requests 32, while 10 bytes
            // requests 10.
            inData_Length = (inRawData_Len_Key > inTest_Packet_Size) ? inTest_Packet_Size : inRawData_Len_Key;

            strData[inCMDLen, (int)Step_Inf.Script_Type] = PROTOCOL_DEFAULT.Script_Type.USB_Query.ToString();
            strData[inCMDLen, (int)Step_Inf.Packet] = this.vsCMDString(_0x0E, 0xA3, 1, inData_Length + 2, inUart_Header_DataIndex);
            inCMDLen++;

            strData[inCMDLen, (int)Step_Inf.Script_Type] = PROTOCOL_DEFAULT.Script_Type.USB_QueryRespons.ToString();
            strData[inCMDLen, (int)Step_Inf.Packet] = this.ReturnDataFormat((int)packet.Format2, inUart_Header_DataIndex, inData_Length + 2, "Header", "Index", "START_BYTE", "16Bits")
                + string.Format("DecodeCuts_{0}", inFingerMaxNum);
            inCMDLen++;
        }

        /// <summary>
        /// Self data has one value per Sx and Sy channel and is read in fixed 58-byte packets.
        /// </summary>
        public override void GetRawData_Self(ref int inCMDLen, ref string[,] strData, int DataMaxSize)
        {
            int inTest_Packet_Size = 58;
            int inRawData_Len_Self = (GlobeVariable.GBV.CDC_M[iDev].iSxChannel + GlobeVariable.GBV.CDC_M[iDev].iSyChannel);
            int inUart_Header_DataIndex = 230;
            int inFingerMaxNum = 0;

            GlobeVariable.GBV.REPORT_ID _0x0E = GlobeVariable.GBV.REPORT_ID._0x0E;


            if (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.DATA_Resolution_Self == V3_CDC_MODE_Define._DATA_Resolution._16_Bits) //Check Byte
                inRawData_Len_Self *= 2;

            //取得要讀的包數
            inFingerMaxNum = inRawData_Len_Self / inTest_Packet_Size;
            // For example 40 plus 30 channels at 16 bits is 140 bytes, giving 2 full packets plus
            // a remainder of 24, so 3 cuts.
            inFingerMaxNum += ((inRawData_Len_Self % inTest_Packet_Size).Equals(0)) ? 0 : 1;


            strData[inCMDLen, (int)Step_Inf.Script_Type] = PROTOCOL_DEFAULT.Script_Type.USB_CDCData.ToString();
            strData[inCMDLen, (int)Step_Inf.Packet] = this.vsCMDString(_0x0E, 0xA3, 1, inTest_Packet_Size + 2, inUart_Header_DataIndex);
            inCMDLen++;

            strData[inCMDLen, (int)Step_Inf.Script_Type] = PROTOCOL_DEFAULT.Script_Type.Continue_Interrupt_In.ToString();
            strData[inCMDLen, (int)Step_Inf.Packet] = this.ReturnDataFormat((int)packet.Format2, inUart_Header_DataIndex, inTest_Packet_Size + 2, "X_ADD", "Y_ADD", "STARTBYTE_6", "16Bits")
               + string.Format("DecodeCuts_{0}", inFingerMaxNum);
            inCMDLen++;
        }


        /// <summary>
        /// Splits the read size into chunks of DataMaxSize minus 2 and emits one query/response
        /// pair per chunk. ShortPair must be a boxed KeyValuePair&lt;string, int[]&gt; or the cast
        /// throws InvalidCastException, and Value[2] is the index used by both the query and the
        /// response.
        /// </summary>
        public override void vfGetShort_Data_HID(ref int inCMDLen, ref string[,] strData, int DataMaxSize, object ShortPair)
        {
            Double dMaskReadSize = Convert.ToDouble(GlobeVariable.GBV.CDC_M[iDev].inCDCReadDataSize);
            // Convert.ToInt16 throws OverflowException when DataMaxSize minus 2 is outside the
            // short range.
            int inPackSize = Convert.ToInt16(DataMaxSize - 2);
            int inGetReadMaxsize = (int)dMaskReadSize;
            bool bFirstPackage = true;

            var _ShortPair = (KeyValuePair<string, int[]>)ShortPair;

            // For example 150 bytes with 62-byte packets gives Ceiling(2.42), so 3 reads.
            int inRead_Max = (int)Math.Ceiling(dMaskReadSize / inPackSize);
            for (int i = 0; i < inRead_Max; i++)
            {

                // Clamps the chunk to one packet; only the final chunk can be shorter.
                inGetReadMaxsize = (inGetReadMaxsize >= inPackSize) ? inPackSize : inGetReadMaxsize;
                strData[inCMDLen, (int)Step_Inf.Script_Type] = PROTOCOL_DEFAULT.Script_Type.USB_Query.ToString();
                strData[inCMDLen, (int)Step_Inf.Packet] = this.vsCMDString(GlobeVariable.GBV.REPORT_ID._0x0E, 0xA3, 1, inGetReadMaxsize + 2, _ShortPair.Value[2]);
                inCMDLen++;



                strData[inCMDLen, (int)Step_Inf.Script_Type] = PROTOCOL_DEFAULT.Script_Type.USB_QueryRespons.ToString();
                // The response row records the key name, a data start of 6, the total size as the
                // range, and whether this is the first chunk.
                strData[inCMDLen, (int)Step_Inf.Packet] = this.vsCMDString_Q(_ShortPair.Value[2], 2, inGetReadMaxsize + 2, 3)
                    + string.Format("{0};DATA_START,{1};Range,{2};bIsFirstPacket,{3}:", _ShortPair.Key, 6, dMaskReadSize, bFirstPackage);
                inCMDLen++;

                // Since only the last chunk is short, chunk size times (i + 1) is the number of
                // bytes sent so far. Tracing 150 over 62: 88 remain after the first pass, 26 after
                // the second, and the third pass reads 26.
                inGetReadMaxsize = (int)dMaskReadSize - inGetReadMaxsize * (i + 1);
                bFirstPackage = false;
            }
        }

        /// <summary>
        /// Normal mode is disabled before test mode is enabled. The method returns true whenever it
        /// completes.
        /// </summary>
        public override bool bNoiseFreTool_Init()
        {
            bool bResult = false;
            this.SetTouchMode(GlobeVariable.GBV.TPStudio.TouchMode.NormalMode, CMD_Def._SWITCH.Dis);
            this.SetTouchMode(GlobeVariable.GBV.TPStudio.TouchMode.TestMode, CMD_Def._SWITCH.En);//悠進入Test Mode
            bResult = true;

            // Each mutual cell's max starts at int.MinValue and its min at int.MaxValue, so the
            // first sample replaces both.
            for (int y = 0; y < GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X; y++)
            {
                for (int x = 0; x < GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y; x++)
                {
                    GlobeVariable.GBV.CDC_M[iDev].iMutualRawData_Max[y, x] = int.MinValue;
                    GlobeVariable.GBV.CDC_M[iDev].iMutualRawData_Min[y, x] = int.MaxValue;
                }
            }

            // The self arrays are rebuilt rather than refilled: index 0 gets iAA_RawData_X entries
            // and index 1 gets iAA_RawData_Y entries.
            GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_Max[0] = Enumerable.Repeat(int.MinValue, GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X).ToArray();
            GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_Max[1] = Enumerable.Repeat(int.MinValue, GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y).ToArray();

            GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_Min[0] = Enumerable.Repeat(int.MaxValue, GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X).ToArray();
            GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_Min[1] = Enumerable.Repeat(int.MaxValue, GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y).ToArray();


            return bResult;
        }

        public override bool ReadChecksum_C7(int iDelay, out string returnStrData)
        {
            int inTest_Packet_Size = 4;
            int inCMDLen = 0;
            // A local buffer is used; only two of its 40 rows are filled.
            string[,] strData = new string[40, 2];
            int inUart_Header_DataIndex = 0xC7;

            strData[inCMDLen, (int)Step_Inf.Script_Type] = PROTOCOL_DEFAULT.Script_Type.USB_Query.ToString();
            strData[inCMDLen, (int)Step_Inf.Packet] = this.vsCMDString(GlobeVariable.GBV.REPORT_ID._0x0E, 0xA3, 1, inTest_Packet_Size, inUart_Header_DataIndex);
            inCMDLen++;

            // Maps the four checksum byte statuses to response positions 4 through 7.
            string resetSequence = string.Format("{0},4;{1},5;{2},6;{3},7",
                PROTOCOL_DEFAULT.CMD_Def.enum_STATUS.GetCheckSum_B0, PROTOCOL_DEFAULT.CMD_Def.enum_STATUS.GetCheckSum_B1,
                   PROTOCOL_DEFAULT.CMD_Def.enum_STATUS.GetCheckSum_B2, PROTOCOL_DEFAULT.CMD_Def.enum_STATUS.GetCheckSum_B3);

            strData[inCMDLen, (int)Step_Inf.Script_Type] = PROTOCOL_DEFAULT.Script_Type.USB_QueryRespons.ToString();
            strData[inCMDLen, (int)Step_Inf.Packet] = this.vsCMDString_Q(inUart_Header_DataIndex, 2, inTest_Packet_Size, 3) + resetSequence + ":";
            inCMDLen++;

            // The decode result is the method's return value; the checksum string is built even
            // when decoding fails.
            bool bReturn = GlobeVariable.GBV.Globe_M[iDev].DCS.vbDecode(inCMDLen, strData);

            // Clears the table after decoding so the buffer holds no leftover rows.
            MyTool.Tool.ClearBuff(ref inCMDLen, ref strData, "");

            string[] strLayerAry = resetSequence.Split(';');
            StringBuilder VlaueChecksum = new StringBuilder();
            foreach (string strValue in strLayerAry)
            {
                int _data = GetVal(strValue.Split(',')[0]);
                // Inserting each byte at the front reverses the order, so B0=12, B1=34, B2=56,
                // B3=78 gives "78563412".
                VlaueChecksum.Insert(0, _data.ToString("X2"));
            }

            VlaueChecksum.Insert(0, "0X");
            returnStrData = VlaueChecksum.ToString();
            return bReturn;
        }

        #endregion
    }
}
