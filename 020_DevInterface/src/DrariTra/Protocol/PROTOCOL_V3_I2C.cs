/*
 * Builds scripts for one device's touch controller and, for some of them, runs them. A script is a
 * two-column string table of row type and command text. Query methods pair a USB_Query row with a
 * USB_QueryRespons row, which names the reply fields. They run the rows through the device's
 * DCS.vbDecode and then read each named field back with GetVal. Methods that take ref inCMDLen and
 * strData only append rows at inCMDLen and advance it; the caller runs the script. Per-device
 * state is read from the GlobeVariable.GBV arrays at the index given to the constructor.
 */
#region ##### USING #####

using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

#endregion ##### USING #####

namespace DrariTra.Protocol
{
    public class PROTOCOL_V3_I2C : PROTOCOL_DEFAULT
    {

        public GlobeVariable.GBV.Paint.FingerStatus[] Finger_History;
        protected CMD_V3 DefCMD_V3 = new CMD_V3();
        /// <summary>
        /// Device index used for every per-device GlobeVariable.GBV lookup; the constructor sets
        /// it.
        /// </summary>
        int iDev = -1;

        public PROTOCOL_V3_I2C(int inIndex) : base(inIndex)
        {
            this.iDev = inIndex;
            ProtocolName = "PROTOCOL_V3_I2C";
        }

        /// <summary>
        /// Runs the open test locally. It builds the CDC style list, makes its open-test entry the
        /// current CDC, initializes the tool, sets it as running and not force-stopped, and returns
        /// the result of CDC_MainEntry_Local.
        /// </summary>
        public override bool GetOpen_Data()
        {
            // The list is boxed as an object for the ref call. The next line indexes the original
            // list variable, so it depends on init_CDC_Style filling that same instance.
            List<DevInterface.V3_CDC_MODE_Define.CDC_Contain> tmp_CDC_Contains = new List<DevInterface.V3_CDC_MODE_Define.CDC_Contain>(); object tmp_CDC_Style = tmp_CDC_Contains;
            GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.init_CDC_Style(ref tmp_CDC_Style, false);
            // Selects the entry at the position TEST_MODE_OPEN holds in the mutual type enum, so
            // the style list must follow that enum's order.
            GlobeVariable.GBV.CDC.V3_NowSelect_CDC = tmp_CDC_Contains[MyTool.Tool.GetEnumIndex(DevInterface.V3_CDC_MODE_Define.CDC_Type_Mutual.TEST_MODE_OPEN)];
            GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.bCDCTool_Init();
            GlobeVariable.GBV.CDC_M[iDev].bRunningStatus = true;
            GlobeVariable.GBV.CDC_M[iDev].bForceStopCDC = false;
            string mCDC_GiveFunction = "";
            bool bIsFlgMode = false, isFlgStop = false;
            return GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.CDC_MainEntry_Local(ref mCDC_GiveFunction, bIsFlgMode, isFlgStop);
        }

