/*
 * Runs the script steps for one device. Each step is a type/value pair. The methods turn hex text
 * into command packets, write them through the device's HID handle, wait on a shared acknowledge
 * flag, and decode the reply held in g_InBuffer. vbDecode walks a two-column string table and
 * RunScript walks a list of pairs; in both, a query step is paired with the response-format step
 * after it. A reply is first checked for an expected byte at a given offset. It is then passed to
 * the decoder chosen by the device's CDC decode flags, or stored as named values through
 * _Protocol_.SetVal. Shared state lives in g_InBuffer and in the per-device records of Home_M,
 * Globe_M and CDC_M: the HID_Receive_ACK flag is cleared before a write and polled until it is
 * true or QueryDataTimeOut milliseconds pass.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using DataTable = System.Data.DataTable;
using FormCollection = System.Windows.Forms.FormCollection;
using GBV = GlobeVariable.GBV;
using MessageBox = System.Windows.Forms.MessageBox;
using File = System.IO.File;

#endregion

namespace DevInterface
{
    /// <summary>
    /// One instance serves one device. Every lookup in Home_M, Globe_M, CDC_M and lsMain_USBDevInfo
    /// uses the index given to the constructor, so that index must be a valid slot in all of them.
    /// </summary>
    public class DecodeScript
    {
        /// <summary>
        /// Reply buffer read by the analyzers. Requests reset it to zeros with byte 0 set to 0x03,
        /// which makes Analyze_Single_InterruptIn_Data run its ack check. Read_FeaturePkt replaces
        /// it with an array the size of the feature report, and later resets keep that size because
        /// they use g_InBuffer.Length.
        /// </summary>
        public byte[] g_InBuffer = new byte[4096];
        public byte[] byReadBuf = new byte[4096];
        /// <summary>
        /// Upper bound in milliseconds for the ack-wait loops, measured as a difference of
        /// Environment.TickCount values; with 100, a query waits about 100 ms at most before its
        /// reply is analyzed anyway.
        /// </summary>
        public uint QueryDataTimeOut = 100;
        public bool bFirstPacket = false;
        public int index = 0;
        private int iDev = -1;
        public bool bContinueDataAllRcved = false;
        public DecodeScript(int inIndex)
        {
            iDev = inIndex;
        }

        /// <summary>
        /// Walks the pairs in order. Because iIndex is incremented first, strData[iIndex] is the
        /// pair after a USB_Query entry, so a USB_Query entry must not come last. When that next
        /// pair is USB_QueryFeatureRespons, its value must be a ReturnData_Format. The list is
        /// cleared only when every query succeeds; the first failed query returns false and leaves
        /// the list intact. All other entry kinds, including the response entry when the loop
        /// reaches it, match no case and do nothing.
        /// </summary>
        public bool RunScript(ref List<KeyValuePair<DrariTra.Protocol.PROTOCOL_DEFAULT.Script_Type, object>> strData)
        {
            int iIndex = 0;
            foreach (KeyValuePair<DrariTra.Protocol.PROTOCOL_DEFAULT.Script_Type, object> iter in strData)
            {
                iIndex++;
                DrariTra.Protocol.PROTOCOL_DEFAULT.Script_Type scriptType = iter.Key;
                switch (scriptType)
                {
                    case DrariTra.Protocol.PROTOCOL_DEFAULT.Script_Type.USB_Query:
                    {
                        var NextCmd = strData[iIndex];
                        switch (NextCmd.Key)
                        {
                            case DrariTra.Protocol.PROTOCOL_DEFAULT.Script_Type.USB_QueryFeatureRespons:
                            {
                                GlobeVariable.GBV.ReturnData_Format strReadCMD = (GlobeVariable.GBV.ReturnData_Format)strData[iIndex].Value;
                                string strSendCMD = (string)iter.Value;
                                if (!Query_FeaturePkt(strSendCMD, strReadCMD))
                                {
                                    return false;
                                }
                                break;
                            }
                        }
                        break;
                    }
                }
            }
            strData.Clear();
            return true;
        }

        private bool Query_FeaturePkt(string strSendCMD, GlobeVariable.GBV.ReturnData_Format strReadCMD)
        {
            // The buffer is cleared before the write so that bytes from an earlier reply are not
            // decoded as this one's.
            g_InBuffer = Enumerable.Repeat((byte)0x00, g_InBuffer.Length).ToArray();
            g_InBuffer[0] = 0x03;

            byte[] inBuf = new byte[64];
            // Turns hex text into bytes. Upper-casing lets one Replace drop every 0x prefix, and
            // then spaces and commas are removed. For "0x03, 0xA3" the text becomes "03A3", which
            // gives inBuf[0]=0x03 and inBuf[1]=0xA3, with the other 62 bytes zero. A trailing odd
            // digit is dropped by the integer division, and a command of more than 64 bytes gets
            // an array of exactly its size.
            strSendCMD = strSendCMD.ToUpper();
            StringBuilder S = new StringBuilder(strSendCMD, (strSendCMD.Length * 2));
            strSendCMD = S.Replace("0X", "").Replace(" ", "").Replace(",", "").ToString();
            if ((strSendCMD.Length / 2) > 64)
            {
                inBuf = new byte[strSendCMD.Length / 2];
            }
            for (int i = 0; i < (strSendCMD.Length / 2); i++)
            {
                inBuf[i] = byte.Parse(strSendCMD.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber);
            }
            // The flag is cleared before the write and only read by the loop below. Under
            // Network_S nothing is written, but the wait still runs.
            GlobeVariable.GBV.Home_M[iDev].HID_Receive_ACK = false;
            if (GlobeVariable.GBV.TPStudio.Domin_Selected != GlobeVariable.GBV.TPStudio.DominInterface.Network_S)
            {
                GlobeVariable.GBV.Globe_M[iDev].HIDHandle.USB_WriteData(iDev, IntPtr.Zero, inBuf, false);
            }

            // Polls every 10 µs until the ack flag is set or QueryDataTimeOut ms pass; the reply
            // is analyzed whether or not the flag was set.
            int iNowTicks = Environment.TickCount;

            do
            {
                if (GlobeVariable.GBV.Home_M[iDev].HID_Receive_ACK)
                {
                    break;
                }

                MyTool.Tool.Delay_us(10);
            } while ((Environment.TickCount - iNowTicks) < QueryDataTimeOut);

            return AnalyzeLongDataRespons(strReadCMD);
        }

        /// <summary>
        /// Only the Indirect method does anything. Each format entry is "name,offset", and the byte
        /// of g_InBuffer at that offset is stored under the name. Colons in the offset part are
        /// removed first, so "Gain,3:" stores g_InBuffer[3] as Gain. An empty list, or any other
        /// method, returns true. An offset that is not a number stops the loop and returns false,
        /// but values already stored stay stored.
        /// </summary>
        private bool AnalyzeLongDataRespons(object strReadCMD)
        {
            GlobeVariable.GBV.ReturnData_Format DataFormat = (GlobeVariable.GBV.ReturnData_Format)strReadCMD;

            bool bQueryRespons = true;

            List<string> ListFormat = new List<string>(DataFormat.DataFormat);
            switch (DataFormat.AnalysisMethod)
            {
                case GlobeVariable.GBV.AnalysisType.Indirect:
                    if (ListFormat.Count != 0)
                    {
                        foreach (String iter in ListFormat)
                        {
                            string[] array = iter.Split(',');
                            int iOffset = 0;
                            if (!int.TryParse(array[1].Replace(":", ""), out iOffset))
                            {
                                bQueryRespons = false;
                                break;
                            }

                            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetVal(array[0], g_InBuffer[iOffset]);
                        }
                    }
                    break;
            }

            return bQueryRespons;
        }

        /// <summary>
        /// Copies a received packet into the g_InBuffer of the DecodeScript kept as DCS for this
        /// device, sizing that buffer to the packet. It then decodes this instance's g_InBuffer
        /// against strNowPara, which uses the format Analyze_Single_InterruptIn_Data expects.
        /// </summary>
        public bool Trans_Data(byte[] byReadBuf, string strNowPara)
        {
            GlobeVariable.GBV.Globe_M[iDev].DCS.g_InBuffer = Enumerable.Repeat((byte)0x00, byReadBuf.Length).ToArray();
            System.Array.Copy(byReadBuf, 0, GlobeVariable.GBV.Globe_M[iDev].DCS.g_InBuffer, 0, byReadBuf.Length);

            return Analyze_Single_InterruptIn_Data(strNowPara);
        }

        /// <summary>
        /// Runs rows 0 to inCMDLen-1 of a key/value table in order. It returns false on the first
        /// row whose key is not a Script_Type name, or whose checked step fails. Every row also
        /// reads the row after it, so the table needs at least inCMDLen+1 rows. Steps that use the
        /// following row (queries and continuous CDC data) advance iIndex an extra time, so that
        /// row is not run as a step of its own.
        /// </summary>
        public bool vbDecode(int inCMDLen, string[,] strData)
        {
            for (int iIndex = 0; iIndex < inCMDLen; iIndex++)
            {
                string ReadSetKey = strData[iIndex, 0];
                string ReadSetData = strData[iIndex, 1];
                string strNextKey = strData[iIndex + 1, 0];
                string strNextData = strData[iIndex + 1, 1];
                DrariTra.Protocol.PROTOCOL_DEFAULT.Script_Type type;
                if (!Enum.TryParse(ReadSetKey, out type))
                {
                    return false;
                }
                DrariTra.Protocol.PROTOCOL_DEFAULT.Script_Type NextStype;
                switch (type)
                {
                    case DrariTra.Protocol.PROTOCOL_DEFAULT.Script_Type.USB_Write:
                        USBSendCMD(ReadSetData);
                        break;

                    case DrariTra.Protocol.PROTOCOL_DEFAULT.Script_Type.USB_WriteAC:
                        if (!SendCommand_AC(ReadSetData))
                        {
                            return false;
                        }
                        break;

                    case DrariTra.Protocol.PROTOCOL_DEFAULT.Script_Type.USB_Query:
                        // A Network_C client only sends the query and skips the response row
                        // without decoding. Elsewhere, the next row must be USB_QueryRespons,
                        // whose value is the format used to check and decode the reply.
                        if (GlobeVariable.GBV.TPStudio.Domin_Selected == GlobeVariable.GBV.TPStudio.DominInterface.Network_C)
                        {
                            vbFromNetworkUSBQueryCMD(ReadSetData);
                            //=====Add for Client Read Data======
                            iIndex++;
                            //===================================
                        }
                        else
                        {
                            Enum.TryParse(strNextKey, out NextStype);
                            if (NextStype == DrariTra.Protocol.PROTOCOL_DEFAULT.Script_Type.USB_QueryRespons)
                            {
                                if (!Single_InterruptIn_Data(ReadSetData, strNextData))
                                {
                                    return false;
                                }
                                else
                                {
                                    iIndex++;
                                }
                            }
                            else
                            {
                                MessageBox.Show("Query Script Error");
                                iIndex = inCMDLen;
                                return false;
                            }
                        }
                        break;

                    // Continuous CDC data runs only when the next row is Continue_Interrupt_In;
                    // otherwise the row is passed over. The result of Continue_InterruptIn_Data is
                    // not checked, so a frame that times out does not end the script.
                    case DrariTra.Protocol.PROTOCOL_DEFAULT.Script_Type.USB_CDCData:
                    {
                        Enum.TryParse(strNextKey, out NextStype);
                        if (NextStype == DrariTra.Protocol.PROTOCOL_DEFAULT.Script_Type.Continue_Interrupt_In)
                        {
                            Continue_InterruptIn_Data(ReadSetData, strData);
                            //==========Add For Client Skip======
                            iIndex++;
                            //===================================
                        }
                    }
                        break;

                    // Delay rows hold a millisecond count as decimal text, and Convert.ToInt32
                    // throws on text that is not a number.
                    case DrariTra.Protocol.PROTOCOL_DEFAULT.Script_Type.Delay:
                        MyTool.Tool.Delay_ms(Convert.ToInt32(ReadSetData));
                        break;

                    case DrariTra.Protocol.PROTOCOL_DEFAULT.Script_Type.USBReadFeature:
                        Read_FeaturePkt(ReadSetData);
                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// The report ID is the first comma field before the first colon, written in hex. It is
        /// turned into decimal text so that Enum.TryParse maps it to the REPORT_ID member with that
        /// numeric value; for "0x1A,..." the ID becomes 26. Enum.IsDefined then rejects numbers
        /// that are not named members.
        /// </summary>
        private bool Read_FeaturePkt(string strReadCMD)
        {
            string ReportID, ReadCMD;
            ReadCMD = strReadCMD.Split(':')[0];
            ReportID = ReadCMD.Split(',')[0].ToUpper().Replace("0X", "");
            byte[] ReceiveDataBuf = null;
            int iID = Convert.ToInt32(ReportID, 16);
            ReportID = iID.ToString().ToUpper().Replace("0X", "");
            int inPacketSize = 64;
            GlobeVariable.GBV.REPORT_ID useID;
            Enum.TryParse(ReportID, out useID);
            if (!Enum.IsDefined(typeof(GlobeVariable.GBV.REPORT_ID), useID))
            {
                return false;
            }
            else
            {
                // The member's description lists packet sizes as comma-separated "name:size"
                // parts. A USB bridge uses the part containing I2C and any other device uses the
                // part containing HID, so a part "HID:65" gives a 65-byte buffer. A missing part
                // or a size that is not a number throws.
                string findDescription = ThirdPartyTools.EnumTool.GetEnumDescription(useID);
                if (DrariTra.USBHID.lsMain_USBDevInfo.Count == 0)
                {
                    return false;
                }
                if (DrariTra.USBHID.lsMain_USBDevInfo[iDev].stDeviceType == DrariTra.USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE)
                {
                    var tmp = findDescription.Split(',');
                    inPacketSize = int.Parse(tmp.Where(x => x.Contains("I2C")).ToArray()[0].Split(':')[1]);
                }
                else
                {
                    var tmp = findDescription.Split(',');
                    inPacketSize = int.Parse(tmp.Where(x => x.Contains("HID")).ToArray()[0].Split(':')[1]);
                }
                ReceiveDataBuf = new byte[inPacketSize];
                // Byte 0 carries the report ID into Get_Feature. byte.Parse reads the decimal
                // text, so an ID above 255 throws.
                ReceiveDataBuf[0] = byte.Parse(ReportID);
            }
            GlobeVariable.GBV.Globe_M[iDev].HIDHandle.Get_Feature(iDev, IntPtr.Zero, ref ReceiveDataBuf);
            // g_InBuffer takes the feature report's length and contents. The whole strReadCMD, ID
            // field included, then drives the ack check and the decode.
            g_InBuffer = Enumerable.Repeat((byte)0x00, ReceiveDataBuf.Length).ToArray();

            System.Array.Copy(ReceiveDataBuf, 0, g_InBuffer, 0, ReceiveDataBuf.Length);
            return Analyze_Single_InterruptIn_Data(strReadCMD);
        }

        /// <summary>
        /// Sends a command and counts it as acknowledged only when byte 1 of g_InBuffer equals
        /// 0xAC. The fixed key "0xAC,1" is parsed into wantACK = 0xAC (172) and iNowOffset = 1.
        /// </summary>
        private bool SendCommand_AC(string strCMD)
        {
            byte[] inBuf = new byte[64];
            //1.轉換為Hex,判斷是否超過64BYTEarray
            strCMD = strCMD.ToUpper().Replace("0X", "").Replace(" ", "").Replace(",", "");
            if ((strCMD.Length / 2) > 64)
            {
                inBuf = new byte[strCMD.Length / 2];
            }
            for (int i = 0; i < (strCMD.Length / 2); i++)
            {
                inBuf[i] = byte.Parse(strCMD.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber);
            }
            // The buffer is reset after parsing and before the write, so a stale reply cannot pass
            // the check. If nothing fills the buffer before the timeout, byte 1 is still 0 and the
            // method returns false.
            g_InBuffer = Enumerable.Repeat((byte)0x00, g_InBuffer.Length).ToArray();
            g_InBuffer[0] = 0x3;
            string Key = "0xAC,1";
            Match m = Regex.Match(Key, @"0x(.*),(.*)");
            if (!m.Success)
            {
                return false;
            }
            int wantACK = Convert.ToInt32(m.Groups[1].ToString(), 16);
            int iNowOffset = Convert.ToInt32(m.Groups[2].ToString());

            GlobeVariable.GBV.Home_M[iDev].HID_Receive_ACK = false;

            // Only Local and Network_C write. Under Network_S nothing is sent, but the wait and
            // the check still run.
            switch (GlobeVariable.GBV.TPStudio.Domin_Selected)
            {
                case GlobeVariable.GBV.TPStudio.DominInterface.Local:
                    GlobeVariable.GBV.Globe_M[iDev].HIDHandle.USB_WriteData(iDev, IntPtr.Zero, inBuf, false);
                    break;

                case GlobeVariable.GBV.TPStudio.DominInterface.Network_C:
                    GlobeVariable.GBV.Globe_M[iDev].HIDHandle.USB_WriteData(iDev, IntPtr.Zero, inBuf, false);
                    break;
            }
            int iNowTicks = Environment.TickCount;
            // Waits in 10 µs steps until the ack flag is set or QueryDataTimeOut ms pass, then
            // leaves the flag true whatever the outcome.
            do
            {
                if (GlobeVariable.GBV.Home_M[iDev].HID_Receive_ACK == false)
                {
                    MyTool.Tool.Delay_us(10);
                }
            } while (GlobeVariable.GBV.Home_M[iDev].HID_Receive_ACK == false && (Environment.TickCount - iNowTicks) < QueryDataTimeOut);
            GlobeVariable.GBV.Home_M[iDev].HID_Receive_ACK = true;
            bool check = (g_InBuffer[iNowOffset]) == wantACK;
            return check;
        }

        /// <summary>
        /// Client-side query. It writes the command into a 64-byte buffer and waits in 1 ms steps
        /// for the ack flag or the timeout. Nothing is decoded, and the method returns true in
        /// every case.
        /// </summary>
        private bool vbFromNetworkUSBQueryCMD(string strSendCMD)
        {
            bool bRun = true;
            byte[] inBuf = new byte[64];
            byte[] NewAckResult = new byte[64];

            //1.轉換為Hex,判斷是否超過64BYTEarray
            strSendCMD = strSendCMD.ToUpper();
            StringBuilder S = new StringBuilder(strSendCMD, (strSendCMD.Length * 2));
            S.Replace("0X", "");
            S.Replace(" ", "");
            S.Replace(",", "");
            strSendCMD = S.ToString();
            for (int i = 0; i < (strSendCMD.Length / 2); i++)
            {
                inBuf[i] = byte.Parse(strSendCMD.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber);
            }
            g_InBuffer = Enumerable.Repeat((byte)0x00, g_InBuffer.Length).ToArray();
            g_InBuffer[0] = 0x03;
            NewAckResult = Enumerable.Repeat((byte)0x00, NewAckResult.Length).ToArray();
            NewAckResult[0] = 0x03;

            GlobeVariable.GBV.Home_M[iDev].HID_Receive_ACK = false;
            GlobeVariable.GBV.Globe_M[iDev].HIDHandle.USB_WriteData(iDev, IntPtr.Zero, inBuf, false);

            int iNowTicks = Environment.TickCount;
            do
            {
                MyTool.Tool.Delay_us(1000);
            } while ((GlobeVariable.GBV.Home_M[iDev].HID_Receive_ACK == false) && (Environment.TickCount - iNowTicks) < QueryDataTimeOut);
            // The flag is left true after the wait, whether or not an ack arrived.
            GlobeVariable.GBV.Home_M[iDev].HID_Receive_ACK = true;

            return bRun;
        }

        /// <summary>
        /// Requests a multi-packet CDC frame and decodes it once CDC_M reports the frame complete.
        /// The frame limit and counters are reset before the write, and the wait polls
        /// bContinueDataAllRcved. The collected One_Frame_AllNode list then goes to the parser
        /// chosen by the decode flags and is cleared. The method returns false on a timeout, on a
        /// row key that does not parse, or when no flag picks a parser.
        /// </summary>
        private bool Continue_InterruptIn_Data(string strSendCMD, string[,] strReadCMDArry)
        {
            bool bRun = false;
            byte[] inBuf = new byte[64];
            strSendCMD = strSendCMD.ToUpper();
            StringBuilder S = new StringBuilder(strSendCMD, (strSendCMD.Length * 2));
            strSendCMD = S.Replace("0X", "").Replace(" ", "").Replace(",", "").ToString();
            for (int i = 0; i < (strSendCMD.Length / 2); i++)
            {
                inBuf[i] = byte.Parse(strSendCMD.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber);
            }

            // Scans rows up to the first null key for the first Continue_Interrupt_In row. The
            // part of its value after the first ';' is split on ':', and the piece containing
            // DecodeCuts gives a count. For "X;A:DecodeCuts_3:B" that piece is DecodeCuts_3, so
            // Rcv_IntrptData_MaxLimit becomes 3 * 64 = 192.
            int iRow = strReadCMDArry.GetLength(0);
            for (int iIndex = 0; iIndex < iRow; iIndex++)
            {
                Object result = strReadCMDArry.GetValue(iIndex, 0);
                if (result == null)
                {
                    break;
                }
                DrariTra.Protocol.PROTOCOL_DEFAULT.Script_Type type;
                if (!Enum.TryParse(result.ToString(), out type))
                {
                    return bRun;
                }
                if (type == DrariTra.Protocol.PROTOCOL_DEFAULT.Script_Type.Continue_Interrupt_In)
                {
                    string strResult = strReadCMDArry.GetValue(iIndex, 1).ToString().Split(';')[1];
                    var tmp = strResult.Split(':');
                    strResult = tmp.First(x => x.Contains("DecodeCuts"));
                    GlobeVariable.GBV.CDC_M[iDev].Rcv_IntrptData_MaxLimit = int.Parse(strResult.Split('_')[1]) * 64;
                    //CDC_Sync_Parameter For Empty.
                    GlobeVariable.GBV.CDC_M[iDev].Rcv_IntrptData_Cnt = 0;
                    GlobeVariable.GBV.CDC_M[iDev].One_Frame_AllNode.Clear();
                    break;
                }
            }
            // Local and Network_C both clear the ack flag and write. Under Network_S nothing is
            // sent here, so the wait below depends only on CDC_M being updated.
            switch (GlobeVariable.GBV.TPStudio.Domin_Selected)
            {
                case GlobeVariable.GBV.TPStudio.DominInterface.Local:    //連續資料同Network_C
                case GlobeVariable.GBV.TPStudio.DominInterface.Network_C:
                    GlobeVariable.GBV.Home_M[iDev].HID_Receive_ACK = false;
                    GlobeVariable.GBV.Globe_M[iDev].HIDHandle.USB_WriteData(iDev, IntPtr.Zero, inBuf, false);
                    break;
            }
            // Each pass waits 1 ms and runs Application.DoEvents, so window messages are handled
            // during the wait. Counting down from 2000 while the count is at least 0 allows up to
            // 2001 passes, about 2 s plus overhead. The loop ends early when bRunningStatus is
            // false, and that case returns false below unless the frame is complete.
            int iTimeOutCnt = 2000; //if Definte to 1000 sometimes JTAG reload HEX will Timeout
            do
            {
                MyTool.Tool.Delay_ms(1); //Add Delay for CDC Change Mode define too fast(0ms) to mark
                Application.DoEvents();
                if (GlobeVariable.GBV.CDC_M[iDev].bRunningStatus == false)
                {
                    break;
                }
                iTimeOutCnt--;
            } while (GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bContinueDataAllRcved == false && iTimeOutCnt >= 0);
            if (GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bContinueDataAllRcved == false)
            {
                return bRun;
            }

            // The format string is that same Continue_Interrupt_In row value. For V3 open data
            // only the text after the last ';' is passed, because the greedy first group of
            // (.*);(.*) runs up to the last semicolon: "a;b;c" gives "c".
            string FormatPra = GetUSB_Interrupt_CDCFormat(strReadCMDArry, DrariTra.Protocol.PROTOCOL_DEFAULT.Script_Type.Continue_Interrupt_In);
            #region "Analyze G_Data"
            // Flags are tested in the order mutual, self, V3 open, key, and the first one set
            // picks the parser; with none set, bRun stays false.
            if (GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bMutualRawDataIn)
            {
                if (GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bContinueDataAllRcved)
                {
                    bRun = GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.Parse_CDC_MutualRawData(GlobeVariable.GBV.CDC_M[iDev].One_Frame_AllNode.ToList(), FormatPra);
                }
            }
            else if (GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bSelfRawDataIn)
            {
                if (GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bContinueDataAllRcved)
                {
                    bRun = GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.Parse_CDC_SelfRawData(GlobeVariable.GBV.CDC_M[iDev].One_Frame_AllNode.ToList(), FormatPra);
                }
            }
            else if (GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bV3OpenDataIn)
            {
                if (GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bContinueDataAllRcved)
                {
                    Match m = Regex.Match(FormatPra, @"(.*);(.*)");
                    bRun = GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.Parse_NewOpen_Data_HID(GlobeVariable.GBV.CDC_M[iDev].One_Frame_AllNode.ToList(), m.Groups[2].ToString());
                }
            }
            else if (GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bKeyRawDataIn)
            {
                if (GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bContinueDataAllRcved)
                {
                    bRun = GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.HID_Parse_CDC_KeyRawData(GlobeVariable.GBV.CDC_M[iDev].One_Frame_AllNode.ToList(), FormatPra);
                }
            }
            // Clearing the list here means the next request starts from an empty frame even when
            // parsing failed.
            GlobeVariable.GBV.CDC_M[iDev].One_Frame_AllNode.Clear();
            #endregion
            return bRun;
        }

        /// <summary>
        /// Sends one command and decodes a single reply. The buffer is reset with byte 0 = 0x03
        /// before the write, so unless the reply replaces that byte,
        /// Analyze_Single_InterruptIn_Data runs its ack check. After the wait, the buffer is
        /// analyzed whether or not the ack flag was set.
        /// </summary>
        private bool Single_InterruptIn_Data(string strSendCMD, string strReadCMD)
        {
            byte[] inBuf = new byte[64];
            //1.轉換為Hex,判斷是否超過64BYTEarray
            strSendCMD = strSendCMD.ToUpper();
            StringBuilder S = new StringBuilder(strSendCMD, (strSendCMD.Length * 2));
            strSendCMD = S.Replace("0X", "").Replace(" ", "").Replace(",", "").ToString();
            if ((strSendCMD.Length / 2) > 64)
            {
                inBuf = new byte[strSendCMD.Length / 2];
            }
            for (int i = 0; i < (strSendCMD.Length / 2); i++)
            {
                inBuf[i] = byte.Parse(strSendCMD.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber);
            }
            g_InBuffer = Enumerable.Repeat((byte)0x00, g_InBuffer.Length).ToArray();
            g_InBuffer[0] = 0x03;
            GlobeVariable.GBV.Home_M[iDev].HID_Receive_ACK = false;
            if (GlobeVariable.GBV.TPStudio.Domin_Selected != GlobeVariable.GBV.TPStudio.DominInterface.Network_S) //遠端沒寫
            {
                GlobeVariable.GBV.Globe_M[iDev].HIDHandle.USB_WriteData(iDev, IntPtr.Zero, inBuf, false);
            }

            int iNowTicks = Environment.TickCount;
            do
            {
                if (GlobeVariable.GBV.Home_M[iDev].HID_Receive_ACK)
                {
                    break;
                }
                MyTool.Tool.Delay_us(10);
            } while ((Environment.TickCount - iNowTicks) < QueryDataTimeOut);

            return Analyze_Single_InterruptIn_Data(strReadCMD);
        }

        /// <summary>
        /// Returns the value of the first row whose key parses to Key, stopping at the first row
        /// with a null key; it gives "" when no such row comes before that.
        /// </summary>
        private string GetUSB_Interrupt_CDCFormat(string[,] AllScript, DrariTra.Protocol.PROTOCOL_DEFAULT.Script_Type Key)
        {
            int iRow = AllScript.GetLength(0);
            for (int iIndex = 0; iIndex < iRow; iIndex++)
            {
                Object result = AllScript.GetValue(iIndex, 0);
                if (result == null)
                {
                    break;
                }
                DrariTra.Protocol.PROTOCOL_DEFAULT.Script_Type type;
                Enum.TryParse(result.ToString(), out type);
                if (type == Key)
                {
                    return AllScript.GetValue(iIndex, 1).ToString();
                }
            }
            return "";
        }

        /// <summary>
        /// strReadCMD is upper-cased and split on ':' into a command part, an ack part and a field
        /// part. For example, "0xA3,0:0xAC,1:Gain,4;Offset,5" gives "0XA3,0", "0XAC,1" and
        /// "GAIN,4;OFFSET,5", so names stored through SetVal end up upper case. The command part
        /// only has to match 0X..,.., or the method returns false.
        /// </summary>
        private bool Analyze_Single_InterruptIn_Data(string strReadCMD)
        {
            List<string> CMD = new List<string>(strReadCMD.ToUpper().Split(':'));
            Match m = Regex.Match(CMD[0], @"0X(.*),(.*)");
            if (!m.Success)
            {
                return false;
            }

            string Key = "", KeyValue = "";
            int iNowOffset = 0, wantACK = 0;
            // The ack check runs only while byte 0 is 0x03; otherwise wantACK stays 0 and decoding
            // goes ahead unchecked. With "0XAC,1" the byte at offset 1 must equal 0xAC.
            if (g_InBuffer[0] == 0x03)
            {
                m = Regex.Match(CMD[1], @"0X(.*),(.*)");
                if (!m.Success)
                {
                    return false;
                }
                Key = m.Groups[1].ToString();    //Key:0xAC
                KeyValue = m.Groups[2].ToString();  //KeyV:1
                if (g_InBuffer[1] == 0xAD)
                {
                    return true;  //For Skip 173
                }
                // An offset that does not parse leaves iNowOffset at 0, so byte 0 is compared
                // instead; an offset past the end of the buffer throws.
                int.TryParse(KeyValue, out iNowOffset);
                wantACK = g_InBuffer[iNowOffset];
                if (wantACK != Convert.ToUInt16(Key, 16))
                {
                    return false;
                }
            }

            // Decode flags are tested in a fixed order, and the first one set chooses the decoder;
            // most decoders receive the ack byte, the buffer and the field part CMD[2]. When only
            // bGetNoiseFreData is set, nothing is decoded and the method returns true.
            if (GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bMutualRawDataIn)
            {
                if (!(GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.Decode_CDC_MutualRawData(wantACK, g_InBuffer, CMD[2]))) return false;
            }
            else if (GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bV3OpenDataIn)
            {
                if (!(GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.V3_Receive_Open_Data(wantACK, g_InBuffer))) return false;
            }
            else if (GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bSelfRawDataIn)
            {
                if (!(GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.Decode_CDC_SelfRawData(wantACK, g_InBuffer, CMD[2]))) return false;
            }
            else if (GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bKeyRawDataIn)
            {
                if (!(GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.I2C_Parse_CDC_KeyRawData(g_InBuffer, CMD.ToArray()))) return false;
            }
            else if (GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bShortRawDataIn)
            {
                if (!(GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.Decode_CDC_ShortData(wantACK, g_InBuffer, CMD[2]))) return false;
            }
            else if (GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bFreeRunRawDataIn)
            {
                if (!(GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.vbFreeCDC(wantACK, g_InBuffer))) return false;
            }
            else if (GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bGetTuningData || GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bGetBlockBox)
            {
                if (!(GlobeVariable.GBV.Globe_M[iDev]._TuningTool_.Receive_Tuning_Data(g_InBuffer))) return false;
            }
            else if (!GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bGetNoiseFreData)
            {
                // Default decode: each non-empty ';' entry is "name,offset", and the byte at that
                // offset is stored under the name; the greedy regex splits on the last comma. A
                // bad offset, an offset past the buffer or a missing field part throws and is
                // turned into false, but names stored before that stay stored.
                try
                {
                    string[] tmp = CMD[2].Split(';');
                    foreach (var iter in tmp)
                    {
                        if (string.IsNullOrEmpty(iter)) continue;
                        m = Regex.Match(iter, @"(.*),(.*)");
                        if (!m.Success)
                        {
                            return false;
                        }
                        GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetVal(m.Groups[1].ToString(), g_InBuffer[Convert.ToInt32(m.Groups[2].ToString())]);  //Key:Stream_MaxCnt, 2052
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes a command without checking any reply; empty text sends nothing. For "0x03,0xA3"
        /// byte 1 is 0xA3, and if byI2CClock_CM is also below 0x04, the ack flag is cleared before
        /// the write. Only a USB bridge device in that same case then waits for the ack or the
        /// timeout and leaves the flag true; every other device returns right after writing.
        /// </summary>
        private void USBSendCMD(string strData)
        {
            if (string.IsNullOrEmpty(strData))
            {
                return;
            }
            byte[] inBuf = new byte[64];
            //1.轉換為Hex,判斷是否超過64BYTEarray
            string strNewData = strData.ToUpper().Replace("0X", "").Replace(" ", "").Replace(",", "");
            if ((strNewData.Length / 2) > 64)
            {
                inBuf = new byte[strNewData.Length / 2];
            }
            for (int i = 0; i < (strNewData.Length / 2); i++)
            {
                inBuf[i] = byte.Parse(strNewData.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber);
            }
            //===== Send Command======
            //1.先看有沒有等ACK => byI2CClock_CM
            if (GlobeVariable.GBV.BridgeSettings.byI2CClock_CM < 0x04 && inBuf[1] == 0xA3)
            {
                GlobeVariable.GBV.Home_M[iDev].HID_Receive_ACK = false;
            }
            switch (GlobeVariable.GBV.TPStudio.Domin_Selected)
            {
                case GlobeVariable.GBV.TPStudio.DominInterface.Local:
                case GlobeVariable.GBV.TPStudio.DominInterface.Network_C:
                    // With no enumerated USB devices nothing is written. Otherwise
                    // lsMain_USBDevInfo is indexed by this instance's device index, which must be
                    // in range.
                    if (DrariTra.USBHID.lsMain_USBDevInfo.Count == 0)
                    {
                        return;
                    }
                    GlobeVariable.GBV.Globe_M[iDev].HIDHandle.USB_WriteData(iDev, IntPtr.Zero, inBuf, false);
                    if (DrariTra.USBHID.lsMain_USBDevInfo[iDev].stDeviceType == DrariTra.USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE && GlobeVariable.GBV.BridgeSettings.byI2CClock_CM < 0x04 && inBuf[1] == 0xA3)
                    {
                        int iNowTicks = Environment.TickCount;
                        do
                        {
                            MyTool.Tool.Delay_us(10);
                        } while ((GlobeVariable.GBV.Home_M[iDev].HID_Receive_ACK == false) && (Environment.TickCount - iNowTicks) < QueryDataTimeOut);
                        GlobeVariable.GBV.Home_M[iDev].HID_Receive_ACK = true;
                    }
                    break;
            }
        }
    }
}
