/*
 * Runs the V6 sensor tests for one device index: it builds the test list, registers spec entries,
 * captures data through the device's CDC tool, judges values against limits and stores each
 * outcome in ArrTestResult. Each test has an Init step and a Test step. Init adds SPEC entries and
 * allocates DT_ReportArr tables. Test reads those SPEC values back, switches touch mode, captures
 * frames and writes marked values into the report tables. All device state is reached through
 * GlobeVariable.GBV arrays indexed by iDev. The block box methods read a 1002-byte tuning area,
 * patch one station's 100-byte slice, append a CRC16 and write it back in packets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyTool;
using System.Data;
using System.Text.RegularExpressions;
using System.Threading;
using ThirdPartyTools;
using DrariTra;
using System.IO;

namespace DevInterface
{
    public class SensorTestTool_V6 : SensorTestTool
    {
        /// <summary>
        /// Device index used for every per-device GBV array lookup in this class, such as
        /// SenTest_M, Globe_M and CDC_M.
        /// </summary>
        int iDev = -1;
        /// <summary>
        /// Passes the index to the base class and keeps a copy in iDev, so both sides address the
        /// same device slot.
        /// </summary>
        public SensorTestTool_V6(int inIndex)
            : base(inIndex)
        {
            iDev = inIndex;
        }

        /// <summary>
        /// The resistance variant of the row header enum is used when resistance is shown. This
        /// matches the extra resistance rows (2 and 5) that the short judges fill only in that
        /// mode.
        /// </summary>
        public override List<string> GetShortRowHeader()
        {
            if (GlobeVariable.GBV.SenTest_M[iDev].bReportShowResistance)
            {
                return ThirdPartyTools.EnumTool.EnumToList<V6_ShortTestRowHeader_Res>().Select(x => x.ToString()).ToList();
            }
            else
            {
                return ThirdPartyTools.EnumTool.EnumToList<V6_ShortTestRowHeader>().Select(x => x.ToString()).ToList();
            }
        }

        /// <summary>
        /// Replaces the caller's list with a new one, walking every TestItemNameDefine value in
        /// enum order. An item is added only when delTestFlow has a delegate for it, so items
        /// without a flow are left out without notice.
        /// </summary>
        public override void Reset_TestItemList(ref List<GlobeVariable.GBV.SenTest.TestControl> lsTestTable)
        {
            lsTestTable = new List<GlobeVariable.GBV.SenTest.TestControl>();
            foreach (TestItemNameDefine _item in ThirdPartyTools.EnumTool.EnumToList<TestItemNameDefine>())
            {
                string buff = "";
                uint Random_enStartMCU = 0;
                uint Random_enStartBoard = 0;
                // Only these four items get nonzero values; every other item keeps 0 for both
                // numbers.
                switch (_item)
                {
                    case TestItemNameDefine.enShortTest:
                        Random_enStartMCU = 0x00000001;
                        Random_enStartBoard = 0x00010000;
                        break;
                    case TestItemNameDefine.enOpenTest:
                        Random_enStartMCU = 0x00000010;
                        Random_enStartBoard = 0x00000001;
                        break;
                    case TestItemNameDefine.enMicroOpenTest:
                        Random_enStartMCU = 0x01100000;
                        Random_enStartBoard = 0x00100010;
                        break;
                    case TestItemNameDefine.enUniformityTest:
                        Random_enStartMCU = 0x00001100;
                        Random_enStartBoard = 0x00001101;
                        break;
                }

                // The pair is stored as decimal text, not hex. For example, enShortTest gives
                // "1,65536".
                buff = string.Format("{0},{1}", Random_enStartMCU, Random_enStartBoard);

                if (delTestFlow.ContainsKey(_item))
                {
                    lsTestTable.Add(new GlobeVariable.GBV.SenTest.TestControl(SensorTestTool.ReturnTestName(_item), _item.ToString(), delTestFlow[_item], buff, true));
                }
            }
        }

        /// <summary>
        /// Prepares the upgrade item with exactly one report page and registers its SPEC entries
        /// with defaults. DownloadFW_Test looks up each of these names with FindIndex, so every
        /// name read there must be added here first.
        /// </summary>
        public override bool DownloadFW_Init()
        {

            // The status is read out of ArrTestResult, changed, and stored back at the end of the
            // method.
            GlobeVariable.GBV.SenTest.TestStatus _sttstatus = this.ArrTestResult[TestItemNameDefine.enUpgrade];

            _sttstatus.Spec_UI_PageName = SensorTestTool.ReturnTestName(SensorTestTool.TestItemNameDefine.enUpgrade);
            _sttstatus.bWriteOriFrame = GlobeVariable.GBV.SenTest_M[iDev].bDisplayFrameData;

            _sttstatus.iResultCnts = 1;
            _sttstatus.ReportPageName = new string[_sttstatus.iResultCnts];
            _sttstatus.RowHeaderName = new string[_sttstatus.iResultCnts][];
            _sttstatus.DT_ReportArr = new System.Data.DataTable[_sttstatus.iResultCnts];
            for (int _index = 0; _index < _sttstatus.iResultCnts; _index++)
            {
                _sttstatus.DT_ReportArr[_index] = new System.Data.DataTable();
            }
            // IsReportNull starts true for each page; the test step clears it once it has produced
            // output.
            _sttstatus.IsReportNull = Enumerable.Repeat(true, _sttstatus.iResultCnts).ToList();
            AddTestItemAttributes(ref _sttstatus.SPEC, INI_Name_FW_Verify.Force_Upgrade, false, string.Empty, GlobeVariable.GBV.SenTest.enSPECFormat._Bool, 0, 0);
            AddTestItemAttributes(ref _sttstatus.SPEC, INI_Name_FW_Verify.FW_CheckOnly, false, string.Empty, GlobeVariable.GBV.SenTest.enSPECFormat._Bool, 0, 0);
            AddTestItemAttributes(ref _sttstatus.SPEC, INI_Name_FW_Verify.Check_CRC, false, string.Empty, GlobeVariable.GBV.SenTest.enSPECFormat._Bool, 0, 0);
            AddTestItemAttributes(ref _sttstatus.SPEC, INI_Name_FW_Verify.Check_FWVer, false, string.Empty, GlobeVariable.GBV.SenTest.enSPECFormat._Bool, 0, 0);
            AddTestItemAttributes(ref _sttstatus.SPEC, INI_Name_FW_Verify.Bridge_HW_Reset, false, string.Empty, GlobeVariable.GBV.SenTest.enSPECFormat._Bool, 0, 0);
            AddTestItemAttributes(ref _sttstatus.SPEC, INI_Name_FW_Verify.Path, "", "{0}", GlobeVariable.GBV.SenTest.enSPECFormat._String, 0, 0);
            // Master_CRC is stored as text and split on commas by the test step, so a multi-block
            // profile lists one CRC per block, separated by commas.
            AddTestItemAttributes(ref _sttstatus.SPEC, INI_Name_FW_Verify.Master_CRC, "0", "{0:X}", GlobeVariable.GBV.SenTest.enSPECFormat._Hex, Int32.MaxValue, Int32.MinValue);
            AddTestItemAttributes(ref _sttstatus.SPEC, INI_Name_FW_Verify.Slave_CRC, "0", "{0:X}", GlobeVariable.GBV.SenTest.enSPECFormat._Hex, Int32.MaxValue, Int32.MinValue);
            AddTestItemAttributes(ref _sttstatus.SPEC, INI_Name_FW_Verify.Block, "0", "{0}", GlobeVariable.GBV.SenTest.enSPECFormat._Double, Int32.MaxValue, Int32.MinValue);
            AddTestItemAttributes(ref _sttstatus.SPEC, INI_Name_FW_Verify.Slave_number, "0", "{0}", GlobeVariable.GBV.SenTest.enSPECFormat._Double, Int32.MaxValue, Int32.MinValue);
            AddTestItemAttributes(ref _sttstatus.SPEC, INI_Name_FW_Verify.FW_Ver, "0", "{0}", GlobeVariable.GBV.SenTest.enSPECFormat._Double, Int32.MaxValue, Int32.MinValue);


            this.ArrTestResult[TestItemNameDefine.enUpgrade] = _sttstatus;

            return true;
        }

        /// <summary>
        /// Reads the SPEC flags, unregisters USB notifications for HID devices, suspends the panel
        /// and reads the protocol and firmware versions. With FW_CheckOnly set and a protocol newer
        /// than v602, it only compares block CRCs and the firmware version against the profile.
        /// Otherwise it logs the state before the upgrade, decodes and flashes the firmware file,
        /// then logs the state after it. Notifications are registered again and the status is
        /// written back before returning.
        /// </summary>
        public override bool DownloadFW_Test(string strParameter)
        {
            ConsoleWrite_TestItem("\r\n===>Start FW_Verify Test\r\n");
            bool bReturn = true;
            GlobeVariable.GBV.SenTest.TestStatus _sttstatus = this.ArrTestResult[TestItemNameDefine.enUpgrade];

            int iIndex;
            iIndex = _sttstatus.SPEC.FindIndex(x => x.Name == INI_Name_FW_Verify.Force_Upgrade.ToString());
            // Each setting is taken from the first cell of its entry's dtValue table. FindIndex
            // returns -1 for a name that DownloadFW_Init did not add, and indexing with -1 throws.
            bool bForceUpgrade = Convert.ToBoolean(_sttstatus.SPEC[iIndex].dtValue.Rows[0][0]);

            iIndex = _sttstatus.SPEC.FindIndex(x => x.Name == INI_Name_FW_Verify.FW_CheckOnly.ToString());
            bool bCheckOnly = Convert.ToBoolean(_sttstatus.SPEC[iIndex].dtValue.Rows[0][0]);

            iIndex = _sttstatus.SPEC.FindIndex(x => x.Name == INI_Name_FW_Verify.Check_CRC.ToString());
            bool bCheckCRC = Convert.ToBoolean(_sttstatus.SPEC[iIndex].dtValue.Rows[0][0]);

            iIndex = _sttstatus.SPEC.FindIndex(x => x.Name == INI_Name_FW_Verify.Check_FWVer.ToString());
            bool bCheckFWVer = Convert.ToBoolean(_sttstatus.SPEC[iIndex].dtValue.Rows[0][0]);

            iIndex = _sttstatus.SPEC.FindIndex(x => x.Name == INI_Name_FW_Verify.Bridge_HW_Reset.ToString());
            // This flag goes into a shared global rather than a local, so it stays in effect after
            // this test returns.
            GlobeVariable.GBV.SenTest.bBridge_HW_Reset = Convert.ToBoolean(_sttstatus.SPEC[iIndex].dtValue.Rows[0][0]);

            iIndex = _sttstatus.SPEC.FindIndex(x => x.Name == INI_Name_FW_Verify.Path.ToString());
            string strPath = _sttstatus.SPEC[iIndex].dtValue.Rows[0][0].ToString();
            string strErrCode = "";
            // A relative path is joined to the tool directory by plain string concatenation, so no
            // separator is inserted between the two.
            if (!System.IO.Path.IsPathRooted(strPath))
            {
                strPath = GlobeVariable.GBV.ITS_Directory.Tool_CurrentDirectory + strPath;
            }


            iIndex = _sttstatus.SPEC.FindIndex(x => x.Name == INI_Name_FW_Verify.Master_CRC.ToString());
            // The profile CRC list is split on commas, and its count must equal the number of
            // blocks read from the IC.
            List<string> MasterCRC = _sttstatus.SPEC[iIndex].dtValue.Rows[0][0].ToString().Split(',').ToList();

            iIndex = _sttstatus.SPEC.FindIndex(x => x.Name == INI_Name_FW_Verify.FW_Ver.ToString());
            string FW_Ver = _sttstatus.SPEC[iIndex].dtValue.Rows[0][0].ToString();
            // The matching RegisterUsbDeviceNotification call near the end uses the same HID /
            // HID_BL condition, so both calls happen for the same device types.
            if (USBHID.lsMain_USBDevInfo[iDev].stDeviceType == USBHID.DEV_INTERFACE_TYPE.HID || USBHID.lsMain_USBDevInfo[iDev].stDeviceType == USBHID.DEV_INTERFACE_TYPE.HID_BL)
            {
                UsbNotification.UnregisterUsbDeviceNotification();
            }
            // Marks the single report page as filled and clears the fail count before any check
            // runs.
            _sttstatus.IsReportNull[0] = false;
            _sttstatus.iFailCnts = 0;

            #region [FW Check Only]
            // The panel is put in suspend mode before the version reads. On the check-only path,
            // normal mode is set again only in the final success branch.
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetTouchMode(GlobeVariable.GBV.TPStudio.TouchMode.SuspendMode, DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def._SWITCH.Dis);
            int[] Protocol_ver, FW_ver;

            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Get_ProtocolVersion(out Protocol_ver);
            // The three protocol numbers are joined without separators, so 6, 0, 3 gives "v603".
            // That text is matched against Protocol_Ver names, and a name that does not exist maps
            // to vUnknow.
            string strProtocolVer = string.Format("v{0}{1}{2}", Protocol_ver[0], Protocol_ver[1], Protocol_ver[2]);
            GlobeVariable.GBV.Globe_M[iDev].Protocol_VerNum = Enum.IsDefined(typeof(GlobeVariable.GBV.Protocol_Ver), strProtocolVer) ? (GlobeVariable.GBV.Protocol_Ver)Enum.Parse(typeof(GlobeVariable.GBV.Protocol_Ver), strProtocolVer) : GlobeVariable.GBV.Protocol_Ver.vUnknow;
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Get_FirmwareVersion(out FW_ver);
            // Firmware bytes are shown as two-digit uppercase hex joined by dots; for example, {1,
            // 2, 10} gives "01.02.0A". The profile FW_Ver is compared to this exact text.
            string currentFW = string.Join(".", FW_ver.Select(x => String.Format("{0:X02}", x)).ToArray());
            // The comparison uses the enums' underlying integers, so it depends on Protocol_Ver
            // members being ordered by version.
            if (bCheckOnly && (int)GlobeVariable.GBV.Globe_M[iDev].Protocol_VerNum > (int)GlobeVariable.GBV.Protocol_Ver.v602)
            {
                GlobeVariable.GBV.myconsole.Write("\n-->Start FW_CheckOnly\r\n");
                string buff = "";
                GlobeVariable.GBV.Globe_M[iDev]._DeviceMain_.Get_IC_Information(true, ref buff);
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Get_KernelVersion(out FW_ver);
                // The two kernel bytes are printed high byte first, so [0]=0x34 and [1]=0x12 give
                // "IC_1234".
                string strKernelVer = string.Format("IC_{0:X02}{1:X02}", FW_ver[1], FW_ver[0]);
                GlobeVariable.GBV.V3_MCU ICModel = GlobeVariable.GBV.V3_MCU.IC_2312;

                // Enum.TryParse sets ICModel to the enum's default value when parsing fails, so
                // the initial assignment does not survive a failed parse.
                Enum.TryParse<GlobeVariable.GBV.V3_MCU>(strKernelVer, out ICModel);

                // When the parsed model is a defined V3_MCU member, the check fails with an
                // IC/protocol mismatch message and no block CRC is read.
                if (Enum.IsDefined(typeof(GlobeVariable.GBV.V3_MCU), ICModel))
                {
                    bReturn = false;
                    _sttstatus.iFailCnts++;
                    _sttstatus.strErrCode += string.Format("IC and protocol not match.({0},{1})\r\n", ICModel, strProtocolVer);
                }
                else
                {

                    #region [Read CRC From IC]
                    // VerifyCode is replaced rather than appended to, so it holds only the results
                    // of this read.
                    GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.VerifyCode = new List<string>();

                    if ((int)GlobeVariable.GBV.Globe_M[iDev].Protocol_VerNum > (int)GlobeVariable.GBV.Protocol_Ver.v602)
                    {
                        // Adds one entry per block up to BlockNumber. A failed read adds "Block_n
                        // Timeout." instead of a CRC, so the list length always equals the block
                        // count.
                        for (int iBlockIndex = 0; iBlockIndex < GlobeVariable.GBV.Firmware_M[iDev].BlockNumber; iBlockIndex++)
                        {
                            if (GlobeVariable.GBV.Globe_M[iDev]._Protocol_.ReadBlockCRC(iBlockIndex, out FW_ver))
                            {
                                // Each CRC is printed high byte first as four uppercase hex
                                // digits; [0]=0xCD and [1]=0xAB give "ABCD". Profile CRCs are
                                // compared as plain strings, so they need the same form.
                                GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.VerifyCode.Add(string.Format("{0:X2}{1:X2}", FW_ver[1], FW_ver[0]));
                            }
                            else
                            {
                                GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.VerifyCode.Add(string.Format("Block_{0} Timeout.", iBlockIndex));
                            }
                        }
                    }
                    #endregion

                    // A count mismatch fails the check and skips both the CRC comparison and the
                    // version comparison.
                    if (MasterCRC.Count != GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.VerifyCode.Count)
                    {
                        bReturn = false;
                        _sttstatus.iFailCnts++;
                        _sttstatus.strErrCode += string.Format("Block counts not mapping!!\r\nProfile : {0},Device : {1}\r\n", MasterCRC.Count, GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.VerifyCode.Count);
                        Console.ForegroundColor = ConsoleColor.Red;
                        GlobeVariable.GBV.myconsole.Write("\nBlock counts not mapping!!\r\nProfile : {0},Device : {1}\r\n", MasterCRC.Count, GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.VerifyCode.Count);
                    }
                    else
                    {
                        int iIndex_ = 0;
                        if (bCheckCRC)
                        {
                            // IC entries are matched to MasterCRC by position. A timeout entry
                            // counts as a failure and is not compared with the profile.
                            foreach (string item in GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.VerifyCode)
                            {
                                if (item.Contains("Timeout"))
                                {
                                    bReturn = false;
                                    _sttstatus.iFailCnts++;
                                    _sttstatus.strErrCode += string.Format("{0}\r\n", item);
                                }
                                else if (item != MasterCRC[iIndex_])
                                {
                                    bReturn = false;
                                    _sttstatus.iFailCnts++;
                                    _sttstatus.strErrCode += string.Format("Block_{0} CRC different.(IC : {1}, Profile : {2})\r\n", iIndex_, item, MasterCRC[iIndex_]);
                                    GlobeVariable.GBV.myconsole.Write("\nBlock_{0} CRC different.(IC : 0x{1}, Profile : 0x{2})\r", iIndex_, item, MasterCRC[iIndex_]);
                                }
                                iIndex_++;
                            }
                            GlobeVariable.GBV.myconsole.Write("\r\n");
                        }

                        // The else branch runs both on a version match and when version checking
                        // is off. It appends the IC version and CRC list to strErrCode as report
                        // text and returns the panel to normal mode.
                        if (bCheckFWVer && currentFW != FW_Ver)
                        {
                            bReturn = false;
                            _sttstatus.iFailCnts++;
                            _sttstatus.strErrCode += string.Format("Firmware Version not match!!\r\nProfile : {0},Device : {1}\r\n", FW_Ver, currentFW);
                        }
                        else
                        {
                            _sttstatus.strErrCode += string.Format("\r\nIC FW Ver :, {0}\r\n ", currentFW);
                            _sttstatus.strErrCode += string.Format("IC CRC :");
                            foreach (string strItemCRC in GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.VerifyCode)
                            {
                                _sttstatus.strErrCode += string.Format(",0x{0}", strItemCRC);
                            }
                            _sttstatus.strErrCode += string.Format("\r\n");
                            Console.ForegroundColor = ConsoleColor.White;
                            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetTouchMode(GlobeVariable.GBV.TPStudio.TouchMode.NormalMode, DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def._SWITCH.Dis);
                        }
                    }
                }
            }
            else
            {
                // Suspend mode is requested again before the CRCs are read ahead of the upgrade.
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetTouchMode(GlobeVariable.GBV.TPStudio.TouchMode.SuspendMode, DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def._SWITCH.Dis);
                // strErrCode serves as the report log here: the versions and CRCs before and after
                // the upgrade are appended to it alongside any error text.
                _sttstatus.strErrCode += string.Format("Before Verify\r\nIC FW Ver :,{0}\r\n", currentFW);

                #region [Read CRC From IC]
                GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.VerifyCode = new List<string>();

                for (int iBlockIndex = 0; iBlockIndex < GlobeVariable.GBV.Firmware_M[iDev].BlockNumber; iBlockIndex++)
                {
                    if (GlobeVariable.GBV.Globe_M[iDev]._Protocol_.ReadBlockCRC(iBlockIndex, out FW_ver))
                    {
                        GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.VerifyCode.Add(string.Format("{0:X2}{1:X2}", FW_ver[1], FW_ver[0]));
                    }
                    else
                    {
                        GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.VerifyCode.Add(string.Format("Block_{0} Timeout.", iBlockIndex));
                    }
                }
                #endregion

                // CRCs are appended with a ",0x" prefix, for example "IC CRC :,0xABCD,0x1234";
                // timeout entries get the same prefix.
                _sttstatus.strErrCode += string.Format("IC CRC :");
                foreach (string strItemCRC in GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.VerifyCode)
                {
                    _sttstatus.strErrCode += string.Format(",0x{0}", strItemCRC);
                }
                _sttstatus.strErrCode += string.Format("\r\n");
                // Normal mode is restored before decoding. A decode failure below restores it once
                // more.
                GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetTouchMode(GlobeVariable.GBV.TPStudio.TouchMode.NormalMode, DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def._SWITCH.Dis);
                #endregion [FW Check Only]

                #region [FW Upgrade]
                bool Debugmode = false;

                // Decodes the firmware file for the connected MCU. If decoding fails, its error
                // text is appended and no upgrade is attempted.
                if (!GlobeVariable.GBV.Globe_M[iDev]._FWUpgrade_.vbDecodeFile(Debugmode, GlobeVariable.GBV.Home_M[iDev].NowConnectedMCU, strPath, ref strErrCode))
                {
                    bReturn = false;
                    _sttstatus.iFailCnts++;
                    _sttstatus.strErrCode += strErrCode;
                    GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetTouchMode(GlobeVariable.GBV.TPStudio.TouchMode.NormalMode, DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def._SWITCH.Dis);
                }
                else if (!GlobeVariable.GBV.Globe_M[iDev]._FWUpgrade_.UpgradeAction(ref _sttstatus.strErrCode, bForceUpgrade, bCheckOnly))
                {
                    // UpgradeAction writes its messages straight into strErrCode through the ref
                    // parameter, so only the fail counters are updated here.
                    bReturn = false;
                    _sttstatus.iFailCnts++;
                }
                else if (_sttstatus.strErrCode.Contains("Upgrade Fail"))
                {
                    // Even when UpgradeAction returns true, the test fails if "Upgrade Fail"
                    // appears anywhere in the accumulated log, including text added earlier in
                    // this method.
                    bReturn = false;
                    _sttstatus.iFailCnts++;
                }
                else
                {

                    // After a good upgrade, the version and CRCs are read again in suspend mode
                    // and appended under "After Verify", and then normal mode is restored.
                    GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetTouchMode(GlobeVariable.GBV.TPStudio.TouchMode.SuspendMode, DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def._SWITCH.Dis);
                    GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Get_FirmwareVersion(out FW_ver);
                    string UpdateFW = string.Join(".", FW_ver.Select(x => String.Format("{0:X02}", x)).ToArray());
                    _sttstatus.strErrCode += string.Format("\r\nAfter Verify\r\nIC FW Ver :,{0}\r\n", UpdateFW);
                    #region [Read CRC From IC]
                    GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.VerifyCode = new List<string>();

                    for (int iBlockIndex = 0; iBlockIndex < GlobeVariable.GBV.Firmware_M[iDev].BlockNumber; iBlockIndex++)
                    {
                        if (GlobeVariable.GBV.Globe_M[iDev]._Protocol_.ReadBlockCRC(iBlockIndex, out FW_ver))
                        {
                            GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.VerifyCode.Add(string.Format("{0:X2}{1:X2}", FW_ver[1], FW_ver[0]));
                        }
                        else
                        {
                            GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.VerifyCode.Add(string.Format("Block_{0} Timeout.", iBlockIndex));
                        }
                    }
                    #endregion
                    _sttstatus.strErrCode += string.Format("IC CRC :");
                    foreach (string strItemCRC in GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.VerifyCode)
                    {
                        _sttstatus.strErrCode += string.Format(",0x{0}", strItemCRC);
                    }
                    _sttstatus.strErrCode += string.Format("\r\n");

                    GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetTouchMode(GlobeVariable.GBV.TPStudio.TouchMode.NormalMode, DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def._SWITCH.Dis);
                }
                #endregion [FW upgrade]
            }

            // Registers notifications again with the main form handle, under the same condition
            // used to unregister them.
            if (USBHID.lsMain_USBDevInfo[iDev].stDeviceType == USBHID.DEV_INTERFACE_TYPE.HID || USBHID.lsMain_USBDevInfo[iDev].stDeviceType == USBHID.DEV_INTERFACE_TYPE.HID_BL)

            {
                UsbNotification.RegisterUsbDeviceNotification(GlobeVariable.GBV.Globe.MainFormHandle);

            }
            this.ArrTestResult[TestItemNameDefine.enUpgrade] = _sttstatus;
            // The printed result follows iFailCnts and the return value follows bReturn; every
            // failure path in this method updates both together.
            ConsoleWrite_TestResult((_sttstatus.iFailCnts > 0 ? false : true), "FW Virify Test Result :");

            return bReturn;
        }

        /******************** ShortTest ********************/

        public override bool vbShortTest_Init(string strParameter)
        {
            // Registers the short test SPEC entries and, when the report mask enables Normal_2D,
            // adds one report page. The threshold entry depends on the station: CELL adds
            // Max_Threshold, FPC adds FPC_Max_Threshold, and any other station adds neither.
            GlobeVariable.GBV.SenTest.TestStatus _sttstatus = ArrTestResult[TestItemNameDefine.enShortTest];
            _sttstatus.bWriteOriFrame = GlobeVariable.GBV.SenTest_M[iDev].bDisplayFrameData;


            // Frame_Count defaults to 1, with 10 and 1 passed as the last two limit arguments. The
            // thresholds use the full int range.
            AddTestItemAttributes(ref _sttstatus.SPEC, INI_Name_ShortTest.Frame_Count, 1, "{0}", GlobeVariable.GBV.SenTest.enSPECFormat._Double, 10, 1);

            if (GlobeVariable.GBV.SenTest_M[iDev].NowStation == GlobeVariable.GBV.SenTest.SensorTestStation.CELL)
            {
                AddTestItemAttributes(ref _sttstatus.SPEC, INI_Name_ShortTest.Max_Threshold, 0, "{0}", GlobeVariable.GBV.SenTest.enSPECFormat._Double, Int32.MaxValue, Int32.MinValue);
            }
            else if (GlobeVariable.GBV.SenTest_M[iDev].NowStation == GlobeVariable.GBV.SenTest.SensorTestStation.FPC)
            {
                AddTestItemAttributes(ref _sttstatus.SPEC, INI_Name_ShortTest.FPC_Max_Threshold, 0, "{0}", GlobeVariable.GBV.SenTest.enSPECFormat._Double, Int32.MaxValue, Int32.MinValue);
            }

            AddTestItemAttributes(ref _sttstatus.SPEC, INI_Name_ShortTest.KeyTX_Threshold, 0, "{0}", GlobeVariable.GBV.SenTest.enSPECFormat._Double, Int32.MaxValue, Int32.MinValue);
            AddTestItemAttributes(ref _sttstatus.SPEC, INI_Name_ShortTest.KeyRX_Threshold, 0, "{0}", GlobeVariable.GBV.SenTest.enSPECFormat._Double, Int32.MaxValue, Int32.MinValue);
            _sttstatus.Spec_UI_PageName = SensorTestTool.ReturnTestName(SensorTestTool.TestItemNameDefine.enShortTest);
            // strParameter must hold two decimal numbers of up to 8 digits separated by a comma;
            // the second is the raw data report bit mask. Without a match, Init returns false
            // before any report array is allocated or the status is stored back.
            Match mShortReport = Regex.Match(strParameter, @"([0-9]{1,8}),([0-9]{1,8})");

            if (!mShortReport.Success)
            {
                return false;
            }

            // Group 2 is the report mask; for "1,4" the mask is 4, and it is tested bitwise
            // against Normal_2D.
            int iRawdataReport = Convert.ToInt32(mShortReport.Groups[2].ToString());

            if ((iRawdataReport & (int)Report_RawDataFormat.Normal_2D) == (int)Report_RawDataFormat.Normal_2D)
            {
                // iResultCnts is incremented rather than set, so it grows from whatever the stored
                // status already held.
                _sttstatus.iResultCnts++;
            }

            _sttstatus.ReportPageName = new string[_sttstatus.iResultCnts];
            _sttstatus.RowHeaderName = new string[_sttstatus.iResultCnts][];
            _sttstatus.DT_ReportArr = new System.Data.DataTable[_sttstatus.iResultCnts];
            for (int _index = 0; _index < _sttstatus.iResultCnts; _index++)
            {
                _sttstatus.DT_ReportArr[_index] = new System.Data.DataTable();
            }
            _sttstatus.IsReportNull = Enumerable.Repeat(true, _sttstatus.iResultCnts).ToList();

            int iResultCnts = 0;

            if ((iRawdataReport & (int)Report_RawDataFormat.Normal_2D) == (int)Report_RawDataFormat.Normal_2D)
            {
                // The page name comes from Normal_HorizontalAxis with that suffix removed, giving
                // "Normal".
                _sttstatus.ReportPageName[iResultCnts++] = Report_RawDataFormat.Normal_HorizontalAxis.ToString().Replace("_HorizontalAxis", "");
            }

            this.ArrTestResult[TestItemNameDefine.enShortTest] = _sttstatus;
            return true;
        }

        /// <summary>
        /// Reads the dump time used for resistance conversion and sets up frame and report tables
        /// for Frame_Count frames. It captures short data, takes the last frame as the result and
        /// judges it with the judge for the current station. A capture failure skips judging.
        /// Stations other than CELL and FPC are captured but not judged.
        /// </summary>
        public override bool vbShortTest_Test(string strParameter)
        {
            bool bReturn = true;
            ConsoleWrite_TestItem("\r\n===>Start Short Test\r\n");

           
            double Dump_time = GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.ReadResDumpTime();
            GlobeVariable.GBV.SenTest.TestStatus _sttstatus = this.ArrTestResult[TestItemNameDefine.enShortTest];


            int iFrameCnt = 1;
            // Frame_Count below 1 is raised to 1, so 0 or a negative value captures a single
            // frame.
            GetSpecData(_sttstatus.SPEC, INI_Name_ShortTest.Frame_Count.ToString(), out iFrameCnt);
            iFrameCnt = iFrameCnt < 1 ? 1 : iFrameCnt;

            ShortTest_ReportInit(iFrameCnt, GetShortRowHeader(), ref _sttstatus);
            List<List<GlobeVariable.GBV.CDC.SHORT_STRUCT>> OutAllDataBuffer = new List<List<GlobeVariable.GBV.CDC.SHORT_STRUCT>>();
            // GetShortTestData returns false whenever it counted a failure, including error text
            // from any frame's CDC entry.
            bReturn = GetShortTestData(iFrameCnt, Dump_time, ref _sttstatus, out OutAllDataBuffer);
            if (!bReturn)
            {
                bReturn = false;
                _sttstatus.iFailCnts++;
            }
            else
            {
                // ShortData_Calculate returns null when strParameter does not match the pattern;
                // Init already returned false for the same input.
                List<GlobeVariable.GBV.CDC.SHORT_STRUCT> MaxValue = ShortData_Calculate(_sttstatus, strParameter, OutAllDataBuffer);
                if (GlobeVariable.GBV.SenTest_M[iDev].NowStation == GlobeVariable.GBV.SenTest.SensorTestStation.CELL)
                {
                    bReturn &= JudgeShortData(ref _sttstatus, MaxValue, Dump_time);
                }
                else if (GlobeVariable.GBV.SenTest_M[iDev].NowStation == GlobeVariable.GBV.SenTest.SensorTestStation.FPC)
                {
                    bReturn &= JudgeFPCShortData(ref _sttstatus, MaxValue, Dump_time, GlobeVariable.GBV.SenTest._FPCItem.SHORT);
                }
            }

            ArrTestResult[TestItemNameDefine.enShortTest] = _sttstatus;
            ConsoleWrite_TestResult((_sttstatus.iFailCnts > 0 ? false : true), "Short Test Result : ");
            return bReturn;
        }

        /// <summary>
        /// Judges CELL short data into report page 0. Row 0 holds X channel names, row 1 RX values
        /// and row 2 RX resistances; rows 3 to 5 hold the same for Y/TX. Values above the limit get
        /// a "*" prefix and each counts one failure. Key channels come after the active area
        /// channels, at iRXdata and iTXdata, and use the key thresholds.
        /// </summary>
        bool JudgeShortData(ref GlobeVariable.GBV.SenTest.TestStatus NowTestitem, List<GlobeVariable.GBV.CDC.SHORT_STRUCT> OneResult, double Dump_time)
        {
            bool bResult = true;
            Dictionary<INI_Name_ShortTest, int> _LimitDic = new Dictionary<INI_Name_ShortTest, int>();

            // The limit dictionary gets an entry for every INI_Name_ShortTest value, so the
            // lookups below by key never miss.
            foreach (INI_Name_ShortTest _item in EnumTool.EnumToList<INI_Name_ShortTest>())
            {
                int iLimitValue = 0;
                GetSpecData(NowTestitem.SPEC, _item.ToString(), out iLimitValue);
                _LimitDic.Add(_item, iLimitValue);
            }

            // Index 0 of a capture is the RX list and index 2 the TX list, the same positions that
            // GetShortTestData and the FPC judge use.
            List<int> listRXshort = OneResult[0].ListArray;

            List<int> listTXshort = OneResult[2].ListArray;
            int iRXdata = GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X;
            int iTXdata = GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y;
            bool bSupportKey = GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.IsHW_Key(GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo.Key_Mode);
            // Chooses Max_Threshold for CELL and FPC_Max_Threshold otherwise. Only
            // vbShortTest_Test calls this method, and only for CELL.
            int iSenrsLimit = GlobeVariable.GBV.SenTest_M[iDev].NowStation == GlobeVariable.GBV.SenTest.SensorTestStation.CELL ? _LimitDic[INI_Name_ShortTest.Max_Threshold] : _LimitDic[INI_Name_ShortTest.FPC_Max_Threshold];

            //第一個
            #region SX Judge
            for (int iPhase = 0; iPhase < iRXdata; iPhase++)
            {
                NowTestitem.DT_ReportArr[0].Rows[0][iPhase] = string.Format("X_{0:d}", iPhase + 1);
                // The comparison is strictly greater-than, so a value equal to the limit passes:
                // with limit 100, 100 passes and 101 fails.
                if (listRXshort[iPhase] > iSenrsLimit)
                {
                    bResult = false;
                    NowTestitem.iFailCnts++;
                    NowTestitem.DT_ReportArr[0].Rows[1][iPhase] = string.Format("*{0}", listRXshort[iPhase]);
                    if (GlobeVariable.GBV.SenTest_M[iDev].bReportShowResistance)
                    {
                        NowTestitem.DT_ReportArr[0].Rows[2][iPhase] = string.Format("*{0}", GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.ConvertRes(listRXshort[iPhase], Dump_time, 0));
                    }

                }
                else
                {
                    NowTestitem.DT_ReportArr[0].Rows[1][iPhase] = string.Format("{0}", listRXshort[iPhase]);
                    if (GlobeVariable.GBV.SenTest_M[iDev].bReportShowResistance)
                    {
                        NowTestitem.DT_ReportArr[0].Rows[2][iPhase] = string.Format("{0}", GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.ConvertRes(listRXshort[iPhase], Dump_time, 0));
                    }
                }
            }
            #endregion SX Judge
            #region KX Judge
            //第三個 (key sx的部分)
            if (bSupportKey)
            {
                // Key RX values come right after the iRXdata sensor values in the same list, so
                // key n sits at index iRXdata + n - 1.
                int iKeyRX_Start_index = iRXdata;

                for (int iPhase = 0; iPhase < GlobeVariable.GBV.CDC_M[iDev].iKeyAmounts; iPhase++)
                {
                    int iarry_index = iKeyRX_Start_index + iPhase;

                    NowTestitem.DT_ReportArr[0].Rows[0][iarry_index] = string.Format("KeyX_{0:d}", iPhase + 1);
                    if (listRXshort[iarry_index] > _LimitDic[INI_Name_ShortTest.KeyRX_Threshold])
                    {
                        bResult = false;
                        NowTestitem.iFailCnts++;
                        NowTestitem.DT_ReportArr[0].Rows[1][iarry_index] = string.Format("*{0}", listRXshort[iarry_index]);
                        if (GlobeVariable.GBV.SenTest_M[iDev].bReportShowResistance)
                        {
                            NowTestitem.DT_ReportArr[0].Rows[2][iarry_index] = string.Format("*{0}", GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.ConvertRes(listRXshort[iarry_index], Dump_time, 0));
                        }

                    }
                    else
                    {
                        NowTestitem.DT_ReportArr[0].Rows[1][iarry_index] = string.Format("{0}", listRXshort[iarry_index]);
                        if (GlobeVariable.GBV.SenTest_M[iDev].bReportShowResistance)
                        {
                            NowTestitem.DT_ReportArr[0].Rows[2][iarry_index] = string.Format("{0}", GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.ConvertRes(listRXshort[iarry_index], Dump_time, 0));
                        }
                    }
                }
            }
            #endregion KX Judge

            #region PhyDrvID Judge
            for (int i = 0; i < iTXdata; i++)
            {
                NowTestitem.DT_ReportArr[0].Rows[3][i] = string.Format("Y_{0}", i + 1);
                if (listTXshort[i] > iSenrsLimit)
                {
                    bResult = false;
                    NowTestitem.iFailCnts++;
                    NowTestitem.DT_ReportArr[0].Rows[4][i] = string.Format("*{0}", listTXshort[i]);
                    if (GlobeVariable.GBV.SenTest_M[iDev].bReportShowResistance)
                    {
                        NowTestitem.DT_ReportArr[0].Rows[5][i] = string.Format("*{0}", GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.ConvertRes(listTXshort[i], Dump_time, 0));
                    }
                }
                else
                {
                    NowTestitem.DT_ReportArr[0].Rows[4][i] = string.Format("{0}", listTXshort[i]);
                    if (GlobeVariable.GBV.SenTest_M[iDev].bReportShowResistance)
                    {
                        NowTestitem.DT_ReportArr[0].Rows[5][i] = string.Format("{0}", GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.ConvertRes(listTXshort[i], Dump_time, 0));
                    }
                }
            }
            #endregion PhyDrvID Judge

            #region KX Judge
            //第四個 (key sy的部分)
            if (bSupportKey)
            {
                int iKeyTX_Start_index = iTXdata;
                //KeySy
                int j = 0;
                {
                    // Only the first key TX entry, at index iTXdata, is judged. The braces above
                    // form a plain block, not a loop over iKeyAmounts.
                    int iarry_index = iKeyTX_Start_index + j;
                    NowTestitem.DT_ReportArr[0].Rows[3][iarry_index] = string.Format("KeyY_{0:d}", j + 1);
                    if (listTXshort[iarry_index] > _LimitDic[INI_Name_ShortTest.KeyTX_Threshold])
                    {
                        bResult = false;
                        NowTestitem.iFailCnts++;
                        NowTestitem.DT_ReportArr[0].Rows[4][iarry_index] = string.Format("*{0}", listTXshort[iarry_index]);
                        if (GlobeVariable.GBV.SenTest_M[iDev].bReportShowResistance)
                        {
                            NowTestitem.DT_ReportArr[0].Rows[5][iarry_index] = string.Format("*{0}", GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.ConvertRes(listTXshort[iarry_index], Dump_time, 0));
                        }

                    }
                    else
                    {
                        NowTestitem.DT_ReportArr[0].Rows[4][iarry_index] = string.Format("{0}", listTXshort[iarry_index]);
                        if (GlobeVariable.GBV.SenTest_M[iDev].bReportShowResistance)
                        {
                            NowTestitem.DT_ReportArr[0].Rows[5][iarry_index] = string.Format("{0}", GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.ConvertRes(listTXshort[iarry_index], Dump_time, 0));
                        }
                    }


                }
            }
            #endregion KX Judge

            // The page is marked as filled whatever the pass or fail outcome.
            NowTestitem.IsReportNull[0] = false;
            return bResult;
        }

        /// <summary>
        /// Judges FPC short or open data. SHORT fails a channel above FPC_Max_Threshold; OPEN fails
        /// one below FPC_Min_Threshold; a value equal to the limit passes in both. Rows follow the
        /// JudgeShortData layout, but key channels are not judged. An empty RX or TX list marks the
        /// page empty, counts one failure and returns false at once.
        /// </summary>
        bool JudgeFPCShortData(ref GlobeVariable.GBV.SenTest.TestStatus NowTestitem, List<GlobeVariable.GBV.CDC.SHORT_STRUCT> OneResult, double Dump_time, GlobeVariable.GBV.SenTest._FPCItem TestItem)
        {
            bool bResult = true;
            // A TestItem other than SHORT or OPEN leaves the limit at 0 and bJudge at false, so
            // every channel is marked as failing.
            int iChecktont = 0;
            if (TestItem == GlobeVariable.GBV.SenTest._FPCItem.SHORT)
            {
                GetSpecData(NowTestitem.SPEC, INI_Name_ShortTest.FPC_Max_Threshold.ToString(), out iChecktont);
            }
            else if (TestItem == GlobeVariable.GBV.SenTest._FPCItem.OPEN)
            {
                GetSpecData(NowTestitem.SPEC, INI_Name_OpenTest.FPC_Min_Threshold.ToString(), out iChecktont);
            }

            bool bJudge = false;
            List<int> listRXshort = OneResult[0].ListArray;
            List<int> listTXshort = OneResult[2].ListArray;

            if (listTXshort.Count == 0 || listRXshort.Count == 0)
            {
                NowTestitem.IsReportNull[0] = true;
                NowTestitem.iFailCnts++;
                return false;
            }

            // Loops over the active area X count, so each list must hold at least that many
            // values.
            for (int i = 0; i < GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X; i++)
            {
                NowTestitem.DT_ReportArr[0].Rows[0][i] = string.Format("X_{0:d}", i + 1);
                switch (TestItem)
                {
                    case GlobeVariable.GBV.SenTest._FPCItem.SHORT:
                        bJudge = listRXshort[i] > iChecktont ? false : true;
                        break;
                    case GlobeVariable.GBV.SenTest._FPCItem.OPEN:
                        bJudge = listRXshort[i] < iChecktont ? false : true;
                        break;
                }

                if (!bJudge)
                {
                    bResult = false;
                    NowTestitem.iFailCnts++;
                    NowTestitem.DT_ReportArr[0].Rows[1][i] = string.Format("*{0}", listRXshort[i]);
                    if (GlobeVariable.GBV.SenTest_M[iDev].bReportShowResistance)
                    {
                        NowTestitem.DT_ReportArr[0].Rows[2][i] = string.Format("*{0}", GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.ConvertRes(listRXshort[i], Dump_time, 0));
                    }

                }
                else
                {
                    NowTestitem.DT_ReportArr[0].Rows[1][i] = string.Format("{0}", listRXshort[i]);
                    if (GlobeVariable.GBV.SenTest_M[iDev].bReportShowResistance)
                    {
                        NowTestitem.DT_ReportArr[0].Rows[2][i] = string.Format("{0}", GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.ConvertRes(listRXshort[i], Dump_time, 0));
                    }

                }
            }

            for (int i = 0; i < GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y; i++)
            {
                NowTestitem.DT_ReportArr[0].Rows[3][i] = string.Format("Y_{0}", i + 1);
                switch (TestItem)
                {
                    case GlobeVariable.GBV.SenTest._FPCItem.SHORT:
                        bJudge = listTXshort[i] > iChecktont ? false : true;
                        break;
                    case GlobeVariable.GBV.SenTest._FPCItem.OPEN:
                        bJudge = listTXshort[i] < iChecktont ? false : true;
                        break;
                }


                if (!bJudge)
                {
                    bResult = false;
                    NowTestitem.iFailCnts++;
                    NowTestitem.DT_ReportArr[0].Rows[4][i] = string.Format("*{0}", listTXshort[i]);
                    if (GlobeVariable.GBV.SenTest_M[iDev].bReportShowResistance)
                    {
                        NowTestitem.DT_ReportArr[0].Rows[5][i] = string.Format("*{0}", GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.ConvertRes(listTXshort[i], Dump_time, 0));
                    }
                }
                else
                {
                    NowTestitem.DT_ReportArr[0].Rows[4][i] = string.Format("{0}", listTXshort[i]);
                    if (GlobeVariable.GBV.SenTest_M[iDev].bReportShowResistance)
                    {
                        NowTestitem.DT_ReportArr[0].Rows[5][i] = string.Format("{0}", GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.ConvertRes(listTXshort[i], Dump_time, 0));
                    }
                }
            }

            NowTestitem.IsReportNull[0] = false;
            return bResult;
        }

        /// <summary>
        /// Selects the short CDC mode, loads Short_Test parameters from the profile INI and
        /// initialises the CDC tool with them. It then captures up to iFrameCount frames. Each
        /// frame's RX and TX values, plus resistances when enabled, are written to
        /// DT_FramDataArr[i], and the global short buffer is added to the output. Capture stops at
        /// the first failed CDC entry, and vbStop is called before returning.
        /// </summary>
        bool GetShortTestData(int iFrameCount, double Dump_time, ref GlobeVariable.GBV.SenTest.TestStatus NowTestitem, out List<List<GlobeVariable.GBV.CDC.SHORT_STRUCT>> outAllDataBuffer)
        {
            outAllDataBuffer = new List<List<GlobeVariable.GBV.CDC.SHORT_STRUCT>>();

            object _temp;
            _temp = new List<V6_CDC_MODE_Define.CDC_Contain>();
            GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.init_CDC_Style(ref _temp, false);
            // The CDC mode list is indexed by the position of TEST_MODE_SHORT in its enum, so
            // init_CDC_Style must fill the list in that enum order.
            GlobeVariable.GBV.CDC.V6_NowSelect_CDC = ((List<V6_CDC_MODE_Define.CDC_Contain>)_temp)[Tool.GetEnumIndex(V6_CDC_MODE_Define.CDC_Type_Mutual.TEST_MODE_SHORT)];


            INI_Tool ScanFrequency = new INI_Tool(GlobeVariable.GBV.SenTest.strProfilePath);
            List<int> listCDCData = new List<int>();
            #region [Read Short Para]
            // Parameters are read and appended in ShortTestPara enum order, and each default is
            // the member's description text. VrefL is read as a double and converted with
            // ConvertVrefL; every other value is parsed from hex text as big-endian.
            foreach (CDCTool_V6.ShortTestPara item in ThirdPartyTools.EnumTool.EnumToList<CDCTool_V6.ShortTestPara>())
            {
                int Para = (item == CDCTool_V6.ShortTestPara.VrefL) ?
                    GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.ConvertVrefL(ScanFrequency.IniReadDouble("Short_Test", item.ToString(), Convert.ToDouble(EnumTool.GetEnumDescription(item))))
                    : Tool.HexToInt(ScanFrequency.IniReadValue("Short_Test", item.ToString(), EnumTool.GetEnumDescription(item)), HEX_TYPE.BIG_ENDIAN);
                listCDCData.Add(Para);
            }
            #endregion

            GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.bCDCTool_Init(false, null, listCDCData);

            GlobeVariable.GBV.CDC_M[iDev].bRunningStatus = true;
            // The fail count is reset before capture, so failures counted earlier for this item do
            // not carry over.
            NowTestitem.iFailCnts = 0;
            GlobeVariable.GBV.CDC_M[iDev].bForceStopCDC = false;
            bool bISidle = false; //ISidle char to bool
            bool bICbaseline = false; //ICbaseline char to bool
            for (int i = 0; i < iFrameCount; i++)
            {
                List<GlobeVariable.GBV.CDC.SHORT_STRUCT> pShareMx = new List<GlobeVariable.GBV.CDC.SHORT_STRUCT>();
                bool bReturn = GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.CDC_MainEntry_Local(ref NowTestitem.strErrCode, bISidle, bICbaseline);

                if (bReturn)
                {
                    // A successful entry that left error text still counts one failure, but the
                    // frame is recorded anyway.
                    if (!string.IsNullOrEmpty(NowTestitem.strErrCode))
                    {
                        NowTestitem.iFailCnts++;
                    }

                    for (int iphase = 0; iphase < GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X; iphase++)
                    {
                        NowTestitem.DT_FramDataArr[i].Rows[0][iphase] = string.Format("X_{0:d}", iphase + 1);
                        // An empty RX list counts one failure and stops filling this frame's RX
                        // rows after the first header cell.
                        if (GlobeVariable.GBV.CDC_M[iDev].iShortValue[0].ListArray.Count == 0)
                        {
                            NowTestitem.iFailCnts++;
                            break;
                        }

                        int iValue = GlobeVariable.GBV.CDC_M[iDev].iShortValue[0].ListArray[iphase];
                        NowTestitem.DT_FramDataArr[i].Rows[1][iphase] = iValue.ToString();
                        if (GlobeVariable.GBV.SenTest_M[iDev].bReportShowResistance)
                        {
                            NowTestitem.DT_FramDataArr[i].Rows[2][iphase] = string.Format("{0}", GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.ConvertRes(iValue, Dump_time, 0));
                        }
                    }

                    for (int iphase = 0; iphase < GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y; iphase++)
                    {
                        NowTestitem.DT_FramDataArr[i].Rows[3][iphase] = string.Format("Y_{0:d}", iphase + 1);
                        if (GlobeVariable.GBV.CDC_M[iDev].iShortValue[2].ListArray.Count == 0)
                        {
                            NowTestitem.iFailCnts++;
                            break;
                        }
                        int iValue = GlobeVariable.GBV.CDC_M[iDev].iShortValue[2].ListArray[iphase];
                        NowTestitem.DT_FramDataArr[i].Rows[4][iphase] = iValue.ToString();
                        if (GlobeVariable.GBV.SenTest_M[iDev].bReportShowResistance)
                        {
                            NowTestitem.DT_FramDataArr[i].Rows[5][iphase] = string.Format("{0}", GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.ConvertRes(iValue, Dump_time, 0));
                        }

                    }
                    // The stored list is the global iShortValue reference itself; no copy is made
                    // here.
                    outAllDataBuffer.Add(GlobeVariable.GBV.CDC_M[iDev].iShortValue);
                }
                else
                {
                    NowTestitem.iFailCnts++;
                    break;
                }
            }
            GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.vbStop();
            // Success means no failure was counted in any frame.
            return (NowTestitem.iFailCnts == 0);
        }

        /// <summary>
        /// Returns the last captured frame when a Report_RawDataFormat value masked with the report
        /// bits equals Normal_2D. It returns an empty list when no value matches, and null when
        /// strParameter does not parse.
        /// </summary>
        List<GlobeVariable.GBV.CDC.SHORT_STRUCT> ShortData_Calculate(GlobeVariable.GBV.SenTest.TestStatus NowTestitem, string strParameter, List<List<GlobeVariable.GBV.CDC.SHORT_STRUCT>> IN_Array)
        {
            Match mParameter = Regex.Match(strParameter, @"([0-9]{1,8}),([0-9]{1,8})");
            if (!mParameter.Success)
            {
                return null;
            }
            int mRawdataReport = Convert.ToInt32(mParameter.Groups[2].ToString());
            List<GlobeVariable.GBV.CDC.SHORT_STRUCT> MaxValue = new List<GlobeVariable.GBV.CDC.SHORT_STRUCT>();

            foreach (Report_RawDataFormat Format_Reg in Enum.GetValues(typeof(Report_RawDataFormat)))  //For Sensor Test
            {
                if ((mRawdataReport & (int)Format_Reg) == (int)Report_RawDataFormat.Normal_2D) //normal_2D
                {
                    // The last frame is used, not a maximum over frames, so with Frame_Count 3 the
                    // result is frame index 2. IN_Array must not be empty when this branch runs.
                    int last = IN_Array.Count - 1;
                    MaxValue = IN_Array[last];
                }
            }
            return MaxValue;
        }

        /******************** OpenTest ********************/

        public override bool vbOpenTest_Init(string strParameter)
        {
            // For CELL, parses the report mask, adds one report page per Report_RawDataFormat
            // value it selects, and registers Frame_Count (limit 100), Min_Threshold and
            // Key_Threshold. Every other station registers the FPC entries, with Frame_Count
            // limited to 10, and allocates no report pages here.
            GlobeVariable.GBV.SenTest.TestStatus _sttstatus = ArrTestResult[TestItemNameDefine.enOpenTest];

            if (GlobeVariable.GBV.SenTest_M[iDev].NowStation == GlobeVariable.GBV.SenTest.SensorTestStation.CELL)
            {
                _sttstatus.bWriteOriFrame = GlobeVariable.GBV.SenTest_M[iDev].bDisplayFrameData;
                Match mOpenReport = Regex.Match(strParameter, @"([0-9]{1,8}),([0-9]{1,8})");
                if (!mOpenReport.Success)
                {
                    return false;
                }

                uint iRawdataReport = Convert.ToUInt32(mOpenReport.Groups[2].ToString());
                _sttstatus.Spec_UI_PageName = SensorTestTool.ReturnTestName(SensorTestTool.TestItemNameDefine.enOpenTest);

                IEnumerable<Report_RawDataFormat> _RawFormat = EnumTool.EnumToList<Report_RawDataFormat>();
                List<string> Rawdata2DName = new List<string>();
                foreach (Report_RawDataFormat _item in _RawFormat)
                {
                    // Enum.IsDefined checks the masked value, so a format is selected whenever
                    // mask & format equals any defined member. Having all of the format's bits set
                    // in the mask is one way to meet that.
                    uint buff = iRawdataReport & (uint)_item;
                    if (Enum.IsDefined(typeof(Report_RawDataFormat), buff))
                    {
                        // Page names drop the "_2D" suffix, so Normal_2D becomes "Normal".
                        Rawdata2DName.Add(_item.ToString().Replace("_2D", ""));
                        _sttstatus.iResultCnts++;
                    }
                }
                _sttstatus.RowHeaderName = new string[_sttstatus.iResultCnts][];
                _sttstatus.DT_ReportArr = new System.Data.DataTable[_sttstatus.iResultCnts];
                _sttstatus.IsReportNull = Enumerable.Repeat(true, _sttstatus.iResultCnts).ToList();
                _sttstatus.ReportPageName = Rawdata2DName.ToArray();
                // Creates one empty DataTable per selected page, in the same order as
                // ReportPageName.
                int oo = 0;
                foreach (string str in Rawdata2DName)
                {
                    _sttstatus.DT_ReportArr[oo++] = new System.Data.DataTable();
                }

                AddTestItemAttributes(ref _sttstatus.SPEC, INI_Name_OpenTest.Frame_Count, 1, "{0}", GlobeVariable.GBV.SenTest.enSPECFormat._Double, 100, 1);
                AddTestItemAttributes(ref _sttstatus.SPEC, INI_Name_OpenTest.Min_Threshold, 0, "{0}", GlobeVariable.GBV.SenTest.enSPECFormat._Double, Int32.MaxValue, Int32.MinValue);
                AddTestItemAttributes(ref _sttstatus.SPEC, INI_Name_OpenTest.Key_Threshold, 0, "{0}", GlobeVariable.GBV.SenTest.enSPECFormat._Double, Int32.MaxValue, Int32.MinValue);
            }
            else
            {
                AddTestItemAttributes(ref _sttstatus.SPEC, INI_Name_OpenTest.Frame_Count, 1, "{0}", GlobeVariable.GBV.SenTest.enSPECFormat._Double, 10, 1);
                AddTestItemAttributes(ref _sttstatus.SPEC, INI_Name_OpenTest.FPC_Min_Threshold, 1, "{0}", GlobeVariable.GBV.SenTest.enSPECFormat._Double, Int32.MaxValue, Int32.MinValue);
                AddTestItemAttributes(ref _sttstatus.SPEC, INI_Name_OpenTest.FPC_RX_Test_Count, 1, "{0}", GlobeVariable.GBV.SenTest.enSPECFormat._Double, Int32.MaxValue, Int32.MinValue);
                AddTestItemAttributes(ref _sttstatus.SPEC, INI_Name_OpenTest.FPC_TX_Test_Count, 1, "{0}", GlobeVariable.GBV.SenTest.enSPECFormat._Double, Int32.MaxValue, Int32.MinValue);
                AddTestItemAttributes(ref _sttstatus.SPEC, INI_Name_OpenTest.FPC_Test_Timeout, 1, "{0}", GlobeVariable.GBV.SenTest.enSPECFormat._Double, Int32.MaxValue, Int32.MinValue);
                _sttstatus.Spec_UI_PageName = SensorTestTool.ReturnTestName(SensorTestTool.TestItemNameDefine.enOpenTest);
            }
            this.ArrTestResult[TestItemNameDefine.enOpenTest] = _sttstatus;

            return true;
        }

        /// <summary>
        /// Parses the check configuration (group 1) and the report mask (group 2), then sets up
        /// report tables for Frame_Count frames. It captures open mode raw data, caching it by CDC
        /// type in RawDataCollections, and converts it with ProcessingRawData_Calculate. It then
        /// runs the low-limit judge for each enabled condition.
        /// </summary>
        protected override bool MODULE_Mode_OpenTest(ref GlobeVariable.GBV.SenTest.TestStatus NowTestitem, string strParameter, Dictionary<INI_Name_OpenTest, int> _Limit)
        {
            Match mParameter = Regex.Match(strParameter, @"([0-9]{1,8}),([0-9]{1,8})");
            if (!mParameter.Success)
            {
                return false;
            }

            uint iRawdataReport = Convert.ToUInt32(mParameter.Groups[2].ToString());
            uint iCheck_config = Convert.ToUInt32(mParameter.Groups[1].ToString());
            int iFrameCnt = 1;
            GetSpecData(NowTestitem.SPEC, INI_Name_OpenTest.Frame_Count.ToString(), out iFrameCnt);
            // Frame_Count below 1 is raised to 1.
            iFrameCnt = iFrameCnt < 1 ? 1 : iFrameCnt;
            if (!Data_ReportInit(iRawdataReport, iFrameCnt, ref NowTestitem))
            {
                return false;
            }

            NowTestitem.iFailCnts = 0;
            object _CDC_Type = V6_CDC_MODE_Define.CDC_Type_Mutual.TEST_MODE_OPEN;
            int[][,] OutCollectionAllData;
            // An entry cached by an earlier run is reused without a new capture. A capture that
            // returns false is not added to the cache.
            if (!RawDataCollections.ContainsKey(_CDC_Type) && GetRAW_Data(_CDC_Type, iFrameCnt, ref NowTestitem, out OutCollectionAllData))
            {
                RawDataCollections.Add(_CDC_Type, OutCollectionAllData);
            }
            #region [ Save Raw Data ]
            // Error text left by the capture ends the test here with false, and the fail count set
            // by the capture is kept.
            if (!string.IsNullOrEmpty(NowTestitem.strErrCode))
            {
                return false;
            }
            #endregion

            object _buff = ProcessingRawData_Calculate(NowTestitem, iRawdataReport, RawDataCollections[_CDC_Type]);
            // The as-cast yields null unless the calculation returns this exact dictionary type.
            Dictionary<Report_RawDataFormat, int[,]> _BuffArray = _buff as Dictionary<Report_RawDataFormat, int[,]>;

            if (_BuffArray.Count(x => true) == 0)
            {
                return false;
            }

            #region [ Saing Judge Result ]
            int iReportIndex = 0;
            // Each judge condition enabled in iCheck_config, tested with the same IsDefined
            // masking, takes the next report index. Only Lower_Limit_ByFrame has a judge here, and
            // only that branch advances iReportIndex.
            foreach (RawDataJudgeCondition _JC in EnumTool.EnumToList<RawDataJudgeCondition>())
            {
                uint buff = iCheck_config & (uint)_JC;
                if (Enum.IsDefined(typeof(RawDataJudgeCondition), buff))
                {
                    #region [Condition.Lower_Limit_ByFrame]
                    if (_JC == RawDataJudgeCondition.Lower_Limit_ByFrame)
                    {
                        Judgement.Judge_Open_LowLimit(iDev, _BuffArray[Report_RawDataFormat.Normal_2D], iReportIndex, _Limit[INI_Name_OpenTest.Min_Threshold], ref NowTestitem);
                        // The key open judge runs only when the panel's key mode counts as a
                        // hardware key.
                        if (GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.IsHW_Key(GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo.Key_Mode))
                        {
                            Judgement.Judge_KeyOpen_LowLimit(iDev, _BuffArray[Report_RawDataFormat.Normal_2D], iReportIndex, _Limit[INI_Name_OpenTest.Key_Threshold], ref NowTestitem);
                        }
                        NowTestitem.IsReportNull[iReportIndex] = false;
                        iReportIndex++;
                    }
                    #endregion
                }
            }
            #endregion

            return true;
        }

        /// <summary>
        /// Sets up the short CDC mode with the Short_Test parameters, then polls frames. For each
        /// channel of the current ShortChannelType it keeps the highest value seen and whether that
        /// value ever reached FPC_Min_Threshold. Polling stops when every channel has reached the
        /// limit, on a capture error or judge message, or when elapsed whole seconds reach
        /// FPC_Test_Timeout. The peaks are then written to report page iTestCnt.
        /// </summary>
        public override bool FPC_TestOpen(int iTestCnt, int iChTypeCnts, double Dump_time, Dictionary<INI_Name_OpenTest, int> Limit, ref GlobeVariable.GBV.SenTest.TestStatus NowTestitem)
        {
            List<V6_CDC_MODE_Define.CDC_Contain> _temp = new List<V6_CDC_MODE_Define.CDC_Contain>();
            object buff = _temp;
            GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.init_CDC_Style(ref buff, false);
            GlobeVariable.GBV.CDC.V6_NowSelect_CDC = ((List<V6_CDC_MODE_Define.CDC_Contain>)_temp)[Tool.GetEnumIndex(V6_CDC_MODE_Define.CDC_Type_Mutual.TEST_MODE_SHORT)];

            INI_Tool SenseFreq = new INI_Tool(GlobeVariable.GBV.SenTest.strProfilePath);
            List<int> listCDCData = new List<int>();
            #region [Read Short Para]
            // Reads the same Short_Test parameters, in the same order, as GetShortTestData.
            foreach (CDCTool_V6.ShortTestPara item in ThirdPartyTools.EnumTool.EnumToList<CDCTool_V6.ShortTestPara>())
            {
                int Para = (item == CDCTool_V6.ShortTestPara.VrefL) ?
                    GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.ConvertVrefL(SenseFreq.IniReadDouble("Short_Test", item.ToString(), Convert.ToDouble(EnumTool.GetEnumDescription(item))))
                    : Tool.HexToInt(SenseFreq.IniReadValue("Short_Test", item.ToString(), EnumTool.GetEnumDescription(item)), HEX_TYPE.BIG_ENDIAN);
                listCDCData.Add(Para);
            }
            #endregion

            GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.bCDCTool_Init(false, null, listCDCData);

            GlobeVariable.GBV.CDC_M[iDev].bRunningStatus = true;
            GlobeVariable.GBV.CDC_M[iDev].bForceStopCDC = false;
            bool bISidle = false; //ISidle char to bool
            bool bICbaseline = false; //ICbaseline char to bool

            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Reset();
            sw.Start();
            // Elapsed time is truncated to whole seconds, so 2.9 s counts as 2 and a timeout of 3
            // is reached only after 3 full seconds.
            int s32_movetime = 0;
            {
                // Holds one (reached, peak) pair per channel, starting at (false, 0). The list
                // length is the X count for RX and the Y count otherwise.
                List<KeyValuePair<bool, int>> MaxValue = new List<KeyValuePair<bool, int>>();
                if (GlobeVariable.GBV.CDC.ShortChannelType == GlobeVariable.GBV.CDC._ShortChannel_._RX)
                {
                    MaxValue = Enumerable.Repeat(new KeyValuePair<bool, int>(false, 0),
                    GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X).ToList();
                }
                else
                {
                    MaxValue = Enumerable.Repeat(new KeyValuePair<bool, int>(false, 0),
                    GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y).ToList();
                }
                string strMessage = "";
                do
                {
                    if (!GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.CDC_MainEntry_Local(ref (NowTestitem.strErrCode), bISidle, bICbaseline))
                    {
                        NowTestitem.iFailCnts++;
                        NowTestitem.strErrCode += "Get Data Error,";
                        break;
                    }
                    if (!string.IsNullOrEmpty(NowTestitem.strErrCode))
                    {
                        NowTestitem.iFailCnts++;
                    }
                    // A true result means every channel has reached the limit, which ends polling
                    // as a pass.
                    if (FPC_JudgeOpenData(GlobeVariable.GBV.CDC.ShortChannelType, Limit[INI_Name_OpenTest.FPC_Min_Threshold], ref MaxValue, ref strMessage))
                        break;

                    // A message from the judge, such as an empty raw data list, counts as a
                    // failure and ends polling.
                    if (!string.IsNullOrEmpty(strMessage))
                    {
                        NowTestitem.strErrCode += strMessage;
                        NowTestitem.iFailCnts++;
                        break;
                    }

                    s32_movetime = (int)(sw.Elapsed.TotalMilliseconds / 1000);

                    // On timeout the message gives the elapsed seconds, the channel type
                    // description and iChTypeCnts, and the loop condition then ends polling.
                    if (s32_movetime >= Limit[INI_Name_OpenTest.FPC_Test_Timeout])
                    {
                        NowTestitem.iFailCnts++;
                        NowTestitem.strErrCode += string.Format("{1} (Test {2}) over {0} Sec, ", s32_movetime, (EnumTool.GetEnumDescription(GlobeVariable.GBV.CDC.ShortChannelType)), iChTypeCnts);
                    }

                } while (s32_movetime < Limit[INI_Name_OpenTest.FPC_Test_Timeout]);
                sw.Stop();
                FPC_OpenTestReport(iTestCnt, MaxValue, Dump_time, ref NowTestitem);
            } //FPC 比較

            GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.vbStop();
            return (NowTestitem.iFailCnts == 0);
        }

        /// <summary>
        /// Raises the running peaks in Buff from the latest global short values, using index 2 for
        /// TX and index 0 for RX. A peak only goes up, and its flag turns true the first time a new
        /// peak is at or above iLimit, then stays true. Returns true only when every flag is true.
        /// A zero channel count or an empty list appends a message and returns false.
        /// </summary>
        protected override bool FPC_JudgeOpenData(GlobeVariable.GBV.CDC._ShortChannel_ chanType, int iLimit, ref List<KeyValuePair<bool, int>> Buff, ref string ReturnMsg)
        {
            if (chanType == GlobeVariable.GBV.CDC._ShortChannel_._TX)
            {
                if (GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y == 0)
                {
                    ReturnMsg += "\r\nTX Raw data is null";
                    return false;
                }

                for (int i = 0; i < GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y; i++)
                {
                    if (GlobeVariable.GBV.CDC_M[iDev].iShortValue[2].ListArray.Count == 0)
                    {
                        ReturnMsg += "\r\nTX Raw data is null";
                        return false;
                    }
                    int iValue = GlobeVariable.GBV.CDC_M[iDev].iShortValue[2].ListArray[i];
                    if (iValue > Buff[i].Value)
                    {
                        // For example, with limit 50 and a stored (false, 40): a value of 45 gives
                        // (false, 45), then 55 gives (true, 55), then 70 gives (true, 70).
                        Buff[i] = (iValue >= iLimit && !Buff[i].Key) ? new KeyValuePair<bool, int>(true, iValue) : new KeyValuePair<bool, int>(Buff[i].Key, iValue);
                    }
                }
            }
            else if (chanType == GlobeVariable.GBV.CDC._ShortChannel_._RX)
            {
                if (GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X == 0)
                {
                    ReturnMsg += "\r\nRX Raw data is null";
                    return false;
                }

                for (int i = 0; i < GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X; i++)
                {
                    if (GlobeVariable.GBV.CDC_M[iDev].iShortValue[0].ListArray.Count == 0)
                    {
                        ReturnMsg += "\r\nRX Raw data is null";
                        return false;
                    }
                    int iValue = GlobeVariable.GBV.CDC_M[iDev].iShortValue[0].ListArray[i];
                    if (iValue > Buff[i].Value)
                    {
                        Buff[i] = (iValue >= iLimit && !Buff[i].Key) ? new KeyValuePair<bool, int>(true, iValue) : new KeyValuePair<bool, int>(Buff[i].Key, iValue);
                    }
                }
            }

            // FindIndex finds no pair still false exactly when every channel has reached the
            // limit.
            if (Buff.FindIndex(x => !x.Key) == -1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes each channel's peak into row 0 of page iReportIndex and its resistance into row 1
        /// when enabled. Channels that never reached the limit get a "*" prefix. The channel count
        /// follows ShortChannelType and must match the length used to build MaxValue.
        /// </summary>
        void FPC_OpenTestReport(int iReportIndex, List<KeyValuePair<bool, int>> MaxValue, double Dump_time, ref GlobeVariable.GBV.SenTest.TestStatus NowTestitem)
        {
            int CH_Index = 0;
            int Channel = (GlobeVariable.GBV.CDC.ShortChannelType == GlobeVariable.GBV.CDC._ShortChannel_._TX) ? GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y : GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X;
            for (int i = 0; i < Channel; i++)
            {
                if (MaxValue[i].Key)
                {
                    NowTestitem.DT_ReportArr[iReportIndex].Rows[CH_Index][i] = string.Format("{0}", MaxValue[i].Value);
                    if (GlobeVariable.GBV.SenTest_M[iDev].bReportShowResistance)
                    {
                        NowTestitem.DT_ReportArr[iReportIndex].Rows[CH_Index + 1][i] = string.Format("{0}", GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.ConvertRes(MaxValue[i].Value, Dump_time, 0));
                    }
                }
                else
                {
                    NowTestitem.DT_ReportArr[iReportIndex].Rows[CH_Index][i] = string.Format("*{0}", MaxValue[i].Value);
                    if (GlobeVariable.GBV.SenTest_M[iDev].bReportShowResistance)
                    {
                        NowTestitem.DT_ReportArr[iReportIndex].Rows[CH_Index + 1][i] = string.Format("*{0}", GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.ConvertRes(MaxValue[i].Value, Dump_time, 0));
                    }
                }
            }
        }


        /******************** P2PTest ********************/

        public override bool P2PTest_Test()
        {
            // Reads Frame_Count and P2P_Delta_Threshold and sets up a single report table. It
            // captures P2P raw data once per cache key and judges frame 0 of the cached data
            // against the peak delta. The test passes only when both the capture result and the
            // fail count are clean.
            bool bReturn = true;
            ConsoleWrite_TestItem("\r\n===>Start P2P Test\r\n");
            GlobeVariable.GBV.SenTest.TestStatus _sttstatus = this.ArrTestResult[TestItemNameDefine.enP2PTest];

            _sttstatus.iFailCnts = 0;


            int iFrameCnt = 1;
            GetSpecData(_sttstatus.SPEC, INI_Name_P2PTest.Frame_Count.ToString(), out iFrameCnt);
            // Frame_Count below 1 is raised to 1.
            iFrameCnt = iFrameCnt < 1 ? 1 : iFrameCnt;
            int iPeakDelta = 1;
            GetSpecData(_sttstatus.SPEC, INI_Name_P2PTest.P2P_Delta_Threshold.ToString(), out iPeakDelta);

            // Data_ReportInit gets mask 1 and a single frame, whatever Frame_Count is.
            bReturn &= Data_ReportInit(1, 1, ref _sttstatus);
            if (!bReturn)
            {
                _sttstatus.iFailCnts++;
                return bReturn;
            }

            object _CDC_Type = V6_CDC_MODE_Define.CDC_Type_Mutual.TEST_MODE_P2P;
            if (!RawDataCollections.ContainsKey(_CDC_Type))
            {
                int[][,] OutCollectionAllData;
                bReturn &= GetRAW_Data(_CDC_Type, iFrameCnt, ref _sttstatus, out OutCollectionAllData);
                // The capture is cached whatever GetRAW_Data returned; a false result then ends
                // the test just below.
                RawDataCollections.Add(_CDC_Type, OutCollectionAllData);
            }
            #region [ Save Raw Data ]
            if (!bReturn)
            {
                return bReturn;
            }
            #endregion
            // Only the first frame is judged. For P2P mode, V6_GetRAW_Data hands the frame count
            // to the CDC tool and captures one frame itself.
            Judgement.Judge_P2P(iDev, RawDataCollections[_CDC_Type][0], 0, iPeakDelta, ref _sttstatus);
            ArrTestResult[TestItemNameDefine.enP2PTest] = _sttstatus;
            _sttstatus.IsReportNull[0] = false;

            if (bReturn && _sttstatus.iFailCnts == 0)
            {
                ConsoleWrite_TestResult(true, "P2P Test Result : ");
            }
            else
            {
                ConsoleWrite_TestResult(false, "P2P Test Result : ");
            }
            return bReturn && _sttstatus.iFailCnts == 0;
        }

        /// <summary>
        /// Converts the boxed CDC type to CDC_Type_Mutual by name and captures frames through
        /// V6_GetRAW_Data. It returns false when no frame came back or any frame is null. The
        /// capture's own return value is not used here.
        /// </summary>
        public override bool GetRAW_Data(object inCDC_Type, int inFrameCount, ref GlobeVariable.GBV.SenTest.TestStatus NowTestitem, out int[][,] OutCollectionAllData)
        {
            int[][,] OutAllRAW_Data;

            // Parsing goes through ToString, so inCDC_Type must carry a name that exists in
            // CDC_Type_Mutual, or Enum.Parse throws.
            V6_CDC_MODE_Define.CDC_Type_Mutual SelectType = (V6_CDC_MODE_Define.CDC_Type_Mutual)Enum.Parse(typeof(V6_CDC_MODE_Define.CDC_Type_Mutual), inCDC_Type.ToString());

            bool bReturnNull = false;
            V6_GetRAW_Data(SelectType, inFrameCount, ref NowTestitem, out OutAllRAW_Data);

            OutCollectionAllData = OutAllRAW_Data;

            if (OutCollectionAllData.Count() == 0)
            {
                bReturnNull = true;
            }
            else
            {
                for (int i = 0; i < OutCollectionAllData.Count(); i++)
                {
                    if (OutCollectionAllData[i] == null)
                    {
                        bReturnNull = true;
                    }
                }
            }
            return !bReturnNull;


        }

        /// <summary>
        /// Selects the CDC mode, initialises the CDC tool for it, and captures frames into arrays
        /// sized [X, Y], with one extra Y column when hardware keys are present. Each frame is also
        /// written to DT_FramDataArr in the grid's number format. P2P hands the frame count to the
        /// tool and then captures one frame. OPEN sends frequency and gain bytes from the profile.
        /// Other modes send no parameters.
        /// </summary>
        private bool V6_GetRAW_Data(object SelectType, int iFrameCount, ref GlobeVariable.GBV.SenTest.TestStatus NowTestitem, out int[][,] OutCollectionAllData)
        {
            // A .NET numeric format string picked by the grid's style flag; it is placed inside
            // "{0:...}" for every cell.
            string strFormat = GlobeVariable.GBV.CDC.GridData.strStyleValue[GlobeVariable.GBV.CDC_M[iDev].griddata.inStyleFlag];
            object _temp;
            _temp = new List<V6_CDC_MODE_Define.CDC_Contain>();
            GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.init_CDC_Style(ref _temp, false);

            V6_CDC_MODE_Define.CDC_Type_Mutual EnumCDCType = (V6_CDC_MODE_Define.CDC_Type_Mutual)SelectType;
            GlobeVariable.GBV.CDC.V6_NowSelect_CDC = ((List<V6_CDC_MODE_Define.CDC_Contain>)_temp)[Tool.GetEnumIndex(EnumCDCType)];

            INI_Tool Para_ini = new INI_Tool(GlobeVariable.GBV.SenTest.strProfilePath);

            switch (EnumCDCType)
            {
                case V6_CDC_MODE_Define.CDC_Type_Mutual.TEST_MODE_P2P:
                    GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.bCDCTool_Init(false, iFrameCount, null);
                    iFrameCount = 1;
                    break;

                case V6_CDC_MODE_Define.CDC_Type_Mutual.TEST_MODE_OPEN:
                    List<byte> listFreq = new List<byte>();
                    List<string> ItemList;
                    int buff_int;

                    foreach (CDCTool_V6.OpenDeltaInfoPara _OpenInfo in ThirdPartyTools.EnumTool.EnumToList<CDCTool_V6.OpenDeltaInfoPara>())
                    {
                        // Each parameter's description holds ';'-separated fields, each with a
                        // comma-separated name and value. The Default field supplies the fallback
                        // when the INI lacks the key, and the Range field is written as min~max.
                        ItemList = EnumTool.GetEnumDescription(_OpenInfo).Split(';').ToList();
                        buff_int = 0;
                        int.TryParse(ItemList.Find(x => x.Contains("Default")).Split(',')[1], out buff_int);
                        int Default = Para_ini.IniReadInt("Open_Test", _OpenInfo.ToString(), buff_int);
                        string strRnage = ItemList.Find(x => x.Contains("Range")).Split(',')[1];
                        string[] str_SplitRange = strRnage.Split('~');

                        List<int> iRange = str_SplitRange.Select(x => Int32.Parse(x)).ToList();
                        // A value outside its range is skipped, so no bytes are sent for that
                        // parameter.
                        if (ArrayTool.NumberInRange(Default, iRange[0], iRange[1]))
                        {
                            if (_OpenInfo == CDCTool_V6.OpenDeltaInfoPara.Frequency)
                            {
                                // Frequency is sent as a two-byte value and Gain as one byte, in enum
                                // order.
                                listFreq.AddRange(ArrayTool.IntToByteArray((short)Default, true));
                            }
                            else if (_OpenInfo == CDCTool_V6.OpenDeltaInfoPara.Gain)
                            {
                                listFreq.AddRange(ArrayTool.IntToByteArray((byte)Default, true));
                            }
                        }
                    }
                    GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.bCDCTool_Init(false, null, listFreq);
                    break;

                default:
                    GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.bCDCTool_Init(false, null, null);
                    break;
            }

            GlobeVariable.GBV.CDC_M[iDev].bRunningStatus = true;
            GlobeVariable.GBV.CDC_M[iDev].bForceStopCDC = false;
            bool bISidle = false; //ISidle char to bool
            bool bICbaseline = false; //ICbaseline char to bool

            List<int[,]> iMutualRawBuf = new List<int[,]>();
            {
                int RX_Data = GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X;
                int TX_Data = GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y;
                bool bSupportKey = GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.IsHW_Key(GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo.Key_Mode);

                if (bSupportKey)
                {
                    // With keys, the array gains one column; key values go into that last column
                    // at rows 0 to iKeyAmounts - 1.
                    TX_Data++;
                }

                for (int Cnt = 0; Cnt < iFrameCount; Cnt++)
                {
                    if (GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.CDC_MainEntry_Local(ref NowTestitem.strErrCode, bISidle, bICbaseline))
                    {
                        // Error text ends the capture at once and sets iFailCnts to 1. A failed
                        // entry also sets it to 1 but moves on to the next frame. Both are
                        // assignments, not increments.
                        if (!string.IsNullOrEmpty(NowTestitem.strErrCode))
                        {
                            NowTestitem.iFailCnts = 1;
                            break;
                        }

                        iMutualRawBuf.Add(new int[RX_Data, TX_Data]);
                        // Array.Copy treats both arrays as flat row-major sequences, so the global
                        // array's shape must line up with [RX_Data, TX_Data] for values to land in
                        // the matching cells.
                        Array.Copy(GlobeVariable.GBV.CDC_M[iDev].iMutualRawData, iMutualRawBuf[iMutualRawBuf.Count - 1], GlobeVariable.GBV.CDC_M[iDev].iMutualRawData.Length);

                        if (bSupportKey)
                        {
                            for (int KeyCha = 0; KeyCha < GlobeVariable.GBV.CDC_M[iDev].iKeyAmounts; KeyCha++)
                            {
                                iMutualRawBuf[iMutualRawBuf.Count - 1][KeyCha, TX_Data - 1] = GlobeVariable.GBV.CDC_M[iDev].iMutualKeyRawData[KeyCha];
                            }
                        }

                        for (int PHDrvID = 0; PHDrvID < TX_Data; PHDrvID++)
                        {
                            for (int SenID = 0; SenID < RX_Data; SenID++)
                            {
                                // In the key column only the first iKeyAmounts rows hold data, so
                                // the rest are skipped in the table.
                                if (bSupportKey && (PHDrvID == GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y && SenID >= GlobeVariable.GBV.CDC_M[iDev].iKeyAmounts))
                                {
                                    continue;
                                }
                                double buff = GlobeVariable.GBV.CDC_M[iDev].iMutualRawData[SenID, PHDrvID];
                                // Table rows are the drive (TX) index and columns the sense (RX)
                                // index, the transpose of the array layout.
                                NowTestitem.DT_FramDataArr[Cnt].Rows[PHDrvID][SenID] = string.Format("{0:" + strFormat + "}", buff);
                            }
                        }
                    }
                    else
                    {
                        NowTestitem.iFailCnts = 1;
                    }
                }
            }
            // A frame whose CDC entry failed adds no array, so the result can hold fewer arrays
            // than iFrameCount.
            OutCollectionAllData = iMutualRawBuf.ToArray();
            GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.vbStop();
            return (NowTestitem.iFailCnts == 0);
        }

        /// <summary>
        /// Writes listSettingByte, the tuning data plus two CRC bytes, to the device in packets
        /// while the panel is suspended. On protocol v604 and later it then checks the tuning CRC
        /// status. Finally it reads the block box back and compares the two CRC bytes.
        /// m_BlockBoxStatus becomes 1 on a matching readback and -1 on every failure path.
        /// </summary>
        public bool write_BlockBox(List<byte> listSettingByte)
        {
            bool result = false;
            byte[] _buff = new byte[2] { 0x04, 0x10 };
            //============Write Blockbox==============
            int iPacket = 0;
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetTouchMode(GlobeVariable.GBV.TPStudio.TouchMode.SuspendMode, DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def._SWITCH.Dis);//Stop writing tuning data at ISR
            // A 500 ms wait follows the mode switch, before any transfer starts.
            Tool.Delay_ms(500);
            // The packet size depends on the protocol version and is stored in a shared static, so
            // later transfers use it too.
            if ((int)GlobeVariable.GBV.Globe_M[iDev].Protocol_VerNum >= (int)GlobeVariable.GBV.Protocol_Ver.v604)
            {
                USBConnect_forTinyTool.iFW_PrePacketSize = GlobeVariable.GBV.USB_PACKET_SIZE_1024;
            }
            else
            {
                USBConnect_forTinyTool.iFW_PrePacketSize = GlobeVariable.GBV.USB_PACKET_SIZE_2048;
            }
            iPacket = USBConnect_forTinyTool.iFW_PrePacketSize;
            string strMessage = "";

            _buff[0] = 0x05;
            _buff[1] = 0x10;

            // The total size is the tuning length plus the two CRC bytes.
            int iMaxSzie = GlobeVariable.GBV.TuningClass.s32_Cell_TestTune_Data_Length + 2;
            int iAddr = 0;
            int s32_Count = 0;
            int iData_count = iMaxSzie;
            // Each packet carries packet size minus 3 data bytes, and the loop count is that split
            // rounded up. If the packet size were 512, 1002 bytes would go as 509 then 493 in 2
            // loops.
            int iTemp = iPacket - 3;
            int iLoopCnt = iMaxSzie % (iTemp) == 0 ? iMaxSzie / (iTemp) : (1 + iMaxSzie / (iTemp));
            for (int i = 0; i < iLoopCnt; i++)
            {
                // The last chunk is whatever remains; a chunk that would end exactly at iMaxSzie
                // also lands here with the same size.
                if ((iAddr + iTemp) < iMaxSzie)
                {
                    s32_Count = iTemp;
                }
                else
                {
                    s32_Count = iMaxSzie - iAddr;
                }
                // A failed chunk stops the loop and leaves result false.
                result = GlobeVariable.GBV.Globe_M[iDev]._Protocol_.vfWriteTuning_Data(listSettingByte, iAddr, s32_Count, iPacket, _buff, ref strMessage);

                if (!result)
                {
                    break;
                }
                iAddr = iAddr + s32_Count;
            }
            if ((int)GlobeVariable.GBV.Globe_M[iDev].Protocol_VerNum >= (int)GlobeVariable.GBV.Protocol_Ver.v604)
            {
                if (result)
                {
                    int iBlockCount = 0;
                    string[,] sZIZBuff = new string[128, 2];
                    int BlockBox_Status = -1;
                    result = GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Get_TuningCRC_6502(ref iBlockCount, ref sZIZBuff, ref BlockBox_Status);
                    // Passes only when the CRC query worked and BlockBox_Status is 0.
                    result = result && BlockBox_Status == 0 ? true : false;
                    if (!result) { m_BlockBoxStatus = -1; }
                }
            }
            if (result)
            {
                if (read_BlockBox())
                {
                    // The readback check compares only the two CRC bytes at the tuning length
                    // offset against what was written.
                    if (GlobeVariable.GBV.TuningClass.iTuningDataOriginal[GlobeVariable.GBV.TuningClass.s32_Cell_TestTune_Data_Length] != listSettingByte[GlobeVariable.GBV.TuningClass.s32_Cell_TestTune_Data_Length]
                        || GlobeVariable.GBV.TuningClass.iTuningDataOriginal[GlobeVariable.GBV.TuningClass.s32_Cell_TestTune_Data_Length + 1] != listSettingByte[GlobeVariable.GBV.TuningClass.s32_Cell_TestTune_Data_Length + 1])
                    {
                        m_BlockBoxStatus = -1;
                    }
                    else
                    {
                        m_BlockBoxStatus = 1;
                    }
                }
                else
                {
                    m_BlockBoxStatus = -1;
                    result = false;
                }
            }
            else
            {
                m_BlockBoxStatus = -1;
            }
            return result;
        }

        /// <summary>
        /// Reads 1002 bytes of tuning data from the device into the global iTuningDataOriginal, in
        /// packets, after suspending the panel. The whole read is retried while it fails, up to
        /// four attempts as iRetry counts from 3 down to 0. A failed prepare step aborts at once,
        /// sets status -1 and logs an error message.
        /// </summary>
        public bool read_BlockBox()
        {
            string strLog = "";
            int iMaxbyte = 1002;
            GlobeVariable.GBV.TuningClass.iTuningDataOriginal = new byte[iMaxbyte];
            int iPacket = 0;
            int iRetry = 3;
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.SetTouchMode(GlobeVariable.GBV.TPStudio.TouchMode.SuspendMode, DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def._SWITCH.Dis);//Stop writing tuning data at ISR

            Tool.Delay_ms(100);
            if ((int)GlobeVariable.GBV.Globe_M[iDev].Protocol_VerNum >= (int)GlobeVariable.GBV.Protocol_Ver.v604)
            {
                USBConnect_forTinyTool.iFW_PrePacketSize = GlobeVariable.GBV.USB_PACKET_SIZE_1024;
            }
            else
            {
                USBConnect_forTinyTool.iFW_PrePacketSize = GlobeVariable.GBV.USB_PACKET_SIZE_2048;
            }
            iPacket = USBConnect_forTinyTool.iFW_PrePacketSize;
            // Rounds up: 1002 bytes with a 512 packet would take 1002 / 512 = 1 with remainder
            // 490, so 2 loops.
            int iLoopCnt = iMaxbyte % iPacket == 0 ? iMaxbyte / iPacket : (1 + iMaxbyte / iPacket);
            GlobeVariable.GBV.TuningClass.iTuningDataOriginal = new byte[iMaxbyte];
            bool bReturn = false;
            byte[] _buff = new byte[2] { 04, 16 };

            while (!bReturn && iRetry >= 0)
            {
                int iUploadLength = 0;
                int iRemain = iMaxbyte;
                for (int i = 0; i < iLoopCnt; i++)
                {
                    if (!GlobeVariable.GBV.Globe_M[iDev]._Protocol_.vfPrepareTuning_Data(ref strLog, _buff)) //發送protocol讀取tuning Data,準備1k data
                    {
                        GlobeVariable.GBV.HomeConsole_M[iDev].strInforMessage += "Error: Decoding BlockBox has something wrong\n";
                        m_BlockBoxStatus = -1;
                        return false;
                    }
                    // Reads a full packet while at least one whole packet remains, else the
                    // remainder; with 512 the reads would be 512 then 490.
                    iUploadLength = iRemain / iPacket != 0 ? iPacket : iRemain;
                    iRemain = iRemain - iUploadLength;
                    // Only the last chunk's result decides bReturn for the attempt.
                    bReturn = GlobeVariable.GBV.Globe_M[iDev]._Protocol_.vfGetTuning_Data(iUploadLength, _buff); //開始讀取1k data
                }
                iRetry--; 
            }
            return bReturn;
        }

        /// <summary>
        /// Reads the current block box, then overwrites the 100-byte slice for station_num with the
        /// table from Gen_BlockBox_Table. It recomputes CRC16 over bytes 0 to 999 into bytes 1000
        /// (low) and 1001 (high), and writes all 1002 bytes back through write_BlockBox.
        /// </summary>
        public override bool do_BlockBox(int station_num)
        {
            bool result = false;
            int iMaxSize = 1002;

            result = read_BlockBox();

            if (!result)
            {
                return result;
            }


            List<byte> stationByte = new List<byte>();
            // Gen_BlockBox_Table must yield at least 100 bytes, since exactly 100 are copied
            // below.
            this.Gen_BlockBox_Table(station_num, ref stationByte);
            byte[] stationBuff = stationByte.ToArray();
            // Stations are 1-based, so station 3 covers bytes 200 to 299. station_num must be 1 to
            // 10 to stay inside the 1000-byte data area.
            int iStationStart = (station_num - 1) * 100;

            for (int i = iStationStart; i < iStationStart + 100; i++)
            {
                GlobeVariable.GBV.TuningClass.iTuningDataOriginal[i] = stationBuff[i - iStationStart];
            }

            #region[Gen CRC]
            uint _uCr16 = 0;
            // A CRC of 0xABCD stores 0xCD at byte 1000 and 0xAB at byte 1001.
            _uCr16 = Tool.ReturnCRC16_byRange(GlobeVariable.GBV.TuningClass.iTuningDataOriginal, 0, 1000);
            GlobeVariable.GBV.TuningClass.iTuningDataOriginal[1000] = (byte)(_uCr16 & 0xFF);
            GlobeVariable.GBV.TuningClass.iTuningDataOriginal[1001] = (byte)((_uCr16 & 0xFF00) >> 8);
            #endregion

            List<byte> listBolckbox2IC = new List<byte>();
            for (int i = 0; i < iMaxSize; i++) //+2 means CRC Length
            {
                listBolckbox2IC.Add(GlobeVariable.GBV.TuningClass.iTuningDataOriginal[i]);
            }

            return write_BlockBox(listBolckbox2IC);
        }

        /// <summary>
        /// Reads the block box and parses ten 100-byte station records into _BlockBox, appending a
        /// readable summary to the device's console message. In each record: byte 0 is the week,
        /// byte 1 the year offset from 2000, bytes 2 to 9 the firmware version, 10 to 28 the model
        /// name, 29 to 31 packed results, 32 to 59 the bar code, and byte 99 the station number.
        /// Returns false only when the read fails.
        /// </summary>
        public override bool decode_BlockBox()
        {
            if (read_BlockBox())
            {
                _BlockBox = new BlockBoxData[10];
                GlobeVariable.GBV.HomeConsole_M[iDev].strInforMessage += "[Block Box Information]\n";

                for (int i = 0; i < _BlockBox.Length; i++)
                {
                    GlobeVariable.GBV.HomeConsole_M[iDev].strInforMessage += string.Format("\n***Station{0}***\n", i + 1);
                    _BlockBox[i].WeekofYear = GlobeVariable.GBV.TuningClass.iTuningDataOriginal[i * 100];
                    _BlockBox[i].Year = GlobeVariable.GBV.TuningClass.iTuningDataOriginal[1 + i * 100] + 2000;
                    // A week byte of 0xFF or 0x00 marks an untested station, and the rest of that
                    // record is not parsed.
                    if (_BlockBox[i].WeekofYear == 0xFF || _BlockBox[i].WeekofYear == 0x00)
                    {
                        GlobeVariable.GBV.HomeConsole_M[iDev].strInforMessage += "No Test\n";
                        continue;
                    }
                    GlobeVariable.GBV.HomeConsole_M[iDev].strInforMessage += string.Format("Week of year : {0}\n", _BlockBox[i].WeekofYear);
                    GlobeVariable.GBV.HomeConsole_M[iDev].strInforMessage += string.Format("Year : {0}\n", _BlockBox[i].Year);
                    //FW version convert
                    _BlockBox[i].FirmwareVer = new List<byte>();
                    // Takes the eight bytes at offsets 2 to 9 and prints each as "0x" plus two hex
                    // digits, joined by dots.
                    for (int j = 2; j <= 2 + 7; j++)
                    {
                        _BlockBox[i].FirmwareVer.Add(GlobeVariable.GBV.TuningClass.iTuningDataOriginal[j + i * 100]);
                    }
                    GlobeVariable.GBV.HomeConsole_M[iDev].strInforMessage += string.Format("Firmware Version : " + string.Join(".", _BlockBox[i].FirmwareVer.Select(x => string.Format("0x{0:X02}", x)).ToArray()) + "\n");
                    //Module Name convert
                    _BlockBox[i].ModelName = new List<byte>();
                    string strModelName = "";
                    for (int j = 10; j <= 10 + 18; j++)
                    {
                        // A 0xFF byte is treated as unused and left out of the model name text.
                        if (GlobeVariable.GBV.TuningClass.iTuningDataOriginal[j + i * 100] != 0xFF)
                        {
                            _BlockBox[i].ModelName.Add(GlobeVariable.GBV.TuningClass.iTuningDataOriginal[j + i * 100]);
                            strModelName = strModelName + Convert.ToChar(_BlockBox[i].ModelName[j - 10]);

                        }

                    }
                    GlobeVariable.GBV.HomeConsole_M[iDev].strInforMessage += string.Format("Module Name : {0}\n", strModelName);
                    //Short MicroOpen Test Result convert
                    _BlockBox[i].ShortTestRes = (_SensorTestRes_)((GlobeVariable.GBV.TuningClass.iTuningDataOriginal[29 + i * 100]) & 0x03);
                    GlobeVariable.GBV.HomeConsole_M[iDev].strInforMessage += string.Format("Short Test Result : {0}\n", EnumTool.GetEnumDescription(_BlockBox[i].ShortTestRes));
                    _BlockBox[i].OpenTestRes = (_SensorTestRes_)((GlobeVariable.GBV.TuningClass.iTuningDataOriginal[29 + i * 100] & 0x0C) >> 2);
                    GlobeVariable.GBV.HomeConsole_M[iDev].strInforMessage += string.Format("Open Test Result : {0}\n", EnumTool.GetEnumDescription(_BlockBox[i].OpenTestRes));
                    _BlockBox[i].SelfCapRes = (_SensorTestRes_)((GlobeVariable.GBV.TuningClass.iTuningDataOriginal[29 + i * 100] & 0x30) >> 4);
                    GlobeVariable.GBV.HomeConsole_M[iDev].strInforMessage += string.Format("Self Cap Test Result : {0}\n", EnumTool.GetEnumDescription(_BlockBox[i].SelfCapRes));
                    _BlockBox[i].AllNodeRes = (_SensorTestRes_)((GlobeVariable.GBV.TuningClass.iTuningDataOriginal[29 + i * 100] & 0xC0) >> 6);
                    GlobeVariable.GBV.HomeConsole_M[iDev].strInforMessage += string.Format("All Node Test Result : {0}\n", EnumTool.GetEnumDescription(_BlockBox[i].AllNodeRes));
                    // Byte 30 holds the DAC, key raw and final results in bits 0-1, 2-3 and 4-5;
                    // byte 31 bits 0-1 hold the micro open result.
                    _BlockBox[i].DACTestRes = (_SensorTestRes_)((GlobeVariable.GBV.TuningClass.iTuningDataOriginal[30 + i * 100]) & 0x03);
                    GlobeVariable.GBV.HomeConsole_M[iDev].strInforMessage += string.Format("DAC Test Result : {0}\n", EnumTool.GetEnumDescription(_BlockBox[i].DACTestRes));
                    _BlockBox[i].KeyRawRes = (_SensorTestRes_)((GlobeVariable.GBV.TuningClass.iTuningDataOriginal[30 + i * 100] & 0x0C) >> 2);
                    GlobeVariable.GBV.HomeConsole_M[iDev].strInforMessage += string.Format("Key Raw Test Result : {0}\n", EnumTool.GetEnumDescription(_BlockBox[i].KeyRawRes));
                    _BlockBox[i].FinalRes = (_SensorTestRes_)((GlobeVariable.GBV.TuningClass.iTuningDataOriginal[30 + i * 100] & 0x30) >> 4);
                    GlobeVariable.GBV.HomeConsole_M[iDev].strInforMessage += string.Format("Final Result : {0}\n", EnumTool.GetEnumDescription(_BlockBox[i].FinalRes));
                    _BlockBox[i].MicroOpenRes = (_SensorTestRes_)((GlobeVariable.GBV.TuningClass.iTuningDataOriginal[31 + i * 100]) & 0x03);
                    GlobeVariable.GBV.HomeConsole_M[iDev].strInforMessage += string.Format("MicroOpen Test Result : {0}\n", EnumTool.GetEnumDescription(_BlockBox[i].MicroOpenRes));
                    //barcode convert
                    _BlockBox[i].BarCode = new List<byte>();
                    strModelName = "";
                    for (int j = 32; j <= 32 + 27; j++)
                    {
                        // Bar code bytes use the same rule as the model name: 0xFF bytes are left
                        // out of the text.
                        if (GlobeVariable.GBV.TuningClass.iTuningDataOriginal[j + i * 100] != 0xFF)
                        {
                            _BlockBox[i].BarCode.Add(GlobeVariable.GBV.TuningClass.iTuningDataOriginal[j + i * 100]);
                            strModelName = strModelName + Convert.ToChar(_BlockBox[i].BarCode[j - 32]);
                        }
                    }
                    GlobeVariable.GBV.HomeConsole_M[iDev].strInforMessage += string.Format("Bar Code : {0}\n", strModelName);
                    // Byte 99 of the record holds the station number; it is not added to the
                    // console summary.
                    _BlockBox[i].StatinNum = GlobeVariable.GBV.TuningClass.iTuningDataOriginal[99 + i * 100];
                }
                return true;
            }


            return false;
        }
    }
}