        /// <summary>
        /// Reads key information in packets of up to five keys of 5 bytes each. Each packet is run
        /// at once, and its field names come from consecutive members of enum_KeyInfo_v3. The
        /// values come back in packet order, including the 4 leading entries of the first packet.
        /// </summary>
        public override bool GetKeyInfo(out int[] returnData)
        {
            int iStartIdx = 1, iEndIdx = 0;
            string[,] strScript = new string[20, 2];
            // One query per 5 keys, rounded up;
            // zero keys still runs one pass.
            int iQueryLoop = Math.Max(1, (GlobeVariable.GBV.CDC_M[iDev].iKeyAmounts + 4) / 5), iQueryRemainLength = 0, iIdx = 0;
            int _MaxCDCBufferSize = 25;
            string[] strResult = null;
            string strKeyInfoBuf = "";
            int inQueryNow = 0;
            var _enum_KeyInfo_v3 = ThirdPartyTools.EnumTool.EnumToList<CMD_Def.enum_KeyInfo_v3>();
            List<int> retList = new List<int>();
            for (int idx = 0; idx < iQueryLoop; idx++)
            {
                if (idx == 0)
                {
                    // The first packet carries 4 extra leading entries. With 3 keys it asks for
                    // 3*5+4 = 19 entries; with more than 5 keys it caps at 25+4 = 29, and with no
                    // keys it asks for 4.
                    iEndIdx = GlobeVariable.GBV.CDC_M[iDev].iKeyAmounts > 5 ? (_MaxCDCBufferSize + 4) : (GlobeVariable.GBV.CDC_M[iDev].iKeyAmounts * 5 + 4);
                }
                else
                {
                    // Later packets start at index 0 and have no leading entries. With 12 keys,
                    // pass 1 has 7 remaining and asks for 25; pass 2 has 2 remaining and asks for
                    // 10.
                    iEndIdx = iQueryRemainLength > 5 ? _MaxCDCBufferSize : (iQueryRemainLength * 5);
                    iStartIdx = 0;
                }
                strScript[iIdx, 0] = Script_Type.USB_Query.ToString();
                strScript[iIdx, 1] = vsCMDString(GlobeVariable.GBV.REPORT_ID._0x0E, 0xA3, iStartIdx, iEndIdx, 0x22);
                iIdx += 1;

                // Takes this packet's field names from where the previous packet stopped: members
                // 0–28, then 29–53, then 54–63 for 12 keys. Take returns fewer names if the enum
                // runs out.
                strResult = _enum_KeyInfo_v3.Skip(inQueryNow).Take(iEndIdx).Select(x => x.ToString()).ToArray();
                strKeyInfoBuf = ReturnCommand(strResult, 4);
                strScript[iIdx, 0] = Script_Type.USB_QueryRespons.ToString();
                // The same field string is sent as the response format and then parsed below, so
                // both use one list of names.
                strScript[iIdx, 1] = vsCMDString_Q(0x22, 2, iEndIdx, 3) + strKeyInfoBuf;
                iIdx += 1;

                GlobeVariable.GBV.Globe_M[iDev].DCS.vbDecode(iIdx, strScript);
                // Resets the row counter and the buffer so the next packet starts a fresh script.
                MyTool.Tool.ClearBuff(out iIdx, out strScript);

                // Removes the colons, splits the entries on ';', keeps the text before the first
                // comma as a field name, and reads each field's value.
                var sArray = strKeyInfoBuf.Replace(":", "").Split(';');
                string[] aryStr = new string[sArray.Length];
                Array.Copy(sArray.Select(x => x.Split(',')[0]).ToArray(), 0, aryStr, 0, aryStr.Length);
                retList.AddRange(aryStr.Select(x => GlobeVariable.GBV.Globe_M[iDev]._Protocol_.GetVal(x)).ToArray());
                // Can go negative on the last pass; the loop ends before that value is used.
                iQueryRemainLength = GlobeVariable.GBV.CDC_M[iDev].iKeyAmounts - 5 * (idx + 1);
                inQueryNow += iEndIdx;
            }

            returnData = retList.ToArray();
            return true;
        }

        /// <summary>
        /// Sends one query for all panel-info entries at offset 32. The return value is vbDecode's
        /// result, but returnData is filled either way.
        /// </summary>
        public override bool Get_PanelInfo(out int[] returnData)
        {
            int iStartIdx = 0, iEndIdx = 0;
            string[,] strScript = new string[40, 2];
            iEndIdx = (ThirdPartyTools.EnumTool.EnumToList<CMD_V3.enum_PANEL_INFO>().Count());
            string strResult = "";

            int iIdx = 0;
            int iStartIdxNow = 1, iOffsetNow = 32;

            strScript[iIdx, 0] = Script_Type.USB_Query.ToString();
            // 163 is the same value as the 0xA3 used by the other commands.
            strScript[iIdx, 1] = vsCMDString(GlobeVariable.GBV.REPORT_ID._0x0E, 163, iStartIdxNow, iEndIdx, iOffsetNow);
            iIdx += 1;

            strResult = ReturnCommand(typeof(CMD_V3.enum_PANEL_INFO), "all", 4, iStartIdx);

            strScript[iIdx, 0] = Script_Type.USB_QueryRespons.ToString();
            strScript[iIdx, 1] = vsCMDString_Q(iOffsetNow, 2, iEndIdx, 3) + strResult;
            iIdx += 1;

            bool bList = GlobeVariable.GBV.Globe_M[iDev].DCS.vbDecode(iIdx, strScript);
            MyTool.Tool.ClearBuff(out iIdx, out strScript);
            var sArray = strResult.Split(';');
            string[] aryStr = new string[sArray.Length];
            Array.Copy(sArray.Select(x => x.Split(',')[0]).ToArray(), 0, aryStr, 0, aryStr.Length);
            returnData = aryStr.Select(x => GlobeVariable.GBV.Globe_M[iDev]._Protocol_.GetVal(x)).ToArray();
            return bList;
        }

