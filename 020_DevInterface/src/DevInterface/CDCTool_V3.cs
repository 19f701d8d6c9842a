/*
 * Captures capacitance raw data for one device index and decodes it into the shared per-device
 * arrays under GlobeVariable.GBV.CDC_M[iDev]. The constructor builds one mode descriptor per
 * CDC_Type_Mutual value. m_CDCStart resolves the selected descriptor from the option text and
 * publishes it in the global V3_NowSelect_CDC. m_timChangeCDOption then calls vfSetAllParameter to
 * split the descriptor's command words into parameter arrays, and may call bCDCTool_Init to reset
 * per-run state and read resolution and sign bits from the device. Each frame, CDC_MainEntry_Local
 * runs the mutual (or short/open), self and key read flows over the I2C bridge or HID path. The
 * Decode_/Parse_ methods write the replies into the shared arrays. vfSetAllParameter must have
 * filled the iSetAllNodeInitParameter_* arrays before any read flow sends them.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text.RegularExpressions;

using DrariTra;
using ThirdPartyTools;
using GlobeVariable;
using MyTool;

namespace DevInterface
{
    public class CDCTool_V3 : CDCTool
    {
        /// <summary>
        /// Device slot used to index CDC_M, Globe_M, SenTest_M and lsMain_USBDevInfo; it stays -1
        /// until the constructor stores the index passed in.
        /// </summary>
        private int iDev = -1;
        /// <summary>
        /// Sized by inCDCOptionItrmCount; SyncContexMenu places exactly these items under whatever
        /// menu it is handed.
        /// </summary>
        private ToolStripMenuItem[] m_StripMenuItem_CDCFormat;
        /// <summary>
        /// Filled by init_CDC_Style in Enum.GetValues order, so a list position lines up with a
        /// position in the CDC_Type_Mutual value list; m_CDCStart searches it by format text.
        /// </summary>
        private List<V3_CDC_MODE_Define.CDC_Contain> CDC_Style = new List<V3_CDC_MODE_Define.CDC_Contain>();
        public int inDACOption = 0;
        private readonly int inCDCOptionItrmCount = 4;
        private Timer m_timerChangeCDOption = new Timer();
        /// <summary>
        /// Builds this instance's descriptor list and sets the global selection to the all-node
        /// entry. GBV.CDC.V3_NowSelect_CDC is not indexed by device, so every instance constructed
        /// writes the same global and the last one wins.
        /// </summary>
        public CDCTool_V3(int inIndex)
            : base(inIndex)
        {
            iDev = inIndex;
            m_StripMenuItem_CDCFormat = new ToolStripMenuItem[inCDCOptionItrmCount];
            // The method takes ref object, so the list is passed through an object local. Because
            // a List is a reference type, the entries appended inside land in CDC_Style itself.
            object tmpCDCStyle = CDC_Style; this.init_CDC_Style(ref tmpCDCStyle, true);
            // The position is taken from GetEnumIndex and relies on CDC_Style holding one entry
            // per enum value in enum order, as init_CDC_Style appends them.
            GlobeVariable.GBV.CDC.V3_NowSelect_CDC = CDC_Style[MyTool.Tool.GetEnumIndex(V3_CDC_MODE_Define.CDC_Type_Mutual.TEST_MODE_ALL_NODE)];
        }

        /// <summary>
        /// Clears every drop-down item of the supplied menu and replaces them with this instance's
        /// item array. It keeps the menu in the base member MenuItemCDCOption and always returns
        /// true.
        /// </summary>
        public override bool SyncContexMenu(ToolStripMenuItem m_MainfmContexMenu)
        {
            MenuItemCDCOption = m_MainfmContexMenu;
            MenuItemCDCOption.DropDownItems.Clear();
            MenuItemCDCOption.DropDownItems.AddRange(m_StripMenuItem_CDCFormat);
            return true;
        }

        /// <summary>
        /// Produces one descriptor per CDC_Type_Mutual value. For a mode named N, the self type is
        /// N_SELF if CDC_Type_Self defines that exact name, otherwise NONE; the key type is looked
        /// up the same way with N_KEY. The data-style word starts at 0x111 when the self value is
        /// nonzero and at 0x001 otherwise, and 0x1000 is OR-ed in when the key value is nonzero.
        /// For example, with both present it is 0x1111, and with neither it is 0x001. Entries are
        /// appended without clearing, so a second call on the same list duplicates them.
        /// </summary>
        public override void init_CDC_Style(ref object inputArr, bool bRegMenuEn)
        {
            List<V3_CDC_MODE_Define.CDC_Contain> ReturnArr = (List<V3_CDC_MODE_Define.CDC_Contain>)inputArr;
            var inMaxIndex = Enum.GetNames(typeof(V3_CDC_MODE_Define.CDC_Type_Mutual)).Length;
            V3_CDC_MODE_Define.CDC_Contain[] tmpCDC_Container = new V3_CDC_MODE_Define.CDC_Contain[inMaxIndex];
            var inIndex = 0;

            foreach (V3_CDC_MODE_Define.CDC_Type_Mutual tmpCDC in (V3_CDC_MODE_Define.CDC_Type_Mutual[])Enum.GetValues(typeof(V3_CDC_MODE_Define.CDC_Type_Mutual)))
            {
                var tmpCDCType_Self = string.Format("{0}_SELF", tmpCDC.ToString());

                // Enum.IsDefined with a string matches the exact, case-sensitive member name.
                // Falling back to NONE's own name guarantees that the Enum.Parse below always
                // finds a member.
                tmpCDCType_Self = Enum.IsDefined(typeof(V3_CDC_MODE_Define.CDC_Type_Self), tmpCDCType_Self) ? tmpCDCType_Self : V3_CDC_MODE_Define.CDC_Type_Self.NONE.ToString();
                V3_CDC_MODE_Define.CDC_Type_Self inCDCType_Self = (V3_CDC_MODE_Define.CDC_Type_Self)Enum.Parse(typeof(V3_CDC_MODE_Define.CDC_Type_Self), tmpCDCType_Self);

                // Presence is judged by the parsed value being nonzero, not by the name lookup. A
                // defined N_SELF member whose value is 0 is therefore treated the same as no self
                // data.
                var isHaveSelf = ((int)inCDCType_Self == 0 ? 0 : 1) == 1 ? true : false;
                // Later checks test bit 0x100 or 0x10 of this word to decide whether a self read
                // runs and whether the chart title shows self resolution, so 0x111 turns both on.
                var temp_CDC_Command = isHaveSelf ? 0x111 : 0x001;
                var tmpCDCType_Key = string.Format("{0}_KEY", tmpCDC.ToString());

                tmpCDCType_Key = Enum.IsDefined(typeof(V3_CDC_MODE_Define.CDC_Type_Key), tmpCDCType_Key) ? tmpCDCType_Key : V3_CDC_MODE_Define.CDC_Type_Key.NONE.ToString();
                V3_CDC_MODE_Define.CDC_Type_Key inCDCType_Key = (V3_CDC_MODE_Define.CDC_Type_Key)Enum.Parse(typeof(V3_CDC_MODE_Define.CDC_Type_Key), tmpCDCType_Key);

                var isHaveKey = ((int)inCDCType_Key == 0 ? 0 : 1) == 1 ? true : false;
                // The compound assignment inside the conditional both updates temp_CDC_Command and
                // yields the new value, so either branch leaves the same result. Bit 0x1000 is
                // what later enables the key read in CDC_MainEntry_Local.
                temp_CDC_Command = isHaveKey ? temp_CDC_Command |= 0x1000 : temp_CDC_Command;

                // The first argument is the running position, so each descriptor's index equals
                // its place in the list. Resolution and sign start as 16-bit signed until
                // UpdateDATA_Resolution and UpdateDATA_SignedUnsigned overwrite them from device
                // data.
                tmpCDC_Container[inIndex] = new V3_CDC_MODE_Define.CDC_Contain(inIndex,
                    EnumTool.GetEnumDescription(tmpCDC),        //CDC menu Title
                    tmpCDC,                                     //CDC_Type_Mutual
                    tmpCDC,                                     //CDC_Type_Mutual
                    inCDCType_Self,                             //CDC_Type_Self
                    inCDCType_Key,                              //CDC_Type_Key
                    temp_CDC_Command,                           //CDC_Data_Type - iCDC_Data_Style
                    0,                                          //Mutual_CDC_Command - default No need to change it
                    V3_CDC_MODE_Define._DATA_Resolution._16_Bits,//DATA_Resolution default 16 bits
                    V3_CDC_MODE_Define._CDC_Signed._Signed,     //CDC_Signed (For Mutual Key)
                    V3_CDC_MODE_Define._DATA_Resolution._16_Bits,//DATA_Resolution default 16 bits
                    V3_CDC_MODE_Define._CDC_Signed._Signed);    //CDC_Signed
                inIndex++;
            }
            ReturnArr.AddRange(tmpCDC_Container);
        }

        /// <summary>
        /// Starts or restarts capture for the chosen option. It raises boOptionChangeFlag first so
        /// that m_timChangeCDOption re-initialises, then finds the descriptor, maps the data-format
        /// text to a numeric code, and pushes the record flag to the form. Finally it enables the
        /// timer and calls m_timChangeCDOption directly. It always returns true.
        /// </summary>
        public override bool m_CDCStart()
        {
            GlobeVariable.GBV.CDC.boOptionChangeFlag = true;

            // Get Now V3 CDC Option
            int nowStrip_CDC_Option_Index = CDC_Style.FindIndex(
                    delegate(V3_CDC_MODE_Define.CDC_Contain x)
                    {
                        // Only the descriptor text is lowercased; strCDCOption is compared as
                        // stored, so the option must already be lowercase to match. When nothing
                        // matches, FindIndex yields -1 and the list indexers below throw
                        // ArgumentOutOfRangeException.
                        return x.strCDCFormatText.ToLower().Equals(GlobeVariable.GBV.CDC_M[iDev].strCDCOption.ToString());

                    });

            // Update the latest V3 CDC Option
            GlobeVariable.GBV.CDC.V3_NowSelect_CDC = CDC_Style[nowStrip_CDC_Option_Index];
            GlobeVariable.GBV.CDC_M[iDev].strCDCFormat = CDC_Style[nowStrip_CDC_Option_Index].strCDCFormatText;

            // Update CDC Data Format

            if (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.Type_Name == V3_CDC_MODE_Define.CDC_Type_Mutual.TEST_MODE_SHORT)
            {
                // The short mode has its own code table: "original" gives 0 and "resistance" gives
                // 1. A string not listed in the active table leaves inCDCDataFormat at its
                // previous value.
                switch (GlobeVariable.GBV.CDC_M[iDev].strDataFormat)
                {
                    case "original":
                        GlobeVariable.GBV.CDC.inCDCDataFormat = 0;
                        break;
                    case "resistance":
                        GlobeVariable.GBV.CDC.inCDCDataFormat = 1;
                        break;
                }
            }
            else
            {
                // For the other modes the codes run 0 to 4 in the order listed. For example,
                // "signal" gives 4. Matching is exact, including the mixed case of "mIn hold" and
                // the full-width parentheses in the max-min entry.
                switch (GlobeVariable.GBV.CDC_M[iDev].strDataFormat)
                {
                    case "original":
                        GlobeVariable.GBV.CDC.inCDCDataFormat = 0;
                        break;
                    case "max hold":
                        GlobeVariable.GBV.CDC.inCDCDataFormat = 1;
                        break;
                    case "mIn hold":
                        GlobeVariable.GBV.CDC.inCDCDataFormat = 2;
                        break;
                    case "data（max-min）":
                        GlobeVariable.GBV.CDC.inCDCDataFormat = 3;
                        break;
                    case "signal":
                        GlobeVariable.GBV.CDC.inCDCDataFormat = 4;
                        break;
                }
            }

            // The per-device record flag is copied into the global one before vfRecordCDC is
            // called, so the form reads the current value.
            GlobeVariable.GBV.CDC.boRecrodeStatus = GlobeVariable.GBV.CDC_M[iDev].bRecord;
            fm_CDCTool.vfRecordCDC();
            m_timerChangeCDOption.Enabled = true;
            m_timChangeCDOption();
            return true;
        }

        public override void vfStopRecordCDC()
        {
            GlobeVariable.GBV.CDC.boRecrodeStatus = false;
            fm_CDCTool.vfRecordCDC();
        }

        /// <summary>
        /// Takes the timer out of the enabled state, then writes the selected descriptor into the
        /// parameter arrays. It re-initialises and starts the capture thread only when an option
        /// change is pending or the device is marked running, and it clears the change flag
        /// afterwards. A later call with no change and a stopped device therefore only refreshes
        /// the parameters.
        /// </summary>
        private void m_timChangeCDOption()
        {
            m_timerChangeCDOption.Enabled = false;

            // This runs before bCDCTool_Init, which reads fresh resolution and sign bits and, when
            // connected, calls vfSetAllParameter again with the updated descriptor.
            vfSetAllParameter(GlobeVariable.GBV.CDC.V3_NowSelect_CDC);
            if (GlobeVariable.GBV.CDC.boOptionChangeFlag || GlobeVariable.GBV.CDC_M[iDev].bRunningStatus)
            {
                GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.bCDCTool_Init();
                fm_CDCTool.CDC_ThreadStart();
                GlobeVariable.GBV.CDC.boOptionChangeFlag = false;
            }
        }

        /// <summary>
        /// Resets per-run state: the first-frame flag, the max/min arrays and the cleared frame and
        /// short lists. When in OP mode or connected, it puts the device through an
        /// engineer/test-mode off-on sequence. It then updates the selected descriptor from device
        /// resolution and sign bits, re-applies the parameters, and rebuilds the short-result list.
        /// It always returns true.
        /// </summary>
        public override bool bCDCTool_Init(bool bStripMenuItemCheck = true, int? iFrameCount = null, object FromSenTest_V6 = null)
        {
            if (GlobeVariable.GBV.CDC.UI_CHART_MODE == GlobeVariable.GBV.CDC._CDC_CHART_MODE_.CDC_ONLY)
            {
                // This flag is only ever set here, never cleared, and only when the chart mode is
                // CDC_ONLY.
                GlobeVariable.GBV.CDC.boCDCAppDoEvents = true;
            }

            // With the flag false, the next vfGetFirstFrameData call stores that frame as the
            // baseline.
            GlobeVariable.GBV.CDC.bGet1stFrame = false;

            // Reset MAX & MIN
            for (int iInRowIndex = 0; iInRowIndex < GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X; iInRowIndex++)
            {
                for (int iInColIndex = 0; iInColIndex < GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y; iInColIndex++)
                {
                    GlobeVariable.GBV.CDC_M[iDev].iMutualRawData_Max[iInRowIndex, iInColIndex] = int.MinValue;
                    GlobeVariable.GBV.CDC_M[iDev].iMutualRawData_Min[iInRowIndex, iInColIndex] = int.MaxValue;
                }
            }

            // Self index 0 is the X axis and index 1 is the Y axis. Fresh arrays are assigned, so
            // their lengths always follow the current X and Y counts.
            GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_Max[0] = Enumerable.Repeat<int>(int.MinValue, GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X).ToArray();
            GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_Max[1] = Enumerable.Repeat<int>(int.MinValue, GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y).ToArray();
            GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_Min[0] = Enumerable.Repeat<int>(int.MaxValue, GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X).ToArray();
            GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_Min[1] = Enumerable.Repeat<int>(int.MaxValue, GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y).ToArray();

            GlobeVariable.GBV.CDC_M[iDev].One_Frame_AllNode.Clear();
            // Emptied here so the loop at the end of the method can rebuild one entry per short
            // name without duplicates.
            GlobeVariable.GBV.CDC_M[iDev].iShortValue.Clear();

            // 重新抓第一頁的資料
            if (GBV.Home.GUIMode == GBV.Home.enMode.OPMode ||
                GBV.TPStudio.NowDevStatus == GBV.TPStudio.DevStatus.Connected)
            {
                // Each queued call appends a command row to CmdArr and advances SendCmdLen. The
                // array has 20 rows and this sequence queues seven.
                var SendCmdLen = 0;
                var CmdArr = new string[20, 2];
                // Order matters: both modes are switched off and given a 1000 ms pause. Engineer
                // mode is then re-enabled with falling-edge interrupts, followed by test mode and
                // a 200 ms pause, before the protocol mode is set.
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetEngineerMode(ref SendCmdLen, ref CmdArr, DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def._SWITCH.Dis);
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetTestMode(ref SendCmdLen, ref CmdArr, DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def._SWITCH.Dis);
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Set_Delay_ms(ref SendCmdLen, ref CmdArr, "1000");
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetEngineerMode(ref SendCmdLen, ref CmdArr, DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def._SWITCH.En, DrariTra.Protocol.PROTOCOL_DEFAULT.GPIO_INT_TYPE.FALLING_EDGE);
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetTestMode(ref SendCmdLen, ref CmdArr, DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def._SWITCH.En);
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Set_Delay_ms(ref SendCmdLen, ref CmdArr, "200");
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.vfSetProtocolMode(ref SendCmdLen, ref CmdArr, DrariTra.Protocol.PROTOCOL_DEFAULT.ProtocolMode.WelrovikMode); // V1.16.0.2 GetReosolution Issue
                // Executes the queued list in one pass; its result is not checked.
                GlobeVariable.GBV.Globe_M[iDev].DCS.vbDecode(SendCmdLen, CmdArr);
            }

            // add new command
            int[] ReturnData;
            // ReturnData must hold at least three entries. Index 0 carries resolution bits, 1 sign
            // bits, and 2 the DAC-mode resolution and sign bits, as the two helpers below read
            // them. This read runs even when the device is neither in OP mode nor connected.
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Get_CDC_Resolution(out ReturnData);
            // The global selection is passed by ref, so the helpers update the descriptor that the
            // decoders consult for resolution and sign.
            UpdateDATA_Resolution(ReturnData, ref GlobeVariable.GBV.CDC.V3_NowSelect_CDC);
            UpdateDATA_SignedUnsigned(ReturnData, ref GlobeVariable.GBV.CDC.V3_NowSelect_CDC);

            if (GBV.Home.GUIMode == GBV.Home.enMode.OPMode ||
                GBV.TPStudio.NowDevStatus == GBV.TPStudio.DevStatus.Connected)
            {
                // The extra arguments are passed through but vfSetAllParameter does not read them.
                vfSetAllParameter(GlobeVariable.GBV.CDC.V3_NowSelect_CDC, bStripMenuItemCheck, null, FromSenTest_V6);
            }

            // One entry per SHORT_NAME value, keyed by its enum name. Decode_CDC_ShortData later
            // finds an entry by this Name and fills its ListArray.
            foreach (int tmpArrShortIndex in Enum.GetValues(typeof(GlobeVariable.GBV.CDC.SHORT_NAME)))
            {
                GlobeVariable.GBV.CDC_M[iDev].iShortValue.Add(
                    new GlobeVariable.GBV.CDC.SHORT_STRUCT
                    {
                        Name = Enum.GetName(typeof(GlobeVariable.GBV.CDC.SHORT_NAME), tmpArrShortIndex),
                        index = tmpArrShortIndex,
                        ListArray = new List<int>()
                    });
            }

            return true;
        }

        /// <summary>
        /// Decodes one mutual packet. Byte 5 is the starting X, byte 4 the starting Y, and samples
        /// begin at byte 6. Samples are written into iMutualRawData with X advancing fastest and
        /// wrapping to the next Y. For example, with an X count of 3 and a start of (2,0), the
        /// first sample goes to [2,0] and the second to [0,1]. Decoding stops when Y reaches the Y
        /// count. strQRespons is not used.
        /// </summary>
        public override bool Decode_CDC_MutualRawData(int inReturnLen, byte[] InBuffer, string strQRespons)
        {
            var TotalLen = 0;
            int X_Coordinate = InBuffer[5];
            int Y_Coordinate = InBuffer[4];
            var _1st_OR_2nd_ReportData_StartPos = 0;
            // A start coordinate beyond the panel size rejects the whole packet before anything is
            // written.
            if (
                X_Coordinate > GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X ||
                Y_Coordinate > GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y
                )
            {
                return false;
            }

            // Get Ture Data
            if (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.DATA_Resolution_Mutual == V3_CDC_MODE_Define._DATA_Resolution._8_Bits)
            {
                // In 8-bit mode each byte is one sample. inReturnLen minus 2 gives the count; for
                // example, 20 gives 18 samples read from bytes 6 to 23.
                TotalLen = inReturnLen - 2;
                // Get the data
                for (var xx = 0; xx < TotalLen; xx++)
                {
                    if (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.CDC_Signed_Mutual == V3_CDC_MODE_Define._CDC_Signed._Signed)
                        GlobeVariable.GBV.CDC_M[iDev].iMutualRawData[X_Coordinate, Y_Coordinate] = (sbyte)InBuffer[6 + xx];
                    else
                        GlobeVariable.GBV.CDC_M[iDev].iMutualRawData[X_Coordinate, Y_Coordinate] = (int)(InBuffer[6 + xx]);
                    // X wraps to 0 after the last column, and the next line uses that wrap to step
                    // Y.
                    X_Coordinate = X_Coordinate == GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X - 1 ? 0 : X_Coordinate + 1;
                    Y_Coordinate = X_Coordinate == 0 ? Y_Coordinate + 1 : Y_Coordinate;
                    // Y_Coordinate overFlow
                    if (Y_Coordinate == GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y)
                    {
                        break;
                    }
                }

            }
            else
            {
                // In 16-bit mode two bytes make one sample. For example, inReturnLen 34 gives 16
                // samples read from bytes 6 to 37.
                TotalLen = (inReturnLen - 2) / 2;

                // Get the data
                for (var xx = 0; xx < TotalLen; xx++)
                {
                    _1st_OR_2nd_ReportData_StartPos = 6 + (2 * xx);
                    if (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.CDC_Signed_Mutual == V3_CDC_MODE_Define._CDC_Signed._Signed)
                    {
                        // Little-endian: the low byte comes first. Bytes 0xFE, 0xFF give -2
                        // through the short cast, while the ushort cast gives 65534.
                        GlobeVariable.GBV.CDC_M[iDev].iMutualRawData[X_Coordinate, Y_Coordinate] =
                            (short)(InBuffer[_1st_OR_2nd_ReportData_StartPos] | InBuffer[_1st_OR_2nd_ReportData_StartPos + 1] << 8);
                    }
                    else
                    {
                        GlobeVariable.GBV.CDC_M[iDev].iMutualRawData[X_Coordinate, Y_Coordinate] =
                            (ushort)(InBuffer[_1st_OR_2nd_ReportData_StartPos] | InBuffer[_1st_OR_2nd_ReportData_StartPos + 1] << 8);
                    }
                    X_Coordinate = X_Coordinate == GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X - 1 ? 0 : X_Coordinate + 1;
                    Y_Coordinate = X_Coordinate == 0 ? Y_Coordinate + 1 : Y_Coordinate;
                    // Y_Coordinate overFlow
                    if (Y_Coordinate == GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y)
                    {
                        break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Decodes one self packet. Byte 4 is the axis (0 for X, 1 for Y) and byte 5 is the
        /// starting channel; samples begin at byte 6. Values fill iSelfRawData[0] for X channels
        /// and then continue into iSelfRawData[1] for Y channels. An empty response string or a
        /// start channel of 255 rejects the packet.
        /// </summary>
        public override bool Decode_CDC_SelfRawData(int iDataLen, byte[] InBuffer, string strQRespons)
        {
            if (string.IsNullOrEmpty(strQRespons))
            {
                return false;
            }

            var TountoGetLen = 0;
            int Index = InBuffer[4];
            int Raw_Xch_Sndata = InBuffer[5];

            // Error Date check and return
            if (Raw_Xch_Sndata == 255)
            {
                return false;
            }

            // Get really len
            TountoGetLen = iDataLen - 2;

            // Get CDC Data
            if (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.DATA_Resolution_Self == V3_CDC_MODE_Define._DATA_Resolution._8_Bits)
            {
                var Xsendata = 0;

                for (var xx = 0; xx < TountoGetLen; xx++)
                {
                    // Row 0 is used only while the channel is below the X count and the axis is
                    // not 1. Every other case writes row 1 at the same channel number.
                    Xsendata = Raw_Xch_Sndata < GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X && Index != 1 ? 0 : 1;
                    //Get sign convert to unsigned
                    if (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.CDC_Signed_Self == V3_CDC_MODE_Define._CDC_Signed._Signed)
                        GlobeVariable.GBV.CDC_M[iDev].iSelfRawData[Xsendata][Raw_Xch_Sndata] = (sbyte)(InBuffer[xx + 6]);
                    else
                        GlobeVariable.GBV.CDC_M[iDev].iSelfRawData[Xsendata][Raw_Xch_Sndata] = InBuffer[xx + 6];

                    // After the last X channel on axis 0, the walk switches to axis 1 and restarts
                    // at channel 0. For example, with 4 X channels, channel 3 on axis 0 is
                    // followed by channel 0 on axis 1.
                    var isXEnd = Raw_Xch_Sndata == GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X - 1 && Index == 0;
                    Raw_Xch_Sndata = isXEnd ? 0 : Raw_Xch_Sndata + 1;
                    Index = isXEnd ? 1 : Index;

                    // Stops after the last Y channel, so extra bytes in the packet are ignored.
                    if (Raw_Xch_Sndata == GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y && Index == 1)
                    {
                        break;
                    }
                }
            }
            else
            {
                var Xsendata = 0;
                // The byte count is rounded down to whole samples because the loop steps two bytes
                // per sample. For example, a length of 34 reads 16 samples.
                TountoGetLen = (TountoGetLen / 2) * 2;

                for (int xx = 0; xx < TountoGetLen; xx += 2)
                {
                    Xsendata = Raw_Xch_Sndata < GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X && Index != 1 ? 0 : 1;

                    if (Raw_Xch_Sndata >= GlobeVariable.GBV.CDC_M[iDev].iSelfRawData[Xsendata].Length) // Avoid out Index
                    {
                        break;
                    }

                    //Get sign convert to unsigned
                    if (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.CDC_Signed_Self == V3_CDC_MODE_Define._CDC_Signed._Signed)
                        GlobeVariable.GBV.CDC_M[iDev].iSelfRawData[Xsendata][Raw_Xch_Sndata] = (short)((InBuffer[xx + 7] << 8) | (InBuffer[xx + 6]));
                    else
                        GlobeVariable.GBV.CDC_M[iDev].iSelfRawData[Xsendata][Raw_Xch_Sndata] = (ushort)((InBuffer[xx + 7] << 8) | (InBuffer[xx + 6]));

                    // Same axis switch as the 8-bit path, applied once per two-byte sample.
                    var isXEnd = Raw_Xch_Sndata == GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X - 1 && Index == 0;
                    Raw_Xch_Sndata = isXEnd ? 0 : Raw_Xch_Sndata + 1;
                    Index = isXEnd ? 1 : Index;

                    if (Raw_Xch_Sndata == GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y && Index == 1)
                    {
                        break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Sets the mutual and self sign flags of the descriptor from device bits. If the mode name
        /// is a Data_SIGN member, ReturnData[1] is masked with that member's value for mutual and
        /// with the N_SELF member's value for self. Otherwise, if it is a DAC_Data_SIGN member,
        /// ReturnData[2] is used the same way. If neither applies, the flags are left unchanged. A
        /// nonzero masked result becomes 1 and a zero result becomes 0. For example, a mask of 0x04
        /// against 0x06 gives 1.
        /// </summary>
        private void UpdateDATA_SignedUnsigned(int[] ReturnData, ref V3_CDC_MODE_Define.CDC_Contain inCDC_Type)
        {
            var IntTmpData = 0;
            var tmpCDC_Type = inCDC_Type.Type_Name.ToString();
            var tmpCDC_Type_Self = tmpCDC_Type + "_SELF";
            var isDefine = (Enum.IsDefined(typeof(V3_CDC_MODE_Define.Data_SIGN), inCDC_Type.Type_Name.ToString()));

            // Update Mutual signed & Unsigned
            if (isDefine)
            {
                IntTmpData = ReturnData[1];
                // When the mode name is defined, the N_SELF name must also be defined in the same
                // enum, or the Enum.Parse at the self step throws ArgumentException.
                IntTmpData &= (int)Enum.Parse(typeof(V3_CDC_MODE_Define.Data_SIGN), tmpCDC_Type);
                inCDC_Type.CDC_Signed_Mutual = (V3_CDC_MODE_Define._CDC_Signed)(IntTmpData == 0 ? 0 : 1);

                // Update Self signed & Unsigned
                IntTmpData = ReturnData[1];
                IntTmpData &= (int)Enum.Parse(typeof(V3_CDC_MODE_Define.Data_SIGN), tmpCDC_Type_Self);
                inCDC_Type.CDC_Signed_Self = (V3_CDC_MODE_Define._CDC_Signed)(IntTmpData == 0 ? 0 : 1);

            }
            else
            {
                isDefine = (Enum.IsDefined(typeof(V3_CDC_MODE_Define.DAC_Data_SIGN), inCDC_Type.Type_Name.ToString()));
                if (isDefine)
                {
                    IntTmpData = ReturnData[2];
                    IntTmpData &= (int)Enum.Parse(typeof(V3_CDC_MODE_Define.DAC_Data_SIGN), tmpCDC_Type);
                    inCDC_Type.CDC_Signed_Mutual = (V3_CDC_MODE_Define._CDC_Signed)(IntTmpData == 0 ? 0 : 1);

                    // Update Self signed & Unsigned
                    IntTmpData = ReturnData[2];
                    IntTmpData &= (int)Enum.Parse(typeof(V3_CDC_MODE_Define.DAC_Data_SIGN), tmpCDC_Type_Self);
                    inCDC_Type.CDC_Signed_Self = (V3_CDC_MODE_Define._CDC_Signed)(IntTmpData == 0 ? 0 : 1);
                }
            }
            return;
        }

        /// <summary>
        /// Sets mutual and self resolution from device bits using the same lookup scheme as the
        /// sign helper. DataLengthIndex members mask ReturnData[0], and DAC_DataLengthIndex members
        /// mask ReturnData[2]. A nonzero masked bit selects 16 bits and zero selects 8 bits; for
        /// example, a mask of 0x01 against 0x02 gives 8 bits. A mode found in neither enum keeps
        /// its current resolutions.
        /// </summary>
        private void UpdateDATA_Resolution(int[] ReturnData, ref V3_CDC_MODE_Define.CDC_Contain inCDC_Type)
        {
            var IntTmpData = 0;

            var tmpCDC_Type = inCDC_Type.Type_Name.ToString();
            var tmpCDC_Type_Self = tmpCDC_Type + "_SELF";

            var isDefine = (Enum.IsDefined(typeof(V3_CDC_MODE_Define.DataLengthIndex), inCDC_Type.Type_Name.ToString()));

            if (isDefine)
            {
                IntTmpData = ReturnData[0];
                IntTmpData &= (int)Enum.Parse(typeof(V3_CDC_MODE_Define.DataLengthIndex), tmpCDC_Type);
                inCDC_Type.DATA_Resolution_Mutual = ((IntTmpData == 0 ? 0 : 1) == 1) ? V3_CDC_MODE_Define._DATA_Resolution._16_Bits : V3_CDC_MODE_Define._DATA_Resolution._8_Bits;

                // Update Self resolution
                IntTmpData = ReturnData[0];
                IntTmpData &= (int)Enum.Parse(typeof(V3_CDC_MODE_Define.DataLengthIndex), tmpCDC_Type_Self);
                inCDC_Type.DATA_Resolution_Self = ((IntTmpData == 0 ? 0 : 1) == 1) ? V3_CDC_MODE_Define._DATA_Resolution._16_Bits : V3_CDC_MODE_Define._DATA_Resolution._8_Bits;

            }
            else
            {
                isDefine = (Enum.IsDefined(typeof(V3_CDC_MODE_Define.DAC_DataLengthIndex), inCDC_Type.Type_Name.ToString()));
                if (isDefine)
                {
                    IntTmpData = ReturnData[2];
                    IntTmpData &= (int)Enum.Parse(typeof(V3_CDC_MODE_Define.DAC_DataLengthIndex), tmpCDC_Type);
                    inCDC_Type.DATA_Resolution_Mutual = ((IntTmpData == 0 ? 0 : 1) == 1) ? V3_CDC_MODE_Define._DATA_Resolution._16_Bits : V3_CDC_MODE_Define._DATA_Resolution._8_Bits;

                    // Update Self resolution
                    IntTmpData = ReturnData[2];
                    IntTmpData &= (int)Enum.Parse(typeof(V3_CDC_MODE_Define.DAC_DataLengthIndex), tmpCDC_Type_Self);
                    inCDC_Type.DATA_Resolution_Self = ((IntTmpData == 0 ? 0 : 1) == 1) ? V3_CDC_MODE_Define._DATA_Resolution._16_Bits : V3_CDC_MODE_Define._DATA_Resolution._8_Bits;
                }
            }
            return;
        }

        /// <summary>
        /// Applies a descriptor to the device slot. Outside the short mode it builds the chart
        /// title. It copies the data style and grid unit, then splits each command word into
        /// byte-sized parameters that the read flows send through vfSetAllNodeInitial. The short
        /// mode only rebuilds the mutual array and leaves the self and key arrays from earlier
        /// calls in place. The last three parameters are not read.
        /// </summary>
        public override void vfSetAllParameter(object inputCDC_Type, bool bStripMenuItemCheck = true, int? iFrameCnt = null, object FromSenTest_V6 = null)
        {
            V3_CDC_MODE_Define.CDC_Contain CDCSelectMode = (V3_CDC_MODE_Define.CDC_Contain)inputCDC_Type;

            if (CDCSelectMode.Type_Name != V3_CDC_MODE_Define.CDC_Type_Mutual.TEST_MODE_SHORT)
            {
                // Self resolution is added to the title when either self bit is set. For example,
                // the result is "Name M16 S8" rather than "Name M16", with the enum values printed
                // through their names.
                if ((CDCSelectMode.iCDC_Data_Style & 0x100) == 0x100 ||
                    (CDCSelectMode.iCDC_Data_Style & 0x10) == 0x10)//V1.14.3.3 Fix Color OnlySelf Change
                {
                    GlobeVariable.GBV.CDC.strTChartTitle = string.Format("{0} M{1} S{2}",
                        CDCSelectMode.strCDCFormatText,
                        CDCSelectMode.DATA_Resolution_Mutual,
                        CDCSelectMode.DATA_Resolution_Self);
                }
                else
                {
                    GlobeVariable.GBV.CDC.strTChartTitle = string.Format("{0} M{1}",
                        CDCSelectMode.strCDCFormatText,
                        CDCSelectMode.DATA_Resolution_Mutual);
                }
            }

            GlobeVariable.GBV.CDC_M[iDev].iCDC_Data_Style = CDCSelectMode.iCDC_Data_Style;

            // The grid flag follows the descriptor's unit, so the display format changes with the
            // mode.
            GlobeVariable.GBV.CDC_M[iDev].griddata.inStyleFlag = CDCSelectMode.CDC_GridData_Unit;

            if (CDCSelectMode.Type_Name == V3_CDC_MODE_Define.CDC_Type_Mutual.TEST_MODE_SHORT)
            {
                // Bits 16-23, 8-15 and 0-7 become three entries. For example, 0x00020105 gives {2,
                // 1, 5}.
                GlobeVariable.GBV.CDC_M[iDev].iSetAllNodeInitParameter_mutual
                    = new int[]
                {
                    (CDCSelectMode.Mutual_CDC_Command & 0x00FF0000) >> 16, //Mutual type  
                    (CDCSelectMode.Mutual_CDC_Command & 0x0000FF00) >> 8, //1 mean self ; 2 mean mutual
                    (CDCSelectMode.Mutual_CDC_Command & 0x000000FF)  //CDC Type
                };

            }
            else
            {
                // A command with anything in the top byte gets a fourth, leading entry. For
                // example, 0x01020304 gives {1, 2, 3, 4}.
                if (CDCSelectMode.Mutual_CDC_Command > 0x00FFFFFF)
                {
                    GlobeVariable.GBV.CDC_M[iDev].iSetAllNodeInitParameter_mutual
                        = new int[]
                   {
                        (int)(CDCSelectMode.Mutual_CDC_Command & 0xFF000000) >> 24, //Mutual type  
                        (CDCSelectMode.Mutual_CDC_Command & 0x00FF0000) >> 16, //Mutual type  
                        (CDCSelectMode.Mutual_CDC_Command & 0x0000FF00) >> 8, //1 mean self ; 2 mean mutual
                        (CDCSelectMode.Mutual_CDC_Command & 0x000000FF)  //CDC Type
                   };
                }
                else
                    GlobeVariable.GBV.CDC_M[iDev].iSetAllNodeInitParameter_mutual
                        = new int[]
                   {
                        (CDCSelectMode.Mutual_CDC_Command & 0x00FF0000) >> 16, //Mutual type  
                        (CDCSelectMode.Mutual_CDC_Command & 0x0000FF00) >> 8, //1 mean self ; 2 mean mutual
                        (CDCSelectMode.Mutual_CDC_Command & 0x000000FF)  //CDC Type
                   };

                // The self parameters always have three entries, taken from bits 16-23, 8-15 and
                // 0-7.
                GlobeVariable.GBV.CDC_M[iDev].iSetAllNodeInitParameter_Self
                    = new int[]
                {
                    (CDCSelectMode.Self_CDC_Command & 0x00FF0000) >> 16, //Self type  
                    (CDCSelectMode.Self_CDC_Command & 0x0000FF00) >> 8, //1 mean self ; 2 mean mutual
                    (CDCSelectMode.Self_CDC_Command & 0x000000FF)  //CDC Type
                };

                // The key parameters are only rebuilt for a hardware-key panel, matching the check
                // MutualKeyCDC_Main's caller makes before the key read.
                if (GBV.Globe_M[iDev]._CDCTool_.IsHW_Key(GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo.Key_Mode))
                {
                    GlobeVariable.GBV.CDC_M[iDev].iSetAllNodeInitParameter_M_key
                        = new int[]
                    {
                        (CDCSelectMode.MutualKey_CDC_Command & 0x00FF0000) >> 16, //Mutual type  
                        (CDCSelectMode.MutualKey_CDC_Command & 0x0000FF00) >> 8, //1 mean self ; 2 mean mutual
                        (CDCSelectMode.MutualKey_CDC_Command & 0x000000FF)  //CDC Type
                    };
                }
            }
            return;
        }

        /// <summary>
        /// Runs one frame: mutual (or short/open) first, then self, then key, then the first-frame
        /// baseline, the optional max/min analysis and the optional grid refresh. The first failing
        /// read returns false with its message in strMsg, and the later stages are skipped.
        /// </summary>
        public override bool CDC_MainEntry_Local(ref string strMsg, bool bIsNeedLimit = true, bool IsNeedShowUI = true)
        {
            // Packet size is 32 bytes on the USB bridge and 60 otherwise. It is stored in a shared
            // static before any read, because every read flow passes that value on.
            DrariTra.USBConnect_forTinyTool.iFW_PrePacketSize = (DrariTra.USBHID.lsMain_USBDevInfo[iDev].stDeviceType == DrariTra.USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE) ? 32 : 60;

            if (!MutualCDC_Main(ref strMsg, IsNeedShowUI))
            {
                return false;
            }

            //V1.14.3.3 解決 CDC Only Self Show Out Of Range Error 5298C
            if ((GlobeVariable.GBV.CDC_M[iDev].iCDC_Data_Style & 0x100) == 0x100 ||
                (GlobeVariable.GBV.CDC_M[iDev].iCDC_Data_Style & 0x10) == 0x10)//V1.14.3.3 Fix Color OnlySelf Change
            {
                if (!SelfCDC_Main(ref strMsg))
                {
                    return false;
                }
            }

            // The key read needs both bit 0x1000 from init_CDC_Style and a hardware-key panel.
            if ((GlobeVariable.GBV.CDC_M[iDev].iCDC_Data_Style & 0x1000) == 0x1000)
            {
                if (GBV.Globe_M[iDev]._CDCTool_.IsHW_Key(GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo.Key_Mode))
                {
                    if (!MutualKeyCDC_Main(ref strMsg))
                    {
                        return false;
                    }
                }
            }

            // Runs before analysis, so the baseline is this frame's data right after an init.
            vfGetFirstFrameData();

            if (bIsNeedLimit)
            {
                vfMaxMinAnalysis();
            }

            if (IsNeedShowUI)
            {
                fm_CDCTool.vbShowAllNodeColorGrid();
            }

            return true;
        }

        /// <summary>
        /// Stores the current frame as a baseline once per init. The flag set at the end makes
        /// later calls return at once until bCDCTool_Init clears it. Self rows and key data are
        /// copied only when their style bits are set. The destination 1stFrame arrays must already
        /// hold at least the X, Y and key counts, or Array.Copy throws.
        /// </summary>
        public override void vfGetFirstFrameData()
        {
            if (GBV.CDC.bGet1stFrame) return;
            int iSelfRawData_StartIndex = 0;
            int iSelfRawData_EndIndex = 1;
            // Clone makes an independent int array, so later frames written into iMutualRawData do
            // not alter the baseline.
            GlobeVariable.GBV.CDC_M[iDev].iMutualRawData_1stFrame = ((int[,])(GlobeVariable.GBV.CDC_M[iDev].iMutualRawData.Clone()));

            if ((GlobeVariable.GBV.CDC_M[iDev].iCDC_Data_Style & 0x100) == 0x100)
            {
                Array.Copy(GlobeVariable.GBV.CDC_M[iDev].iSelfRawData[iSelfRawData_StartIndex], 0, GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_1stFrame[iSelfRawData_StartIndex], 0, GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X);
            }

            if ((GlobeVariable.GBV.CDC_M[iDev].iCDC_Data_Style & 0x10) == 0x10)
            {
                Array.Copy(GlobeVariable.GBV.CDC_M[iDev].iSelfRawData[iSelfRawData_EndIndex], 0, GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_1stFrame[iSelfRawData_EndIndex], 0, GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y);
            }

            if ((GlobeVariable.GBV.CDC_M[iDev].iCDC_Data_Style & 0x1000) == 0x1000)
            {
                if (GBV.Globe_M[iDev]._CDCTool_.IsHW_Key(GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo.Key_Mode))
                    Array.Copy(GlobeVariable.GBV.CDC_M[iDev].iMutualKeyRawData, 0, GlobeVariable.GBV.CDC_M[iDev].iMutualKeyRawData_1stFrame, 0, GlobeVariable.GBV.CDC_M[iDev].iKeyAmounts);
            }

            GBV.CDC.bGet1stFrame = true;

        }

        /// <summary>
        /// Reads key raw data. It sends the key parameters, waits for the device to finish, chooses
        /// the interrupt mode by interface type, requests the data and decodes it. A failure while
        /// the device is not connected sets bForceStopCDC and is reported as success, so the frame
        /// ends without an error. A failure while connected returns false with a message.
        /// </summary>
        protected override bool MutualKeyCDC_Main(ref string strErrCode)
        {
            strErrCode = "";

            // Set All Node Comment
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.vfSetAllNodeInitial(GlobeVariable.GBV.CDC_M[iDev].iSetAllNodeInitParameter_M_key);

            // Polling CS busy
            var iHandshakeDelay = 1000;
            // 1000 is passed by ref as the handshake delay and 10 as the second argument. A false
            // result is what this method treats as a timeout.
            var blRunning = GlobeVariable.GBV.Globe_M[iDev]._Protocol_.PollingBusy_CDC_(ref iHandshakeDelay, 10);

            if (!blRunning)  //ms
            {
                if (GlobeVariable.GBV.TPStudio.NowDevStatus != GlobeVariable.GBV.TPStudio.DevStatus.Connected)
                {
                    GlobeVariable.GBV.CDC_M[iDev].bForceStopCDC = true;
                    blRunning = true;
                }
                else
                {
                    GlobeVariable.GBV.CDC_M[iDev].bRunningStatus = false;
                    strErrCode = string.Format("[Key] PollingBusy Timeout");
                }
                return blRunning;
            }

            // Set g_AP commnad (add check LPWG flow)
            if (DrariTra.USBHID.lsMain_USBDevInfo[iDev].stDeviceType != DrariTra.USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE)
            {
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Start_ListenInterrupt(GlobeVariable.GBV.Globe.enInt_InDataType.CDC_InterruptMode);
            }
            else
            {
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Stop_ListenInterrupt();
            }

            var ReturnCmdLen = 0;
            var ReturnCmdArr = new string[20, 2];
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.GetRawData_Key(GlobeVariable.GBV.CDC.enCDC_Type.MUTUAL, ref ReturnCmdLen, ref ReturnCmdArr);
            // The decode-type flag is raised only for the duration of the decode call. This is how
            // the shared decode state marks this read as a key read. bContinueDataAllRcved is
            // cleared first so that completion is tracked from this request.
            GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bKeyRawDataIn = true;
            GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bContinueDataAllRcved = false;//V1.15.0.0 避免Set Resoloution的過程中，漏掉不小心讀取到pooling值
            blRunning = GlobeVariable.GBV.Globe_M[iDev].DCS.vbDecode(ReturnCmdLen, ReturnCmdArr);
            GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bKeyRawDataIn = false;
            if (!blRunning)
            {
                if (GlobeVariable.GBV.TPStudio.NowDevStatus != GlobeVariable.GBV.TPStudio.DevStatus.Connected)
                {
                    GlobeVariable.GBV.CDC_M[iDev].bForceStopCDC = true;
                    blRunning = true;
                }
                else
                {
                    strErrCode = string.Format("GetRawData_Key Error");
                    GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Stop_ListenInterrupt();
                }
            }
            return blRunning;
        }

        /// <summary>
        /// Decodes key samples from an HID reply using the first ';' segment of the format. The
        /// regex's third group is the byte count, read as hex, and the seventh group is the start
        /// offset. In 16-bit mode the count becomes n/2 - 1 little-endian samples; in 8-bit mode it
        /// becomes n - 2 one-byte samples. For example, a parsed count of 38 gives 18 or 36
        /// samples. Samples fill iMutualKeyRawData from index 0.
        /// </summary>
        public override bool HID_Parse_CDC_KeyRawData(List<byte> InBuffer, string DecodeFormat)
        {
            if (string.IsNullOrEmpty(DecodeFormat))
            {
                return false;
            }

            if (InBuffer.Count == 0)
            {
                return false;
            }

            var strBuff = DecodeFormat.Split(';')[0];
            var Temp = Regex.Match(strBuff.Replace(";", ""), "(.*),(.*):(.*),(.*):Header,(.*):Index,(.*):START_BYTE,(.*):(.*),(.*)");
            // A format segment without the Header, Index and START_BYTE labels in this order fails
            // the match and nothing is written.
            if (Temp.Success == false)
            {
                return false;
            }

            int iByte_Count = MyTool.Tool.HexToInt(Temp.Groups[3].ToString(), HEX_TYPE.LITTLE_ENDIAN);
            if (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.DATA_Resolution_Mutual == V3_CDC_MODE_Define._DATA_Resolution._16_Bits)
            {
                iByte_Count = (iByte_Count / 2) - 1;
            }
            else
            {
                iByte_Count = iByte_Count - 2;
            }
            int iStart_Index = Convert.ToInt32(Temp.Groups[7].ToString());

            for (int i = 0; i < iByte_Count; i++)
            {
                if (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.DATA_Resolution_Mutual == V3_CDC_MODE_Define._DATA_Resolution._16_Bits)
                {
                    var _Index = iStart_Index + (i * 2);
                    if (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.CDC_Signed_Mutual == V3_CDC_MODE_Define._CDC_Signed._Signed)
                    {
                        // Signed pairs go through short so the high bit sign-extends; the unsigned
                        // branch keeps the raw 0-65535 value.
                        GlobeVariable.GBV.CDC_M[iDev].iMutualKeyRawData[i] = (short)((InBuffer[_Index + 1] << 8) | (InBuffer[_Index]));
                    }
                    else
                    {
                        GlobeVariable.GBV.CDC_M[iDev].iMutualKeyRawData[i] = ((InBuffer[_Index + 1] << 8) | (InBuffer[_Index]));
                    }
                }
                else
                {
                    var _Index = iStart_Index + (i);
                    if (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.CDC_Signed_Mutual == V3_CDC_MODE_Define._CDC_Signed._Signed)
                        GlobeVariable.GBV.CDC_M[iDev].iMutualKeyRawData[i] = (sbyte)(InBuffer[_Index]);
                    else
                        GlobeVariable.GBV.CDC_M[iDev].iMutualKeyRawData[i] = (InBuffer[_Index]);
                }
            }

            return true;
        }

        /// <summary>
        /// Decodes key samples from an I2C reply. The first comma field of DecodeFormat[1] is the
        /// hex byte count, and the second comma field of DecodeFormat[4] is the start offset. Only
        /// an empty array is rejected, so any non-empty DecodeFormat must have at least five
        /// entries. The count becomes n/2 - 1 in both resolutions; for example, 38 gives 18
        /// samples.
        /// </summary>
        public override bool I2C_Parse_CDC_KeyRawData(byte[] InBuffer, string[] DecodeFormat)
        {
            if (DecodeFormat.Length == 0)
            {
                return false;
            }

            if (InBuffer.Length == 0)
            {
                return false;
            }

            var strBuff = DecodeFormat[1].Split(',')[0];
            int iByte_Count = MyTool.Tool.HexToInt(strBuff, HEX_TYPE.LITTLE_ENDIAN);
            iByte_Count = (iByte_Count / 2) - 1;

            strBuff = DecodeFormat[4].Split(',')[1];
            int inStart_Index = Convert.ToInt32(strBuff);

            for (int i = 0; i < iByte_Count; i++)
            {
                if (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.DATA_Resolution_Mutual == V3_CDC_MODE_Define._DATA_Resolution._16_Bits)
                {
                    // Each 16-bit sample takes two bytes, low byte first.
                    var _Index = inStart_Index + (i * 2);
                    if (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.CDC_Signed_Mutual == V3_CDC_MODE_Define._CDC_Signed._Signed)
                    {
                        GlobeVariable.GBV.CDC_M[iDev].iMutualKeyRawData[i] = (short)((InBuffer[_Index + 1] << 8) | (InBuffer[_Index]));
                    }
                    else
                    {
                        GlobeVariable.GBV.CDC_M[iDev].iMutualKeyRawData[i] = ((InBuffer[_Index + 1] << 8) | (InBuffer[_Index]));
                    }
                }
                else
                {
                    var _Index = inStart_Index + (i);
                    if (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.CDC_Signed_Mutual == V3_CDC_MODE_Define._CDC_Signed._Signed)
                        GlobeVariable.GBV.CDC_M[iDev].iMutualKeyRawData[i] = (sbyte)(InBuffer[_Index]);
                    else
                        GlobeVariable.GBV.CDC_M[iDev].iMutualKeyRawData[i] = (InBuffer[_Index]);
                }
            }
            return true;
        }

        /// <summary>
        /// Chooses the flow from the selected mode and the interface: the short mode runs the short
        /// test, any other mode the mutual read, each through I2C on the USB bridge and HID
        /// otherwise.
        /// </summary>
        protected override bool MutualCDC_Main(ref string strErrCode, bool IsNeedShowUI)
        {
            if (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.Type_Name == V3_CDC_MODE_Define.CDC_Type_Mutual.TEST_MODE_SHORT)
            {
                if (DrariTra.USBHID.lsMain_USBDevInfo[iDev].stDeviceType == DrariTra.USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE)
                {
                    return I2C_TestShortFlow(ref strErrCode);
                }
                else
                {
                    return HID_TestShortFlow(ref strErrCode);
                }
            }
            else
            {
                if (DrariTra.USBHID.lsMain_USBDevInfo[iDev].stDeviceType == DrariTra.USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE)
                {
                    return I2C_MutualCDC(ref strErrCode, IsNeedShowUI);
                }
                else
                {
                    return HID_MutualCDC(ref strErrCode, IsNeedShowUI);
                }
            }
        }

        /// <summary>
        /// Runs the short test over the I2C bridge with command acknowledgement disabled. It first
        /// waits for the device, then sends each short command and reads and decodes its result.
        /// When the initial wait fails while the device is not connected, it sets bForceStopCDC and
        /// returns true. Acknowledgement is switched back on at the end only when the bridge
        /// setting enables it.
        /// </summary>
        private bool I2C_TestShortFlow(ref string strErrCode)
        {
            // Set "Disable CMD Ack Mode"
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Switch_AckMode(false);


            // Set All Node Comment
            var getIHandshakeDelay = 300;
            if (GlobeVariable.GBV.Globe_M[iDev]._Protocol_.PollingBusy_CDC_(ref getIHandshakeDelay, 10) == false)  //ms
            {
                if (GlobeVariable.GBV.TPStudio.NowDevStatus != GlobeVariable.GBV.TPStudio.DevStatus.Connected)
                {
                    GlobeVariable.GBV.CDC_M[iDev].bForceStopCDC = true;
                    return true;
                }
                GlobeVariable.GBV.CDC_M[iDev].bRunningStatus = false;
                strErrCode = "[Mutual] Check Busy State Time Out";
                return false;
            }

            //NOtice:
            //First Step: Get all V3 ShortCmd in KeyValuePair
            //Second Step: After get all V3 ShortCmd, input ShortCmd to decode to get Short Result

            Dictionary<string, int[]> tmp_abc = new Dictionary<string, int[]>();
            // The dictionary key is the second comma field of each member's description, and the
            // value is the three low bytes of the member's value. For example, 0x00020105 gives
            // {2, 1, 5}. Two members with the same description field make Add throw
            // ArgumentException.
            foreach (V3_CDC_MODE_Define.TEST_MODE_SHORT tmp_ShortCmd in EnumTool.EnumToList<V3_CDC_MODE_Define.TEST_MODE_SHORT>())
            {
                var tmpKey = EnumTool.GetEnumDescription(tmp_ShortCmd).Split(',')[1];
                var tmpValue = new int[] {
                    ((int)(tmp_ShortCmd) & 0x00FF0000) >> 16, //Mutual type
                    ((int)(tmp_ShortCmd) & 0x0000FF00) >> 8, //1 mean self ; 2 mean mutual
                    ((int)(tmp_ShortCmd) & 0x000000FF),  //CDC Type
                };
                tmp_abc.Add(tmpKey, tmpValue);
            }

            foreach (var aa in tmp_abc)
            {
                //Stage1:Set NodeInitParameter_mutual
                GlobeVariable.GBV.CDC_M[iDev].iSetAllNodeInitParameter_mutual = aa.Value;

                //Stage1.5:V5 Short special handling, send XY to fw for Deciede Max or Min
                GlobeVariable.GBV.CDC_M[iDev].inCDCAllDriven_XY_Data = aa.Value[2];

                //Stage2: Set All Node
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.vfSetAllNodeInitial(aa.Value);

                // Polling CS busy
                getIHandshakeDelay = 300;//✦ "Got Quick Shrot in FW V1.14.0.0"
                if (GlobeVariable.GBV.Globe_M[iDev]._Protocol_.PollingBusy_CDC_(ref getIHandshakeDelay, 10) == false)  //ms
                {
                    GlobeVariable.GBV.CDC_M[iDev].bRunningStatus = false;
                    strErrCode = "[Short] Check Busy State Time Out";
                    return false;
                }

                var TmpCmd = new string[100, 2];
                var getCmdLen = 0;

                // V1.18.0.0 FIx get Short To Large case Exception
                if (aa.Key.Contains("X_"))
                {
                    if (GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.IsHW_Key(GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo.Key_Mode))
                        GlobeVariable.GBV.CDC_M[iDev].inCDCReadDataSize = GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X + GlobeVariable.GBV.CDC_M[iDev].iKeyAmounts;
                    else
                        GlobeVariable.GBV.CDC_M[iDev].inCDCReadDataSize = GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X;

                }
                else
                {
                    if (GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.IsHW_Key(GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo.Key_Mode))
                        GlobeVariable.GBV.CDC_M[iDev].inCDCReadDataSize = GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y + 1;
                    else
                        GlobeVariable.GBV.CDC_M[iDev].inCDCReadDataSize = GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y;

                }

                // Checked just before the read, so a forced stop ends the loop with false.
                if (GlobeVariable.GBV.CDC_M[iDev].bForceStopCDC)
                {
                    return false;
                }

                // The short flag marks this decode for Decode_CDC_ShortData, which places the
                // bytes into the iShortValue entry named in the response.
                GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bShortRawDataIn = true;
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.vfGetShort_Data_I2C(ref getCmdLen, ref TmpCmd, DrariTra.USBConnect_forTinyTool.iFW_PrePacketSize, aa);
                GlobeVariable.GBV.Globe_M[iDev].DCS.vbDecode(getCmdLen, TmpCmd);
                GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bShortRawDataIn = false;
            }

            if (GlobeVariable.GBV.BridgeSettings.bAckModeIsEn)
            {
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Switch_AckMode(true);
            }
            return true;
        }

        /// <summary>
        /// HID version of the short test. It performs no initial wait or forced-stop check and does
        /// not change the stored mutual parameters or the XY data. Each command is sent, awaited
        /// with a 300 ms handshake, sized and decoded the same way as on I2C.
        /// </summary>
        private bool HID_TestShortFlow(ref string strErrCode)
        {
            //NOtice:
            //First Step: Get all V3 ShortCmd in KeyValuePair
            //Second Step: After get all V3 ShortCmd, input ShortCmd to decode to get Short Result

            Dictionary<string, int[]> tmp_abc = new Dictionary<string, int[]>();
            // Same table as the I2C flow: the description's second field maps to the three low
            // bytes of the value.
            foreach (V3_CDC_MODE_Define.TEST_MODE_SHORT tmp_ShortCmd in EnumTool.EnumToList<V3_CDC_MODE_Define.TEST_MODE_SHORT>())
            {
                var tmpKey = EnumTool.GetEnumDescription(tmp_ShortCmd).Split(',')[1];
                var tmpValue = new int[] {
                    ((int)(tmp_ShortCmd) & 0x00FF0000) >> 16, //Mutual type
                    ((int)(tmp_ShortCmd) & 0x0000FF00) >> 8, //1 mean self ; 2 mean mutual
                    ((int)(tmp_ShortCmd) & 0x000000FF),  //CDC Type
                };
                tmp_abc.Add(tmpKey, tmpValue);
            }

            foreach (var aa in tmp_abc)
            {
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.vfSetAllNodeInitial(aa.Value);

                var IntHandshakeDelay = 300;
                if (GlobeVariable.GBV.Globe_M[iDev]._Protocol_.PollingBusy_CDC_(ref IntHandshakeDelay, 10) == false)  //ms
                {
                    GlobeVariable.GBV.CDC_M[iDev].bRunningStatus = false;
                    strErrCode = "[Short] Check Busy State Time Out";
                    return false;
                }

                // V1.18.0.0 FIx get Short To Large case Exception
                if (aa.Key.Contains("X_"))
                {
                    if (GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.IsHW_Key(GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo.Key_Mode))
                        GlobeVariable.GBV.CDC_M[iDev].inCDCReadDataSize = GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X + GlobeVariable.GBV.CDC_M[iDev].iKeyAmounts;
                    else
                        GlobeVariable.GBV.CDC_M[iDev].inCDCReadDataSize = GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X;
                }
                else
                {
                    if (GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.IsHW_Key(GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo.Key_Mode))
                        GlobeVariable.GBV.CDC_M[iDev].inCDCReadDataSize = GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y + 1;
                    else
                        GlobeVariable.GBV.CDC_M[iDev].inCDCReadDataSize = GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y;
                }

                var TmpCmd = new string[100, 2];
                var getCmdLen = 0;
                GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bShortRawDataIn = true;
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.vfGetShort_Data_HID(ref getCmdLen, ref TmpCmd, DrariTra.USBConnect_forTinyTool.iFW_PrePacketSize, aa);
                GlobeVariable.GBV.Globe_M[iDev].DCS.vbDecode(getCmdLen, TmpCmd);
                GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bShortRawDataIn = false;
            }
            return true;
        }

        /// <summary>
        /// Reads mutual data over the I2C bridge with acknowledgement disabled. The open mode goes
        /// to TestOpenFlow. Other modes send the mutual parameters, wait with a 100 ms handshake,
        /// stop interrupt listening, request the data and decode it with the mutual flag raised.
        /// Acknowledgement is restored at the end when the bridge setting enables it.
        /// </summary>
        private bool I2C_MutualCDC(ref string strErrCode, bool IsNeedShowUI)
        {
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Switch_AckMode(false);
            bool blRet = true;
            strErrCode = "";

            if (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.Type_Name.Equals(V3_CDC_MODE_Define.CDC_Type_Mutual.TEST_MODE_OPEN))
            {
                blRet = TestOpenFlow(ref strErrCode, IsNeedShowUI);
            }
            else
            {
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.vfSetAllNodeInitial(GlobeVariable.GBV.CDC_M[iDev].iSetAllNodeInitParameter_mutual);
                var getDelay = 100;
                if (GlobeVariable.GBV.Globe_M[iDev]._Protocol_.PollingBusy_CDC_(ref getDelay, 10) == false)  //ms
                {
                    GlobeVariable.GBV.CDC_M[iDev].bRunningStatus = false;
                    strErrCode = "[Mutual] Check Busy State Time Out";
                    return false;
                }
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Stop_ListenInterrupt();

                string[,] SendCmdArr = new string[1000, 2];
                // The same variable is reused: it served as the handshake delay above and is now
                // the command count that GetRawData_Mutual fills and vbDecode consumes, so it must
                // start at 0.
                getDelay = 0;
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.GetRawData_Mutual(ref getDelay, ref SendCmdArr, DrariTra.USBConnect_forTinyTool.iFW_PrePacketSize, IsNeedShowUI);

                // A forced stop set during the read ends the frame with false before anything is
                // decoded.
                if (GlobeVariable.GBV.CDC_M[iDev].bForceStopCDC)
                {
                    return false;
                }

                GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bMutualRawDataIn = true;
                GlobeVariable.GBV.Globe_M[iDev].DCS.vbDecode(getDelay, SendCmdArr);
                GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bMutualRawDataIn = false;
            }

            if (GlobeVariable.GBV.BridgeSettings.bAckModeIsEn)
            {
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Switch_AckMode(true);
            }
            return blRet;
        }

        /// <summary>
        /// Reads mutual data over HID. The open mode goes to TestOpenFlow. Other modes send the
        /// parameters, wait with a 1000 ms handshake, listen for CDC interrupts, request the data
        /// and return the decode result. A decode failure while the device is not connected sets
        /// bForceStopCDC and returns true. A decode failure while connected stops listening and
        /// returns false with a message.
        /// </summary>
        private bool HID_MutualCDC(ref string strErrCode, bool IsNeedShowUI)
        {
            var blRunning = false;
            strErrCode = "";

            if (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.Type_Name.Equals(V3_CDC_MODE_Define.CDC_Type_Mutual.TEST_MODE_OPEN))
            {
                blRunning = TestOpenFlow(ref strErrCode, IsNeedShowUI);
            }
            else
            {
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.vfSetAllNodeInitial(GlobeVariable.GBV.CDC_M[iDev].iSetAllNodeInitParameter_mutual);

                var IntHandshakeDelay = 1000;
                if (GlobeVariable.GBV.Globe_M[iDev]._Protocol_.PollingBusy_CDC_(ref IntHandshakeDelay, 10) == false)  //ms
                {
                    GlobeVariable.GBV.CDC_M[iDev].bRunningStatus = false;
                    strErrCode = "[Mutual] Check Busy State Time Out";
                    return false;
                }

                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Start_ListenInterrupt(GlobeVariable.GBV.Globe.enInt_InDataType.CDC_InterruptMode);
                var ReturnCmdLen = 0;
                var ReturnCmdArr = new string[20, 2];
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.GetRawData_Mutual(ref ReturnCmdLen, ref ReturnCmdArr, DrariTra.USBConnect_forTinyTool.iFW_PrePacketSize, IsNeedShowUI);
                GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bMutualRawDataIn = true;
                // Cleared before decoding so that completion is tracked only from this request.
                GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bContinueDataAllRcved = false;//V1.15.0.0 避免Set Resoloution的過程中，漏掉不小心讀取到pooling值
                blRunning = GlobeVariable.GBV.Globe_M[iDev].DCS.vbDecode(ReturnCmdLen, ReturnCmdArr);
                GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bMutualRawDataIn = false;
                if (blRunning == false)
                {
                    if (GlobeVariable.GBV.TPStudio.NowDevStatus != GlobeVariable.GBV.TPStudio.DevStatus.Connected)
                    {
                        GlobeVariable.GBV.CDC_M[iDev].bForceStopCDC = true;
                        blRunning = true;
                    }
                    else
                    {
                        strErrCode = string.Format("HID_MutualCDC Error");
                        GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Stop_ListenInterrupt();
                    }
                }
            }
            return blRunning;
        }

        /// <summary>
        /// Runs the open test. On the bridge, acknowledgement is disabled around the exchange and
        /// restored afterwards when enabled in the settings. bForceStopCDC is cleared before the
        /// wait. Non-bridge devices listen for interrupts. The decode runs with the open flag
        /// raised. The result of the decode is not checked, so the method returns true once the
        /// wait succeeds.
        /// </summary>
        private bool TestOpenFlow(ref string strErrCode, bool IsNeedShowUI)
        {
            if (DrariTra.USBHID.lsMain_USBDevInfo[iDev].stDeviceType == DrariTra.USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE)
            {
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Switch_AckMode(false); // V1.15.0.9 open 要改變g_Par_AP
            }
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.vfSetAllNodeInitial(GlobeVariable.GBV.CDC_M[iDev].iSetAllNodeInitParameter_mutual);

            var getDelay = 1000;
            // Clearing the stop flag here means a stop requested earlier does not carry into this
            // open test.
            GlobeVariable.GBV.CDC_M[iDev].bForceStopCDC = false;
            if (GlobeVariable.GBV.Globe_M[iDev]._Protocol_.PollingBusy_CDC_(ref getDelay, 10) == false)  //ms
            {
                GlobeVariable.GBV.CDC_M[iDev].bRunningStatus = false;
                strErrCode = "[Mutual] Check Busy State Time Out";
                return false;
            }

            if (DrariTra.USBHID.lsMain_USBDevInfo[iDev].stDeviceType != DrariTra.USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE)
            {
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Start_ListenInterrupt(GlobeVariable.GBV.Globe.enInt_InDataType.CDC_InterruptMode);
            }

            getDelay = 0;
            GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bV3OpenDataIn = true;
            GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bContinueDataAllRcved = false;
            string[,] SendCmdArr = new string[1000, 2];

            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.GetRawData_Mutual(ref getDelay, ref SendCmdArr, DrariTra.USBConnect_forTinyTool.iFW_PrePacketSize, IsNeedShowUI);
            GlobeVariable.GBV.Globe_M[iDev].DCS.vbDecode(getDelay, SendCmdArr);
            GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bV3OpenDataIn = false;

            if (DrariTra.USBHID.lsMain_USBDevInfo[iDev].stDeviceType == DrariTra.USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE)
            {
                if (GlobeVariable.GBV.BridgeSettings.bAckModeIsEn)
                {
                    GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Switch_AckMode(true); // V1.15.0.9 open 要改變g_Par_AP
                }
            }

            return true;
        }

        /// <summary>
        /// Selects the self read by interface. Acknowledgement is turned off before the I2C read,
        /// and I2C_SelfCDC restores it when the bridge setting enables it.
        /// </summary>
        protected override bool SelfCDC_Main(ref string strErrCode)
        {
            if (DrariTra.USBHID.lsMain_USBDevInfo[iDev].stDeviceType == DrariTra.USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE)
            {
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Switch_AckMode(false);
                return I2C_SelfCDC(ref strErrCode);
            }
            else
            {
                return HID_SelfCDC(ref strErrCode);
            }
        }

        /// <summary>
        /// Sends the self parameters, waits with a 10 ms handshake, and stops interrupt listening
        /// only while the device slot's SenTest_M entry is running. It then requests the self data
        /// and decodes it with the self flag raised. A failed wait clears bRunningStatus and
        /// returns false; otherwise it returns true regardless of the decode result.
        /// </summary>
        private bool I2C_SelfCDC(ref string strErrCode)
        {
            strErrCode = "";

            // Set Self CDC
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.vfSetAllNodeInitial(GlobeVariable.GBV.CDC_M[iDev].iSetAllNodeInitParameter_Self);


            var getDelay = 10;// V1.14.7.2 DA451 Initial time need to save
            if (GlobeVariable.GBV.Globe_M[iDev]._Protocol_.PollingBusy_CDC_(ref getDelay, 10) == false)  //ms
            {
                GlobeVariable.GBV.CDC_M[iDev].bRunningStatus = false;
                strErrCode = "[Self] Check Busy State Time Out";
                return false;
            }

            // Set g_AP commnad (add check LPWG flow)
            if (GlobeVariable.GBV.SenTest_M[iDev].bRunningStatus)
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Stop_ListenInterrupt();

            var SendCmdArr = new string[1000, 2];
            getDelay = 0;

            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.GetRawData_Self(ref getDelay, ref SendCmdArr, DrariTra.USBConnect_forTinyTool.iFW_PrePacketSize);
            GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bSelfRawDataIn = true;
            GlobeVariable.GBV.Globe_M[iDev].DCS.vbDecode(getDelay, SendCmdArr);
            GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bSelfRawDataIn = false;

            if (GlobeVariable.GBV.BridgeSettings.bAckModeIsEn)
            {
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Switch_AckMode(true);
            }

            return true;
        }

        /// <summary>
        /// HID self read. A failed 1000 ms wait returns false with a timeout message but leaves
        /// bRunningStatus unchanged. Otherwise it listens for interrupts, requests the data and
        /// decodes it. A decode failure while the device is not connected sets bForceStopCDC and
        /// returns true; while connected it stops listening and returns false.
        /// </summary>
        private bool HID_SelfCDC(ref string strErrCode)
        {
            var blRunning = false;
            strErrCode = "";

            // Set Self CDC
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.vfSetAllNodeInitial(GlobeVariable.GBV.CDC_M[iDev].iSetAllNodeInitParameter_Self);

            var IntHandshakeDelay = 1000;
            blRunning = GlobeVariable.GBV.Globe_M[iDev]._Protocol_.PollingBusy_CDC_(ref IntHandshakeDelay, 10);
            if (!blRunning)  //ms
            {
                strErrCode = string.Format("[Self] PollingBusy Timeout");
            }
            else
            {
                // Set g_AP commnad (add check LPWG flow)
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Start_ListenInterrupt(GlobeVariable.GBV.Globe.enInt_InDataType.CDC_InterruptMode);
                var ReturnCmdLen = 0;
                var ReturnCmdArr = new string[20, 2];
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.GetRawData_Self(ref ReturnCmdLen, ref ReturnCmdArr, DrariTra.USBConnect_forTinyTool.iFW_PrePacketSize);
                GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bSelfRawDataIn = true;
                GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bContinueDataAllRcved = false;//V1.15.0.0 避免Set Resoloution的過程中，漏掉不小心讀取到pooling值
                blRunning = GlobeVariable.GBV.Globe_M[iDev].DCS.vbDecode(ReturnCmdLen, ReturnCmdArr);
                GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bSelfRawDataIn = false;
                if (blRunning == false)
                {
                    if (GlobeVariable.GBV.TPStudio.NowDevStatus != GlobeVariable.GBV.TPStudio.DevStatus.Connected)
                    {
                        GlobeVariable.GBV.CDC_M[iDev].bForceStopCDC = true;
                        blRunning = true;
                    }
                    else
                    {
                        strErrCode = string.Format("HID_SelfCDC Error");
                        GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Stop_ListenInterrupt();
                    }
                }
            }

            return blRunning;
        }

        /// <summary>
        /// Decodes self samples from an HID reply laid out in 64-byte chunks. In each chunk, the
        /// byte at the X_ADD offset gives the first channel and the byte at the Y_ADD offset gives
        /// the axis. Samples then start at the STARTBYTE_6 offset. Axis 0 fills X channels and
        /// spills into the Y row once past iSxChannel; axis 1 writes the Y row directly. The method
        /// stops after iSxChannel + iSyChannel samples in total.
        /// </summary>
        public override bool Parse_CDC_SelfRawData(List<byte> InBuffer, string DecodeFormat)
        {
            /*↓↓↓*** Format Defination—— Self_CDC / ITO_CDC / Key_CDC***↓↓↓ */
            /*
            Self_CDC:
            CMD_0x06,1:STARTBYTE_2,4:0x700B;BYTECNT,1:0x25;
            DATA_Self,38:X_ADD,1:Y_ADD,1:STARTBYTE_6,17:X;STARTBYTE_6,17:Y;RANGE,19;

            ITO_SORT_CDC:
            CMD_0x06,1:STARTBYTE_2,4:0x700B;BYTECNT,1:0x4E;
            DATA_Self,76:X_ADD,1:Y_ADD,1:STARTBYTE_6,38:X;STARTBYTE_6,38:Y;RANGE,40;

            Key_CDC:
            CMD_0x06,1:STARTBYTE_2,4:0x700B;BYTECNT,1:0x4E;
            DATA_Self,76:X_ADD,1:Y_ADD,1:STARTBYTE_6,38:Y;RANGE,40;
             */
            /*↑↑↑*** Format Defination—— Self_CDC / ITO_CDC / Key_CDC ***↑↑↑ */
            if (String.IsNullOrEmpty(DecodeFormat)) return false;
            if (InBuffer.Count == 0) return false;

            // The format needs at least two ';' segments. The second supplies the chunk count as
            // the text after its first underscore, so a segment "CHUNK_2" means two chunks.
            string[] strFormatArr = DecodeFormat.Split(';');
            var strTmp = strFormatArr[1];
            var intChunk = Convert.ToInt32(strTmp.Split('_')[1]);
            // Group 3 is the byte count, read as hex; group 5 supplies the Y_ADD offset, group 6
            // the X_ADD offset and group 7 the sample start offset.
            var Temp = Regex.Match(strFormatArr[0].Replace(";", ""), "(.*),(.*):(.*),(.*):X_ADD,(.*):Y_ADD,(.*):STARTBYTE_6,(.*):(.*),(.*)");

            if (Temp.Success == false)
            {
                return false;
            }

            // 16-bit mode turns the byte count n into n/2 - 1 samples, and 8-bit mode into n - 2.
            // For example, 38 gives 18 or 36 samples per chunk.
            int iByte_Count = MyTool.Tool.HexToInt(Temp.Groups[3].ToString(), HEX_TYPE.LITTLE_ENDIAN);
            if (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.DATA_Resolution_Self == V3_CDC_MODE_Define._DATA_Resolution._16_Bits)
            {
                iByte_Count = (iByte_Count / 2) - 1;
            }
            else
            {
                iByte_Count = iByte_Count - 2;
            }

            var iStartPos = 0;
            var X_index = 0;
            var X_ADD = 0;
            var Y_ADD = 0;
            // TryParse leaves an offset at 0 when its group is not a number.
            int.TryParse(Temp.Groups[5].ToString(), out Y_ADD);
            int.TryParse(Temp.Groups[6].ToString(), out X_ADD);
            var iStart_Index = Convert.ToInt32(Temp.Groups[7].ToString()) + iStartPos;

            for (var j = 0; j < intChunk; j++)
            {
                // The starting channel is read from the current chunk, so each chunk resumes at
                // the channel the device reports rather than at the previous chunk's end.
                int Xindex = InBuffer[X_ADD + iStartPos];

                for (int i = 0; i < iByte_Count; i++)
                {
                    // X_index counts samples across every chunk and is compared before it
                    // increments. For example, with Sx 10 and Sy 5, 15 samples are written and the
                    // 16th returns true.
                    if (X_index++ >= GlobeVariable.GBV.CDC_M[iDev].iSxChannel + GlobeVariable.GBV.CDC_M[iDev].iSyChannel)//V1.15.0.2 for ShowOut Of Range Exception Issue
                    {
                        return true;
                    }
                    int _Index = 0;
                    if (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.DATA_Resolution_Self == V3_CDC_MODE_Define._DATA_Resolution._16_Bits)
                    {
                        _Index = iStart_Index + (2 * i) + iStartPos;
                        // Y_ADD has already been advanced per chunk, so this reads the axis byte
                        // of the current chunk. An axis value other than 0 or 1 writes nothing,
                        // but the channel still advances.
                        if (InBuffer[Y_ADD] == 0)//X
                        {
                            if (Xindex < GlobeVariable.GBV.CDC_M[iDev].iSxChannel)
                            {
                                if (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.CDC_Signed_Self == V3_CDC_MODE_Define._CDC_Signed._Signed)
                                {
                                    GlobeVariable.GBV.CDC_M[iDev].iSelfRawData[0][Xindex] = ((short)((InBuffer[_Index + 1] << 8) | (InBuffer[_Index])));
                                }
                                else
                                {
                                    GlobeVariable.GBV.CDC_M[iDev].iSelfRawData[0][Xindex] = ((ushort)((InBuffer[_Index + 1] << 8) | (InBuffer[_Index])));
                                }
                            }
                            else
                            {
                                if (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.CDC_Signed_Self == V3_CDC_MODE_Define._CDC_Signed._Signed)
                                {
                                    // X-axis channels past iSxChannel go to the Y row offset by
                                    // iSxChannel. For example, with Sx 10, channel 12 lands at row
                                    // 1 index 2.
                                    GlobeVariable.GBV.CDC_M[iDev].iSelfRawData[1][Xindex - GlobeVariable.GBV.CDC_M[iDev].iSxChannel] = ((short)((InBuffer[_Index + 1] << 8) | (InBuffer[_Index])));
                                }
                                else
                                {
                                    GlobeVariable.GBV.CDC_M[iDev].iSelfRawData[1][Xindex - GlobeVariable.GBV.CDC_M[iDev].iSxChannel] = ((ushort)((InBuffer[_Index + 1] << 8) | (InBuffer[_Index])));
                                }
                            }
                        }
                        else if (InBuffer[Y_ADD] == 1)//Y & O
                        {
                            if (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.CDC_Signed_Self == V3_CDC_MODE_Define._CDC_Signed._Signed)
                            {
                                GlobeVariable.GBV.CDC_M[iDev].iSelfRawData[1][Xindex] = ((short)((InBuffer[_Index + 1] << 8) | (InBuffer[_Index])));
                            }
                            else
                            {
                                GlobeVariable.GBV.CDC_M[iDev].iSelfRawData[1][Xindex] = ((ushort)((InBuffer[_Index + 1] << 8) | (InBuffer[_Index])));
                            }
                        }
                    }
                    else
                    {
                        _Index = iStart_Index + (i) + iStartPos;
                        if (InBuffer[Y_ADD] == 0)
                        {
                            if (Xindex < GlobeVariable.GBV.CDC_M[iDev].iSxChannel)
                            {
                                if (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.CDC_Signed_Self == V3_CDC_MODE_Define._CDC_Signed._Signed)
                                    GlobeVariable.GBV.CDC_M[iDev].iSelfRawData[0][Xindex] = ((sbyte)((InBuffer[_Index])));
                                else
                                    GlobeVariable.GBV.CDC_M[iDev].iSelfRawData[0][Xindex] = ((InBuffer[_Index]));
                            }
                            else
                            {
                                if (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.CDC_Signed_Self == V3_CDC_MODE_Define._CDC_Signed._Signed)
                                    GlobeVariable.GBV.CDC_M[iDev].iSelfRawData[1][Xindex - GlobeVariable.GBV.CDC_M[iDev].iSxChannel] = ((sbyte)((InBuffer[_Index])));
                                else
                                    GlobeVariable.GBV.CDC_M[iDev].iSelfRawData[1][Xindex - GlobeVariable.GBV.CDC_M[iDev].iSxChannel] = ((InBuffer[_Index]));
                            }
                        }
                        else if (InBuffer[Y_ADD] == 1)
                        {
                            if (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.CDC_Signed_Self == V3_CDC_MODE_Define._CDC_Signed._Signed)
                                GlobeVariable.GBV.CDC_M[iDev].iSelfRawData[1][Xindex] = ((sbyte)((InBuffer[_Index])));
                            else
                                GlobeVariable.GBV.CDC_M[iDev].iSelfRawData[1][Xindex] = ((InBuffer[_Index]));
                        }
                    }
                    // The channel advances for every sample, whichever row the sample went to.
                    Xindex++;
                }
                // Both the data base and the axis offset move by one 64-byte chunk. The X_ADD
                // offset is read relative to iStartPos, so it follows as well.
                iStartPos += 64;
                Y_ADD += 64;
            }

            return true;
        }

        /// <summary>
        /// Assembles one short result from packets. strQRespons must match
        /// "name;DATA_START,n;RANGE,total;BISFIRSTPACKET,bool". Byte 5 is the offset into
        /// iMutualRawData_Short, and byte 3 minus 2 is the number of payload bytes from byte 6.
        /// Once offset plus payload reaches the total, the first total bytes replace the list of
        /// the iShortValue entry with that name.
        /// </summary>
        public override bool Decode_CDC_ShortData(int inReturnLen, byte[] InBuffer, string strQRespons)
        {
            /*Muntual Format
                                            ST     CMD    DataLen   RAPACKET     ERRRT      X_ADDat  Y_Add         REPORT   DATA      X_MAX+Y_MAX(Byte)*Chunk ERR_RT     CheckSum      End
                                            0x15 + 1(Byte) + 1(Byte) + 1(Byte) + 1(Byte) + (1Byte) + 1(Byte) + 2(bytes) * (X+Y) * ChunkSize + 1Byte + 1Byte + 0x1A
           But the effective data is only (X+Y) * ChunkSize
             */

            var strResult = "";
            var regex = new Regex(@"(.*);DATA_START,(.*);RANGE,(.*);BISFIRSTPACKET,(.*)");
            var mc = regex.Match(strQRespons);

            if (!mc.Success)
            {
                return false;
            }

            strResult = mc.Groups[1].ToString();
            var inchunk = Convert.ToInt32(mc.Groups[2].ToString());
            var iGetTransRxLen = Convert.ToInt32(mc.Groups[3].ToString());
            // Convert.ToBoolean accepts only "True" or "False" in any letter case and throws
            // FormatException on other text.
            var iTestReady = Convert.ToBoolean(mc.Groups[4].ToString());

            var iRcvdLen = iGetTransRxLen;
            var chunk = 0;
            int iCurRCnt = InBuffer[5];             // V1.14.8.7 BES DAC  TP
            int iCurSCnt = InBuffer[3];             // V1.14.8.7 BES DAC  TP

            // 0xFF in either byte marks a packet that is rejected before anything is written.
            if (iCurRCnt == 0xFF || iCurSCnt == 0xFF) // V1.16.0.7 Fix likely exception
            {
                return false;
            }

            // For example, a count byte of 10 at offset 32 writes 8 bytes into positions 32 to 39.
            chunk = iCurSCnt - 2;
            for (int iInLoop = 0; iInLoop < chunk; iInLoop++)
            {
                GlobeVariable.GBV.CDC_M[iDev].iMutualRawData_Short[iCurRCnt + iInLoop] = InBuffer[iInLoop + 6];
            }

            // The list is filled only when this packet ends exactly at the total. With a total of
            // 40, the 8-byte packet above completes it.
            if ((iCurRCnt + chunk) == iGetTransRxLen)
            {
                byte[] tmpBytesArr = GlobeVariable.GBV.CDC_M[iDev].iMutualRawData_Short.Take(iRcvdLen).ToArray();
                // The name must exist in iShortValue, as built by bCDCTool_Init, or FindIndex
                // returns -1 and the indexer throws. ListArray is a List, so clearing and
                // refilling it changes the list held by that entry, and the copied list is then
                // stored back.
                var x = GlobeVariable.GBV.CDC_M[iDev].iShortValue.ToList();    //V1.12.0.7
                var xx = x.FindIndex(y => y.Name == strResult);
                var z = x[xx].ListArray;
                z.Clear();
                z.AddRange(tmpBytesArr.Select(y => (int)y).ToArray());
                GlobeVariable.GBV.CDC_M[iDev].iShortValue = x;
            }

            return true;
        }
    }
}
