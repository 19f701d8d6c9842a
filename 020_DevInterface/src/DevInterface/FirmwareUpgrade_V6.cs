/*
 * Upgrades the connected device's firmware over either a USB bridge (the I2C variants) or HID,
 * with all state kept in the per-device entries of GlobeVariable.GBV selected by iDev.
 * DecodeIntelHex must run first: it parses an Intel HEX file into CodeBlock, a main block followed
 * by blocks taken from a section table inside the image, each holding its data, address range,
 * CRC16 and sector count. Master_LocalUpgrade then reads one CRC16 per block from the IC and marks
 * the blocks that differ. It calls BeginProgram when the device is not already in BL mode, then
 * erases, or programs and verifies, each marked block and returns to AP mode through EndProgram.
 * Switch_FW_Mode, EraseSector and vbDownload_V6 pick their I2C or HID variant by whether the
 * device is a USB_BRIDGE. Each device step builds a command package in packid and
 * packagecmdobjects and passes it to DCS.vbDecode.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using System.Linq;

namespace DevInterface
{
    /// <summary>
    /// Overrides the base upgrade steps for this device family; members read and write the shared
    /// entries GlobeVariable.GBV.Firmware_M[iDev] and Globe_M[iDev], so two instances built with
    /// the same index work on the same state.
    /// </summary>
    public class FirmwareUpgrade_V6 : FirmwareUpgrade
    {

        /// <summary>
        /// Index into the per-device collections Firmware_M, Globe_M, SenTest_M and
        /// lsMain_USBDevInfo; it stays -1 only until the constructor runs.
        /// </summary>
        int iDev = -1;
        /// <summary>
        /// Keeps the index that is also passed to the base constructor; every per-device lookup in
        /// this class uses it.
        /// </summary>
        public FirmwareUpgrade_V6(int inIndex) : base(inIndex)
        {
            iDev = inIndex;
        }


        /// <summary>
        /// 比對2606(含以上)型號的系統CRC
        /// </summary>
        public override bool IsVerifyCodeSame(DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def.DevObject obj, HEX HexCodeType, ref string strmessage)
        {
            // Master reads a single CRC; any other object reads iIC_Counts values, and the slave
            // loop further down skips the first of them.
            int DevAmount = obj.Equals(DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def.DevObject.Master) ? 1 : GlobeVariable.GBV.Firmware_M[iDev].iIC_Counts;


            // A count below one would ask the device for no CRCs, so the stored count is reported
            // and the method fails before any device call.
            if (DevAmount < 1)
            {
                strmessage += (string.Format("IC Counts Wrong! : {0}", GlobeVariable.GBV.Firmware_M[iDev].iIC_Counts));
                return false;
            }
            bool bRet = false;

            // DataCode is not compared here: the method returns false without reading the device
            // and without touching DIE_ID_INFO.
            if (HexCodeType == HEX.DataCode)
                return bRet;


            // This array is replaced by the out argument of CompareVerifyCode, whose length
            // follows the device reply rather than DevAmount.
            int[] FWCrcArr = new int[DevAmount]; // {0: Master, 1:Slave1, ...}
            // DIE_ID_INFO is rebuilt on each call that gets this far, one entry per IC checked,
            // recording by bit value whether that IC needs an upgrade.
            GlobeVariable.GBV.Firmware_M[iDev].DIE_ID_INFO.Clear();

            // bRet is true only when exactly DevAmount of the returned CRCs equal the block CRC16
            // taken from the decoded hex; the per-IC comparisons below are made separately and do
            // not change bRet.
            bRet = CompareVerifyCode(DevAmount, GlobeVariable.GBV.Firmware_M[iDev].CodeBlock[(int)HexCodeType].Block_CRC16, HexCodeType, out FWCrcArr);

            if (obj.Equals(DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def.DevObject.Master))
            {
                string strCRC = "";
                string strResult = "";
                // The master entry always uses bit value 1, and its message line shows both values
                // in hex, e.g. IC = 0x1A2B, Hex = 0x1A2C ( Different ).
                if (FWCrcArr[0] != GlobeVariable.GBV.Firmware_M[iDev].CodeBlock[(int)HexCodeType].Block_CRC16)
                {
                    strCRC = "Different";
                    GlobeVariable.GBV.Firmware_M[iDev].DIE_ID_INFO.Add(new GlobeVariable.GBV.Firmware._DIE_ID_INFO_() { iBitNum = 1, IsNeedUpgrade = true });
                }
                else
                {
                    strCRC = "Same";
                    GlobeVariable.GBV.Firmware_M[iDev].DIE_ID_INFO.Add(new GlobeVariable.GBV.Firmware._DIE_ID_INFO_() { iBitNum = 1, IsNeedUpgrade = false });
                }

                strResult = string.Format("[{0}] {1} CRC : IC = 0x{2:X}, Hex = 0x{3:X} ( {4} )\r\n",
                   obj, HexCodeType, FWCrcArr[0], GlobeVariable.GBV.Firmware_M[iDev].CodeBlock[(int)HexCodeType].Block_CRC16, strCRC);

                // strmessage is appended to and never cleared, so one caller's text can collect
                // the results of several checks.
                strmessage += (strResult);
            }
            else
            {
                string strCRC = "";
                // Slaves start at index 1 and get bit value 1 << i, so a three-value reply yields
                // entries 2 and 4; the words Same or Different are appended back to back with no
                // separator, and Slave_LocalUpgrade searches this text for Different.
                for (int i = 1; i < FWCrcArr.Length; i++)
                {
                    if (FWCrcArr[i] != GlobeVariable.GBV.Firmware_M[iDev].CodeBlock[(int)HexCodeType].Block_CRC16)
                    {
                        strCRC = "Different";
                        GlobeVariable.GBV.Firmware_M[iDev].DIE_ID_INFO.Add(new GlobeVariable.GBV.Firmware._DIE_ID_INFO_() { iBitNum = 1 << i, IsNeedUpgrade = true });
                    }
                    else
                    {
                        strCRC = "Same";
                        GlobeVariable.GBV.Firmware_M[iDev].DIE_ID_INFO.Add(new GlobeVariable.GBV.Firmware._DIE_ID_INFO_() { iBitNum = 1 << i, IsNeedUpgrade = false });
                    }
                    strmessage += (strCRC);
                }
            }
            strmessage += ("\r\n");

            return bRet;
        }

        /// <summary>
        /// Sums the Length bytes starting at StartAddr as plain integers, e.g. bytes 01 02 FF give
        /// 258; Length 0 gives 0, and a window running past the end of inArr makes Array.Copy
        /// throw.
        /// </summary>
        public int Checksum_Range(byte[] inArr, UInt32 StartAddr, UInt32 Length)
        {
            byte[] TmpArr = new byte[Length];
            Array.Copy(inArr, StartAddr, TmpArr, 0, Length);

            return TmpArr.Select(x => Convert.ToInt32(x)).Sum();
        }

        /// <summary>
        /// Parses the HEX file line by line into Firmware_M[iDev].CodeBlock. Records that arrive
        /// before the section table is known, or lie below its first block, go to a main block.
        /// Once 0x80 bytes from the info record onward are gathered, the table in them splits later
        /// records into further blocks. CodeBlock is cleared first and filled only when the EOF
        /// record is reached, so after a failure it is empty, and a file with no EOF record returns
        /// true with CodeBlock empty. The result is false on a bad line checksum, an MCU mismatch,
        /// more than 100 sections or a repeated address.
        /// </summary>
        public override bool DecodeIntelHex(int iTargetMCU, string strHexPath, ref string strErrorMSG)
        {
            GlobeVariable.GBV.Firmware_M[iDev].bIncludeTuningCode = false;
            GlobeVariable.GBV.Firmware_M[iDev].CodeBlock.Clear();

            bool bRet = true;
            byte ByteCount = 0;
            string str = "";
            // tmp is the main block; its two dictionaries map each record's full address to the
            // record bytes, once as hex text and once as a byte array.
            GlobeVariable.GBV.Firmware.HEX_CONTENT tmp = new GlobeVariable.GBV.Firmware.HEX_CONTENT();
            tmp.HEX_Data = new Dictionary<uint, string>();
            tmp.HEX_DataArr = new Dictionary<UInt32, byte[]>();
            tmp.MappingData = new List<byte>();
            // BlockArr gets one entry per section named in the table, and records are added to
            // those entries in address order as they arrive.
            List<GlobeVariable.GBV.Firmware.HEX_CONTENT> BlockArr = new List<GlobeVariable.GBV.Firmware.HEX_CONTENT>();
            bool b32bitAddress = false;
            // L collects the first RecordMax data bytes from the info record onward; the section
            // table, the IC count and the last block's end address are all read from fixed offsets
            // in it.
            List<byte> L = new List<byte>();
            // These three values fix the table layout inside L: the section count byte sits at
            // 0x50 and the block start addresses follow as three-byte little-endian values.
            int RecordMax = 0x80;
            int TableStart = 0x50;
            int BytePerRecord = 3; //Content byte count for each start_a, end_a
            // A value of 0 or less means the table has not been parsed yet, which is what stops it
            // from being parsed a second time.
            int SectionCounts = 0;
            // SectionIndex is the BlockArr entry currently receiving records; at EOF it is reused
            // to hold the last block's end address.
            UInt32 SectionIndex = 0;
            //ExtendedSegmentAddress
            bool bExtendedSegmentAddress = false;
            //ExtendedLinearAddress
            bool bExtendedLinearAddress = false;

            // At most one extended address mode is active: a type 02 record clears linear mode and
            // a type 04 record clears segment mode.
            string strExtendedAddress = "";
            int iExtendSegmentAddress = 0;

            StreamReader sr;
            // This name reuses the reader already stored in Firmware_M[iDev].srHex instead of
            // opening a file; that reader is closed at the end like a file reader, so it serves
            // one decode.
            if (strHexPath == "SampleCode.Resources")
                sr = GlobeVariable.GBV.Firmware_M[iDev].srHex;
            else
                sr = new StreamReader(strHexPath);

            while (!sr.EndOfStream)
            {
                //計算每個Random區域的Index
                str = sr.ReadLine();
                // Each line is checked by HexFile_Checksum before any field is read; the first bad
                // line is copied into the error text and ends the parse.
                if (!HexFile_Checksum(str))
                {
                    bRet = false;
                    strErrorMSG += string.Format("Hex Checksum Error!\r\n");
                    strErrorMSG += string.Format("{0}\r\n", str);
                    break;
                }
                // Intel HEX layout after the colon: two hex digits of byte count, four of address
                // offset, two of record type, then the data bytes starting at index 9.
                ByteCount = (byte)byte.Parse(str.Substring(1, 2), System.Globalization.NumberStyles.HexNumber);
                string StartAddr = str.Substring(3, 4);
                byte RecordType = (byte)byte.Parse(str.Substring(7, 2), System.Globalization.NumberStyles.HexNumber);
                byte[] B = new byte[ByteCount];

                for (int i = 0; i < ByteCount; i++)
                {
                    B[i] = (byte)byte.Parse(str.Substring(9 + (i * 2), 2), System.Globalization.NumberStyles.HexNumber);
                }
                
                string strRealStartAddress = "";
                // Segment mode adds the base as a number and formats the sum as hex; linear mode
                // joins the upper address text to the four-digit offset, e.g. upper 0001 and
                // offset 2000 give 0x12000; otherwise the 16-bit offset is the whole address.
                if (bExtendedSegmentAddress)
                    strRealStartAddress = (iExtendSegmentAddress + int.Parse(StartAddr, System.Globalization.NumberStyles.HexNumber)).ToString("X");
                else if (bExtendedLinearAddress)
                    strRealStartAddress = strExtendedAddress + StartAddr;
                else
                    strRealStartAddress = StartAddr;
                // The assembled hex text becomes the address used for every match below and as the
                // dictionary key.
                UInt32 iRealStartAddress = Convert.ToUInt32(strRealStartAddress, 16);

                switch (RecordType)
                {
                    case 0x00: //Data Record
                        // The info record is the data record at iHexInfo_StartAddr, which a type
                        // 0xAC record must have set earlier in the file; its first three bytes
                        // form a little-endian address, and bytes 6 and 7, low byte first, the MCU
                        // id.
                        if (iRealStartAddress == GlobeVariable.GBV.Firmware_M[iDev].HEX_Panel_Info.iHexInfo_StartAddr)
                        {
                            int tmpAddr = (B[2] << 16 | B[1] << 8 | B[0]);
                            // Until this flag is set no bytes are gathered into L, so the section
                            // table is read only when this address is 0x10000 or more.
                            if (tmpAddr >= 0x10000) //eof = 0x1E000
                            {
                                b32bitAddress = true;
                                RecordMax = 0x80;
                            }
                            int iMCU = (B[7] << 8 | B[6]);
                            GlobeVariable.GBV.Firmware_M[iDev].HEX_Panel_Info.iHex_MCU = iMCU;
                            // A target of 0 skips the MCU check; otherwise a mismatch fails the
                            // decode, and because this break leaves only the switch, the bRet test
                            // after the switch ends the read loop.
                            if (iTargetMCU != 0)
                            {
                                if (iMCU != iTargetMCU)
                                {
                                    bRet = false;
                                    strErrorMSG += (string.Format("MCU Version not match!\r\n"));
                                    break;
                                }
                            }
                        }
                        // The record 0x10 past the info record carries the version, printed from
                        // its first four bytes in reverse, e.g. 04 03 02 01 gives V01.02.03.04.
                        if (iRealStartAddress == GlobeVariable.GBV.Firmware_M[iDev].HEX_Panel_Info.iHexInfo_StartAddr + 0x10)
                        {
                            tmp.FW_Ver = string.Format("V{0:X02}.{1:X02}.{2:X02}.{3:X02}", B[3], B[2], B[1], B[0]);
                        }

                        // Whole records are appended while L is short of RecordMax, so L equals
                        // RecordMax exactly only if the record sizes add up to it, e.g. eight
                        // 16-byte records.
                        if (L.Count < RecordMax)
                        {
                            if (b32bitAddress)
                            {
                                L.AddRange(B);
                                tmp.MappingData.AddRange(B);
                            }
                        }

                        if (L.Count == RecordMax)
                        {
                            // The table is parsed once: the count byte at 0x50 minus one is the
                            // number of blocks, so a count byte of 4 gives 3 blocks.
                            if (SectionCounts <= 0)
                            {
                                SectionCounts = L[TableStart] - 1;
                                if (SectionCounts > 100)
                                {
                                    bRet = false;
                                    strErrorMSG += (string.Format("{0}, Mode over 100!\r\n", SectionCounts));
                                    break;
                                }

                                // Start addresses begin at 0x50 + 3 + 3 + 1 = 0x57; block i uses
                                // L[0x57 + 3i] through L[0x59 + 3i] as low, middle and high bytes,
                                // e.g. 00 20 01 gives 0x012000.
                                int StartAdrIndex = TableStart + BytePerRecord + BytePerRecord + 1;
                                for (int i = 0; i < SectionCounts; i++)
                                {
                                    GlobeVariable.GBV.Firmware.HEX_CONTENT tmp1 = new GlobeVariable.GBV.Firmware.HEX_CONTENT();
                                    int tmp2 = 0;
                                    tmp1.Index = i;
                                    for (int j = 0; j < BytePerRecord; j++)
                                    {
                                        tmp2 = StartAdrIndex + (BytePerRecord * i) + j;
                                        tmp1.StartAddress += (UInt32)(L[tmp2] << (j * 8));
                                    }
                                    BlockArr.Add(tmp1);
                                }
                            }
                        }

                        // From the table onward, SectionIndex moves forward while the record
                        // address has reached the next block's start, so each record lands in the
                        // last block whose start is at or below it.
                        if (L.Count >= RecordMax)
                        {
                            if (SectionIndex < SectionCounts - 1)
                            {
                                while (iRealStartAddress >= BlockArr[(int)SectionIndex + 1].StartAddress)
                                {
                                    SectionIndex++;
                                    if ((SectionIndex + 1) >= SectionCounts)
                                        break;
                                }
                            }

                            // Records below the first block's start fall through to the main-block
                            // code further down.
                            if (BlockArr.Count > 0)
                            {
                                if (iRealStartAddress >= BlockArr[0].StartAddress)
                                {
                                    GlobeVariable.GBV.Firmware.HEX_CONTENT tmp1 = new GlobeVariable.GBV.Firmware.HEX_CONTENT();
                                    // The entry is copied out, changed and stored back, which
                                    // keeps the change whatever kind of type HEX_CONTENT is.
                                    tmp1 = BlockArr[(int)SectionIndex];
                                    // Table entries get only Index and StartAddress when created;
                                    // their dictionaries are created here when the record at the
                                    // block's exact start address arrives.
                                    if (iRealStartAddress == BlockArr[(int)SectionIndex].StartAddress)
                                    {
                                        tmp1.HEX_Data = new Dictionary<uint, string>();
                                        tmp1.HEX_DataArr = new Dictionary<uint, byte[]>();
                                    }
                                    if (iRealStartAddress >= BlockArr[(int)SectionIndex].StartAddress)
                                    {
                                        tmp1.HEX_Data.Add(iRealStartAddress, ByteArrayToString(B));
                                        tmp1.HEX_DataArr.Add(iRealStartAddress, B);
                                    }
                                    BlockArr[(int)SectionIndex] = tmp1;
                                }
                            }
                        }

                        // Before the table exists every record goes to the main block with no
                        // duplicate check; afterwards only records below the first block's start
                        // do, and a repeated address there is reported and, through the bRet test
                        // after the switch, ends the parse.
                        if (BlockArr.Count <= 0)
                        {
                            tmp.HEX_Data.Add(iRealStartAddress, ByteArrayToString(B));
                            tmp.HEX_DataArr.Add(iRealStartAddress, B);
                        }
                        else
                        {
                            if (iRealStartAddress < BlockArr[0].StartAddress)
                            {
                                if (tmp.HEX_Data.ContainsKey(iRealStartAddress))
                                {
                                    bRet = false;
                                    strErrorMSG += (string.Format("(HEX Address ERROR) => 0x{0:X}" + "\r\n"
                                                                + "HEX address repeat!" + "\r\n",
                                                                 iRealStartAddress));
                                }
                                else
                                {
                                    tmp.HEX_Data.Add(iRealStartAddress, ByteArrayToString(B));
                                    tmp.HEX_DataArr.Add(iRealStartAddress, B);
                                }
                            }
                        }
                        break;

                    case 0x01: //EOF
                        #region "XCopy AllData From .HEX_Data"

                        // The main block's bytes are its records' hex text joined in dictionary
                        // order and decoded two digits at a time, so gaps between record addresses
                        // are closed up rather than filled.
                        string AllData = string.Join("", tmp.HEX_Data.Where(x => !string.IsNullOrEmpty(x.Value)).Select(x => x.Value).ToArray());
                        tmp.OneBlockData = Enumerable.Range(0, AllData.Length).Where(x => x % 2 == 0).Select(x => Convert.ToByte(AllData.Substring(x, 2), 16)).ToArray();

                        #endregion "XCopy AllData From .HEX_Data"

                        // StartAddress is the first key enumerated, and the real-data end is start
                        // plus byte count minus one, e.g. start 0x0000 with 0x1E00 bytes gives
                        // 0x1DFF.
                        tmp.StartAddress = tmp.HEX_Data.Keys.First();
                        tmp.HexRealData_EndAddress = (uint)(tmp.StartAddress + tmp.OneBlockData.Length - 1);
                        // The CRC16 is taken over the range 0 to length minus 2 as
                        // ReturnCRC16_byRange receives it, while Block_Checksum here sums every
                        // byte.
                        tmp.Block_CRC16 = MyTool.Tool.ReturnCRC16_byRange(tmp.OneBlockData, 0, (UInt32)(tmp.OneBlockData.Length - 2));
                        tmp.Block_Checksum = tmp.OneBlockData.Select(x => Convert.ToInt32(x)).Sum();
                        tmp.BlockSize = tmp.OneBlockData.Length;

                        // With RecordMax 0x80 this gives 128 % 3 = 2 and offset 126, so L[123],
                        // L[124] and L[125], low byte first, form the last block's end address
                        // stored in SectionIndex.
                        int checksumRecordStart = RecordMax % 3;
                        int checksumOffset = RecordMax - checksumRecordStart;
                        int[] checksumIndex = { checksumOffset - 3, checksumOffset - 2, checksumOffset - 1 };
                        SectionIndex = (UInt32)(L[checksumIndex[2]] << 16 | L[checksumIndex[1]] << 8 | L[checksumIndex[0]]);
                        // The IC count recorded in HEX_Panel_Info comes from byte 0x44 of L.
                        GlobeVariable.GBV.Firmware_M[iDev].HEX_Panel_Info.iIC_Counts = L[0x44];

                        // Each table block ends one byte before the next block starts, and the
                        // last one ends at the address read from L.
                        for (int i = 0; i < SectionCounts; i++)
                        {
                            GlobeVariable.GBV.Firmware.HEX_CONTENT tmp3 = new GlobeVariable.GBV.Firmware.HEX_CONTENT();
                            tmp3 = BlockArr[(int)i];
                            if (i == SectionCounts - 1)
                            {
                                tmp3.FlashBlock_EndAddress = SectionIndex;
                            }
                            else
                            {
                                tmp3.FlashBlock_EndAddress = BlockArr[(int)(i + 1)].StartAddress - 1;
                            }

                            // Blocks that received records get their data, size, real-data end,
                            // CRC16 and a Checksum_Range sum over length minus 2 bytes.
                            if (BlockArr[(int)i].HEX_Data != null)
                            {
                                #region "XCopy AllData From tmp3.HEX_Data"

                                AllData = string.Join("", tmp3.HEX_Data.Where(x => !string.IsNullOrEmpty(x.Value)).Select(x => x.Value).ToArray());
                                tmp3.OneBlockData = Enumerable.Range(0, AllData.Length).Where(x => x % 2 == 0).Select(x => Convert.ToByte(AllData.Substring(x, 2), 16)).ToArray();

                                #endregion "XCopy AllData From tmp3.HEX_Data"

                                tmp3.BlockSize = tmp3.OneBlockData.Length;
                                tmp3.HexRealData_EndAddress = (uint)(tmp3.StartAddress + tmp3.BlockSize - 1);
                                tmp3.Block_CRC16 = MyTool.Tool.ReturnCRC16_byRange(tmp3.OneBlockData, 0, (UInt32)(tmp3.BlockSize - 2));
                                tmp3.Block_Checksum = Checksum_Range(tmp3.OneBlockData, 0, (UInt32)(tmp3.BlockSize - 2));
                            }
                            else
                            {
                                // A block with no records is filled with 0xFF in 16-byte rows from
                                // its start up to its flash end, e.g. 0x2000 to 0x2FFF gives 256
                                // rows or 4096 bytes; BlockSize keeps the value it had when the
                                // table entry was created.
                                Dictionary<uint, string> tmpDic = new Dictionary<uint, string>();
                                for (UInt32 j = tmp3.StartAddress; j < tmp3.FlashBlock_EndAddress; j += 0x10)
                                {
                                    tmpDic.Add(j, string.Join("", Enumerable.Repeat("FF", 16).ToArray()));
                                }

                                #region "XCopy AllData From tmp3.HEX_Data"

                                AllData = string.Join("", tmpDic.Where(x => !string.IsNullOrEmpty(x.Value)).Select(x => x.Value).ToArray());
                                tmp3.OneBlockData = Enumerable.Range(0, AllData.Length).Where(x => x % 2 == 0).Select(x => Convert.ToByte(AllData.Substring(x, 2), 16)).ToArray();

                                #endregion "XCopy AllData From tmp3.HEX_Data"

                                tmp3.HexRealData_EndAddress = (uint)(tmp3.StartAddress + tmp3.OneBlockData.Count() - 1);
                                // The filler's CRC16 uses the same 0 to length minus 2 range as
                                // blocks with real data.
                                tmp3.Block_CRC16 = MyTool.Tool.ReturnCRC16_byRange(tmp3.OneBlockData, 0, (UInt32)(tmp3.OneBlockData.Length - 2));
                            }

                            //取Sector數量
                            tmp3.iSectorCounts = (int)((tmp3.FlashBlock_EndAddress - tmp3.StartAddress + 1) / 0x1000);

                            // Sector counts use 0x1000-byte sectors over the whole flash range,
                            // e.g. 0x2000 to 0x3FFF is 2 sectors; the finished entry is then
                            // stored back into BlockArr.
                            BlockArr[(int)i] = tmp3;
                        } //for (int i = 0; i < SectionCounts; i++)

                        // The main block's flash range ends one byte before the first table block,
                        // so this step needs at least one table entry in BlockArr.
                        tmp.FlashBlock_EndAddress = (UInt32)(BlockArr[0].StartAddress - 1);
                        tmp.iSectorCounts = (int)((tmp.FlashBlock_EndAddress - tmp.StartAddress) / 0x1000);

                        // CodeBlock ends up as the main block at index 0 followed by the table
                        // blocks in table order, the index order every later step relies on.
                        GlobeVariable.GBV.Firmware_M[iDev].CodeBlock.Add(tmp);
                        GlobeVariable.GBV.Firmware_M[iDev].CodeBlock.AddRange(BlockArr);
                        break;

                    // The segment base is the two data bytes as a big-endian value shifted left
                    // four bits, e.g. 12 34 gives 0x12340; a zero base turns segment mode off.
                    case 0x02: //Extended Segment Address (Optional)
                        if (bExtendedLinearAddress)
                            bExtendedLinearAddress = false;

                        iExtendSegmentAddress = (((B[0] << 8) + B[1]) << 4);
                        bExtendedSegmentAddress = iExtendSegmentAddress == 0 ? false : true;
                        break;

                    case 0x03: //Start Segment Address (Optional)
                        break;

                    // Linear mode keeps the upper address as hex text; 0000 turns it off so plain
                    // offsets are used.
                    case 0x04: //Extended Linear Address (Optional)
                        if (bExtendedSegmentAddress)
                            bExtendedSegmentAddress = false;

                        strExtendedAddress = ByteArrayToString(B);
                        bExtendedLinearAddress = strExtendedAddress == "0000" ? false : true;
                        break;

                    case 0x05: //Start Linear Address (Optional)
                        break;

                    // Record type 0xAC is outside the standard set; its data, read as one hex
                    // number, sets the address the info record is matched against.
                    case 0xAC:
                        GlobeVariable.GBV.Firmware_M[iDev].HEX_Panel_Info.iHexInfo_StartAddr = Int32.Parse(ByteArrayToString(B), System.Globalization.NumberStyles.HexNumber);
                        break;
                }

                if (!bRet)
                    break;
            }
            // The reader is closed once the loop ends, whether the stream ran out or an error
            // broke the loop, including the shared srHex reader.
            sr.Close();

            return bRet;
        }

        /// <summary>
        /// Reads the device's values for the given code type as space-separated hex text, e.g.
        /// "1A2B 1A2B" becomes {0x1A2B, 0x1A2B}, and returns true only if exactly iIC_Counts of
        /// them equal HexVerifyCode. Empty pieces from repeated spaces are dropped, so the array
        /// length follows the reply; a code type outside the two cases leaves the text empty and
        /// gives an empty array.
        /// </summary>
        protected override bool CompareVerifyCode(int iIC_Counts, long HexVerifyCode, HEX _Hex, out int[] FWVerifyCode)
        {
            string recvString = "";
            switch (_Hex)
            {
                case HEX.APCode:
                    GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Read_AP_CRC_C7(iIC_Counts, out recvString);
                    break;
                case HEX.DataCode:
                    GlobeVariable.GBV.Globe_M[iDev]._Protocol_.ReadChecksum_C7(200, out recvString);
                    break;
            }
            string[] ss = recvString.Split(' ');
            FWVerifyCode = ss.Where(x => !string.IsNullOrEmpty(x)).Select(x => Convert.ToInt32(x, 16)).ToArray();

            var CountNum = FWVerifyCode.Where(item => item.Equals((int)HexVerifyCode));

            return CountNum.Count() == iIC_Counts;
        }

        /// <summary>
        /// Requests BL mode, waits one second, then asks the device whether it is in BL mode; that
        /// answer, not the switch result, is returned and sets NowDeviceFW_Mode. A failed switch
        /// returns false at once without updating the global status.
        /// </summary>
        protected override bool HID_OVER_I2C_BeginProgram(ref string strmessage)
        {
            bool bRet = Switch_FW_Mode(GlobeVariable.GBV.TPStudio.FW_MODE.BL_MODE, ref strmessage, 0);

            if (!bRet)
                return false;

            MyTool.Tool.Delay_ms(1000);
            bRet = GlobeVariable.GBV.Globe_M[iDev]._DeviceMain_.GetDevMode(GlobeVariable.GBV.TPStudio.FW_MODE.BL_MODE);
            GlobeVariable.GBV.TPStudio.NowDeviceFW_Mode = (!bRet) ? GlobeVariable.GBV.TPStudio.FW_MODE.AP_MODE : GlobeVariable.GBV.TPStudio.FW_MODE.BL_MODE;
            GlobeVariable.GBV.TPStudio.NowDevStatus = GlobeVariable.GBV.TPStudio.DevStatus.Connected;
            return bRet;
        }

        /// <summary>
        /// Same sequence as the HID-over-I2C variant: switch to BL, wait one second, confirm with
        /// GetDevMode, then record the mode and the Connected status.
        /// </summary>
        protected override bool HID_BeginProgram(ref string strmessage)
        {
            bool bRet = Switch_FW_Mode(GlobeVariable.GBV.TPStudio.FW_MODE.BL_MODE, ref strmessage, 0);

            if (!bRet)
                return false;

            MyTool.Tool.Delay_ms(1000);
            if (bRet)
            {
                bRet = GlobeVariable.GBV.Globe_M[iDev]._DeviceMain_.GetDevMode(GlobeVariable.GBV.TPStudio.FW_MODE.BL_MODE);
            }

            GlobeVariable.GBV.TPStudio.NowDeviceFW_Mode = (!bRet) ? GlobeVariable.GBV.TPStudio.FW_MODE.AP_MODE : GlobeVariable.GBV.TPStudio.FW_MODE.BL_MODE;
            GlobeVariable.GBV.TPStudio.NowDevStatus = GlobeVariable.GBV.TPStudio.DevStatus.Connected;
            return bRet;
        }

        /// <summary>
        /// Builds one package with the engineer-mode, I2C configuration and optional ack-mode
        /// commands, passes it to vbDecode, waits 100 ms and then switches to BL mode. There is no
        /// GetDevMode check here: the switch result alone decides the recorded mode, and the status
        /// is set to Connected even when the switch fails.
        /// </summary>
        protected override bool I2C_BeginProgram(ref string strmessage)
        {
            // packid and packagecmdobjects collect the queued commands, up to 20 rows of two
            // strings, until vbDecode is called.
            int packid = 0;
            string[,] packagecmdobjects = new string[20, 2];

            // entery engineer mode
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetEngineerMode(ref packid, ref packagecmdobjects, DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def._SWITCH.Dis);

            // I2C slave address 00
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.vfSetI2CAddConfig0(ref packid, ref packagecmdobjects, DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def.Bridge_CMD.Key_I2C_Config_00, DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def.I2C_TRIGER_CONFIG.LowLevel_Trigger);

            // BB DAC CR4 專用， Reset / I2CStop 皆不會送AckMode
            if (GlobeVariable.GBV.BridgeSettings.byI2CClock_CM == 4)
            {
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.vfSetAckMode_Dis(ref packid, ref packagecmdobjects, null);
            }

            // All commands queued above are passed to vbDecode in this one call, before the mode
            // switch is requested.
            GlobeVariable.GBV.Globe_M[iDev].DCS.vbDecode(packid, packagecmdobjects);

            MyTool.Tool.Delay_ms(100);

            bool bRet = Switch_FW_Mode(GlobeVariable.GBV.TPStudio.FW_MODE.BL_MODE, ref strmessage, 0);
            GlobeVariable.GBV.TPStudio.NowDevStatus = GlobeVariable.GBV.TPStudio.DevStatus.Connected;
            GlobeVariable.GBV.TPStudio.NowDeviceFW_Mode = (!bRet) ? GlobeVariable.GBV.TPStudio.FW_MODE.AP_MODE : GlobeVariable.GBV.TPStudio.FW_MODE.BL_MODE;

            return bRet;
        }

        /// <summary>
        /// Mirror of the begin step: switch to AP, wait one second and return whether GetDevMode
        /// reports AP mode, recording BL as the current mode when it does not.
        /// </summary>
        protected override bool HID_OVER_I2C_EndProgram(ref string strmessage)
        {
            bool bRet = Switch_FW_Mode(GlobeVariable.GBV.TPStudio.FW_MODE.AP_MODE, ref strmessage, 0);

            if (!bRet)
                return false;

            MyTool.Tool.Delay_ms(1000);
            bRet = GlobeVariable.GBV.Globe_M[iDev]._DeviceMain_.GetDevMode(GlobeVariable.GBV.TPStudio.FW_MODE.AP_MODE);
            GlobeVariable.GBV.TPStudio.NowDeviceFW_Mode = (!bRet) ? GlobeVariable.GBV.TPStudio.FW_MODE.BL_MODE : GlobeVariable.GBV.TPStudio.FW_MODE.AP_MODE;
            GlobeVariable.GBV.TPStudio.NowDevStatus = GlobeVariable.GBV.TPStudio.DevStatus.Connected;

            return bRet;
        }

        /// <summary>
        /// Switches to AP, waits one second and sets the status fields, then returns GetDevMode's
        /// answer for AP mode, read after those fields are written.
        /// </summary>
        protected override bool HID_EndProgram(ref string strmessage)
        {
            bool bRet = Switch_FW_Mode(GlobeVariable.GBV.TPStudio.FW_MODE.AP_MODE, ref strmessage, 0);

            bRet = true;
            if (!bRet)
                return false;

            MyTool.Tool.Delay_ms(1000);

            GlobeVariable.GBV.TPStudio.NowDevStatus = GlobeVariable.GBV.TPStudio.DevStatus.Connected;
            GlobeVariable.GBV.TPStudio.NowDeviceFW_Mode = (!bRet) ? GlobeVariable.GBV.TPStudio.FW_MODE.BL_MODE: GlobeVariable.GBV.TPStudio.FW_MODE.AP_MODE;
            return GlobeVariable.GBV.Globe_M[iDev]._DeviceMain_.GetDevMode(GlobeVariable.GBV.TPStudio.FW_MODE.AP_MODE);
        }

        /// <summary>
        /// Switches to AP and records the result; when that succeeds and bBridge_HW_Reset is set, a
        /// further package of a 1000 ms delay, ResetByEn with 5 and another 1000 ms delay is passed
        /// to vbDecode. The value returned is the switch result only.
        /// </summary>
        protected override bool I2C_EndProgram(ref string strmessage)
        {
            bool bRet = Switch_FW_Mode(GlobeVariable.GBV.TPStudio.FW_MODE.AP_MODE, ref strmessage, 0);
            GlobeVariable.GBV.TPStudio.NowDevStatus = GlobeVariable.GBV.TPStudio.DevStatus.Connected;
            GlobeVariable.GBV.TPStudio.NowDeviceFW_Mode = (!bRet) ? GlobeVariable.GBV.TPStudio.FW_MODE.BL_MODE: GlobeVariable.GBV.TPStudio.FW_MODE.AP_MODE;

            if (bRet && GlobeVariable.GBV.SenTest.bBridge_HW_Reset)
            {
                int packid = 0;
                string[,] packagecmdobjects = new string[20, 2];
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Set_Delay_ms(ref packid, ref packagecmdobjects, "1000");
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.ResetByEn(ref packid, ref packagecmdobjects, 5);
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Set_Delay_ms(ref packid, ref packagecmdobjects, "1000");
                GlobeVariable.GBV.Globe_M[iDev].DCS.vbDecode(packid, packagecmdobjects);
            }
            return bRet;
        }

        /// <summary>
        /// V6 Switch_FW_Mode Wrapper
        /// </summary>
        public override bool Switch_FW_Mode(GlobeVariable.GBV.TPStudio.FW_MODE SelectMode, ref string strmessage, int iCodeBlock)
        {
            // USB_BRIDGE devices take the I2C path with its mode read-back and retries; every
            // other device type takes the HID path.
            if (DrariTra.USBHID.lsMain_USBDevInfo[iDev].stDeviceType == DrariTra.USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE)
                return I2C_Switch_FW_Mode(SelectMode, ref strmessage);
            return HID_Switch_FW_Mode(SelectMode, ref strmessage);
        }

        /// <summary>
        /// Queues an enable range built from CodeBlock[0], a 100 ms delay and the mode command, and
        /// passes them to vbDecode in one call; the result is that call's success, with no
        /// read-back of the mode. CodeBlock must already be filled by DecodeIntelHex, or the
        /// CodeBlock[0] lookup fails.
        /// </summary>
        public bool HID_Switch_FW_Mode(GlobeVariable.GBV.TPStudio.FW_MODE SelectMode, ref string strmessage)
        {
            string[,] packagecmdobjects = new string[20, 2];
            int packid = 0;
            UInt32 StartAddress = GlobeVariable.GBV.Firmware_M[iDev].CodeBlock[0].StartAddress;
            UInt32 EndAddress = (UInt32)GlobeVariable.GBV.Firmware_M[iDev].CodeBlock[0].HexRealData_EndAddress - 2;
            // Start and end are written as three bytes each, low byte first, joined by a colon,
            // with the end taken as HexRealData_EndAddress minus 2; start 0x002000 and end
            // 0x01DFFD give 002000:FDDF01.
            string MaskData = string.Format("{0:X2}{1:X2}{2:X2}:{3:X2}{4:X2}{5:X2}",
                                    (StartAddress & 0xFF),
                                    (StartAddress & 0xFF00) >> 8,
                                    (StartAddress & 0xFF0000) >> 16,
                                    (EndAddress & 0xFF),
                                    (EndAddress & 0xFF00) >> 8,
                                    (EndAddress & 0xFF0000) >> 16);

            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Set_EnabledAP(ref packid, ref packagecmdobjects, MaskData);
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Set_Delay_ms(ref packid, ref packagecmdobjects, "100");
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Set_FW_Mode(SelectMode, ref packid, ref packagecmdobjects);

            bool bRet = GlobeVariable.GBV.Globe_M[iDev].DCS.vbDecode(packid, packagecmdobjects);
            MyTool.Tool.ClearBuff(ref packid, ref packagecmdobjects, "");

            if (!bRet)
            {
                strmessage += "[Switch_FW_Mode] Decode Fail!!\r\n";
                return false;
            }
            return bRet;
        }

        /// <summary>
        /// Turns ack mode off, then tries up to three times to send the range, the mode command and
        /// a 1000 ms delay and read the mode back with Get_FWMode_Check, stopping as soon as the
        /// read mode equals SelectMode. A failed send or failed read returns false at once, and on
        /// those paths ack mode stays off; only leaving the loop turns it back on.
        /// </summary>
        public bool I2C_Switch_FW_Mode(GlobeVariable.GBV.TPStudio.FW_MODE SelectMode, ref string strmessage)
        {
            int iRetryNum = 3;
            string[,] packagecmdobjects = new string[20, 2];
            int packid = 0;
            int icurrentFWMode = -1;
            bool bRet = true;

            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Switch_AckMode(false);

            while (iRetryNum > 0)
            {
                // Each try starts a fresh package, so commands from an earlier try are not resent
                // with the next one.
                packid = 0;
                packagecmdobjects = new string[20, 2];

                UInt32 StartAddress = GlobeVariable.GBV.Firmware_M[iDev].CodeBlock[0].StartAddress;
                UInt32 EndAddress = (UInt32)GlobeVariable.GBV.Firmware_M[iDev].CodeBlock[0].HexRealData_EndAddress - 2;
                string MaskData = string.Format("{0:X2}{1:X2}{2:X2}:{3:X2}{4:X2}{5:X2}",
                                        (StartAddress & 0xFF),
                                        (StartAddress & 0xFF00) >> 8,
                                        (StartAddress & 0xFF0000) >> 16,
                                        (EndAddress & 0xFF),
                                        (EndAddress & 0xFF00) >> 8,
                                        (EndAddress & 0xFF0000) >> 16);

                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Set_EnabledAP(ref packid, ref packagecmdobjects, MaskData);
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Set_Delay_ms(ref packid, ref packagecmdobjects, "100");
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Set_FW_Mode(SelectMode, ref packid, ref packagecmdobjects);
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Set_Delay_ms(ref packid, ref packagecmdobjects, "1000");

                bool bVerify = GlobeVariable.GBV.Globe_M[iDev].DCS.vbDecode(packid, packagecmdobjects);
                MyTool.Tool.ClearBuff(ref packid, ref packagecmdobjects, "");

                if (!bVerify)
                {
                    strmessage += "[Switch_FW_Mode] Decode Fail!!\r\n";
                    return false;
                }

                icurrentFWMode = -1;
                bRet = bVerify && GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Get_FWMode_Check(out icurrentFWMode);
                if (!bRet)
                {
                    strmessage += ("Get_Mode_Check Fail!!\r\n");
                    return false;
                }

                // A mismatch costs one try; after three mismatches the loop ends with bRet false
                // and the failure message names the wanted mode.
                bRet = icurrentFWMode == (int)SelectMode;
                if (!bRet)
                    iRetryNum--;
                else
                    break;
            }

            if (!bRet)
                strmessage += (string.Format("Switch_FW_Mode_{0} Fail!!\r\n", SelectMode));

            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Switch_AckMode(true);

            return bRet;
        }

        /// <summary>
        /// Runs the master upgrade, then suspends touch to read and report IC information before
        /// restoring normal mode; the closing message depends on whether this was a check-only run,
        /// and the master result is returned unchanged.
        /// </summary>
        protected override bool LocalUpgrade(ref string strmessage, bool bForceUpgrade, bool bFW_CheckOnly)
        {
            bool bRet = false;
            //master
            bRet = Master_LocalUpgrade(ref strmessage, bForceUpgrade, bFW_CheckOnly);

            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetTouchMode(GlobeVariable.GBV.TPStudio.TouchMode.SuspendMode, DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def._SWITCH.Dis);

            // Show IC Information
            GlobeVariable.GBV.Globe_M[iDev]._DeviceMain_.Get_IC_Information(false, ref strmessage);


            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetTouchMode(GlobeVariable.GBV.TPStudio.TouchMode.NormalMode, DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def._SWITCH.Dis);

            if (bFW_CheckOnly)
                strmessage += (bRet) ? "\r\nCRC OK!!\r\n" : "\r\nCRC different!!\r\n";
            else
                strmessage += (bRet) ? "\r\nUpgrade Success!!\r\n" : "\r\nUpgrade Fail!!\r\n";
            return bRet;
        }

        /// <summary>
        /// Checks the firmware format, compares every CodeBlock's CRC16 with the IC, then either
        /// reports (check only) or upgrades the blocks marked as different, or all of them when
        /// forced. The block loop stops at the first failed erase, program or verify, and
        /// EndProgram runs only when every block succeeded, so a failure leaves the device in BL
        /// mode. A failed format check returns false with touch left suspended.
        /// </summary>
        protected bool Master_LocalUpgrade(ref string strmessage, bool bForceUpgrade, bool bFW_CheckOnly)
        {
            bool bRet = false;
            GlobeVariable.GBV.myconsole.Write("Check FW Format\r\n");
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetTouchMode(GlobeVariable.GBV.TPStudio.TouchMode.SuspendMode, DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def._SWITCH.Dis);

            if (vbCheckFWFormat(ref strmessage))
            {
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetTouchMode(GlobeVariable.GBV.TPStudio.TouchMode.NormalMode, DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def._SWITCH.Dis);
                GlobeVariable.GBV.myconsole.Write("Set Touch Mode\r\n");
                // The result of this suspend request becomes bRet, so a run with nothing to write
                // returns true through it.
                bRet = GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetTouchMode(GlobeVariable.GBV.TPStudio.TouchMode.SuspendMode, DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def._SWITCH.Dis);
                if (!bRet)
                    GlobeVariable.GBV.myconsole.Write("Error: SetTouchMode Fail!!\r\n");
                else
                {
                    // The mode is read before anything changes; it decides whether BeginProgram is
                    // needed and whether EndProgram is called when nothing has to be written.
                    bool bBLMode = GlobeVariable.GBV.Globe_M[iDev]._DeviceMain_.GetDevMode(GlobeVariable.GBV.TPStudio.FW_MODE.BL_MODE);

                    GlobeVariable.GBV.myconsole.Write("\r\n================> Before Upgrade\r\n");
                    GlobeVariable.GBV.myconsole.Write("\r\n================> Read IC All CRC16\r\n");
                    // CRCs are read per CodeBlock in list order, and CheckBlockNeedUpgrade sets
                    // bNeedUpgrade on each block, which the count below relies on, returning true
                    // only when every block matches.
                    List<uint> ListCRC = Read_IC_All_CRC16(ref strmessage);
                    string print_str = "";
                    bool bNoBlockNeedUpgrade = CheckBlockNeedUpgrade(ListCRC, ref print_str);

                    if (bFW_CheckOnly)
                    {
                        strmessage += print_str;
                        // In check-only mode the result is true when all CRCs match, and nothing
                        // is written to the device.
                        bRet = bNoBlockNeedUpgrade;
                    }

                    else
                    {
                        int iBlock_Counts = GlobeVariable.GBV.Firmware_M[iDev].CodeBlock.Count;
                        int need_upgrade_blk = GlobeVariable.GBV.Firmware_M[iDev].CodeBlock.Count(x => x.bNeedUpgrade == true);

                        // With nothing to write and no force, a device found in BL mode is sent
                        // back to AP mode and no block is touched.
                        if (!bForceUpgrade && need_upgrade_blk <= 0)
                        {
                            if (bBLMode)
                            {
                                EndProgram(ref strmessage);
                            }
                        }
                        else
                        {
                            //進Bootloader
                            if (!bBLMode)
                            {
                                // Entering BL mode is skipped when the device already reported BL;
                                // a failure here ends the method before any block is touched.
                                if (!BeginProgram(ref strmessage))
                                {
                                    GlobeVariable.GBV.myconsole.Write("\r\n================> Switch Mode Fail\r\n");
                                    bRet = false;

                                    return bRet;
                                }
                                else
                                    GlobeVariable.GBV.myconsole.Write("\r\n================> Start Upgrade\r\n");
                            }
                            int packid = 0;
                            string[,] packagecmdobjects = new string[20, 2];

                            //Check BL FWVer
                            int[] FWVer;
                            // The version read in BL mode is shown as dot-separated hex, e.g. {1,
                            // 2, 3} gives 0x01.0x02.0x03.
                            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Get_FirmwareVersion(out FWVer);
                            string strBLVer = string.Join(".", FWVer.Select(x => string.Format("0x{0:X02}", x)).ToArray());
                            string strFWVer = string.Format("\r\n[BL Firmware Version]\r\n{0}\r\n", strBLVer);

                            strmessage += strFWVer;
                            GlobeVariable.GBV.myconsole.Write(strFWVer);

                            for (int i = 0; i < iBlock_Counts; i++)
                            {
                                GlobeVariable.GBV.Firmware.HEX_CONTENT tmp;
                                tmp = new GlobeVariable.GBV.Firmware.HEX_CONTENT();
                                tmp = GlobeVariable.GBV.Firmware_M[iDev].CodeBlock[i];

                                // Blocks are handled in CodeBlock order, and when forced even
                                // blocks whose CRC matched are written.
                                if (bForceUpgrade || tmp.bNeedUpgrade)
                                {
                                    //CodeBlock[0], 當BlockSize == 0  => Clear Sector            
                                    if (tmp.BlockSize == 0)
                                    {
                                        // Clear/Erase Sector
                                        string packagemaskdata = "";
                                        {
                                            // A block with BlockSize 0 is erased instead of
                                            // programmed: its enabled range is set first, from
                                            // start to real-data end minus 2, then its sectors are
                                            // erased.
                                            UInt32 EraseBlockStartAddress = GlobeVariable.GBV.Firmware_M[iDev].CodeBlock[i].StartAddress;
                                            UInt32 EraseBlockEndAddress = (UInt32)GlobeVariable.GBV.Firmware_M[iDev].CodeBlock[i].HexRealData_EndAddress - 2;
                                            packagemaskdata = string.Format("{0:X2}{1:X2}{2:X2}:{3:X2}{4:X2}{5:X2}",
                                                                                    (EraseBlockStartAddress & 0xFF),
                                                                                    (EraseBlockStartAddress & 0xFF00) >> 8,
                                                                                    (EraseBlockStartAddress & 0xFF0000) >> 16,
                                                                                    (EraseBlockEndAddress & 0xFF),
                                                                                    (EraseBlockEndAddress & 0xFF00) >> 8,
                                                                                    (EraseBlockEndAddress & 0xFF0000) >> 16);
                                            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Set_EnabledAP(ref packid, ref packagecmdobjects, packagemaskdata);
                                            GlobeVariable.GBV.Globe_M[iDev].DCS.vbDecode(packid, packagecmdobjects);
                                            MyTool.Tool.ClearBuff(ref packid, ref packagecmdobjects, "");
                                        }

                                        bRet = EraseSector(i, ref strmessage);
                                        if (!bRet)
                                            break;

                                        UInt32 IC_CRC16 = 0;
                                        // The erased range is checked with a CRC16 from start to
                                        // flash end; for a block filled with 0xFF at decode,
                                        // Block_CRC16 was computed over that filler, which is what
                                        // an erased range is expected to read back.
                                        bRet = GlobeVariable.GBV.Globe_M[iDev]._Protocol_.GetRangeCRC16(tmp.StartAddress, tmp.FlashBlock_EndAddress, out IC_CRC16); // This time we only us BlockArr[i] not entire. 
                                        if (!bRet)
                                        {
                                            bRet = false;
                                            strmessage += (string.Format("Error:　Block_{0} Read CRC Timeout!!\r\n", tmp.Index));
                                        }
                                        // A read timeout and a CRC mismatch each set bRet false
                                        // and add their own message; the loop then stops.
                                        if (IC_CRC16 != tmp.Block_CRC16)
                                        {
                                            bRet = false;
                                            strmessage += (string.Format("Error:　Block_{0} CRC not match!!\r\n", tmp.Index));
                                            strmessage += (string.Format("Error:　Read CRC:0x{0:X}, Hex CRC:0x{1:X}\r\n", IC_CRC16, tmp.Block_CRC16));
                                        }
                                        if (!bRet)
                                            break;
                                    }
                                    else
                                    {
                                        // Blocks with data go through three steps in order:
                                        // SetProgramRange sets the packet size and address window,
                                        // vbDownload_V6 writes the data, vbVerify_LEGO checks the
                                        // result.
                                        bRet = SetProgramRange(i, ref strmessage);
                                        if (!bRet)
                                            break;

                                        GlobeVariable.GBV.myconsole.Write("Block_{0} Upgrade\r\n", i);
                                        bRet = vbDownload_V6(DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def.DevObject.Master, i, ref strmessage);
                                        if (!bRet)
                                            break;

                                        GlobeVariable.GBV.myconsole.Write("\r\n");

                                        bRet = vbVerify_LEGO(DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def.DevObject.Master, tmp, i, ref strmessage);
                                        if (!bRet)
                                            break;
                                    }
                                }
                            }

                            if (bRet)
                            {
                                GlobeVariable.GBV.myconsole.Write("\r\nSwitch AP Mode\r\n");
                                bRet = EndProgram(ref strmessage);
                            }
                        }
                    }
                }
            }
            return bRet;
        }

        /// <summary>
        /// Runs only when more than one IC is configured and works on CodeBlock[0] for the slaves.
        /// It downloads when the slave CRC text reports Different or the upgrade is forced, waits a
        /// delay read from the INI file and checks the CRC again. If the slave verification then
        /// fails, a slave mode switch is tried when any Multi_FWMode entry is in BL mode, and
        /// verification runs once more; the result needs both the CRC check and that verification.
        /// </summary>
        protected bool Slave_LocalUpgrade(ref string strmessage, bool bForceUpgrade)
        {
            bool bRet = true;
            if (GlobeVariable.GBV.Firmware_M[iDev].iIC_Counts > 1)
            {
                GlobeVariable.GBV.Firmware.HEX_CONTENT tmp;
                tmp = new GlobeVariable.GBV.Firmware.HEX_CONTENT();
                tmp = GlobeVariable.GBV.Firmware_M[iDev].CodeBlock[0];
                GlobeVariable.GBV.myconsole.Write("\r\n");
                GlobeVariable.GBV.myconsole.Write("\r\n================> Slave.\r\n");
                string strRTN = "";
                bool bRTN = IsVerifyCodeSame(DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def.DevObject.Slave, FirmwareUpgrade.HEX.APCode, ref strRTN);
                bool bModeCorrect = GlobeVariable.GBV.Globe_M[iDev]._Protocol_.CheckAllSlaveIC_Mode(GlobeVariable.GBV.TPStudio.FW_MODE.AP_MODE);

                // A wrong slave mode alone, without Different in the CRC text and without force,
                // skips the download and keeps the first check's result.
                if (bRTN == false || bModeCorrect == false || bForceUpgrade == true)
                {
                    //不須從IC SPI EEPROM做
                    if (strRTN.Contains("Different") || bForceUpgrade == true)
                    {
                        if (bForceUpgrade)
                            GlobeVariable.GBV.myconsole.Write("\r\n================> Slave start force upgrade.\r\n");
                        else
                            GlobeVariable.GBV.myconsole.Write("\r\n================> Slave start upgrade.\r\n");


                        // The download uses the block's Index and whatever iMaxPacketSize already
                        // holds, since SetProgramRange is not called on this path.
                        bRet = vbDownload_V6(DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def.DevObject.Slave, tmp.Index, ref strmessage);
                        if (!bRet)
                            return bRet;

                        #region "reset device resume time"
                        ThirdPartyTools.INI_Tool INI = new ThirdPartyTools.INI_Tool(GlobeVariable.GBV.ITS_Directory.FWUpgrade);
                        // The delay in seconds comes from SLAVE_RESET_DELAY under IC_2326 in the
                        // FWUpgrade INI file, with 15 as the default passed to IniReadInt, and is
                        // multiplied by 1000 for Delay_ms.
                        int t = INI.IniReadInt("IC_2326", "SLAVE_RESET_DELAY", 15);

                        GlobeVariable.GBV.myconsole.Write(string.Format("FW Reset...Wait {0} Sec and Verify Code\r\n", t));
                        MyTool.Tool.Delay_ms(t * 1000);
                        strRTN = "";
                        bRTN = IsVerifyCodeSame(DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def.DevObject.Slave, FirmwareUpgrade.HEX.APCode, ref strRTN);
                        #endregion
                    }
                }

                //check final result
                bRet &= bRTN;
                // bRet now also carries the latest CRC check, so a download that returned true
                // still fails here if the slave CRCs do not match.
                if (!bRet)
                    GlobeVariable.GBV.myconsole.Write(string.Format("\r\nCRC Fail.\r\n"));

                GlobeVariable.GBV.myconsole.Write("\r\n================> Check slave IC mode.\r\n");
                if (!vbVerify_LEGO(DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def.DevObject.Slave, tmp, tmp.Index, ref strmessage))
                {
                    // The mode switch is attempted only when at least one entry in Multi_FWMode
                    // reports BL mode.
                    int iBootNum = GlobeVariable.GBV.TPStudio.Multi_FWMode.Count(x => x.MODE == GlobeVariable.GBV.TPStudio.FW_MODE.BL_MODE);
                    if (iBootNum > 0 && GlobeVariable.GBV.TPStudio.Multi_FWMode.Count != 0)
                    {
                        #region "slave IC switch mode"
                        int packid = 0;
                        string[,] packagecmdobjects = new string[20, 2];
                        // The slave ID sent is the IC count minus one run through
                        // Transform_ALL_SLAVE_ID, paired with 0xC1 in the command data.
                        int iSlaveID = GlobeVariable.GBV.Firmware_M[iDev].iIC_Counts - 1;//second ver from 2->3

                        int[] pArrMData = new int[2];
                        pArrMData[0] = Transform_ALL_SLAVE_ID(iSlaveID);
                        pArrMData[1] = 0xC1;

                        GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetSlaveID(ref packid, ref packagecmdobjects, pArrMData);

                        GlobeVariable.GBV.Globe_M[iDev].DCS.vbDecode(packid, packagecmdobjects);
                        MyTool.Tool.ClearBuff(ref packid, ref packagecmdobjects, "");

                        int iRetryCount = 30;
                        // PollingBusy gets 30 retries, 100 and the status list {82, 80}; its
                        // result is folded into bRet together with the second verification below.
                        bRet &= GlobeVariable.GBV.Globe_M[iDev]._Protocol_.PollingBusy(ref iRetryCount, 100, new List<int>() { 82, 80 });
                        #endregion
                    }

                    GlobeVariable.GBV.myconsole.Write("\r\nAfter Slave IC switch mode.\r\n");
                    bRet &= vbVerify_LEGO(DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def.DevObject.Slave, tmp, tmp.Index, ref strmessage);
                }
            }
            return bRet;
        }

        /// <summary>
        /// Erase works on the block's StartAddress and iSectorCounts from decode; USB_BRIDGE
        /// devices use the interrupt-driven I2C variant, all others the ack-based HID variant.
        /// </summary>
        private bool EraseSector(int iCodeBlock, ref string strmessage)
        {
            if (DrariTra.USBHID.lsMain_USBDevInfo[iDev].stDeviceType == DrariTra.USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE)
                return I2C_EraseSector(iCodeBlock, ref strmessage);
            return HID_EraseSector(iCodeBlock, ref strmessage);
        }

        /// <summary>
        /// Sends one SectorErase for the whole block, then sets the wait-ack flag and waits with a
        /// timeout value of 3000; a timeout adds a message and returns false.
        /// </summary>
        private bool HID_EraseSector(int iCodeBlock, ref string strmessage)
        {
            int packid = 0;
            string[,] packagecmdobjects = new string[20, 2];
            bool bRet = true;

            UInt32 SectorStartAddr = GlobeVariable.GBV.Firmware_M[iDev].CodeBlock[iCodeBlock].StartAddress;
            int iSectorCounts = GlobeVariable.GBV.Firmware_M[iDev].CodeBlock[iCodeBlock].iSectorCounts;

            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetSectorErase(ref packid, ref packagecmdobjects, SectorStartAddr, iSectorCounts);
            GlobeVariable.GBV.Globe_M[iDev].DCS.vbDecode(packid, packagecmdobjects);
            MyTool.Tool.ClearBuff(ref packid, ref packagecmdobjects, "");

            //設為要等ACK
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetWaitAckFlag();

            int iTimeout = 3000;
            if (!GlobeVariable.GBV.Globe_M[iDev]._Protocol_.WaitAck(iTimeout, ref strmessage))
            {
                strmessage += ("Wait EraseSector Timeout!!\r\n");
                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// Arms the bridge for a falling-edge interrupt and starts listening before the erase is
        /// sent, then waits with a timeout value of 1000 and, if no interrupt comes, polls busy
        /// status up to 100 times. Only when both fail is the interrupt disabled and false
        /// returned; on success the interrupt stays set to falling edge.
        /// </summary>
        private bool I2C_EraseSector(int iCodeBlock, ref string strmessage)
        {
            int packid = 0;
            string[,] packagecmdobjects = new string[20, 2];
            bool bRet = true;

            // The erase line is added to strmessage on every call, before any result is known.
            strmessage += string.Format("Erase CodeBlock_{0}\r\n", iCodeBlock);

            // Init INT
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetBridge_INT_Status(DrariTra.Protocol.PROTOCOL_DEFAULT.GPIO_INT_TYPE.FALLING_EDGE);
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Start_ListenInterrupt(GlobeVariable.GBV.Globe.enInt_InDataType.OTHER_MODE);

            UInt32 SectorStartAddr = GlobeVariable.GBV.Firmware_M[iDev].CodeBlock[iCodeBlock].StartAddress;
            int iSectorCounts = GlobeVariable.GBV.Firmware_M[iDev].CodeBlock[iCodeBlock].iSectorCounts;

            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetSectorErase(ref packid, ref packagecmdobjects, SectorStartAddr, iSectorCounts);
            GlobeVariable.GBV.Globe_M[iDev].DCS.vbDecode(packid, packagecmdobjects);
            MyTool.Tool.ClearBuff(ref packid, ref packagecmdobjects, "");

            // Bridge FW can provide performance to verify erase sector status
            int iTimeout = 1000;
            if (!GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Wait_INT_Even(ref iTimeout))
            {
                // timeout, use 0x80 to verify busy is done or not
                int iRetry = 100;
                if (!GlobeVariable.GBV.Globe_M[iDev]._Protocol_.PollingBusy(ref iRetry, 10))
                {
                    strmessage += ("Wait EraseSector Timeout!!\r\n");
                    /*Memory will not rollback to original content if Flash Status - BUSY does not clear
                    The flash memory is busy during Write Status Register, Byte Program, Dual Byte Program,
                    Quad Byte Program, Block Erase (32 KB), Block Erase (64 KB), Sector Erase, Chip Erase, and
                    Block Protect cycle*/

                    GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetBridge_INT_Status(DrariTra.Protocol.PROTOCOL_DEFAULT.GPIO_INT_TYPE.INT_DISABLE);
                    bRet = false;
                }
            }
            return bRet;
        }

        /// <summary>
        /// V6 Download wrapper
        /// </summary>
        protected override bool vbDownload_V6(DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def.DevObject obj, int iCodeBlock, ref string strmessage)
        {
            bool bRet = true;
            // The write path follows the device type, and both variants take iMaxPacketSize, which
            // SetProgramRange sets to 2048 for a USB bridge and 1024 otherwise; a failure is
            // reported to both strmessage and the console.
            if (DrariTra.USBHID.lsMain_USBDevInfo[iDev].stDeviceType == DrariTra.USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE)
                bRet = I2C_StartProgramCode(iCodeBlock, iMaxPacketSize, ref strmessage);
            else
                bRet = HID_StartProgramCode(iCodeBlock, iMaxPacketSize, ref strmessage);
            if (!bRet)
            {
                strmessage += (string.Format("CodeBlock_[{0}] Program Code Failure!\r\n", iCodeBlock));
                GlobeVariable.GBV.myconsole.Write("CodeBlock_[{0}] Program Code Failure!\r\n", iCodeBlock);
            }

            return bRet;
        }


        /// <summary>
        /// 只有在CMD7_C2 W_M , Mask 有設定的使用
        /// </summary>
        /// <param name="iCodeBlock"></param>
        /// <param name="inputDataSize"></param>
        /// <param name="strErrCode"></param>
        /// <returns></returns>
        protected bool I2C_StartProgramCode(int iCodeBlock, int inputDataSize, ref string strErrCode)
        {
            // Ack mode is off for the whole transfer and turned back on only after the last chunk;
            // the INT Time Out path returns with ack mode still off and the interrupt disabled.
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Switch_AckMode(false);

            int senddatasize = 0;
            bool bRet = true;

            // Init INT
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetBridge_INT_Status(DrariTra.Protocol.PROTOCOL_DEFAULT.GPIO_INT_TYPE.FALLING_EDGE);
            // Listening starts before the first write, so the interrupt that follows each chunk
            // can be caught.
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Start_ListenInterrupt(GlobeVariable.GBV.Globe.enInt_InDataType.OTHER_MODE);

            int iTimeOut = 0;

            // i is the byte offset into the block's OneBlockData where the next WriteData call
            // starts.
            UInt32 i = 0;

            int packid = 0;
            string[,] packagecmdobjects = new string[20, 2];

            do
            {
                GlobeVariable.GBV.Globe_M[iDev].IntFlag = false;
                // WriteData is given the block, offset i and inputDataSize and reports
                // senddatasize, which is the only thing that advances i.
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.WriteData(ref packid, ref packagecmdobjects, iCodeBlock, (int)i, inputDataSize, ref senddatasize);
                GlobeVariable.GBV.Globe_M[iDev].DCS.vbDecode(packid, packagecmdobjects);
                MyTool.Tool.ClearBuff(ref packid, ref packagecmdobjects, "");

                // Wait Ack

                // 目前測試Slave 2326 外接IC需較長時間 ，原先設2000
                // 新版Node在2780 偶爾會跳"Cmd Format Error!"：因為RC clock造成
                // 目前賦予值是根據最壞情況100ms來算
                iTimeOut = 1000;
                // Waits for the chunk interrupt with a timeout value of 1000, then falls back to
                // polling busy status up to 100 times; only when both fail does the transfer stop.
                if (!GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Wait_INT_Even(ref iTimeOut))
                {
                    //瞬間BL無法Reply interrupt，用polling Busy
                    int iRetry = 100;
                    if (!GlobeVariable.GBV.Globe_M[iDev]._Protocol_.PollingBusy(ref iRetry, 10))
                    {
                        strErrCode += "INT Time Out\r\n";
                        GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetBridge_INT_Status(DrariTra.Protocol.PROTOCOL_DEFAULT.GPIO_INT_TYPE.INT_DISABLE);
                        return false;
                    }
                }

                i += (UInt32)senddatasize;
                // The loop ends once i reaches the block length, e.g. length 5000 with reported
                // sizes 2048, 2048 and 904 stops after the third chunk, printing 40%, 81% and
                // 100%.
                bRet = (i >= GlobeVariable.GBV.Firmware_M[iDev].CodeBlock[iCodeBlock].OneBlockData.Length) ? false : true;

                // 21年4月用大片想新增Turning韌體，由於傳輸量和速度改善，所以有不斷顯示％的出現
                long SendRatio = (long)(((ulong)i * 100) / (((ulong)GlobeVariable.GBV.Firmware_M[iDev].CodeBlock[iCodeBlock].OneBlockData.Count())));
                // Console.Write adds no line break, so the percentages run together on one line
                // until the newline written after the loop.
                Console.Write(string.Format("{0}%", SendRatio.ToString()));
            } while (bRet);

            Console.Write(string.Format("\n"));
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetBridge_INT_Status(DrariTra.Protocol.PROTOCOL_DEFAULT.GPIO_INT_TYPE.INT_DISABLE);
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Switch_AckMode(true);
            return true;
        }

        /// <summary>
        /// Same offset loop as the I2C variant, but each chunk sets the wait-ack flag before
        /// writing and calls WaitAck with 1000 after; with no ack, PollingBusy with 30 retries, 100
        /// and status {80} decides whether to go on. Progress goes to a local Console_Ctrl, and the
        /// method returns true only after the whole block is sent.
        /// </summary>
        protected bool HID_StartProgramCode(int iCodeBlock, int inputDataSize, ref string strErrCode)
        {
            int senddatasize = 0;
            bool bRet = true;
            int packid = 0;
            string[,] packagecmdobjects = new string[20, 2];
            UInt32 i = 0;
            MyTool.Console_Ctrl myconsole = new MyTool.Console_Ctrl(false, null, true);

            do
            {
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetWaitAckFlag();
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.WriteData(ref packid, ref packagecmdobjects, iCodeBlock, (int)i, inputDataSize, ref senddatasize);
                GlobeVariable.GBV.Globe_M[iDev].DCS.vbDecode(packid, packagecmdobjects);
                MyTool.Tool.ClearBuff(ref packid, ref packagecmdobjects, "");

                // Wait Ack
                // 目前測試Slave 2326 外接IC需較長時間 ，原先設2000
                // 新版Node在2780 偶爾會跳"Cmd Format Error!"：因為RC clock造成
                // 目前賦予值是根據最壞情況100ms來算
                int iTimeOut = 1000;
                bRet = GlobeVariable.GBV.Globe_M[iDev]._Protocol_.WaitAck(iTimeOut, ref strErrCode);
                if (!bRet)
                {
                    int iRetry = 30;
                    bRet = GlobeVariable.GBV.Globe_M[iDev]._Protocol_.PollingBusy(ref iRetry, 100, new List<int>() { 80 });
                    if (!bRet)
                    {
                        strErrCode += (string.Format("Polling busy Time Out!!\n"));
                        return false;
                    }
                }

                i += (UInt32)senddatasize;
                bRet = (i >= GlobeVariable.GBV.Firmware_M[iDev].CodeBlock[iCodeBlock].OneBlockData.Length) ? false : true;

                long SendRatio = (long)(((ulong)i * 100) / ((ulong)GlobeVariable.GBV.Firmware_M[iDev].CodeBlock[iCodeBlock].OneBlockData.Length));
                myconsole.Write(string.Format("{0}%", SendRatio.ToString()));
            } while (bRet);
            return true;
        }

        /// <summary>
        /// Returns true without any device call for an empty block; otherwise it fails when no USB
        /// device is listed, sets the inherited iMaxPacketSize (2048 for a USB bridge, 1024
        /// otherwise) that vbDownload_V6 uses next, and sends the ready-program package.
        /// </summary>
        private bool SetProgramRange(int iBlockIndex, ref string strmessage)
        {
            double iDataSize = GlobeVariable.GBV.Firmware_M[iDev].CodeBlock[iBlockIndex].BlockSize;
            if (iDataSize == 0)
            {
                return true;
            }


            // 尚未顯卡 - 斷訊有可能發生
            if (DrariTra.USBHID.lsMain_USBDevInfo.Count < 1)
                return false;

            iMaxPacketSize = (DrariTra.USBHID.lsMain_USBDevInfo[iDev].stDeviceType == DrariTra.USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE) ? 2048 : 1024;

            Int16 iPackageCounts = System.Convert.ToInt16(Math.Ceiling((double)iDataSize / iMaxPacketSize));
            bool bRet = SetReadyProgram(iBlockIndex, iMaxPacketSize);

            if (!bRet)
                strmessage += string.Format("[{0}] Set Ready Program Fail!\r\n", DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def.DevObject.Master);

            return bRet;
        }

        /// <summary>
        /// Sets the single packet length and queues a 5 ms delay and an enable range from the
        /// block's start to its real-data end, in the same low-byte-first format as the mode-switch
        /// masks but without subtracting 2; the result is that of vbDecode.
        /// </summary>
        private bool SetReadyProgram(int iBlockIndex, int inDataSize)
        {
            int packid = 0;
            string[,] packagecmdobjects = new string[20, 2];
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Set_SinglePacketLength(inDataSize);
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Set_Delay_ms(ref packid, ref packagecmdobjects, "5");

            UInt32 StartAddress = GlobeVariable.GBV.Firmware_M[iDev].CodeBlock[iBlockIndex].StartAddress;
            UInt32 EndAddress = GlobeVariable.GBV.Firmware_M[iDev].CodeBlock[iBlockIndex].HexRealData_EndAddress;
            string MaskData = string.Format("{0:X2}{1:X2}{2:X2}:{3:X2}{4:X2}{5:X2}",
                                (StartAddress & 0xFF),
                                (StartAddress & 0xFF00) >> 8,
                                (StartAddress & 0xFF0000) >> 16,
                                (EndAddress & 0xFF),
                                (EndAddress & 0xFF00) >> 8,
                                (EndAddress & 0xFF0000) >> 16);

            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Set_EnabledAP(ref packid, ref packagecmdobjects, MaskData);

            return GlobeVariable.GBV.Globe_M[iDev].DCS.vbDecode(packid, packagecmdobjects);
        }


        /// <summary>
        /// 讀IC所有CodeBlock的CRC16
        /// </summary>
        /// <returns></returns>
        private List<uint> Read_IC_All_CRC16(ref string strmessage)
        {

            // One CRC16 is read per CodeBlock in list order, so index i of the result belongs to
            // CodeBlock[i]; empty blocks are read over their whole flash range, others over their
            // real data only.
            List<UInt32> CRC_Arry = new List<UInt32>();
            UInt32 RangeStart = 0;
            UInt32 RangeEnd = 0;
            UInt32 result;
            foreach (GlobeVariable.GBV.Firmware.HEX_CONTENT tmp in GlobeVariable.GBV.Firmware_M[iDev].CodeBlock)
            {
                if (tmp.BlockSize == 0)
                {
                    RangeStart = tmp.StartAddress;
                    RangeEnd = tmp.FlashBlock_EndAddress;
                }
                else
                {
                    RangeStart = tmp.StartAddress;
                    RangeEnd = tmp.HexRealData_EndAddress;
                }
                // result starts at 0 for each block, and the list gets one entry per block
                // whatever the read returns.
                result = 0;
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.GetRangeCRC16(RangeStart, RangeEnd, out result);
                CRC_Arry.Add(result);
            }

            return CRC_Arry;
        }
        /// <summary>
        /// Sets bNeedUpgrade on each CodeBlock by comparing CRC_Arry[i] with its Block_CRC16 and
        /// returns true only when all match; CRC_Arry needs at least as many entries as CodeBlock.
        /// When SenTest_M[iDev].bRunningStatus is set, only differing blocks are appended to
        /// strmessage; otherwise every block's line goes to the console and strmessage is left as
        /// it was.
        /// </summary>
        private bool CheckBlockNeedUpgrade(List<UInt32> CRC_Arry, ref string strmessage)
        {
            int iBlockCounts = GlobeVariable.GBV.Firmware_M[iDev].CodeBlock.Count;
            bool bRet = true;
            for (int i = 0; i < iBlockCounts; i++)
            {
                GlobeVariable.GBV.Firmware.HEX_CONTENT tmp;
                tmp = new GlobeVariable.GBV.Firmware.HEX_CONTENT();
                tmp = GlobeVariable.GBV.Firmware_M[iDev].CodeBlock[i];
                if (CRC_Arry[i] == tmp.Block_CRC16)
                {
                    tmp.bNeedUpgrade = false;
                }
                else
                {
                    tmp.bNeedUpgrade = true;
                    bRet = false;
                }

                string CRC_Diff = (tmp.bNeedUpgrade) ? "Different" : "Same";

                if (GlobeVariable.GBV.SenTest_M[iDev].bRunningStatus)
                {
                    if (tmp.bNeedUpgrade)
                        strmessage += string.Format("\r\nBlock_{0} CRC : IC = 0x{1:X4}, Hex = 0x{2:X4} ( {3} )", i, CRC_Arry[i], tmp.Block_CRC16, CRC_Diff);
                }
                else
                    GlobeVariable.GBV.myconsole.Write("\r\nBlock_{0} CRC : IC = 0x{1:X4}, Hex = 0x{2:X4} ( {3} )", i, CRC_Arry[i], tmp.Block_CRC16, CRC_Diff);

                // The updated copy is written back so the flag stays in CodeBlock whatever kind of
                // type HEX_CONTENT is; Master_LocalUpgrade counts these flags right after this
                // method returns.
                GlobeVariable.GBV.Firmware_M[iDev].CodeBlock[i] = tmp;


            }

            return bRet;
        }
    }
}