        /// <summary>
        /// Reads the 8-byte core version at offset 0x43. The field names come from the Core_Ver
        /// part of enum_VERSION, and the reply is parsed the same way as in Get_PanelInfo.
        /// </summary>
        public override bool Get_CoreVersion(out int[] returnData)
        {
            int iIdx = 0;
            string[,] strScript = new string[40, 2];
            int iEndIdx = 8, iStartIdx = 1;
            string strResult = "";

            strScript[iIdx, 0] = Script_Type.USB_Query.ToString();
            strScript[iIdx, 1] = vsCMDString(GlobeVariable.GBV.REPORT_ID._0x0E, 163, iStartIdx, iEndIdx, 0x43);
            iIdx += 1;

            strResult = ReturnCommand(typeof(CMD_Def.enum_VERSION), "Core_Ver", 4, iEndIdx);

            strScript[iIdx, 0] = Script_Type.USB_QueryRespons.ToString();
            strScript[iIdx, 1] = vsCMDString_Q(0x43, 2, iEndIdx, 3) + strResult;
            iIdx += 1;

            bool bList = GlobeVariable.GBV.Globe_M[iDev].DCS.vbDecode(iIdx, strScript);
            MyTool.Tool.ClearBuff(out iIdx, out strScript);
            var sArray = strResult.Split(';');
            string[] aryStr = new string[sArray.Length];
            Array.Copy(sArray.Select(x => x.Split(',')[0]).ToArray(), 0, aryStr, 0, aryStr.Length);
            returnData = aryStr.Select(x => GlobeVariable.GBV.Globe_M[iDev]._Protocol_.GetVal(x)).ToArray();
            return bList;
        }

        /// <summary>
        /// Using MP EnabledAP
        /// </summary>
        public override void Set_EnabledAP(ref int inCMDLen, ref string[,] strData, object Parameter)
        {
            // Appends one write row. The value after 0xA3 equals the number of bytes after 0x00: 3
            // in the short form, 10 in the long form. An empty parameter sends the short form.
            // Otherwise the parameter must have three colon-separated hex fields, and field parts
            // that are too short throw. For "12:345678:9ABCDE" the extra bytes are 0x12, 0x34,
            // 0x56, 0x78, 0x9A, 0xBC and 0xDE.
            string _IntxChangeAddFW = Parameter.ToString();

            strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
            if (string.IsNullOrEmpty(_IntxChangeAddFW))
            {
                strData[inCMDLen, 1] = vsCMDString(GlobeVariable.GBV.REPORT_ID._0x0E, 0xA3, 0x03, 0x00, 0xC4, 0x5A, 0xA5);
            }
            else
            {
                strData[inCMDLen, 1] = vsCMDString(GlobeVariable.GBV.REPORT_ID._0x0E, 0xA3, 0x0A, 0x00, 0xC4, 0x5A, 0xA5,
                                Convert.ToInt32(_IntxChangeAddFW.Split(new char[] { ':' })[0].Substring(0, 2), 16), Convert.ToInt32(_IntxChangeAddFW.Split(new char[] { ':' })[1].Substring(0, 2), 16),
                                Convert.ToInt32(_IntxChangeAddFW.Split(new char[] { ':' })[1].Substring(2, 2), 16), Convert.ToInt32(_IntxChangeAddFW.Split(new char[] { ':' })[1].Substring(4, 2), 16),
                                Convert.ToInt32(_IntxChangeAddFW.Split(new char[] { ':' })[2].Substring(0, 2), 16), Convert.ToInt32(_IntxChangeAddFW.Split(new char[] { ':' })[2].Substring(2, 2), 16),
                                Convert.ToInt32(_IntxChangeAddFW.Split(new char[] { ':' })[2].Substring(4, 2), 16));
            }

            inCMDLen += 1;
        }

