/*
 * Loads Intel HEX firmware images into per-device global state and drives a device through mode
 * switching, verification and USB re-enumeration. DecodeIntelHex, reached through vbDecodeFile,
 * parses the file into two CodeBlock entries, an AP block and a data block. Each entry carries the
 * CRC16 and byte-sum signatures that the signature getters, verification and format checks use.
 * Transport-specific steps such as BeginProgram, EndProgram, the downloads and LocalUpgrade
 * dispatch to virtual hooks whose base versions return fixed values, so subclasses supply the real
 * work. State lives in global tables indexed by the device index given to the constructor, so a
 * file must be decoded for that index before Switch_FW_Mode, the signature getters or
 * vbCheckFWFormat read CodeBlock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Collections;
using System.Diagnostics;
using System.ComponentModel;
using DrariTra;
using DrariTra.Protocol;

namespace DevInterface
{
    public class FirmwareUpgrade
    {
        public enum BIT
        {
            _0,
            _1,
            _2,
            _3,
            _4,
            _5,
            _6,
            _7,
        }

        /// <summary>
        /// Each value is also used as an index into CodeBlock. DecodeIntelHex adds the AP block
        /// first, so APCode selects entry 0, and the data block second, so DataCode selects entry
        /// 1.
        /// </summary>
        public enum HEX
        {
            [Description("0001b")]
            APCode = 0,
            [Description("0010b")]
            DataCode = 1,
            [Description("0011b")]
            Both = 2
        }

        /// <summary>
        /// Chooses which stored block signature the GetHexCodeSignature methods return: CRC picks
        /// Block_CRC16, and Checksum picks the plain byte sum Block_Checksum.
        /// </summary>
        public enum SignatureType
        {
            Checksum,
            CRC
        }

        /// <summary>
        /// Index of this device in the global per-device tables (Firmware_M, Globe_M,
        /// USBHID.lsMain_USBDevInfo). Members that touch device state reach it through this index,
        /// and the constructor sets it without a range check.
        /// </summary>
        private int iDev = -1;                                                //Device ID
        /// <summary>
        /// Bytes per transfer, used by SetProgramRange to turn a block size into a packet count;
        /// protected so subclasses can change it.
        /// </summary>
        protected int iMaxPacketSize = 64;                                     //USB封包大小

        public FirmwareUpgrade(int inIndex)
        {
            iDev = inIndex;
        }

        public void openDlg_Init() { }

        /// <summary>
        /// Delegates to LocalUpgrade with the same arguments. The base LocalUpgrade returns false,
        /// so a subclass must override it for an upgrade to run.
        /// </summary>
        public bool UpgradeAction(ref string strmessage, bool bForceUpgrade, bool bFW_CheckOnly)
        {
            if(GlobeVariable.GBV.TPStudio.Domin_Selected != 0)
            {
                return LocalUpgrade(ref strmessage, bForceUpgrade, bFW_CheckOnly);
            }

            return LocalUpgrade(ref strmessage, bForceUpgrade, bFW_CheckOnly);
        }

        protected virtual bool LocalUpgrade(ref string strmessage, bool bForceUpgrade, bool bFW_CheckOnly)
        {
            bool bRet = false;
            return bRet;
        }

        /// <summary>
        /// Builds a bit mask with one set bit per slave, bit 0 for the first. Zero or negative
        /// counts return 0, which is the same as an empty mask.
        /// </summary>
        protected int Transform_ALL_SLAVE_ID(int iSlaveCnts)
        {            
            int iAll_Slave = 0;

            if(iSlaveCnts <= 0)
            {
                return 0;
            }

            // Example: 3 slaves add 1, 2 and 4, giving 7 (binary 111).
            for (int i = 0; i < iSlaveCnts; i++)
            {
                // Each slave adds its own bit, so n slaves give the mask 2^n - 1.
                iAll_Slave += 1 << i;
            }

            return iAll_Slave;
        }

        /// <summary>
        /// Picks the transport-specific start step. The global HID-over-I2C setting is checked
        /// first and wins over the device type; otherwise a USB_BRIDGE device uses the I2C variant
        /// and any other type uses the HID variant. The base hooks all return false.
        /// </summary>
        protected virtual bool BeginProgram(ref string strmessage)
        {
            if(GlobeVariable.GBV.BridgeSettings.bIsHID_Over_I2C)
            {
                return HID_OVER_I2C_BeginProgram(ref strmessage);
            }

            if (USBHID.lsMain_USBDevInfo[iDev].stDeviceType == USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE)
            {
                return I2C_BeginProgram(ref strmessage);
            }
            else
            {
                return HID_BeginProgram(ref strmessage);
            }
        }

        protected virtual bool HID_OVER_I2C_BeginProgram(ref string strmessage)
        {
            return false;
        }

        protected virtual bool HID_BeginProgram(ref string strmessage)
        {
            return false;
        }

        protected virtual bool I2C_BeginProgram(ref string strmessage)
        {
            return false;
        }

        /// <summary>
        /// Uses the same selection order as BeginProgram, so start and end use the same transport
        /// as long as the global setting and device type don't change in between. Not virtual
        /// itself; subclasses change behaviour through the three hooks.
        /// </summary>
        protected bool EndProgram(ref string strmessage)
        {
            if(GlobeVariable.GBV.BridgeSettings.bIsHID_Over_I2C)
            {
                return HID_OVER_I2C_EndProgram(ref strmessage);
            }

            if (USBHID.lsMain_USBDevInfo[iDev].stDeviceType == USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE)
            {
                return I2C_EndProgram(ref strmessage);
            }
            else
            {
                return HID_EndProgram(ref strmessage);
            }
        }

        protected virtual bool HID_OVER_I2C_EndProgram(ref string strmessage)
        {
            return false;
        }

        protected virtual bool I2C_EndProgram(ref string strmessage)
        {
            return false;
        }

        protected virtual bool HID_EndProgram(ref string strmessage)
        {
            return false;
        }

        /// <summary>
        /// Packet count is BlockSize divided by iMaxPacketSize, rounded up: a 130-byte block at 64
        /// bytes per packet gives 3. Returns true for any block; a HexCodeType index beyond
        /// CodeBlock throws instead.
        /// </summary>
        protected bool SetProgramRange(HEX HexCodeType, ref string strmessage)
        {
            Convert.ToInt16(Math.Ceiling((double)GlobeVariable.GBV.Firmware_M[iDev].CodeBlock[(int)HexCodeType].BlockSize / (double)iMaxPacketSize));                                     
            return true;

        }

        /// <summary>
        /// Download hooks for the V3 and V6 paths; the base versions report success without
        /// transferring anything.
        /// </summary>
        protected virtual bool vbDownload_V3(PROTOCOL_DEFAULT.CMD_Def.DevObject Obj, HEX HexCodeType, ref string strmessage) { return true; }

        protected virtual bool vbDownload_V6(PROTOCOL_DEFAULT.CMD_Def.DevObject Obj, int iCodeBlock, ref string strmessage) { return true; }

        /// <summary>
        /// Checks flashed firmware against the decoded hex. For the master, it compares a CRC16
        /// read from the device with Block.Block_CRC16 and records the outcome in DIE_ID_INFO. For
        /// slaves, it reads each IC's firmware mode and requires AP_MODE. DIE_ID_INFO gains one
        /// entry per master check and is not cleared here.
        /// </summary>
        public bool vbVerify_LEGO(PROTOCOL_DEFAULT.CMD_Def.DevObject obj, GlobeVariable.GBV.Firmware.HEX_CONTENT Block, int iCodeBlock, ref string strmessage)
        {
            // The master counts as a single IC. Any other object uses the IC count stored with the
            // decoded firmware, which must exceed 1 for the slave path to run.
            int iSlaveCnts = (obj.Equals(PROTOCOL_DEFAULT.CMD_Def.DevObject.Master)) ? 1 : GlobeVariable.GBV.Firmware_M[iDev].iIC_Counts;
            bool bRet = true;

            if (obj.Equals(PROTOCOL_DEFAULT.CMD_Def.DevObject.Master))
            {
                string strCheckResult = "";
                uint uiFLASH_CRC = 0;
                
                // The device computes this CRC over its programmed range. The comparison value
                // comes from DecodeIntelHex, which passes the block length minus two as the CRC
                // range.
                uiFLASH_CRC = GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Direct_GetRangeCRC16();
                                
                if(uiFLASH_CRC != Block.Block_CRC16)
                {
                    strCheckResult = "Fail";

                    // On a mismatch the entry has iBitNum 1 and IsNeedUpgrade true; on a match,
                    // below, it has IsNeedUpgrade false.
                    GlobeVariable.GBV.Firmware_M[iDev].DIE_ID_INFO.Add(new GlobeVariable.GBV.Firmware._DIE_ID_INFO_()
                    {
                        iBitNum = 1,
                        IsNeedUpgrade = true
                    });
                    
                }
                else
                {
                    bRet = true;
                    strCheckResult = "Success";

                    GlobeVariable.GBV.Firmware_M[iDev].DIE_ID_INFO.Add(new GlobeVariable.GBV.Firmware._DIE_ID_INFO_()
                    {
                        iBitNum = 1,
                        IsNeedUpgrade = false
                    });
                }

                GlobeVariable.GBV.myconsole.Write(string.Format("Block_{0} CRC : IC = 0x{1:X4}, Hex = 0x{2:X4} ( {3} )\r\n", iCodeBlock, uiFLASH_CRC, Block.Block_CRC16, strCheckResult));

            }

            else if (iSlaveCnts > 1)
            {
                int[] iData;

                // iData is read as pairs of ints, and only the even-index value of each pair is
                // used, as a firmware mode. Multi_FWMode is cleared first so it holds only this
                // call's results.
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Get_Multi_FWMode_Check(out iData); //Verify Multi Mode
                GlobeVariable.GBV.TPStudio.Multi_FWMode.Clear();


                // The first pair is skipped, so entries come from i = 2, 4 and so on. Example: six
                // values give entries from iData[2] and iData[4]. An odd length is also fine
                // because only iData[i] is read.
                for (int i = 0; i < iData.Length; i += 2)
                {
                    if (i != 0)
                    {
                        GlobeVariable.GBV.TPStudio._IC_STATUS_ tmp_IC;

                        tmp_IC = new GlobeVariable.GBV.TPStudio._IC_STATUS_();
                        tmp_IC.ObjType = (i == 0) ? PROTOCOL_DEFAULT.CMD_Def.DevObject.Master : PROTOCOL_DEFAULT.CMD_Def.DevObject.Slave;
                        tmp_IC.MODE = (GlobeVariable.GBV.TPStudio.FW_MODE)iData[i];

                        GlobeVariable.GBV.myconsole.Write(string.Format("[{0}] MODE : {1}\r\n", tmp_IC.ObjType, tmp_IC.MODE));

                        // One IC outside AP_MODE makes the whole check return false, but the loop
                        // continues, so the remaining ICs are still logged and stored.
                        if (tmp_IC.MODE != GlobeVariable.GBV.TPStudio.FW_MODE.AP_MODE)
                        {
                            bRet = false;
                        }                        
                        GlobeVariable.GBV.TPStudio.Multi_FWMode.Add(tmp_IC);
                    }
                }

            }
            else
            {
                // Reached for a non-master object when the stored IC count is 1 or less; the
                // message shows that count minus one.
                strmessage += string.Format("Slave IC Counts Wrong! : {0}\r\n", iSlaveCnts - 1);
                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// Default verify hooks: nothing is compared, FWVerifyCode is set to null and the result is
        /// false.
        /// </summary>
        public virtual bool IsVerifyCodeSame(PROTOCOL_DEFAULT.CMD_Def.DevObject obj, HEX HexCodeType, ref string strmessage) { return false; }

        protected virtual bool CompareVerifyCode(int iIC_Counts, long HexVerifyCode, HEX _Hex, out int[] FWVerifyCode) {
            FWVerifyCode = null;
            return false;
        }

        /// <summary>
        /// Resolves the hex path and picks a decoder. The name SampleCode.Resources skips the path
        /// and existence checks, and DecodeIntelHex then reads the stream already held in
        /// Firmware_M[iDev].srHex. Otherwise, false is returned when the file is missing or its
        /// extension is not .hex, compared case-insensitively.
        /// </summary>
        public bool vbDecodeFile(bool bPreloadHex, int iTargetMCU, string strHexPath , ref string strErrorMSG)
        {
            bool bRet = false;

            if(strHexPath != "SampleCode.Resources")
            {
                if (!Path.IsPathRooted(strHexPath))
                {
                    // Relative paths are joined to the tool directory by plain string
                    // concatenation, so Tool_CurrentDirectory needs its trailing separator for the
                    // result to point at the file.
                    strHexPath = GlobeVariable.GBV.ITS_Directory.Tool_CurrentDirectory + strHexPath;
                }

                if (strHexPath == "" || !File.Exists(strHexPath))
                {
                    strErrorMSG += "File not Exist!\r\n";
                    strErrorMSG += string.Format("Path : {0}\r\n", strHexPath);
                    GlobeVariable.GBV.myconsole.Write("\nHex File Path : {0}\r\n", strHexPath);
                    Console.ForegroundColor = ConsoleColor.Red;
                    GlobeVariable.GBV.myconsole.Write("File not Exist!\r\n");
                    Console.ForegroundColor = ConsoleColor.White;
                    return bRet;
                }
            }
            
            // When disconnected, a preload first reads the mode word from the file to pick the V6
            // decoder or this one. Connected devices, non-preload calls and the embedded resource
            // always use this decoder.
            if(GlobeVariable.GBV.TPStudio.NowDevStatus == GlobeVariable.GBV.TPStudio.DevStatus.Connected || bPreloadHex == false || strHexPath == "SampleCode.Resources")
            {
                if (Path.GetExtension(strHexPath).ToLower() == ".hex" || strHexPath == "SampleCode.Resources")
                {
                    bRet = DecodeIntelHex(iTargetMCU, strHexPath, ref strErrorMSG);
                }
            }
            else
            {
                //非連線狀態下的Preload HEX 
                int iIC_MODE = 0;

                // Offline_PreloadHex scans the first data records of the file for a two-byte mode
                // value and returns 0 when none is found.
                iIC_MODE = Offline_PreloadHex(strHexPath, ref strErrorMSG);

                if (Path.GetExtension(strHexPath).ToLower() == ".hex")
                {
                    // A mode value defined in V6_MCU routes decoding to the V6 upgrader of device
                    // 0, passing the mode as its first argument. Any other value falls back to
                    // this class's decoder with the caller's iTargetMCU.
                    if(Enum.IsDefined(typeof(GlobeVariable.GBV.V6_MCU),iIC_MODE))
                    {
                        bRet = GlobeVariable.GBV.Globe_M[0]._V6_FirmwareUpgrade_.DecodeIntelHex(iIC_MODE, strHexPath, ref strErrorMSG);
                    }
                    else
                    {
                        bRet = DecodeIntelHex(iTargetMCU, strHexPath, ref strErrorMSG);
                    }                                        
                }
            }

            return bRet;
        }

        /// <summary>
        /// Pre-scan used before a device is connected. It records the address from a 0xAC record
        /// and collects up to eight data records into dicHexMapping, keyed by full address. The
        /// reader is disposed only after the loop ends normally.
        /// </summary>
        private void ParseHEX_Mapping(string strHexPath, ref Dictionary<uint, string> dicHexMapping, out uint MemoryMapping_Addr)
        {
            uint u32SubBlockAddr = 0;
            string strOneLine = null;
            int MinimumData = 128;
            StreamReader srSourceStream = new StreamReader(strHexPath);
            MemoryMapping_Addr = 0;

            while ((strOneLine = srSourceStream.ReadLine()) != null)
            {
                // Fields follow the Intel HEX layout after the leading colon: characters 1-2 give
                // the data byte count, 3-6 the 16-bit address and 7-8 the record type, and data
                // starts at character 9.
                byte? bBlockSize = MyTool.Tool.StringToByte(strOneLine.Substring(1, 2));
                uint u32StartAddress = Convert.ToUInt32(strOneLine.Substring(3, 4), 16);
                byte? bType = MyTool.Tool.StringToByte(strOneLine.Substring(7, 2));

                if (bType == 0xAD)
                {
                    continue;
                }

                // The data of a 0xAC record is the mapping address. Records found before it are
                // compared against the initial 0, so they all pass the address filter below.
                if (bType == 0xAC)
                {
                    MemoryMapping_Addr = Convert.ToUInt32(strOneLine.Substring(9, (int)bBlockSize * 2), 16);
                    continue;
                }

                if (bType == 0x04)
                {
                    // Extended linear address record: its value becomes the upper 16 bits (0x0001
                    // gives 0x00010000), which are OR-ed with each following record's address.
                    u32SubBlockAddr = Convert.ToUInt32(strOneLine.Substring(9, (int)bBlockSize * 2), 16) << 16;
                    continue;
                }

                if (bType == 0x01)
                {
                    break;
                }

                //Record Data 
                if (bType == 0)
                {
                    // The cap is 128 / 16 = 8 entries and is checked before adding, so at most
                    // eight records are kept and scanning stops at the next data record. An
                    // end-of-file record (type 01) also stops the scan.
                    if (dicHexMapping.Count >= MinimumData / 16)
                    {
                        break;
                    }

                    // Records below the mapping address are skipped, comparing the full record
                    // address including the upper part.
                    if ((u32SubBlockAddr | u32StartAddress) >= MemoryMapping_Addr)
                    {
                        dicHexMapping.Add(u32SubBlockAddr | u32StartAddress, strOneLine.Substring(9, (int)bBlockSize * 2));
                    }                   
                }
            }

            srSourceStream.Dispose();
        }

        /// <summary>
        /// Finds the two-byte value stored six bytes past the 0xAC mapping address, the same
        /// position DecodeIntelHex reads as the MCU code of the hex info area.
        /// </summary>
        private int Offline_PreloadHex(string strHexPath, ref string strErrorMSG)
        {
            Dictionary<uint, string> dicHexMapping = new Dictionary<uint, string>();
            uint MemoryMapping_Addr = 0;

            ParseHEX_Mapping(strHexPath, ref dicHexMapping, out MemoryMapping_Addr);

            // Key is a character offset into a record's hex text and Value is the byte address to
            // find. Offset 12 is byte 6, which matches MemoryMapping_Addr + 6 only when the
            // covering record starts at the mapping address.
            KeyValuePair<int, uint> kvpPrgPcAddress = new KeyValuePair<int, uint>(12, MemoryMapping_Addr + 6);

            //Data Mapping 
            foreach (KeyValuePair<uint, string> kvKeyPair in dicHexMapping)
            {
                uint u32DataStartAddr = kvKeyPair.Key;
                uint u32DataEndAddr = u32DataStartAddr + 16;
                uint u32PrgPc = kvpPrgPcAddress.Value;

                // Each record is treated as spanning 16 bytes. Example: mapping address 0x1000
                // gives target 0x1006, which lies in the record keyed 0x1000 (0x1000 to 0x100F).
                if (u32PrgPc >= u32DataStartAddr && u32PrgPc < u32DataEndAddr)
                {
                    //Key = AddressIndex , Value = Mapping Address
                    string strpReserveFWMode = kvKeyPair.Value.Substring(kvpPrgPcAddress.Key, 4);
                    // Four hex characters are two bytes, read little-endian per the HEX_TYPE flag,
                    // the same low-first order DecodeIntelHex uses for bytes 6 and 7.
                    int reFWMode = MyTool.Tool.HexToInt(strpReserveFWMode, MyTool.HEX_TYPE.LITTLE_ENDIAN);

                    return reFWMode;

                }
            }

            // Returned when no collected record contains the target address; the caller checks it
            // with Enum.IsDefined like any other mode.
            return 0;
        }


        /// <summary>
        /// Returns the CRC16 or byte-sum signature of the block selected by HexType. A DataCode
        /// request returns 0 when CodeBlock holds a single entry. Other requests index CodeBlock
        /// directly, so a file must have been decoded first.
        /// </summary>
        public uint GetHexCodeSignature(SignatureType iType , HEX HexType)
        {
            if (iType == SignatureType.CRC)
            {
                if (((HexType == HEX.DataCode) && (GlobeVariable.GBV.Firmware_M[iDev].CodeBlock.Count == 1)))
                {
                    return 0;
                }
            }
            else
            {
                if (((HexType == HEX.DataCode) && (GlobeVariable.GBV.Firmware_M[iDev].CodeBlock.Count == 1)))
                {
                    return 0;
                }
            }

            // The checksum is stored as an int sum of bytes and cast to uint here; the CRC is
            // returned as stored.
            return (iType == SignatureType.CRC) ? GlobeVariable.GBV.Firmware_M[iDev].CodeBlock[(int)HexType].Block_CRC16 :
                    (uint)GlobeVariable.GBV.Firmware_M[iDev].CodeBlock[(int)HexType].Block_Checksum;
        }

        /// <summary>
        /// Lists every decoded block as an address-range label plus the chosen signature. An 8 KB
        /// block starting at 0 is labelled 0x0~0x1FFF. Returns null, not an empty list, when fewer
        /// than two blocks exist.
        /// </summary>
        public List<KeyValuePair<string, uint>> GetHexCodeSignature_Data(SignatureType iType)
        {
            List<KeyValuePair<string, uint>> KeyPair = new List<KeyValuePair<string, uint>>();
            KeyValuePair<string, uint> DataKeyPair;
            KeyValuePair<string, uint> CheckSumKeyPair;

            if (GlobeVariable.GBV.Firmware_M[iDev].CodeBlock.Count < 2)
            {
                return null;
            }

            foreach (GlobeVariable.GBV.Firmware.HEX_CONTENT HexBlock in (GlobeVariable.GBV.Firmware_M[iDev].CodeBlock))
            {
                if (iType == SignatureType.CRC)
                {
                    // A block with no bytes, such as the data block of a file without tuning code,
                    // labels its range with FlashBlock_EndAddress instead of the end of its real
                    // hex data.
                    if (HexBlock.BlockSize == 0)
                    {
                        DataKeyPair = new KeyValuePair<string, uint>(
                            string.Format("0x{0:X}~0x{1:X}", HexBlock.StartAddress, HexBlock.FlashBlock_EndAddress),
                            HexBlock.Block_CRC16
                        );
                    }
                    else
                    {
                        DataKeyPair = new KeyValuePair<string, uint>(
                            string.Format("0x{0:X}~0x{1:X}", HexBlock.StartAddress, HexBlock.HexRealData_EndAddress),
                            HexBlock.Block_CRC16
                        );
                    }

                    KeyPair.Add(DataKeyPair);

                }
                else
                {
                    if (HexBlock.BlockSize == 0)
                    {
                        CheckSumKeyPair = new KeyValuePair<string, uint>(
                            string.Format("0x{0:X}~0x{1:X}", HexBlock.StartAddress, HexBlock.FlashBlock_EndAddress),
                            (uint)HexBlock.Block_Checksum
                        );
                    }
                    else
                    {
                        CheckSumKeyPair = new KeyValuePair<string, uint>(
                            string.Format("0x{0:X}~0x{1:X}", HexBlock.StartAddress, HexBlock.HexRealData_EndAddress),
                            (uint)HexBlock.Block_Checksum
                        );
                    }

                    KeyPair.Add(CheckSumKeyPair);
                    
                }
            }

            return KeyPair;
        }

        /// <summary>
        /// Enables AP access, inserts a delay, then requests SelectMode. The three calls share iRet
        /// and strRet, which DCS.vbDecode evaluates afterwards and ClearBuff resets. CodeBlock[0]
        /// must exist, so a hex file must be decoded first or the opening reads throw.
        /// </summary>
        public virtual bool Switch_FW_Mode(GlobeVariable.GBV.TPStudio.FW_MODE SelectMode, ref string strmessage, int iCodeBlock = 0)
        {
            int iRet = 0;
            string[,] strRet = new string[20, 2];
            uint u32StartAddress = GlobeVariable.GBV.Firmware_M[iDev].CodeBlock[0].StartAddress;
            uint u32EndAddress = GlobeVariable.GBV.Firmware_M[iDev].CodeBlock[0].HexRealData_EndAddress;

            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Set_EnabledAP(ref iRet, ref strRet, "");
            // The kernel version is two bytes, Ver1 high and Ver0 low: Ver1 0x23 and Ver0 0x12
            // give 0x2312.
            int ICFW_ver = (GlobeVariable.GBV.Globe_M[iDev]._Protocol_.GetVal(PROTOCOL_DEFAULT.CMD_Def.enum_VERSION.MCU_Kernel_Ver1) << 8)
                            + GlobeVariable.GBV.Globe_M[iDev]._Protocol_.GetVal(PROTOCOL_DEFAULT.CMD_Def.enum_VERSION.MCU_Kernel_Ver0);
            // These two kernel versions get a 1000 ms delay before the mode switch, and all others
            // get 100 ms. The same pair also selects a different firmware-version location in
            // DecodeIntelHex.
            if (ICFW_ver == 0x2312 || ICFW_ver == 0x2315)
            {
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Set_Delay_ms(ref iRet, ref strRet, "1000");
            }
            else
            {
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Set_Delay_ms(ref iRet, ref strRet, "100");
            }
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Set_FW_Mode(SelectMode, ref iRet, ref strRet);

            // A false decode result is reported through strmessage and returned; the buffers are
            // cleared in both cases.
            bool bRet = GlobeVariable.GBV.Globe_M[iDev].DCS.vbDecode(iRet, strRet);
            MyTool.Tool.ClearBuff(ref iRet, ref strRet, "");

            if (!bRet)
            {
                strmessage += "[Switch_FW_Mode] Decode Fail!!\r\n";
            }
            
            return bRet;
        }

        /// <summary>
        /// Validates one Intel HEX line: the sum of every byte after the colon, checksum byte
        /// included, must be 0 modulo 256.
        /// </summary>
        protected bool HexFile_Checksum(string strOneLine)
        {
            int iSum = 0;

            // i walks the two-character pairs from index 1 up to the last pair. Example:
            // :00000001FF sums 00+00+00+01+FF = 0x100, whose low byte is 0, so the line passes.
            // Non-hex characters make byte.Parse throw.
            for (int j = strOneLine.Length - 1, i = 1; i < j; i = i + 2)
            {
                iSum = iSum + byte.Parse(strOneLine.Substring(i, 2), System.Globalization.NumberStyles.HexNumber);
            }

            return ((iSum & 0xff) == 0);
        }

        /// <summary>
        /// Parses the hex stream record by record into an AP block and, after a 0xAD record, a data
        /// block for addresses at or above its boundary. Each end-of-file record finalises both
        /// blocks and appends them to CodeBlock, AP first. Along the way it reads the MCU code and
        /// firmware version from the info area named by a 0xAC record. Returns false on a bad line
        /// checksum or an MCU mismatch, stopping at that line.
        /// </summary>
        public virtual bool DecodeIntelHex(int iTargetMCU, string strHexPath, ref string strErrorMSG)
        {
            // Clearing here makes each decode replace this device's previous result.
            // iHexInfo_StartAddr is not reset, so without a 0xAC record the earlier value stays in
            // use.
            GlobeVariable.GBV.Firmware_M[iDev].bIncludeTuningCode = false;
            GlobeVariable.GBV.Firmware_M[iDev].CodeBlock.Clear();

            bool bRet = true;

            byte iType = 0;
            string strOneLine = "";
            GlobeVariable.GBV.Firmware.HEX_CONTENT _APROM = new GlobeVariable.GBV.Firmware.HEX_CONTENT();
            _APROM.HEX_Data = new Dictionary<uint, string>();
            _APROM.HEX_DataArr = new Dictionary<uint, byte[]>();
            _APROM.MappingData = new List<byte>();

            GlobeVariable.GBV.Firmware.HEX_CONTENT _DATAROM = new GlobeVariable.GBV.Firmware.HEX_CONTENT();
            _DATAROM.HEX_Data = new Dictionary<uint, string>();
            _DATAROM.HEX_DataArr = new Dictionary<uint, byte[]>();

            // Upper bound for MappingData, checked before each append, so the last append can
            // overshoot. With 16-byte records it stops at exactly 128 bytes; with 20-byte records
            // it stops at 140.
            int iMinimumData = 128;//Minimum Data

            uint MaxAPROMSize = 0;

            bool bType4Start = false;
            bool bType2Start = false;

            string strTypeFour = "";
            int iType2Shift = 0;

            bool bGetFWVer = false;

            StreamReader sr;

            // The embedded resource is read from the reader already stored for this device and is
            // consumed and closed by this method like a file reader.
            if (strHexPath == "SampleCode.Resources")
            {
                sr = GlobeVariable.GBV.Firmware_M[iDev].srHex;                
            }
            else
            {
                sr = new StreamReader(strHexPath);
            }

            uint RefAddress = 0;
            int u32Value = 0;
            while (sr.EndOfStream == false)
            {
                strOneLine = sr.ReadLine();
                // A failed line sets false and leaves the loop before any fields are parsed, so
                // nothing from that line is stored.
                if (HexFile_Checksum(strOneLine) == false)
                {
                    bRet = false;
                    strErrorMSG += string.Format("Hex Checksum Error!\r\n");
                    strErrorMSG += string.Format("{0}\r\n", strOneLine);
                    break;
                }
                // bitCount is the record's data byte count, and arrData holds its decoded bytes,
                // read from character 9 onward.
                byte bitCount = byte.Parse(strOneLine.Substring(1, 2), System.Globalization.NumberStyles.HexNumber);
                string u16RomAddr = strOneLine.Substring(3, 4);
                iType = byte.Parse(strOneLine.Substring(7, 2), System.Globalization.NumberStyles.HexNumber);
                byte[] arrData = new byte[bitCount];

                for (int i = 0; i < bitCount; i++)
                {
                    arrData[i] = byte.Parse(strOneLine.Substring(9 + i * 2, 2), System.Globalization.NumberStyles.HexNumber);
                }

                string u32AllAddr = "";

                // Full address: under a type 02 segment it is segment*16 plus the 16-bit offset,
                // so segment 0x1000 with offset 0x0020 gives 0x10020. Under a type 04 record the
                // upper four hex digits are prefixed, so 0001 and 0020 give 0x00010020. Otherwise
                // the offset is used alone.
                if (bType2Start == true)
                {
                    int a = iType2Shift + int.Parse(u16RomAddr, System.Globalization.NumberStyles.HexNumber);
                    u32AllAddr = a.ToString("X");
                }
                else if (bType4Start == true)
                {
                    u32AllAddr = strTypeFour + u16RomAddr;
                }
                else
                {
                    u32AllAddr = u16RomAddr;                    
                }

                uint u32Addr = Convert.ToUInt32(u32AllAddr, 16);
                bool bIsDataRecord = false;
                //Case check                              
                switch (iType)
                {
                    // Types 00 and 03, and any type not listed below, are stored as data; type 05
                    // is ignored.
                    case 0x00:
                    case 0x03:
                        bIsDataRecord = true;
                        break;
                    // End-of-file record: the AP text is joined, decoded back to bytes and
                    // summarised. StartAddress is the first key, so an end record with no earlier
                    // AP data throws from First().
                    case 0x01:
                        // AP Range
                        string AllData = string.Join("", _APROM.HEX_Data.Where(x => (!string.IsNullOrEmpty(x.Value))).Select(x => x.Value).ToArray());
                        // Every two characters become one byte, so text 0A0B gives bytes 0x0A and
                        // 0x0B. Records are joined in dictionary enumeration order with no gap
                        // filling, so the block assumes contiguous records.
                        _APROM.OneBlockData = Enumerable.Range(0, AllData.Length).Where(x => x % 2 == 0).Select(x => Convert.ToByte(AllData.Substring(x, 2), 16)).ToArray();
                        _APROM.StartAddress = _APROM.HEX_Data.Keys.First();
                        // The end address is inclusive: 0x100 bytes starting at 0x0 end at 0xFF.
                        _APROM.HexRealData_EndAddress = (uint)(_APROM.StartAddress + (_APROM.OneBlockData.Length) - 1);
                        _APROM.Block_CRC16 = MyTool.Tool.ReturnCRC16_byAddress(_APROM.OneBlockData, 0, (uint)_APROM.OneBlockData.Length - 2); //主機寫入FLASH 需要扣掉CRC兩個名節的長度
                        // Block_Checksum is the plain sum of all bytes, including the trailing two
                        // that the CRC range leaves out.
                        _APROM.Block_Checksum = (_APROM.OneBlockData.Select(x => (int)x)).Sum();
                        _APROM.BlockSize = _APROM.OneBlockData.Length;
                        GlobeVariable.GBV.Firmware_M[iDev].CodeBlock.Add(_APROM);

                        // With tuning code, the data block is summarised the same way as the AP
                        // block. Without it, its addresses and signatures are zero and BlockSize
                        // reflects whatever data it gathered, normally none. Either way, CodeBlock
                        // gets exactly two entries per end record.
                        if (GlobeVariable.GBV.Firmware_M[iDev].bIncludeTuningCode == true)
                        {
                            //有Data資料
                            AllData = string.Join("", _DATAROM.HEX_Data.Where(x => (!string.IsNullOrEmpty(x.Value))).Select(x => x.Value).ToArray());
                            _DATAROM.OneBlockData = Enumerable.Range(0, AllData.Length).Where(x => x % 2 == 0).Select(x => Convert.ToByte(AllData.Substring(x, 2), 16)).ToArray();
                            _DATAROM.StartAddress = _DATAROM.HEX_Data.Keys.First();
                            _DATAROM.HexRealData_EndAddress = (uint)(_DATAROM.StartAddress + (_DATAROM.OneBlockData.Length) - 1);
                            _DATAROM.Block_CRC16 = MyTool.Tool.ReturnCRC16_byAddress(_DATAROM.OneBlockData, 0, (uint)_DATAROM.OneBlockData.Length - 2);//主機寫入FLASH 需要扣掉CRC兩個名節的長度
                            _DATAROM.Block_Checksum = (_DATAROM.OneBlockData.Select(x => (int)x)).Sum();
                            _DATAROM.BlockSize = _DATAROM.OneBlockData.Length;

                            //Code 後加上Data內容 For SPI run flow
                            GlobeVariable.GBV.Firmware_M[iDev].CodeBlock.Add(_DATAROM);
                        }
                        else
                        {
                            AllData = string.Join("", _DATAROM.HEX_Data.Where(x => (!string.IsNullOrEmpty(x.Value))).Select(x => x.Value).ToArray());
                            _DATAROM.OneBlockData = Enumerable.Range(0, AllData.Length).Where(x => x % 2 == 0).Select(x => Convert.ToByte(AllData.Substring(x, 2), 16)).ToArray();
                            _DATAROM.StartAddress = 0; // Default 0
                            _DATAROM.HexRealData_EndAddress = 0; // Default 0
                            _DATAROM.Block_CRC16 = 0; // Default 0
                            _DATAROM.Block_Checksum = 0; // Default 0
                            _DATAROM.BlockSize = _DATAROM.OneBlockData.Length;

                            //Code 後加上Data內容 For SPI run flow
                            GlobeVariable.GBV.Firmware_M[iDev].CodeBlock.Add(_DATAROM);
                        }
                        break;
                    case 0x02:
                        if (bType4Start == true)
                        {
                            bType4Start = false;
                        }
                        // Type 02 segment: data bytes 0x10, 0x00 give 0x1000 << 4 = 0x10000. A
                        // zero segment switches segment mode off, and this record also cancels any
                        // type 04 prefix.
                        iType2Shift = ((arrData[0] << 8) + arrData[1]) << 4;
                        bType2Start = (iType2Shift == 0) ? false : true;
                        break;
                    case 0x04:
                        if (bType2Start == true)
                        {
                            bType2Start = false;
                        }
                        // Type 04 keeps its two bytes as four hex digits for prefixing. The value
                        // 0000 turns the prefix off, and any type 02 mode is cancelled.
                        strTypeFour = ByteArrayToString(arrData);
                        bType4Start = (strTypeFour == "0000") ? false : true;
                        break;
                    case 0x05:
                        break;
                    // 0xAC record: its data, read as one hex number, is the start of the hex info
                    // area used below for the MCU code, version and MappingData. It must come
                    // before those records to take effect.
                    case 172:
                        GlobeVariable.GBV.Firmware_M[iDev].HEX_Panel_Info.iHexInfo_StartAddr = int.Parse(ByteArrayToString(arrData), System.Globalization.NumberStyles.HexNumber);
                        break;
                    case 173:
                        //跟Type2 的Address有交錯 所以存全域
                        GlobeVariable.GBV.Firmware_M[iDev].bIncludeTuningCode = true;
                        // 0xAD record: turns on tuning code and sets the AP/data boundary, adding
                        // the current type 04 prefix when one is active. From here on, data
                        // records at or above the boundary go to the data block.
                        string strAddress = (bType4Start == false) ? ByteArrayToString(arrData) : strTypeFour + ByteArrayToString(arrData);
                        MaxAPROMSize = Convert.ToUInt32(strAddress, 16);
                        break;
                    default:
                        bIsDataRecord = true;
                        break;
                }

                //APROM
                if (bIsDataRecord && GlobeVariable.GBV.Firmware_M[iDev].bIncludeTuningCode == true && u32Addr >= MaxAPROMSize)
                {
                    //START DATA ROM                  
                    //Padding 00 String
                    uint MissingLength = u32Addr - RefAddress;
                    // Gaps in the data block are filled with 16-byte zero records, starting 16
                    // bytes after the previous data record. Example: boundary 0x8000, previous
                    // 0x8010 and next 0x8050 add zero records at 0x8020, 0x8030 and 0x8040. No
                    // filling happens for the first record past the boundary or for gaps of 16
                    // bytes or less.
                    if (MissingLength > 16 && RefAddress > MaxAPROMSize)
                    {
                        RefAddress = RefAddress + 16;

                        for (uint i = RefAddress; i < u32Addr; i += 16)
                        {
                            _DATAROM.HEX_Data.Add(i, string.Join("", Enumerable.Repeat("00", 16).ToArray()));
                            _DATAROM.HEX_DataArr.Add(i, Enumerable.Repeat((Byte)0, 16).ToArray());
                        }
                    }

                    // Dictionary.Add throws on a repeated address, so a file that repeats a record
                    // address ends in an exception rather than a false return.
                    _DATAROM.HEX_Data.Add(u32Addr, ByteArrayToString(arrData));
                    _DATAROM.HEX_DataArr.Add(u32Addr, arrData);
                    

                }
                else if (bIsDataRecord)
                {
                    // Every other data record, including all data before a 0xAD record, goes to
                    // the AP block.
                    _APROM.HEX_Data.Add(u32Addr, ByteArrayToString(arrData));
                    _APROM.HEX_DataArr.Add(u32Addr, arrData);

                    // MappingData collects the bytes of records from the info area onward until it
                    // reaches the 128-byte limit.
                    if ((uint)u32Addr >= (uint)(GlobeVariable.GBV.Firmware_M[iDev].HEX_Panel_Info.iHexInfo_StartAddr) && _APROM.MappingData.Count < iMinimumData)
                    {
                        _APROM.MappingData.AddRange(arrData);
                    }

                    // At the info address, bytes 6 and 7 form the MCU code, low byte first: 0x12
                    // at byte 6 and 0x23 at byte 7 give 0x2312.
                    if (u32Addr == GlobeVariable.GBV.Firmware_M[iDev].HEX_Panel_Info.iHexInfo_StartAddr)
                    {
                        u32Value = (arrData[7] << 8) | arrData[6];

                        GlobeVariable.GBV.Firmware_M[iDev].HEX_Panel_Info.iHex_MCU = u32Value;

                        // A target of 0 disables the check. A mismatch records both values, and
                        // decoding stops after this record.
                        if (iTargetMCU != 0 && u32Value != iTargetMCU)
                        {
                            //Hex MCU Version 跟Target 不相同                            
                            bRet = false;
                            strErrorMSG += string.Format("MCU Version not match!\r\n");
                            strErrorMSG += string.Format("Hex:{0:X04}\nTarget IC:{1:X04}\r\n", u32Value, iTargetMCU);
                        }
                    }

                    if (bRet && bGetFWVer == false)
                    {
                        // The version location depends on the MCU code found at the info address.
                        // For 0x2312 and 0x2315 it is bytes 13 down to 10 of the record 32 bytes
                        // past it; otherwise it is bytes 3 down to 0 of the record 16 bytes past
                        // it. Bytes 04 03 02 01 at indexes 0 to 3 give V01.02.03.04. Only the
                        // first match is kept.
                        if (u32Value == 0x2312 || u32Value == 0x2315)
                        {
                            if (u32Addr == GlobeVariable.GBV.Firmware_M[iDev].HEX_Panel_Info.iHexInfo_StartAddr + 32)
                            {
                                _APROM.FW_Ver = string.Format("V{0:X02}.{1:X02}.{2:X02}.{3:X02}", arrData[13], arrData[12], arrData[11], arrData[10]);
                                bGetFWVer = true;
                            }
                        }
                        else
                        {
                            if (u32Addr == GlobeVariable.GBV.Firmware_M[iDev].HEX_Panel_Info.iHexInfo_StartAddr + 16)
                            {
                                _APROM.FW_Ver = string.Format("V{0:X02}.{1:X02}.{2:X02}.{3:X02}", arrData[3], arrData[2], arrData[1], arrData[0]);
                                bGetFWVer = true;
                            }

                        }
                    }

                }

                // Only type 00 records move the reference used for zero padding, so type 03 or
                // other data records never start a gap.
                if (iType == 0)
                {
                    RefAddress = u32Addr;
                }

                if (bRet == false)
                {
                    break;
                }
            }

            // Closing also closes the shared srHex reader when the embedded resource was read.
            sr.Close();
            
            return bRet;
        }

        /// <summary>
        /// Compares the kernel version read from the device with the MCU code stored in the first
        /// decoded block at the info address, and overwrites iHex_MCU with the value found there.
        /// Any exception, such as no decoded block or an info address outside the block, is
        /// reported as a format error.
        /// </summary>
        public bool vbCheckFWFormat(ref string strmessage)
        {
            bool bRet = true;
            int iIC_Ver = 0;

            try
            {
                //IC Ver. from IC
                int[] fw_info = null;

                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Get_KernelVersion(out fw_info);

                // Two bytes, low first: fw_info[0] 0x15 and fw_info[1] 0x23 give 0x2315.
                iIC_Ver = (fw_info[1] << 8) | fw_info[0];

                //IC Ver. from HEX File
                int iHexInfoAddr = GlobeVariable.GBV.Firmware_M[iDev].HEX_Panel_Info.iHexInfo_StartAddr;
                int iBlockStartAddr = (int)GlobeVariable.GBV.Firmware_M[iDev].CodeBlock[0].StartAddress;

                // The info address is made relative to the block start, so info 0x1000 in a block
                // starting at 0x0800 reads OneBlockData[0x806] and [0x807]. This relies on the
                // block being contiguous from its start.
                GlobeVariable.GBV.Firmware_M[iDev].HEX_Panel_Info.iHex_MCU = GlobeVariable.GBV.Firmware_M[iDev].CodeBlock[0].OneBlockData[iHexInfoAddr - iBlockStartAddr + 6]
                                                                          + (GlobeVariable.GBV.Firmware_M[iDev].CodeBlock[0].OneBlockData[iHexInfoAddr - iBlockStartAddr + 7] << 8);

                if (GlobeVariable.GBV.Firmware_M[iDev].HEX_Panel_Info.iHex_MCU != iIC_Ver)
                {
                    strmessage += "Error: IC Version and hex files version mismatch!\r\n";
                    strmessage += string.Format("IC Version : {0:X}, hex files IC Version : {1:X}\r\n", iIC_Ver, GlobeVariable.GBV.Firmware_M[iDev].HEX_Panel_Info.iHex_MCU);
                    bRet = false;
                }
            }
            catch
            {
                strmessage += "Error: Hex Format wrong!!!\r\n";
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// Produces upper-case two-digit hex per byte, in enumeration order: {0x0A, 0xFF} gives
        /// 0AFF. Null or empty input gives an empty string.
        /// </summary>
        public string ByteArrayToString(ICollection<byte> input)
        {
            string Bytedata = string.Empty;

            if (input != null && input.Count > 0)
            {
                foreach (byte bs in input)
                {
                    Bytedata += bs.ToString("X2");
                }
            }
            return Bytedata;
        }

        /// <summary>
        /// Waits for the device to disappear and then to come back, keeping global device state in
        /// step. Each phase polls up to 31 times with 1 s pauses. The removal phase stops this
        /// device's USB monitor and read thread and syncs the device list as removed; after a 3 s
        /// pause, the join phase syncs it as added and reopens the read monitor. Returns false if
        /// either phase runs out of attempts.
        /// </summary>
        public bool ReEnumUSB(ref string strmessage)
        {
            System.Diagnostics.Stopwatch stopWatch = new Stopwatch();
            bool isOKRemove = true;
            // The post-decrement test allows the first attempt plus 30 retries, and breaking on
            // success skips the decrement.
            int counter = 30;
            int _tmpENumCnt = -1;

            //Remove Device
            stopWatch.Reset();
            do
            {
                stopWatch.Start();

                _tmpENumCnt = USBHID.EnumDevice();
                // Removal counts as done once the status is anything other than Existed.
                isOKRemove = (USBHID.Check_HID_Status() != USBHID.DevEnumResult.Existed);

                stopWatch.Stop();
                stopWatch.Reset();

                if (isOKRemove)
                {
                    //Remove Step OK
                    GlobeVariable.GBV.Globe.iNowDeviceCnts = _tmpENumCnt;
                    // The status is marked removed, and this device's monitor and read thread are
                    // stopped before the shared device list is synced.
                    GlobeVariable.GBV.TPStudio.NowDevStatus = GlobeVariable.GBV.TPStudio.DevStatus.DeviceRemove;

                    GlobeVariable.GBV.Globe_M[iDev].USBConnectTool.vbStopUSBMonitor();
                    GlobeVariable.GBV.Globe_M[iDev]._Protocol_.LeaveReadThread(true);
                    USBHID.SyncMainDevInfoBuff(USBHID.DevSyncStatus.RemoveDev);
                    break;

                }
                else
                {
                    MyTool.Tool.Delay_ms(1000);
                }


            } while (counter-- > 0 && isOKRemove == false);

            if(isOKRemove == false)
            {
                strmessage += "Retry RemoveDev EnumDevice count exceeded!!!\r\n";                
                return isOKRemove;
            }

            ////Add Device
            MyTool.Tool.Delay_ms(3000);
            // The join phase starts with fresh counters after a fixed 3 s pause and accepts only a
            // NewJoin status.
            _tmpENumCnt = -1;
            counter = 30;
            isOKRemove = false;
            do
            {
                stopWatch.Start();

                _tmpENumCnt = USBHID.EnumDevice();

                isOKRemove = (USBHID.Check_HID_Status() == USBHID.DevEnumResult.NewJoin);

                stopWatch.Stop();
                stopWatch.Reset();

                if (isOKRemove)
                {
                    //NewJoin Step OK
                    GlobeVariable.GBV.Globe.iNowDeviceCnts = _tmpENumCnt;

                    // The device list is synced before the read monitor is reopened through
                    // Globe_M[iDev].
                    USBHID.SyncMainDevInfoBuff(USBHID.DevSyncStatus.AddDev);
                    GlobeVariable.GBV.Globe_M[iDev].USBConnectTool.vfOpenReadMonitor();
                    break;

                }
                else
                {
                    MyTool.Tool.Delay_ms(1000);
                }

            } while (counter-- > 0 && isOKRemove == false);

            // Exhausting the attempts leaves counter at -1, so this branch appends the retry
            // message.
            if (counter <= 0)
            {
                strmessage += "Retry AddDev EnumDevice count exceeded!!!\n";
                return isOKRemove;
            }

            return isOKRemove;
        }
    }
}
