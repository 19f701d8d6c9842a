/*
 * Holds the per-device state of the V6 I2C protocol class and a few of its commands. The
 * constructor records the device index, and both parts of the class use it to reach the GBV
 * globals and the USB device list. This part runs the open test through the CDC tool, reads the
 * key data using the RunScript pair list, builds one firmware-write packet per call, and reads the
 * core version using the same template-and-GetVal readback as the other part.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using MyTool;
using ThirdPartyTools;
using GlobeVariable;

namespace DrariTra.Protocol
{
    /// <summary>
    /// 非特定的 Protocol Layer, Write 與 Read 的系統已經固定完成
    /// 但是 開發者仍然需要特化定義 Protocol Layer 呼叫的 Funtion, 請參考以下 Code
    /// </summary>
    public partial class PROTOCOL_V6_I2C : PROTOCOL_DEFAULT
    {
        #region Parameters
        /// <summary>
        /// GetReportID returns this field as is.
        /// </summary>
        public int m_iReportID;
        protected List<byte> m_OneFrameData = new List<byte>();
        /// <summary>
        /// Stays -1 until the constructor sets it. It indexes GBV.Globe_M, CDC_M, Firmware_M and
        /// USBHID.lsMain_USBDevInfo.
        /// </summary>
        private int iDev = -1;
        public CMD_V6 DefCMD_V6 = new CMD_V6();
        #endregion

        public PROTOCOL_V6_I2C(int inIndex) : base(inIndex)
        {
            iDev = inIndex;
            ProtocolName = "PROTOCOL_V6_I2C";
        }

        #region Substitute Setting

        /// <summary>
        /// Return ReportID.
        /// Depend on C File.
        /// </summary>
        /// <returns></returns>
        public override int GetReportID()
        {
            return m_iReportID;
        }

        /// <summary>
        /// For Open.
        /// </summary>
        /// <returns></returns>
        public override bool GetOpen_Data()
        {
            // init_CDC_Style fills this list. The entry at the enum index of TEST_MODE_OPEN
            // becomes the selected CDC mode.
            object CDCLS = new List<DevInterface.V6_CDC_MODE_Define.CDC_Contain>();
            GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.init_CDC_Style(ref CDCLS, false);
            GlobeVariable.GBV.CDC.V6_NowSelect_CDC = ((List<DevInterface.V6_CDC_MODE_Define.CDC_Contain>)CDCLS)[MyTool.Tool.GetEnumIndex(DevInterface.V6_CDC_MODE_Define.CDC_Type_Mutual.TEST_MODE_OPEN)];

            GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.bCDCTool_Init(false);
            // The running status is set and any pending force-stop cleared before entering the CDC
            // main entry.
            GlobeVariable.GBV.CDC_M[iDev].bRunningStatus = true;
            GlobeVariable.GBV.CDC_M[iDev].bForceStopCDC = false;

            string errMsg = "";
            bool bSave = false, bUI_Skip = false;
            // Saving is off and the UI is not skipped. Any error text is discarded.
            return GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.CDC_MainEntry_Local(ref errMsg, bSave, bUI_Skip);
        }

        /// <summary>
        /// 取得整個Key在MCU中的Raw Data值. (單位 ADC Value)
        /// </summary>
        /// <param name="returnData"></param>
        /// <returns></returns>
        public override bool GetKeyInfo(out int[] returnData)
        {
            // With no device enumerated, returnData is null and the method returns false.
            if (USBHID.lsMain_USBDevInfo.Count == 0) { returnData = null; return false; }
            GBV.REPORT_ID enRealID = GBV.REPORT_ID._0X04;
            // Indexing report 0x04 throws KeyNotFoundException if the device does not list it.
            int iBufferSize = USBHID.lsMain_USBDevInfo[iDev].Dev_Item_Tag[enRealID].I2C_Buff_Size;

            #region Variables
            returnData = new int[0];
            int iString = 0x01;
            // Five bytes per key plus five. Four keys give 25, sent as low then high byte.
            int iStringLen = (GBV.CDC_M[iDev].iKeyAmounts * 5) + 5;
            int iReturnStatus = 0x22;
            #endregion
            List<KeyValuePair<Script_Type, object>> buff = new List<KeyValuePair<Script_Type, object>>();

            KeyValuePair<Script_Type, object> readObj = new KeyValuePair<Script_Type, object>(Script_Type.USB_Query, vsCMDString(new object[] { GBV.REPORT_ID._0x0E, 0xA4, (iString & 0x00FF), ((iString & 0xFF00) >> 8), (iStringLen & 0x00FF), ((iStringLen & 0xFF00) >> 8), iReturnStatus }));
            buff.Add(readObj);

            PROTOCOL_DEFAULT.CMD_Def.en_InBufferSize inSize = PROTOCOL_DEFAULT.CMD_Def.en_InBufferSize.Size_4096_;
            // The template is built from the Size_4096_ buffer entry, starting at byte 1 and
            // covering iStringLen values.
            string tmp1 = ReturnCommand(inSize.GetType(), inSize.ToString(), iDataStartAddr: 1, Counts: iStringLen);
            List<string> ls = tmp1.Split(';').ToList();
            // The reply format pairs status 0x22 with the two-byte length and the template
            // segments for indirect analysis.
            GBV.ReturnData_Format ReturnData_Format = new GBV.ReturnData_Format((byte)iReturnStatus, ArrayTool.IntToByteArray((ushort)iStringLen, true), GlobeVariable.GBV.AnalysisType.Indirect, ls);
            KeyValuePair<Script_Type, object> queryResp = new KeyValuePair<Script_Type, object>(Script_Type.USB_QueryFeatureRespons, ReturnData_Format);
            buff.Add(queryResp);
            bool in_bResultFlag = GlobeVariable.GBV.Globe_M[iDev].DCS.RunScript(ref buff);

            string[] strSegmentPart = tmp1.Split(';');

            returnData = new int[strSegmentPart.Length];
            // One value per template segment, in order, looked up by segment name.
            for (int runA = 0; runA < strSegmentPart.Length; runA++)
            {
                string[] In = strSegmentPart[runA].Split(',');
                returnData[runA] = GetVal(In[0]);
            }

            return in_bResultFlag;
        }
        #endregion


        /// <summary>
        /// DataLength in 1 command,MaxValue.
        /// Check from GetFWPacketSize.
        /// The result is same as GetFWPacketSize.
        /// If the two is not same,variable have no differentiation,that depend on three part file to assign.
        /// </summary>
        /// <param name="inCMDLen">Index of strData.</param>
        /// <param name="strData">Commands record array.</param>
        /// <param name="iCodeBlock">Run codeblock</param>
        /// <param name="iLastDataAddress">The first address of this command</param>
        /// <param name="iDataSize"></param>
        /// <param name="iSendPackSize">DataLength in 1 command,MaxValue.Check from GetFWPacketSize. The result is same as GetFWPacketSize.</param>
        public override void WriteData(ref int inCMDLen, ref string[,] strData, int iCodeBlock, int iLastDataAddress, int iDataSize, ref int iSendPackSize)
        {
            List<byte> Get8Bit = new List<byte>();

            // Bytes left in the code block after iLastDataAddress. The packet takes the smaller of
            // that and iDataSize: a 1000-byte block at address 960 with size 64 gives 40.
            int iTemp = GBV.Firmware_M[iDev].CodeBlock[iCodeBlock].OneBlockData.Length - iLastDataAddress;
            iSendPackSize = ((iTemp < iDataSize) ? iTemp : iDataSize);
            Get8Bit = GBV.Firmware_M[iDev].CodeBlock[iCodeBlock].OneBlockData.ToList().GetRange(iLastDataAddress, iSendPackSize);

            // Payloads over 63 bytes use the 0xA4 form with a 16-bit length and a report ID picked
            // by buffer size on bridge devices; other devices send 63 bytes in the short form.
            // Smaller ones use the short 0xA3 form on report 0x03.
            if (iSendPackSize > 63)
            {
                strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();

                // With no device the method returns without advancing inCMDLen, so the row already
                // started is overwritten by the next one.
                if (USBHID.lsMain_USBDevInfo.Count == 0) { return; }
                if (USBHID.lsMain_USBDevInfo[iDev].stDeviceType == USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE)
                {
                    int itmpSize = iSendPackSize;
                    KeyValuePair<GBV.REPORT_ID, USBHID.DEV_FEATURE_DESCRIPT> mainx = USBHID.lsMain_USBDevInfo[iDev].Dev_Item_Tag.First(x => itmpSize < x.Value.I2C_Buff_Size);
                    // The length byte iSendPackSize+1 counts the 0xC3 command byte. The report
                    // chosen is the first one whose I2C buffer exceeds the payload.
                    strData[inCMDLen, 1] = string.Format("0x{0:X2},0xA4,0x{1:X2},0x{2:X2},0x00,0x00,0x{3:X2},0x{4}", (byte)mainx.Key, ((iSendPackSize + 1) & 0xFF), (((iSendPackSize + 1) & 0xFF00) >> 8), 0xC3, BitConverter.ToString(Get8Bit.ToArray()).Replace("-", ",0x"));
                }
                else
                {
                    // Other devices are capped at 63 bytes. The cap is written back through the
                    // ref parameter, so a 128-byte chunk advances the caller by 63.
                    iSendPackSize = 63;
                    strData[inCMDLen, 1] = string.Format("0x03,0xA3,0x{0:X2},0x00,0x{1:X2},0x{2}", (iSendPackSize + 1), 0xC3, BitConverter.ToString(Get8Bit.GetRange(0, iSendPackSize).ToArray()).Replace("-", ",0x"));
                }
            }
            else
            {
                strData[inCMDLen, 0] = Script_Type.USB_Write.ToString();
                // Short form on report 0x03: 40 data bytes give a length of 0x29.
                strData[inCMDLen, 1] = string.Format("0x03,0xA3,0x{0:X2},0x00,0x{1:X2},0x{2}", (iSendPackSize+1), 0xC3, BitConverter.ToString(Get8Bit.ToArray()).Replace("-", ",0x"));
            }
            inCMDLen++;
            return;
        }

        /// <summary>
        /// Read core version.
        /// </summary>
        /// <param name="returnData"></param>
        /// <returns></returns>
        public override bool Get_CoreVersion(out int[] returnData)
        {
            int inCMDLen = 0x00;
            string[,] strData = new string[40, 2];

            int inDataLen = 0x04;
            int iString = 0x01;

            strData[inCMDLen, 0] = Script_Type.USB_Query.ToString();
            // Query with command 0x43 asking for four version bytes.
            strData[inCMDLen, 1] = vsCMDString(new object[] { GBV.REPORT_ID._0x0E, 0xA3, iString, inDataLen, 0x43 });
            inCMDLen++;

            // The template covers "Core_Ver" from byte 4 for four values.
            string tmp = ReturnCommand(typeof(PROTOCOL_DEFAULT.CMD_Def.enum_VERSION), "Core_Ver", iDataStartAddr: 4, Counts: inDataLen);

            strData[inCMDLen, 0] = Script_Type.USB_QueryRespons.ToString();
            strData[inCMDLen, 1] = vsCMDString_Q(0x43, 0x02, inDataLen, 0x03) + tmp;
            inCMDLen++;

            bool ResultFlag = GBV.Globe_M[iDev].DCS.vbDecode(inCMDLen, strData);

            MyTool.Tool.ClearBuff(out inCMDLen, out strData);

            string[] strSegmentPart = tmp.Split(';');
            string[] strTitle = new string[strSegmentPart.Length];

            Array.Copy(strSegmentPart.Select(x => x.Split(',')[0]).ToArray(), 0, strTitle, 0, strTitle.Length);
            // Version values come back in template order. The return value is vbDecode's result.
            returnData = strTitle.Select(x => GBV.Globe_M[iDev]._Protocol_.GetVal(x)).ToArray();

            return ResultFlag;
        }
    }
}