        /// <summary>
        /// Set FW Mode  For AP or BL
        /// </summary>
        public override void Set_FW_Mode(GlobeVariable.GBV.TPStudio.FW_MODE Mode, ref int inCMDLen, ref string[,] strData)
        {
            int iChangeFW;

            // AP_MODE selects 0xC1; every other mode selects 0xC2.
            iChangeFW = (Mode == GlobeVariable.GBV.TPStudio.FW_MODE.AP_MODE) ? 0xC1 : 0xC2;

            strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
            strData[inCMDLen, 1] = vsCMDString(GlobeVariable.GBV.REPORT_ID._0x0E, 0xA3, 0x01, 0x00, iChangeFW);
            inCMDLen += 1;
        }

        /// <summary>
        /// Appends one write that carries a status code: "Pass" sends 0x04, "Fail" 0x06 and "Wait"
        /// 0x02. The match is case-sensitive, and any other string, including null, sends 0.
        /// </summary>
        public override void vfBridgeStatus(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
            int iSetParameter = 0;
            if (strSetParameter == "Pass")
            {
                iSetParameter = 0x04;
            }
            else if (strSetParameter == "Fail")
            {
                iSetParameter = 0x06;
            }
            else if (strSetParameter == "Wait")
            {
                iSetParameter = 0x02;
            }

            strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
            strData[inCMDLen, 1] = vsCMDString(GlobeVariable.GBV.REPORT_ID._0x0E, 0xA1, 0x10, iSetParameter);
            inCMDLen += 1;
        }

        /// <summary>
        /// Noise Mutual Open Short Open S_Cap  Transfer RawData 
        /// Mutual Raw Data Every packet no matter what 
        /// </summary>
        public override void GetRawData_Mutual(ref int inCMDLen, ref string[,] strData, int SetParameter, bool IsNeedShowUI)
        {
            int iEndIdx = 230;
            bool bIsV3_MutualKey = false; //V3 Key Include In RowData

            // Key values are appended to the mutual data only in the open test without UI, when
            // keys exist and IsHW_Key accepts the panel's key mode.
            if (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.Type_Name.Equals(DevInterface.V3_CDC_MODE_Define.CDC_Type_Mutual.TEST_MODE_OPEN) &&
                !IsNeedShowUI)
            {
                bIsV3_MutualKey = (GlobeVariable.GBV.CDC_M[iDev].iKeyAmounts > 0 &&
                                    GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.IsHW_Key(
                                        GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo.Key_Mode)) ? true : false;
            }

            int iAASize = bIsV3_MutualKey ? GlobeVariable.GBV.CDC_M[iDev].iAA_MutualRawData_Points +
                        GlobeVariable.GBV.CDC_M[iDev].iKeyAmounts : GlobeVariable.GBV.CDC_M[iDev].iAA_MutualRawData_Points;

            // SetParameter is the packet size, with 2 bytes kept back. At 16 bits each point takes
            // 2 bytes, so the points per packet are halved. SetParameter must be above 2, or above
            // 3 at 16 bits, or the count becomes zero and the division below fails.
            var inDataMaxSize = SetParameter - 2;
            if (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.DATA_Resolution_Mutual == DevInterface.V3_CDC_MODE_Define._DATA_Resolution._16_Bits)
                inDataMaxSize = inDataMaxSize / 2;

            // Rounds the packet count up. With 100 points, SetParameter 64 and 16 bits, each
            // packet holds 31 points, so 100/31 = 3 with a remainder and 4 requests are made.
            int iReRquestTimes_Ceiling = (iAASize % inDataMaxSize == 0) ? 0 : 1;
            int iReRquestTimes = (iAASize / inDataMaxSize) + iReRquestTimes_Ceiling;
            int iReRquestPartCnt = 0;
            int iIsFirstPacket = 0;

            for (int idx = 0; idx < iReRquestTimes; idx++)
            {
                if (idx == iReRquestTimes - 1) //last packet Need Cal
                {
                    // In the example above, the last packet holds 100 - 3*31 = 7 points, or 14
                    // bytes at 16 bits, and is requested as 16.
                    var tmpRemainData = iAASize - (idx * inDataMaxSize);
                    iReRquestPartCnt = (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.DATA_Resolution_Mutual == DevInterface.V3_CDC_MODE_Define._DATA_Resolution._16_Bits) ? (tmpRemainData * 2) : tmpRemainData;
                }
                else
                {
                    // Packets before the last request a full packet of points.
                    iReRquestPartCnt = (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.DATA_Resolution_Mutual == DevInterface.V3_CDC_MODE_Define._DATA_Resolution._16_Bits) ? (inDataMaxSize * 2) : inDataMaxSize;
                }

                // This flag is 1 only for the first request of the sequence.
                iIsFirstPacket = (idx == 0) ? 1 : 0;

                strData[inCMDLen, 0] = Script_Type.USB_Query.ToString();

                // The third argument is the first-packet flag and the fourth is the byte count
                // plus the 2 kept-back bytes.
                strData[inCMDLen, 1] = vsCMDString(GlobeVariable.GBV.REPORT_ID._0x0E, 0xA3, iIsFirstPacket, (iReRquestPartCnt + 2), iEndIdx);
                inCMDLen += 1;

                // In this mode the response format gets a Volt_ tag taken from the last element of
                // iSetAllNodeInitParameter_mutual, so that array must not be empty.
                if (GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bV3OpenDataIn)
                {
                    var tmp_UICoordinate = GlobeVariable.GBV.CDC_M[iDev].iSetAllNodeInitParameter_mutual[GlobeVariable.GBV.CDC_M[iDev].iSetAllNodeInitParameter_mutual.Length - 1];
                    strData[inCMDLen, 0] = Script_Type.USB_QueryRespons.ToString();
                    strData[inCMDLen, 1] = vsCMDString_Q(iEndIdx, 2, (iReRquestPartCnt + 2), 3) + string.Format("X_ADD,5;Y_ADD,4;STARTBYTE_6,0:Volt_{0}:", tmp_UICoordinate);
                    inCMDLen += 1;
                }
                else
                {
                    strData[inCMDLen, 0] = Script_Type.USB_QueryRespons.ToString();
                    strData[inCMDLen, 1] = vsCMDString_Q(iEndIdx, 2, (iReRquestPartCnt + 2), 3) + "X_ADD,5;Y_ADD,4;STARTBYTE_6,0:";
                    inCMDLen += 1;
                }
            }
        }

        public override void GetRawData_Self(ref int inCMDLen, ref string[,] strData, int DataMaxSize)
        {
            // The point count is the sum of both self channel counts. Every packet, the last one
            // included, requests the full DataMaxSize, and only the packet count depends on
            // resolution.
            int iAASize = GlobeVariable.GBV.CDC_M[iDev].iSxChannel + GlobeVariable.GBV.CDC_M[iDev].iSyChannel;

            int iReRquestTimes_Ceiling = 0;
            int iReRquestTimes = 0;
            int iEndIdx = 230;

            var inDataMaxSize = DataMaxSize - 2;

            if (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.DATA_Resolution_Self == DevInterface.V3_CDC_MODE_Define._DATA_Resolution._16_Bits)
            {
                // Example: 20+12 channels with DataMaxSize 34 leave 32 bytes per packet. At 16
                // bits that is 64 bytes, or 2 packets; at 8 bits it is 32 bytes, or 1 packet.
                iReRquestTimes = (iAASize * 2) / inDataMaxSize;
                iReRquestTimes_Ceiling = (((iAASize * 2) % inDataMaxSize).Equals(0)) ? 0 : 1;
                iReRquestTimes += iReRquestTimes_Ceiling;
            }
            else
            {
                iReRquestTimes = (iAASize) / inDataMaxSize;
                iReRquestTimes_Ceiling = ((iAASize % inDataMaxSize).Equals(0)) ? 0 : 1;
                iReRquestTimes += iReRquestTimes_Ceiling;
            }

            for (int idx = 0; idx < iReRquestTimes; idx++)
            {
                int iIsFirstPacket = 0;
                iIsFirstPacket = (idx != 0) ? 0 : 1;

                strData[inCMDLen, 0] = Script_Type.USB_Query.ToString();

                strData[inCMDLen, 1] = vsCMDString(GlobeVariable.GBV.REPORT_ID._0x0E, 0xA3, iIsFirstPacket, DataMaxSize, iEndIdx);

                inCMDLen += 1;

                strData[inCMDLen, 0] = Script_Type.USB_QueryRespons.ToString();
                strData[inCMDLen, 1] = vsCMDString_Q(iEndIdx, 2, DataMaxSize, 3) + string.Format("X_ADD;Y_ADD;STARTBYTE_6;16Bits:");

                inCMDLen += 1;
            }
        }

        /// <summary>
        /// Splits inCDCReadDataSize bytes into packets of DataMaxSize-2 bytes, rounded up.
        /// ShortPair must be a KeyValuePair&lt;string,int[]&gt; whose value has at least 3
        /// elements; element 2 is the offset. The query always sends 0x01. The first-packet state
        /// goes into the response text as True or False, together with the key, a data start of 6
        /// and the total size.
        /// </summary>
        public override void vfGetShort_Data_I2C(ref int inCMDLen, ref string[,] strData, int DataMaxSize, object ShortPair)
        {
            double iRequest = Convert.ToDouble(GlobeVariable.GBV.CDC_M[iDev].inCDCReadDataSize);
            double inDataMaxSize = Convert.ToDouble(DataMaxSize - 2);
            int iRemaining = ((int)iRequest);
            int iReRquestTimes_Ceiling = (int)Math.Ceiling(iRequest / inDataMaxSize);
            bool bIsFirstPacket = true;
            var Pair = (KeyValuePair<string, int[]>)ShortPair;
            for (int idx = 0; idx < iReRquestTimes_Ceiling; idx++)
            {
                // Example: 100 bytes with DataMaxSize 42 gives 3 packets of 42, 42 and 22 bytes,
                // each including the 2 extra bytes.
                iRemaining = (iRemaining > inDataMaxSize) ? ((int)inDataMaxSize + 2) : (iRemaining + 2);

                strData[inCMDLen, 0] = Script_Type.USB_Query.ToString();
                strData[inCMDLen, 1] = vsCMDString(GlobeVariable.GBV.REPORT_ID._0x0E, 0xA3, 0x01, iRemaining, Pair.Value[2]);
                inCMDLen += 1;

                strData[inCMDLen, 0] = Script_Type.USB_QueryRespons.ToString();
                strData[inCMDLen, 1] = vsCMDString_Q(Pair.Value[2], 2, iRemaining, 3) + string.Format("{0};DATA_START,{1};Range,{2};bIsFirstPacket,{3}:", Pair.Key, 6, iRequest, bIsFirstPacket);
                inCMDLen += 1;

                // Subtracts this packet's payload times the number of packets sent so far. That
                // matches the real remainder while every earlier packet was full, which holds
                // before each packet after the first.
                iRemaining = ((int)iRequest - ((iRemaining - 2) * (idx + 1)));
                bIsFirstPacket = false;
            }
        }

        #region ### Protocol_Define ###

        #region vfProtocolInEnumDefine
        /// <summary>
        /// Clears the device's ICMemory, then passes each enum whose member names serve as field
        /// names to ProtocolEnumType. en_InBufferSize is also given the size 0x1000.
        /// </summary>
        public override void vfProtocolInit()
        {
            GlobeVariable.GBV.Globe_M[iDev].ICMemory.Clear();
            ProtocolEnumType(typeof(Screen));
            ProtocolEnumType(typeof(CMD_V3.enum_PANEL_INFO));
            ProtocolEnumType(typeof(CMD_Def.enum_STATUS));
            ProtocolEnumType(typeof(CMD_Def.enum_VERSION));
            ProtocolEnumType(typeof(CMD_Def.enum_ScanChInfo_v3));
            ProtocolEnumType(typeof(CMD_Def.enum_KeyInfo_v3));
            ProtocolEnumType(typeof(CMD_Def.en_InBufferSize), 0x1000);
        }
        #endregion

        #region vfProtocolAllNodeInitialEnumDefine
        /// <summary>
        /// Builds one write and runs it at once; its result is not kept. The byte after 0xA3 counts
        /// the 0xF3 command byte plus the parameters. For {5, 10} the text appended is
        /// ",0X03,0X00,0XF3,0X05,0X0A". X2 is only a minimum width, so values above 0xFF print more
        /// digits.
        /// </summary>
        public override void vfSetAllNodeInitial(int[] iSetParameter)
        {
            int inCMDLen = 0, iDataByteLen = 0;

            string[,] strGetScript = new string[20, 2];

            iDataByteLen = iSetParameter.Length + 1;
            int iStart = 0;

            List<int> PacketLongCheck = new List<int>() { iDataByteLen, iStart, 0xF3 };
            PacketLongCheck.AddRange(iSetParameter);
            strGetScript[inCMDLen, 0] = Script_Type.USB_Write.ToString();
            strGetScript[inCMDLen, 1] = vsCMDString(GlobeVariable.GBV.REPORT_ID._0x0E, 0xA3) +
                String.Join("", PacketLongCheck.Select(x => ("," + "0X" + x.ToString("X2"))).ToArray());
            inCMDLen += 1;

            GlobeVariable.GBV.Globe_M[iDev].DCS.vbDecode(inCMDLen, strGetScript);
        }
        #endregion

        #region vfProtocolChangeModeEnumDefine_v3
        /// <summary>
        /// SuspendMode returns true without sending anything. Any other mode sets engineer mode on,
        /// with a falling-edge interrupt, or off, then waits 100 ms. It turns test mode on only for
        /// TestMode, waits 200 ms and runs the script. It returns true whatever vbDecode reports.
        /// The calls go through the device's current _Protocol_ object.
        /// </summary>
        public override bool SetTouchMode(GlobeVariable.GBV.TPStudio.TouchMode TouchMode, CMD_Def._SWITCH EngMode_En)
        {
            if (TouchMode == GlobeVariable.GBV.TPStudio.TouchMode.SuspendMode)
            {
                bool _result = true;
                return _result;
            }

            int inCMDLen = 0;
            string[,] strScript = new string[20, 2];
            if (EngMode_En == CMD_Def._SWITCH.En)
            {
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetEngineerMode(ref inCMDLen, ref strScript, EngMode_En, GPIO_INT_TYPE.FALLING_EDGE);
            }
            else
            {
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetEngineerMode(ref inCMDLen, ref strScript, EngMode_En);
            }
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Set_Delay_ms(ref inCMDLen, ref strScript, "100");

            if (TouchMode == GlobeVariable.GBV.TPStudio.TouchMode.TestMode)
            {
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetTestMode(ref inCMDLen, ref strScript, CMD_Def._SWITCH.En);
            }
            else
            {
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetTestMode(ref inCMDLen, ref strScript, CMD_Def._SWITCH.Dis);
            }
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Set_Delay_ms(ref inCMDLen, ref strScript, "200");
            GlobeVariable.GBV.Globe_M[iDev].DCS.vbDecode(inCMDLen, strScript);

            return true;
        }
        #endregion

        #region FreRawData Clear RawData
        public override bool bNoiseFreTool_Init()
        {
            bool bresult = false;
            // Leaves engineer and test mode first, then enters test mode with engineer mode on.
            SetTouchMode(TouchMode: GlobeVariable.GBV.TPStudio.TouchMode.NormalMode, EngMode_En: CMD_Def._SWITCH.Dis);
            SetTouchMode(TouchMode: GlobeVariable.GBV.TPStudio.TouchMode.TestMode, EngMode_En: CMD_Def._SWITCH.En);
            // Seeds every mutual maximum with Int32.MinValue and every minimum with
            // Int32.MaxValue, so the first sample replaces both. The arrays must be at least X by
            // Y in size.
            for (int i = 0; i < GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X; i++)
            {
                for (int j = 0; j < GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y; j++)
                {
                    GlobeVariable.GBV.CDC_M[iDev].iMutualRawData_Max[i, j] = Int32.MinValue;
                    GlobeVariable.GBV.CDC_M[iDev].iMutualRawData_Min[i, j] = Int32.MaxValue;
                }
            }
            // Index 0 holds the X channels and index 1 the Y channels, so each self array needs
            // two entries.
            GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_Max[0] = Enumerable.Repeat<int>(Int32.MinValue, GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X).ToArray();
            GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_Max[1] = Enumerable.Repeat<int>(Int32.MinValue, GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y).ToArray();
            GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_Min[0] = Enumerable.Repeat<int>(Int32.MaxValue, GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X).ToArray();
            GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_Min[1] = Enumerable.Repeat<int>(Int32.MaxValue, GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y).ToArray();
            return bresult;
        }
        #endregion

        #region vfProtocolChksum_definedef
        /// <summary>
        /// Writes command 0xC7 with no data, waits iDelay, then queries 4 bytes. The response maps
        /// checksum bytes B0–B3 to reply bytes 4–7.
        /// </summary>
        public override bool ReadChecksum_C7(int iDelay, out string returnStrData)
        {
            int _inCMDLen = 0;
            string[,] strScript = new string[40, 2];

            int _iStartIdx = 0x01, _iEndIdx = 0x00;
            strScript[_inCMDLen, 0] = PROTOCOL_DEFAULT.Script_Type.USB_Write.ToString();
            strScript[_inCMDLen, 1] = vsCMDString(GlobeVariable.GBV.REPORT_ID._0x0E, 0xA3, _iStartIdx, _iEndIdx, 0xC7);
            _inCMDLen += 1;

            strScript[_inCMDLen, 0] = PROTOCOL_DEFAULT.Script_Type.Delay.ToString();
            strScript[_inCMDLen, 1] = iDelay.ToString();
            _inCMDLen += 1;

            _iStartIdx = 0x01; _iEndIdx = 0x04;
            strScript[_inCMDLen, 0] = PROTOCOL_DEFAULT.Script_Type.USB_Query.ToString();
            strScript[_inCMDLen, 1] = vsCMDString(GlobeVariable.GBV.REPORT_ID._0x0E, 0xA3, _iStartIdx, _iEndIdx, 0xC7);
            _inCMDLen += 1;

            string _tmp = $"{CMD_Def.enum_STATUS.GetCheckSum_B0},4;{CMD_Def.enum_STATUS.GetCheckSum_B1},5;{CMD_Def.enum_STATUS.GetCheckSum_B2},6;{CMD_Def.enum_STATUS.GetCheckSum_B3},7";
            strScript[_inCMDLen, 0] = PROTOCOL_DEFAULT.Script_Type.USB_QueryRespons.ToString();
            strScript[_inCMDLen, 1] = vsCMDString_Q(0x00, 0x02, _iEndIdx, 0x03) + _tmp + ":";
            _inCMDLen += 1;

            bool bReturn = GlobeVariable.GBV.Globe_M[iDev].DCS.vbDecode(_inCMDLen, strScript);
            MyTool.Tool.ClearBuff(out _inCMDLen, out strScript);

            var sArray = _tmp.Split(';');
            StringBuilder sb = new StringBuilder();
            // Inserting at the front reverses the order so B3 prints first. B0=0x12, B1=0x34,
            // B2=0x56 and B3=0x78 give "0X78563412". The string is built even if vbDecode failed.
            foreach (var item in sArray)
            {
                var tmpVal = GetVal(item.Split(',')[0]);
                sb.Insert(0, tmpVal.ToString("X2"));
            }
            sb.Insert(0, "0X");
            returnStrData = sb.ToString();
            return bReturn;
        }
        #endregion

        /// <summary>
        /// Each key takes 2 bytes. One query pair is appended for at most 32 bytes, and the packet
        /// count goes to the response as DecodeCuts_N. With 20 keys that is 40 bytes, so 32+2 are
        /// requested with DecodeCuts_2.
        /// </summary>
        public override void GetRawData_Key(GlobeVariable.GBV.CDC.enCDC_Type _CDC_Type, ref int inCMDLen, ref string[,] strData)
        {
            int iAASize = GlobeVariable.GBV.CDC_M[iDev].iKeyAmounts * 2;
            int _MaxCDCBufferSize = 32;
            int iReRquestTimes_Ceiling = 0;
            int iReRquestTimes = 0;
            int iReRquestPartCnt = 0;
            int iIsFirstPacket = 0;
            int iEndIdx = 0xE8;

            iReRquestTimes = (iAASize) / _MaxCDCBufferSize;
            iReRquestTimes_Ceiling = ((iAASize % _MaxCDCBufferSize).Equals(0)) ? 0 : 1;
            iReRquestTimes += iReRquestTimes_Ceiling;
            iReRquestPartCnt = (iAASize > _MaxCDCBufferSize) ? _MaxCDCBufferSize : iAASize;

            iIsFirstPacket = 1;

            strData[inCMDLen, 0] = Script_Type.USB_Query.ToString();
            strData[inCMDLen, 1] = vsCMDString(GlobeVariable.GBV.REPORT_ID._0x0E, 0xA3, iIsFirstPacket, iReRquestPartCnt + 2, iEndIdx);
            inCMDLen += 1;

            strData[inCMDLen, 0] = Script_Type.USB_QueryRespons.ToString();
            strData[inCMDLen, 1] = ReturnDataFormat(0x02, iEndIdx, iReRquestPartCnt + 2, "Header", "Index", "START_BYTE", "16Bits")
               + $"DecodeCuts_{iReRquestTimes}";
            inCMDLen += 1;
        }
        #endregion
    }
}
