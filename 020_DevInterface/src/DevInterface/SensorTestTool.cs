/*
 * Runs a per-device sequence of touch-panel sensor tests driven by an INI profile, then writes a
 * CSV report. SensorTest stores the profile path and calls ResetAllTestContains. That method
 * registers the item handlers, rebuilds ArrTestResult, calls each handler with an "Init" argument
 * so it appends its SPEC entries, and then fills those entries from the profile. m_RunTest rereads
 * enables and limits. Start_Test then checks the device link, runs the enabled items with a "Test"
 * argument, tallies failures, optionally writes block-box bytes and writes the report. Per-item
 * state is read from ArrTestResult, changed and stored back; device state lives in global tables
 * indexed by iDev.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using DrariTra;
using DrariTra.Protocol;
using GlobeVariable;
using ThirdPartyTools;
using MyTool;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Globalization;
using System.Reflection;

namespace DevInterface
{
    /// <summary>
    /// Test driver bound to one device index. Several virtual members here only return fixed
    /// values: raw-data reading, the short and module-open tests, firmware download, the P2P test
    /// and block-box writing. Those items therefore yield measurements only when a subclass
    /// overrides them.
    /// </summary>
    public class SensorTestTool
    {


        /// <summary>
        /// Raw frames keyed by the boxed CDC mode value. Start_Test recreates this map empty on
        /// every run, so within one run MicroOpen and Uniformity reuse frames already read for the
        /// same mode instead of reading again. Each value is an array of frames, and each frame is
        /// indexed [x, y].
        /// </summary>
        protected Dictionary<object, int[][,]> RawDataCollections;



        /// <summary>
        /// Maps each test item to its API entry method. RegeistTestFunc rebuilds it on every reset.
        /// The run itself calls the delFun delegates stored in the per-device item table, not this
        /// map.
        /// </summary>
        protected Dictionary<TestItemNameDefine, GBV.Globe.delScriptFunc> delTestFlow;

        /// <summary>
        /// Per-item status keyed by test item. iFailCnts is -1 when the item has not produced a
        /// result, 0 when it passed and positive when it failed. The report prints these three
        /// cases as NA, OK and NG, and Gen_BlockBox_Table encodes them as 0, 1 and 2.
        /// </summary>
        public Dictionary<TestItemNameDefine, GBV.SenTest.TestStatus> ArrTestResult = new Dictionary<TestItemNameDefine, GBV.SenTest.TestStatus>();


        /// <summary>
        /// Judgement object that the MicroOpen test calls for its RX and TX delta checks;
        /// ResetJudgement replaces it on every reset.
        /// </summary>
        protected SensorTest_Judgement Judgement;
        /// <summary>
        /// One entry per key found in the profile's System, OP_Mode, Panel_Info and Report
        /// sections. ReLoad_MainSetting_INI creates the entries with empty values, and
        /// vfLoadProfile fills strValue, which GetMainSetValue then returns.
        /// </summary>
        public List<GBV.SenTest.MainSetting> lsMainSetting;

        private Thread thread_SensorTest;
        /// <summary>
        /// Index into the per-device global tables (GBV.SenTest_M, GBV.Globe_M, GBV.CDC_M,
        /// USBHID.lsMain_USBDevInfo). Every method that touches device state depends on it, so it
        /// must be set before any of them run.
        /// </summary>
        private int iDev = -1;

        public BlockBoxData[] _BlockBox;

        /// <summary>
        /// Printed as "BlockBox Status" in the report header when BlockBox_Save is enabled; it
        /// starts at -1 and nothing in this class changes it.
        /// </summary>
        public int m_BlockBoxStatus = -1;

        /// <summary>
        /// Stores only the device index. The test table and profile are loaded later by SensorTest,
        /// so no test method can be used before that call.
        /// </summary>
        public SensorTestTool(int inIndex)
        {
            iDev = inIndex;
        }

        /// <summary>
        /// Row labels for the V6 short-test report. Rows whose label contains "NULL" are printed
        /// with a blank label, and rows whose label contains "_CH" print their cells in
        /// parentheses.
        /// </summary>
        public enum V6_ShortTestRowHeader
        {
            X_CH,
            X_SLK,
            XNULL,
            Y_CH,
            Y_SLK,
            YNULL,
        }

        /// <summary>
        /// Row labels for the V6 short-test report that include a resistance row per axis instead
        /// of a blank row.
        /// </summary>
        public enum V6_ShortTestRowHeader_Res
        {
            X_CH,
            X_SLK,
            X_Resistance,
            Y_CH,
            Y_SLK,
            Y_Resistance,
        }

        /// <summary>
        /// Row labels for the V3 short-test report, four rows per axis.
        /// FPC_OpenTest_ReportFormatInit uses every label containing "X_" or "Y_", except the _CH
        /// one, as open-test rows.
        /// </summary>
        public enum V3_ShortTestRowHeader
        {
            X_CH,
            X_SLK,
            X_LK,
            X_DIFF,
            Y_CH,
            Y_SLK,
            Y_LK,
            Y_DIFF,
        }

        /// <summary>
        /// Per-item result stored in BlockBoxData. The Description text is the display form of each
        /// value.
        /// </summary>
        public enum _SensorTestRes_
        {
            [Description("Does not test")]
            NoTest,
            [Description("PASS")]
            PASS,
            [Description("NG")]
            NG,
            [Description("Error")]
            Error,
        }

        /// <summary>
        /// Judgement selector bits, each in its own 4-bit group. MicroOpenTest ANDs the caller's
        /// mask with every member and acts when the result is a defined member, which means that
        /// bit is set. For example, 17825792 (0x1100000) selects X_Delta and Y_Avg; a result of 0
        /// is not defined and is skipped.
        /// </summary>
        public enum RawDataJudgeCondition : uint
        {
            Upper_Limit_ByFrame = 1 << 0,
            Lower_Limit_ByFrame = 1 << 4,
            Upper_Limit_ByNode = 1 << 8,
            Lower_Limit_ByNode = 1 << 12,
            Uniformity_Benchmark = 1 << 16,
            X_Delta = 1 << 20,
            Y_Avg = 1 << 24,
        }

        /// <summary>
        /// Matrix-layout selector bits, tested the same way by Data_ReportInit and
        /// ProcessingRawData_Calculate. For example, Normal_2D | XY_Delta | Y_Delta = 1 + 256 +
        /// 4096 = 4353, the kind of mask the Uniformity test expects as its second parameter.
        /// </summary>
        public enum Report_RawDataFormat : uint
        {
            Normal_2D = 1 << 0,
            X_Delta = 1 << 4,
            XY_Delta = 1 << 8,
            Y_Delta = 1 << 12,
            Normal_HorizontalAxis = 1 << 16,
            Y_Avg_VerticalAxis = 1 << 20,
        }

        /// <summary>
        /// Each Description has the form "ITEM_NAME:&lt;section&gt;:&lt;tab&gt;". ReturnTestName
        /// takes the middle field, which becomes strTestItemName, the INI section name for the item
        /// and the name matched against the per-device item table.
        /// </summary>
        public enum TestItemNameDefine
        {
            [Description("ITEM_NAME:FW_Verify:tbUpgrade")] enUpgrade,
            [Description("ITEM_NAME:IC_Verify:tbPanel_Info")] enPanel_Info,
            [Description("ITEM_NAME:Short_Test:tbShortTest")] enShortTest,
            [Description("ITEM_NAME:Open_Test:tbOpenTest")] enOpenTest,
            [Description("ITEM_NAME:Uniformity_Test:tbUniformityTest")] enUniformityTest,
            [Description("ITEM_NAME:P2P_Test:tbP2PTest")] enP2PTest,
            [Description("ITEM_NAME:MicroOpen_Test:tbMicroOpen")] enMicroOpenTest

        }

        /// <summary>
        /// 此變數必須與ITS內Panel_Info的Key有匹配，否則會出錯
        /// 給放在ExecCmd時作為第一個傳入參數，後面接csv中所需參數
        /// </summary>
        #region FunctionDefineTable
        public enum FunType
        {
            /// <summary>
            /// First comma field of every handler argument. SwitchTestFun returns NULL for text
            /// that is not an exact, case-sensitive member name. For NULL, most API methods fall
            /// through and return true, while IC_VerifyTest_API returns false.
            /// </summary>
            NULL,
            Init,
            Test
        }

        /// <summary>
        /// Key names of the firmware-verify section; RunTest_Function looks up the FW_CheckOnly
        /// name in the upgrade item's SPEC list.
        /// </summary>
        public enum INI_Name_FW_Verify
        {
            Path,
            Force_Upgrade,
            Bridge_HW_Reset,
            FW_Ver,
            Master_CRC,
            Slave_CRC,
            Block,
            Slave_number,
            FW_CheckOnly,
            Check_CRC,
            Check_FWVer
        }

        /// <summary>
        /// Key names used by the short test's profile section.
        /// </summary>
        public enum INI_Name_ShortTest
        {
            Frame_Count,
            FPC_Max_Threshold,
            Max_Threshold,
            KeyTX_Threshold,
            KeyRX_Threshold
        }

        /// <summary>
        /// vbOpenTest_Test reads every member of this enum as an integer SPEC value into its Limit
        /// table, so a key that is missing or not an integer becomes 0.
        /// </summary>
        public enum INI_Name_OpenTest
        {
            Frame_Count,
            FPC_Min_Threshold,
            FPC_TX_Test_Count,
            FPC_RX_Test_Count,
            FPC_Test_Timeout,
            Min_Threshold,
            Key_Threshold
        }

        /// <summary>
        /// Key names of the Uniformity section; the Frame_Count name is the one
        /// vbUniformityTest_Test reads directly.
        /// </summary>
        public enum INI_Name_UniformityTest
        {
            Frame_Count,
            Uniformity_RawData_Max_Threshold,
            Uniformity_RawData_Max_Threshold_Tolerance,
            Uniformity_RawData_Min_Threshold,
            Uniformity_RawData_Min_Threshold_Tolerance,
            Uniformity_Win1_Max_Threshold,
            Uniformity_Win1_Max_Threshold_Tolerance,
            Uniformity_Win2_Max_Threshold,
            Uniformity_Win2_Max_Threshold_Tolerance,
        }

        /// <summary>
        /// The integer value of each member is also the report page index. vbUniformityTest_Init
        /// builds the page names in this order, and JudgeUniformity_Test writes into
        /// DT_ReportArr[(int)member], so the order must not change independently of those two.
        /// </summary>
        public enum Uniformity_TestItems
        {
            Uniformity_RawData_Max,
            Uniformity_RawData_Min,
            Uniformity_Win1_Max,
            Uniformity_Win2_Max,
        }

        /// <summary>
        /// Sector names. Each one becomes a "&lt;name&gt;_En" flag and a DataTable SPEC entry whose
        /// profile section holds per-node limits. Its matching Uniformity_TestItems are the members
        /// whose names contain the sector name.
        /// </summary>
        public enum Uniformity_SectorName
        {
            Uniformity_RawData,
            Uniformity_Win1,
            Uniformity_Win2,
        }

        public enum INI_Name_ModeAllNodeTest
        {
            col_AllNodePageName,
            iAllNodeFrameCnt,
            iAllNodeCompareType,
        }

        /// <summary>
        /// MicroOpen judgement items. The order gives the page order: RX_Delta is page 0 and
        /// TX_Avg_Delta page 1. This matches the order in which MicroOpenTest visits the X_Delta
        /// and Y_Avg conditions.
        /// </summary>
        public enum MicroOpen_TestItems
        {
            RX_Delta,
            TX_Avg_Delta
        }

        /// <summary>
        /// Key names of the MicroOpen profile section. AddMicroOpenTestItem registers the members
        /// as SPEC entries using their enum names.
        /// </summary>
        public enum INI_Name_MicroOpenTest
        {
            Frame_Count,
            TX_Avg_Delta_Threshold,
            TX_Avg_Delta_Threshold_AvoidCorner,
            RX_Delta_Threshold,
            RX_Delta_Threshold_Tolerance
        }

        /// <summary>
        /// Key names of the P2P profile section, registered by P2PTest_Init under these exact
        /// names.
        /// </summary>
        public enum INI_Name_P2PTest
        {
            Frame_Count,
            P2P_Delta_Threshold
        }

        public enum INI_Name_DrawingTest
        { 
            Full_Screen,
            Paint_PaintRectangle,
            Paint_FreeDrawing,
        }

        /// <summary>
        /// Drawing-pattern flags, each in its own 4-bit group like the other flag enums in this
        /// class.
        /// </summary>
        public enum PaintTestPattern
        {
            Paint_PaintRectangle=1<<0,
            Paint_PaintCross=1<<4,
            Paint_PaintKey=1<<8,
            Paint_FreeDrawing=1<<12,
        }
        #endregion

     

        /// <summary>
        /// Returns the first cell of the named SPEC entry as text. An entry whose dtValue is null,
        /// such as a _DataTable entry, yields an empty string.
        /// </summary>
        public void GetSpecData(List<GBV.SenTest._SPEC_> lsSPEC, string strHeader, out string strReturn)
        {
            GBV.SenTest._SPEC_ SpecData = lsSPEC.Find(x => string.Compare(x.Name, strHeader) == 0);
            if (SpecData.dtValue == null)
            {
                strReturn = "";
                return;
            }
            strReturn = SpecData.dtValue.Rows[0][0].ToString();
        }

        /// <summary>
        /// Parses the first cell as a decimal integer. Text that does not parse gives 0: "12"
        /// yields 12, but "0x10" yields 0 because int.TryParse does not accept a hex prefix.
        /// </summary>
        public void GetSpecData(List<GBV.SenTest._SPEC_> lsSPEC, string strHeader, out int inReturn)
        {
            GBV.SenTest._SPEC_ SpecData = lsSPEC.Find(x => string.Equals(x.Name, strHeader));
            if (SpecData.dtValue == null)
            {
                inReturn = 0;
                return;
            }
            int.TryParse(SpecData.dtValue.Rows[0][0].ToString(), out inReturn);
        }

        /// <summary>
        /// Parses the first cell with double.TryParse under the current culture; unparsable text
        /// and entries without a value table give 0.0.
        /// </summary>
        public void GetSpecData(List<GBV.SenTest._SPEC_> lsSPEC, string strHeader, out double douReturn)
        {
            GBV.SenTest._SPEC_ SpecData = lsSPEC.Find(x => string.Compare(x.Name, strHeader) == 0);
            
            if(SpecData.dtValue==null)
            {
                douReturn = 0.0;
                return;
            }
            double.TryParse(SpecData.dtValue.Rows[0][0].ToString(), out douReturn);
        }

        /// <summary>
        /// Returns false unless the entry's Format is _Bool. Bool cells hold 0 or 1 (vfLoadProfile
        /// stores Convert.ToInt32 of the INI flag), and Convert.ToBoolean turns any nonzero value
        /// into true.
        /// </summary>
        public void GetSpecData(List<GBV.SenTest._SPEC_> lsSPEC, string strHeader, out bool bReturn)
        {
            GBV.SenTest._SPEC_ SpecData = lsSPEC.Find(x => x.Name == strHeader);
            if (SpecData.Format !=GBV.SenTest.enSPECFormat._Bool)
            {
                bReturn = false;
                return;
            }
            bReturn = Convert.ToBoolean(SpecData.dtValue.Rows[0][0]);
        }

        /// <summary>
        /// Hands back the entry's golden-limit list itself, not a copy: each element is one profile
        /// line, with per-node Value, MaxValue, MinValue and optional flag entries.
        /// </summary>
        public void GetSpecData(List<GBV.SenTest._SPEC_> lsSPEC, string strHeader, out List<GBV.SenTest._RawGolden_> douReturn)
        {
            GBV.SenTest._SPEC_ SpecData = lsSPEC.Find(x => x.Name == strHeader);

            douReturn = SpecData.lsDataTable_Value;

        }

        /// <summary>
        /// Overwrites the first cell of the named entry with a bool or string value. Values of
        /// other types are ignored, and an unknown name changes nothing. The entry is stored back
        /// at its index after the change.
        /// </summary>
        public void SetSpecData(ref List<GBV.SenTest._SPEC_> lsSPEC, string strHeader, object strValue)
        {
            int iIndex=lsSPEC.FindIndex(x => x.Name == strHeader);
            if(iIndex==-1)
            {
                return;
            }
            GBV.SenTest._SPEC_ SpecData = lsSPEC[iIndex];
            if (strValue.GetType().Equals(typeof(bool)))
            {
                SpecData.dtValue.Rows[0][0] = (bool)strValue;
            }
            else if(strValue.GetType().Equals(typeof(string)))
            {
                SpecData.dtValue.Rows[0][0] = strValue.ToString();
            }
            lsSPEC[iIndex]= SpecData;
        }

      
        /// <summary>
        /// A rooted path is used as given. A relative path is appended to Tool_CurrentDirectory by
        /// plain string concatenation, so that directory value has to end with a separator. When
        /// the file is missing the method returns false before any state is rebuilt.
        /// </summary>
        public bool SensorTest(string profile_path)
        {
            if (Path.IsPathRooted(profile_path))
            {
                GBV.SenTest.strProfilePath = profile_path;
            }
            else
            {
                GBV.SenTest.strProfilePath = GBV.ITS_Directory.Tool_CurrentDirectory + profile_path;
            }

            GBV.myconsole.Write("\r\n=====================SensorTest=====================\r\n");
            GBV.myconsole.Write("\r\nProfile : {0}\r\n", GBV.SenTest.strProfilePath);

            if (!File.Exists(GBV.SenTest.strProfilePath))
            {
                Console.ForegroundColor = ConsoleColor.Red;
                GBV.myconsole.Write("ERROR : The Profile path does not exist!\r\n");
                Console.ForegroundColor = ConsoleColor.White;
                return false;
            }

          

            // ResetAllTestContains reads GBV.SenTest.strProfilePath, so the path has to be stored
            // before this call.
            ResetAllTestContains();
            return true;
        }

        /// <summary>
        /// Linear scan matching on "name,key". Every match overwrites the result, so the last
        /// duplicate wins. An empty strValue falls back to strDefault, and no match returns an
        /// empty string. Entries built by ReLoad_MainSetting_INI have an empty default, so unset
        /// keys also come back empty.
        /// </summary>
        public string GetMainSetValue(string strName, string strKey, List<GBV.SenTest.MainSetting> ListTable)
        {
            string strCompare = "";
            string strValue = "";
            for (int i = 0; i < ListTable.Count; i++)
            {
                strCompare = ListTable[i].strName + "," + ListTable[i].strKey;
                if (strCompare == strName + "," + strKey)
                {
                    if (ListTable[i].strValue == "")
                    {
                        strValue = ListTable[i].strDefault;
                    }
                    else
                    {
                        strValue = ListTable[i].strValue;
                    }
                }
            }
            return strValue;
        }

        /// <summary>
        /// Updates the first entry whose name and key both match and then stops; when nothing
        /// matches the list is left unchanged and no entry is added.
        /// </summary>
        public void SetMainSetValue(string strName, string strKey, string strValue, ref List<GBV.SenTest.MainSetting> ListTable)
        {
            GBV.SenTest.MainSetting tmpSetting;
            string strCompare = null;
            for (int i = 0; i < ListTable.Count; i++)
            {
                strCompare = ListTable[i].strName + "," + ListTable[i].strKey;
                if (strCompare == strName + "," + strKey)
                {
                    tmpSetting = ListTable[i];
                    tmpSetting.strValue = strValue;
                    ListTable[i] = tmpSetting;
                    return;
                }
            }
        }

        /// <summary>
        /// Appends one SPEC entry and then stores the completed entry back into the last list slot.
        /// Bool entries get a one-cell int table. _DataTable entries get an empty golden list and
        /// no value table. Hex, Double and String entries get a one-cell string table plus their
        /// format text.
        /// </summary>
        public void AddTestItemAttributes(ref List<GBV.SenTest._SPEC_> ListSpec, object strName, object _DefaultValue, string DataFormat, GBV.SenTest.enSPECFormat Format, int DataMax, int DataMin)
        {
            ListSpec.Add(new GBV.SenTest._SPEC_());
            GBV.SenTest._SPEC_ SpecData = ListSpec[ListSpec.Count - 1];
            // A string name is used as is; any other object, typically an INI_Name_* enum value,
            // is converted with ToString, so INI_Name_P2PTest.Frame_Count becomes the key
            // "Frame_Count".
            if (strName.GetType().Name.ToUpper() == "STRING")
            {
                SpecData.Name = (string)strName;
            }
            else
            {
                SpecData.Name = strName.ToString();
            }

            switch (Format)
            {
                case GBV.SenTest.enSPECFormat._Bool:
                    SpecData.dtValue = new DataTable();
                    SpecData.dtValue.Columns.Add("Value", typeof(int));
                    SpecData.dtValue.Rows.Add(new object[] { (bool)_DefaultValue });
                    break;
                case GBV.SenTest.enSPECFormat._DataTable:
                    SpecData.lsDataTable_Value = new List<GBV.SenTest._RawGolden_>();
                    break;
                case GBV.SenTest.enSPECFormat._Hex:
                case GBV.SenTest.enSPECFormat._Double:
                case GBV.SenTest.enSPECFormat._String:
                    SpecData.dtValue = new DataTable();
                    SpecData.dtValue.Columns.Add("Value", typeof(string));
                    // A string default is stored unchanged and the range arguments are dropped.
                    // Any other default is unboxed as int and the range is recorded, so a
                    // non-string, non-int default such as a double would throw here. For example,
                    // "FW_Checksum" with default "0" keeps no range, while P2P "Frame_Count" with
                    // default 1 stores the text "1" and the given max and min.
                    if (_DefaultValue.GetType().Name.ToUpper() == "STRING")
                    {
                        SpecData.dtValue.Rows.Add(new object[] { (string)_DefaultValue });
                    }
                    else
                    {
                        SpecData.dtValue.Rows.Add(new object[] { (int)_DefaultValue });
                        SpecData.dMax = DataMax;
                        SpecData.dMin = DataMin;
                    }
                    // The format text is later used by vfLoadProfile and LoadTestEnable as
                    // string.Format pattern for the default passed to IniReadValue.
                    SpecData.strDataFormat = DataFormat;
                    break;
            }
            SpecData.Format = Format;
            ListSpec[ListSpec.Count - 1] = SpecData;
        }


        /// <summary>
        /// 資料清空及使用預設檔案重置及判斷
        /// </summary>
        public void ResetAllTestContains()
        {
            // The order matters. The item table must be rebuilt before RunTest_InitCondition,
            // because the Init handlers read ArrTestResult entries and append to their SPEC lists.
            // vfLoadProfile must come after both, since it fills lsMainSetting values and the SPEC
            // entries the handlers declared.
            RegeistTestFunc();
            ReLoad_MainSetting_INI(ref lsMainSetting);
            Reset_TestItemList(ref GBV.SenTest_M[iDev].lsTestItemDefine);
            Reset_TestResult(ref ArrTestResult);
            RunTest_InitCondition(ArrTestResult, GBV.SenTest_M[iDev].lsTestItemDefine);
            vfLoadProfile(GBV.SenTest.strProfilePath);
            ResetJudgement();
        }



        /// <summary>
        /// 註冊測試項目的方法，此部分固有的
        /// </summary>
        private void RegeistTestFunc()
        {
            // A fresh dictionary on every call keeps repeated resets from hitting duplicate-key
            // exceptions.
            delTestFlow = new Dictionary<TestItemNameDefine, GBV.Globe.delScriptFunc>();
            delTestFlow.Add(TestItemNameDefine.enUpgrade, new GBV.Globe.delScriptFunc(FW_Verify_API));
            delTestFlow.Add(TestItemNameDefine.enPanel_Info, new GBV.Globe.delScriptFunc(IC_VerifyTest_API));
            delTestFlow.Add(TestItemNameDefine.enShortTest, new GBV.Globe.delScriptFunc(ShortTest_API));
            delTestFlow.Add(TestItemNameDefine.enOpenTest, new GBV.Globe.delScriptFunc(OpenTest_API));
            delTestFlow.Add(TestItemNameDefine.enUniformityTest, new GBV.Globe.delScriptFunc(vbUniformityTest_API));

            
            // The P2P entry is added only when the protocol version number exceeds 1538. This
            // mirrors the below-1539 checks in vfLoadProfile and LoadTestEnable that hide the
            // item.
            if ((int)GBV.Globe_M[iDev].Protocol_VerNum > 1538)
            {
                delTestFlow.Add(TestItemNameDefine.enP2PTest, new GBV.Globe.delScriptFunc(P2PTest_API));
            }

            delTestFlow.Add(TestItemNameDefine.enMicroOpenTest, new GBV.Globe.delScriptFunc(MicroOpenTest_API));
        }

        /// <summary>
        /// Collects the key names of the four listed sections with empty values and defaults; keys
        /// from any other section are not reachable through GetMainSetValue. The ref assignment
        /// replaces the caller's list, here the lsMainSetting field.
        /// </summary>
        private void ReLoad_MainSetting_INI(ref List<GBV.SenTest.MainSetting> inList)
        {
            string strAppName = null;
            INI_Tool INI = new INI_Tool(GBV.SenTest.strProfilePath);
            inList = new List<GBV.SenTest.MainSetting>();
            List<string> listTemp = new List<string>();

            inList.Clear();
            strAppName = "System";
            listTemp = INI.IniReadAllKeys(strAppName);

            foreach (string strItemKey in listTemp)
            {
                inList.Add(new GBV.SenTest.MainSetting(strAppName, strItemKey, "", ""));
            }

            strAppName = "OP_Mode";
            listTemp = INI.IniReadAllKeys(strAppName);
            foreach (string strItemKey in listTemp)
            {
                inList.Add(new GBV.SenTest.MainSetting(strAppName, strItemKey, "", ""));
            }

            strAppName = "Panel_Info";
            listTemp = INI.IniReadAllKeys(strAppName);
            foreach (string strItemKey in listTemp)
            {
                inList.Add(new GBV.SenTest.MainSetting(strAppName, strItemKey, "", ""));
            }

            strAppName = "Report";
            listTemp = INI.IniReadAllKeys(strAppName);
            foreach (string strItemKey in listTemp)
            {
                inList.Add(new GBV.SenTest.MainSetting(strAppName, strItemKey, "", ""));
            }
        }

        /// <summary>
        /// Replaces the caller's dictionary, here ArrTestResult, so results from the previous
        /// profile are discarded.
        /// </summary>
        private void Reset_TestResult(ref Dictionary<TestItemNameDefine, GBV.SenTest.TestStatus> in_TestStatus)
        {
            /// 重置表格
            in_TestStatus = new Dictionary<TestItemNameDefine, GBV.SenTest.TestStatus>();
            GBV.SenTest.TestStatus NowTestStats;
            NowTestStats = new GBV.SenTest.TestStatus();
            // One entry per TestItemNameDefine member. Each starts hidden, disabled, with no
            // result (-1), no error text and an empty SPEC list, ready for the Init handlers to
            // append to.
            foreach (TestItemNameDefine TestItem in EnumTool.EnumToList<TestItemNameDefine>())
            {
                NowTestStats = new GBV.SenTest.TestStatus();

                NowTestStats.strTestItemName = ReturnTestName(TestItem);
                NowTestStats.SPEC = new List<GBV.SenTest._SPEC_>();
                NowTestStats.bTestitemVisible = false;
                NowTestStats.bEnable = false;
                NowTestStats.iFailCnts = -1;
                NowTestStats.strErrCode = "";
                NowTestStats.iRowIndex = 0;
                in_TestStatus.Add(TestItem, NowTestStats);
            }
        }

        /// <summary>
        /// Hook that fills the per-device item table. RunTest_InitCondition matches its entries by
        /// TableName and RunTest_Function by Testitem_Name; this base version leaves the list as it
        /// is.
        /// </summary>
        public virtual void Reset_TestItemList(ref List<GBV.SenTest.TestControl> lsTestTable)
        {
        }

        /// <summary>
        /// 模式下執行測試，保證能拿到執行結果
        /// </summary>
        private void RunTest_InitCondition(object inTestStatus, List<GBV.SenTest.TestControl> lsTestTable)
        {
            // Reads the station name from key SensorTestStation in OP_Mode (default "Module_Mode")
            // and compares it with each station's Description. When none matches, NowStation keeps
            // whatever value it had before.
            INI_Tool INI_File = new INI_Tool(GBV.SenTest.strProfilePath);
            string strSenTestMod = INI_File.IniReadValue("OP_Mode", "SensorTestStation", "Module_Mode");

            /// Notice:用列舉的描述來做設定才不會有問題
            foreach (GBV.SenTest.SensorTestStation iStation in (GBV.SenTest.SensorTestStation[])Enum.GetValues(typeof(GBV.SenTest.SensorTestStation)))
            {
                if (strSenTestMod == EnumTool.GetEnumDescription(iStation))
                {
                    GBV.SenTest_M[iDev].NowStation = iStation;
                    break;
                }
            }

            // bTestFailStop is reset from the profile here. IC_VerifyTest failures can later force
            // it on, and it stays on until the next reset.
            GBV.SenTest_M[iDev].bTestFailStop = INI_File.IniReadBool("OP_Mode", "TestFailStop", false);

            Dictionary<TestItemNameDefine, GBV.SenTest.TestStatus> inColl = (Dictionary<TestItemNameDefine, GBV.SenTest.TestStatus>)inTestStatus;
            // The loop runs over a copy because the Init handlers write entries back into
            // ArrTestResult. Writing to a dictionary while enumerating it would invalidate the
            // enumerator.
            foreach (var item in new Dictionary<TestItemNameDefine, GBV.SenTest.TestStatus>(inColl))
            {
             
                // Item rows are matched by enum member name (for example "enShortTest"). Each
                // match receives "Init,<strParamter>", and members without a row get no Init call
                // and declare no SPEC entries.
                int iTabIndex = lsTestTable.FindIndex(x => x.TableName.Equals(item.Key.ToString()));
                if (iTabIndex != -1)
                {
                    ExecCmd(lsTestTable[iTabIndex].delFun, string.Format("{0},{1}", FunType.Init, lsTestTable[iTabIndex].strParamter));
                }
            }    
        }



        #region LoadProfile

        /// <summary>
        /// 
        /// </summary>
        /// <param name="strPath"></param>
        public void vfLoadProfile(string strPath)
        {
            // Keeps the whole profile as lines split on CRLF only. A read failure returns
            // silently, leaving IC type, interface, settings and SPEC values as they were.
            List<string> AllProfile = new List<string>();
            try
            {
                using (StreamReader SR = new StreamReader(strPath, true))
                {
                    AllProfile = SR.ReadToEnd().Split(new string[] { "\r\n" }, StringSplitOptions.None).ToList();
                    SR.Close();
                }

            }
            catch
            {
                return;
            }

            INI_Tool INI_File = new INI_Tool(strPath);
            // IC type, interface and protocol version go to global and per-device fields before
            // the generic settings loop.
            GBV.Globe.strICType = INI_File.IniReadValue("System", "IC_Type", "");

            // An IC type other than "Default" is read as a hex number after IXBENIX is removed.
            if (GBV.Globe.strICType.Replace("IXBENIX", "") != "Default")
            {
                // The remainder is parsed as base 16: a value ending in "2326" after prefix
                // removal gives 0x2326 = 8998. Text that is not hex makes Convert.ToInt32 throw.
                GBV.Globe.iICType = Convert.ToInt32(GBV.Globe.strICType.Replace("IXBENIX", ""), 16);
            }
            else { GBV.Globe.iICType = 0; }

            string strInterface = INI_File.IniReadValue("System", "Interface", "");
            // Enum.Parse throws when Interface is missing, empty or not a DEV_INTERFACE_TYPE name,
            // which aborts the load at this point.
            GBV.Globe.enTestInterface = (USBHID.DEV_INTERFACE_TYPE)Enum.Parse(typeof(USBHID.DEV_INTERFACE_TYPE), strInterface);
            GBV.SenTest_M[iDev].INI_ProtocolVersion = INI_File.IniReadValue("System", "ProtocolVersion", "");

            string strAppName = null;
            string strKeyName = null;
            string strReturn = null;
            string strDefault = null;
            // The default passed to IniReadValue is strDefault, which ReLoad_MainSetting_INI sets
            // to empty, so absent keys give empty values.
            for (int i = 0; i < lsMainSetting.Count; i++)
            {
                strAppName = lsMainSetting[i].strName;
                strKeyName = lsMainSetting[i].strKey;
                strDefault = lsMainSetting[i].strDefault;
                GBV.SenTest.MainSetting temp = lsMainSetting[i];
                temp.strValue = INI_File.IniReadValue(strAppName, strKeyName, strDefault);
                lsMainSetting[i] = temp;
            }

            /// 從列表判斷使用的測試給予enable flag供應及使用
            List<TestItemNameDefine> ListTestItem = new List<TestItemNameDefine>();

            // The keys are copied first because the loop stores modified entries back into
            // ArrTestResult.
            ListTestItem.AddRange(ArrTestResult.Keys);

            foreach (TestItemNameDefine _TestItemNameDefine in ListTestItem)
            {
                GBV.SenTest.TestStatus NowTestStatus = ArrTestResult[_TestItemNameDefine];
                string strTestName = NowTestStatus.strTestItemName;
                string strContain = string.Format("[{0}]", strTestName); //Test item contain
                // An item is visible only when some line equals "[<section>]" exactly. A section
                // header with trailing spaces, or a file using LF-only line endings, leaves the
                // item hidden.
                NowTestStatus.bTestitemVisible = (AllProfile.IndexOf(strContain) != -1) ? true : false;
                if (NowTestStatus.bTestitemVisible)
                {
                    /// 這個判斷必須要可以使用匹配字串 reflaction
                    if (string.Equals(strTestName, ReturnTestName(TestItemNameDefine.enP2PTest)) && (int)GBV.Globe_M[iDev].Protocol_VerNum < 1539)
                    {
                        NowTestStatus.bEnable = false;
                        NowTestStatus.bTestitemVisible = false;
                        ArrTestResult[_TestItemNameDefine] = NowTestStatus;
                        continue;
                    }
                    // The Enable key defaults to false, so a visible section without it is not
                    // run.
                    NowTestStatus.bEnable = INI_File.IniReadBool(strTestName, "Enable", false);

                    for (int j = 0; j < NowTestStatus.SPEC.Count; j++)
                    {
                        GBV.SenTest._SPEC_ tmpSPECData = NowTestStatus.SPEC[j];
                        switch (tmpSPECData.Format)
                        {
                            case GBV.SenTest.enSPECFormat._Bool:
                                // Bool values are stored as 0 or 1 to match the int column created
                                // by AddTestItemAttributes.
                                tmpSPECData.dtValue.Rows[0][0] = Convert.ToInt32(INI_File.IniReadBool(strTestName, tmpSPECData.Name, false));
                                break;
                            case GBV.SenTest.enSPECFormat._DataTable:
                                tmpSPECData.lsDataTable_Value = new List<GBV.SenTest._RawGolden_>();
                                // Reads every line of the section named after the SPEC entry.
                                // Lines containing "#" are skipped. Each remaining line is one
                                // golden row, split on ';' into nodes of "value,max,min[,flags]".
                                // For example, "100,120,80;101,130,85" yields Value [100,101],
                                // MaxValue [120,130] and MinValue [80,85]. A node with fewer than
                                // three fields throws.
                                List<string> lsTmp = INI_File.IniReadAllContains(tmpSPECData.Name);
                                if (lsTmp != null)
                                {
                                    foreach (string strItem in lsTmp)
                                    {
                                        if (strItem.IndexOf("#") != -1)
                                        {
                                            continue;
                                        }
                                        string[] tmp = strItem.Split(';');
                                        GBV.SenTest._RawGolden_ tmpData2 = new GBV.SenTest._RawGolden_();
                                        tmpData2.MaxValue = new List<string>();
                                        tmpData2.Value = new List<string>();
                                        tmpData2.MinValue = new List<string>();
                                        tmpData2._DefineFunc_ = new List<GBV.SenTest._DefineFunction>();
                                        foreach (string strDf in tmp)
                                        {
                                            if (!string.IsNullOrEmpty(strDf))
                                            {
                                                string[] strTemp = strDf.Split(',');
                                                tmpData2.Value.Add(strTemp[0]);
                                                tmpData2.MaxValue.Add(strTemp[1]);
                                                tmpData2.MinValue.Add(strTemp[2]);
                                                /// Notice "01" + "," + "1" + "," + "-1" + "," +  "0x0000,0x0000" + "," + "0x0003,0x0007" + "," + "0x8000,0x0E0F"
                                                if (strTemp.Length > 3)
                                                {
                                                    int iSel = 0;
                                                    int.TryParse(strTemp[3], out iSel);
                                                    #region Double Judge Flag
                                                    GBV.SenTest._DefineFunction tmpDefFC = new GBV.SenTest._DefineFunction();
                                                    foreach (GBV.SenTest.enDefineFunction enItem in (GBV.SenTest.enDefineFunction[])Enum.GetValues(typeof(GBV.SenTest.enDefineFunction)))
                                                    {
                                                        // Only the enum member whose value is 0 is used: its
                                                        // Description bit is ANDed with the parsed flag. A
                                                        // flag field of 0, or text that is not a number,
                                                        // gives bNodeTest_En false.
                                                        int dItem = (int)EnumTool.GetEnumDescription_Bit(enItem, 0);
                                                        if ((int)enItem == 0)
                                                        {
                                                            tmpDefFC.bNodeTest_En = ((iSel & dItem) == 0) ? false : true;
                                                        }
                                                        else
                                                        {
                                                            continue;
                                                        }
                                                    }
                                                    tmpData2._DefineFunc_.Add(tmpDefFC);
                                                    #endregion
                                                }
                                            }
                                        }
                                        tmpSPECData.lsDataTable_Value.Add(tmpData2);
                                    }
                                }

                                break;
                            default:
                                // Names containing "Channel" (XChannel, YChannel) are read from
                                // Panel_Info; others come from the item's own section. The
                                // fallback is the current cell formatted with strDataFormat, so a
                                // missing key keeps the declared default, for example "0" for
                                // XChannel.
                                if (tmpSPECData.Name.Contains("Channel"))
                                {
                                    tmpSPECData.dtValue.Rows[0][0] = INI_File.IniReadValue("Panel_Info", tmpSPECData.Name, string.Format(tmpSPECData.strDataFormat, tmpSPECData.dtValue.Rows[0][0]));
                                }
                                else
                                {
                                    tmpSPECData.dtValue.Rows[0][0] = INI_File.IniReadValue(strTestName, tmpSPECData.Name, string.Format(tmpSPECData.strDataFormat, tmpSPECData.dtValue.Rows[0][0]));
                                }
                                break;
                        }
                        NowTestStatus.SPEC[j] = tmpSPECData;
                    }

                }
                ArrTestResult[_TestItemNameDefine] = NowTestStatus;
            }
        }


        #endregion

        private void ResetJudgement()
        {
            // Called last in ResetAllTestContains, so each profile load starts with a new
            // judgement object.
            Judgement = new SensorTest_Judgement();
        }

        /// Notice : This is enum desc to recconise.
        public static string ReturnTestName(TestItemNameDefine TestItem)
        {
            // For example "ITEM_NAME:Short_Test:tbShortTest" gives "Short_Test"; a Description
            // without two colons would throw.
            return EnumTool.GetEnumDescription(TestItem).Split(':')[1];
        }


        /// <summary>
        /// Returns the short-test row labels. WriteReportData, WriteFrameData and
        /// FPC_OpenTest_ReportFormatInit index or filter the result directly, so those paths fail
        /// on this null unless an override returns a list.
        /// </summary>
        public virtual List<string> GetShortRowHeader()
        {
            return null;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="strError"></param>
        /// <param name="args"> args[0]:item , args[1]:result, args[2]:strMsg</param>
        private void SetErrorMessage(ref object strError, params object[] args)
        {
            // strError must be a List<KeyValuePair<string,string>>. The key is the item
            // right-aligned to 25 characters and the result to 10, so ("(Win1)", "Not Test") gives
            // a key ending in ",  Not Test,". With three arguments the third becomes the value.
            // With four, the third is appended to the key and the fourth becomes the value. Any
            // other count adds nothing.
            List<KeyValuePair<string, string>> lsStr = strError as List<KeyValuePair<string, string>>;

            if (args.Length == 2)
            {
                lsStr.Add(new KeyValuePair<string, string>(string.Format("{0,25},{1,10},", args[0].ToString(), args[1].ToString()), ""));
            }
            else if (args.Length == 3)
            {
                lsStr.Add(new KeyValuePair<string, string>(string.Format("{0,25},{1,10},", args[0].ToString(), args[1].ToString()), args[2].ToString()));
            }
            else if (args.Length == 4)
            {
                lsStr.Add(new KeyValuePair<string, string>(string.Format("{0,25},{1,10},{2}", args[0].ToString(), args[1].ToString(), args[2].ToString()), args[3].ToString()));
                
            }


        }

        /// <summary>
        /// 被外部呼叫的函數，主要為運行SenorTest測試項目
        /// </summary>
        public void m_RunTest()
        {
            // Clears the cancel flag before checking the worker thread.
            GBV.SenTest_M[iDev].boCancelFlag = false;

            GBV.Globe_M[iDev].USBConnectTool.vfOpenReadMonitor();

            // If ThreadFun exists and is in none of the Unstarted, Stopped or Aborted states, the
            // cancel flag is set. RunTest_Function then marks the first pending enabled item "User
            // cancel test" and stops.
            if (GBV.Globe_M[iDev].ThreadFun != null && (GBV.Globe_M[iDev].ThreadFun.ThreadState &
                    (ThreadState.Unstarted | ThreadState.Stopped | ThreadState.Aborted)) == 0)
            {
                GBV.SenTest_M[iDev].boCancelFlag = true;
            }

            // Display options come from the tool's settings file, not the profile: frame data and
            // resistance output default off, and the monitor count defaults to 1.
            INI_Tool INI_TXT = new INI_Tool(GBV.ITS_Directory.Setting);
            GBV.SenTest_M[iDev].bDisplayFrameData = INI_TXT.IniReadBool("SensorTest", "Report_Show_FrameData", false);
            GBV.SenTest_M[iDev].bReportShowResistance = INI_TXT.IniReadBool("SensorTest", "Report_Show_Resistance", false);
            GBV.SenTest_M[iDev].iMonitorNum = INI_TXT.IniReadInt("SensorTest", "Monitor_Num", 1);

            // Must Read Profile again because of Last test is Profile select on to end.
            GBV.Globe_M[iDev]._SensorTestTool_.LoadTestEnable();
            // The call runs the whole test synchronously, so m_RunTest returns only after the
            // report is written and the USB monitor is stopped.
            GBV.Globe_M[iDev]._SensorTestTool_.MainEntry();
        }


        /// <summary>
        /// 
        /// </summary>
        public void LoadTestEnable()
        {

            // Rereads visibility, enables and scalar SPEC values before each run. Visibility here
            // comes from the section list rather than raw profile lines, and _DataTable golden
            // lists are kept as vfLoadProfile loaded them.
            INI_Tool INI_File = new INI_Tool(GBV.SenTest.strProfilePath);

            StringCollection tmpSections = new StringCollection();
            INI_File.ReadAllSections(ref tmpSections);

            List<TestItemNameDefine> ListTestItem = new List<TestItemNameDefine>();
            ListTestItem.AddRange(ArrTestResult.Keys);

            foreach (TestItemNameDefine _TestItemNameDefine in ListTestItem)
            {
                GBV.SenTest.TestStatus NowTestStatus = ArrTestResult[_TestItemNameDefine];
                string strTestName = string.Format("{0}", NowTestStatus.strTestItemName);
                //Test item contain
                NowTestStatus.bTestitemVisible = (tmpSections.IndexOf(strTestName) != -1) ? true : false;
                if (string.Equals(NowTestStatus.strTestItemName, ReturnTestName(TestItemNameDefine.enP2PTest)) && (int)GBV.Globe_M[iDev].Protocol_VerNum < 1539)
                {
                    NowTestStatus.bEnable = false;
                    NowTestStatus.bTestitemVisible = false;
                }

                if (NowTestStatus.bTestitemVisible)
                {
                    NowTestStatus.bEnable = INI_File.IniReadBool(NowTestStatus.strTestItemName, "Enable", false);
                    int iFrameCount = INI_File.IniReadInt(NowTestStatus.strTestItemName, "Frame_Count", 1);
                    // Allocates Frame_Count empty slots (default 1) for the report-init methods to
                    // fill. A value of 0 gives an empty array, and a negative value makes the
                    // allocation throw.
                    NowTestStatus.DT_FramDataArr = new DataTable[iFrameCount];
                    for (int j = 0; j < NowTestStatus.SPEC.Count; j++)
                    {
                        GBV.SenTest._SPEC_ tmpSPECData = NowTestStatus.SPEC[j];
                        string strSubTableName = NowTestStatus.strTestItemName;
                       
                        switch (tmpSPECData.Format)
                        {
                            case GBV.SenTest.enSPECFormat._Bool:
                                tmpSPECData.dtValue.Rows[0][0] = Convert.ToInt32(INI_File.IniReadBool(strSubTableName, tmpSPECData.Name, false));

                                break;
                            case GBV.SenTest.enSPECFormat._DataTable:
                                break;
                            default:
                                if (tmpSPECData.Name.Contains("Channel"))
                                {
                                    tmpSPECData.dtValue.Rows[0][0] = INI_File.IniReadValue("Panel_Info", tmpSPECData.Name, string.Format(tmpSPECData.strDataFormat, tmpSPECData.dtValue.Rows[0][0]));
                                }
                                else
                                {
                                    tmpSPECData.dtValue.Rows[0][0] = INI_File.IniReadValue(strSubTableName, tmpSPECData.Name, string.Format(tmpSPECData.strDataFormat, tmpSPECData.dtValue.Rows[0][0]));
                                }
                                break;
                        }
                         NowTestStatus.SPEC[j] = tmpSPECData;
                    }

                }
                ArrTestResult[_TestItemNameDefine] = NowTestStatus;
            }
        }


        private void bgwWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ///Nothing 
        }

     
        /***************************************************************
        * test main funtion
        * OP/RD/Debug mode
        ***************************************************************/
        /// <summary>
        /// Main Entry 
        /// </summary>
        public void MainEntry()
        {
            // The running flag is set only outside Multi_OPMode, but Start_Test clears it at the
            // end in every mode.
            if (GBV.Home.GUIMode != GBV.Home.enMode.Multi_OPMode)
            {
                GBV.SenTest_M[iDev].bRunningStatus = true;
            }
            Start_Test();
        }

        private void Start_Test()
        {
            List<TestItemNameDefine> ListTestItem = new List<TestItemNameDefine>();
            ListTestItem.AddRange(ArrTestResult.Keys);

            // A new collection per run keeps frames from a previous run from being judged again.
            RawDataCollections = new Dictionary<object, int[][,]>();

            foreach (TestItemNameDefine _TestItemNameDefine in ListTestItem)
            {
                GBV.SenTest.TestStatus NowTestStatus = ArrTestResult[_TestItemNameDefine];

                // Each item's result returns to -1 and its report and frame tables lose their
                // rows. DataTable.Clear keeps the columns, so the later init methods rebuild the
                // shapes anyway.
                NowTestStatus.iFailCnts = -1;
                NowTestStatus.strErrCode = "";
                if (NowTestStatus.DT_ReportArr != null)
                {
                    for (int i = 0; i < NowTestStatus.DT_ReportArr.Length; i++)
                    {
                        if (NowTestStatus.DT_ReportArr[i] != null)
                        {
                            NowTestStatus.DT_ReportArr[i].Clear();
                        }

                    }
                }


                if (NowTestStatus.DT_FramDataArr != null)
                {
                    for (int j = 0; j < NowTestStatus.DT_FramDataArr.Length; j++)
                    {
                        if (NowTestStatus.DT_FramDataArr[j] != null)
                        {
                            NowTestStatus.DT_FramDataArr[j].Clear();
                        }
                    }
                }

                ArrTestResult[_TestItemNameDefine] = NowTestStatus;
            }

            GBV.SenTest_M[iDev].dtStartTime = DateTime.Now;
            GBV.SenTest_M[iDev].iTotalFailCounts = 0;
            
            string strReportPath = GBV.ITS_Directory.Tool_CurrentDirectory + "Log\\";

            bool ReportNotCreateFlag = true;
            GBV.SenTest_M[iDev]._GridView_Cell.strTotleReult_ErrCode = "";
            // Only the root of the log path is checked. When it is missing, the device is not
            // tested, one failure is counted and the report is suppressed through
            // ReportNotCreateFlag.
            if (!Directory.Exists(Path.GetPathRoot(strReportPath)))
            {
 
                ReportNotCreateFlag = true;
                GBV.SenTest_M[iDev]._GridView_Cell.strTotleReult_ErrCode = GBV.SenTest_M[iDev]._GridView_Cell.strTotleReult_ErrCode+"Report Path not Found!!\r\n";
                GBV.SenTest_M[iDev].iTotalFailCounts += 1;
            }
            else
            { 
            GBV.Globe_M[iDev].USBConnectTool.vfOpenReadMonitor();
            ReportNotCreateFlag = false;
            // Test_DevInterface appends its messages to the overall error text through the ref
            // argument.
            if (Test_DevInterface(ref GBV.SenTest_M[iDev]._GridView_Cell.strTotleReult_ErrCode) == false)
            {
                GBV.SenTest_M[iDev]._GridView_Cell.strTotleReult_ErrCode = GBV.SenTest_M[iDev]._GridView_Cell.strTotleReult_ErrCode+"Device Protocol not match!!\r\n";
                GBV.SenTest_M[iDev].iTotalFailCounts += 1;
            }
            else
            {

                // One failure is added when RunTest_Function returns false. One more is added for
                // each enabled item whose iFailCnts is not 0, including items that never ran (-1).
                // For example, with one passing and one NG item and a true return, the total is 1.
                if (!RunTest_Function())
                {
                    GBV.SenTest_M[iDev].iTotalFailCounts += 1;
                }

                foreach (var item in ArrTestResult)
                {
                    if (item.Value.bEnable)
                    {
                        if (item.Value.iFailCnts != 0)
                        {
                            GBV.SenTest_M[iDev].iTotalFailCounts += 1;
                        }                  
                    }
                }               
            }
            }

            GBV.SenTest_M[iDev].AllTestCount.iTotalCounts++;
            // A pass needs zero failures and b_FWVerCheck true. This class does not set
            // b_FWVerCheck, so its value comes from elsewhere.
            if (GBV.SenTest_M[iDev].iTotalFailCounts == 0 && GBV.SenTest_M[iDev].b_FWVerCheck == true)
            {
                GBV.SenTest_M[iDev].AllTestCount.iPassCounts++;
                Console.ForegroundColor = ConsoleColor.Green;
                GBV.myconsole.Write("\r\n===>SensorTest Result : ");
                MyTool.Console_Ctrl.bWriteTestResult = true;
                GBV.myconsole.Write("OK\r\n");
                Console.ForegroundColor = ConsoleColor.White;
            }
            else
            {
                GBV.SenTest_M[iDev].AllTestCount.iFailCounts++;
                Console.ForegroundColor = ConsoleColor.Red;
                GBV.myconsole.Write("\r\n===>SensorTest Result : ");
                MyTool.Console_Ctrl.bWriteTestResult = true;
                GBV.myconsole.Write("NG\r\n");
                Console.ForegroundColor = ConsoleColor.White;
            }


            MyTool.Console_Ctrl.bWriteTestResult = false;

            // Block-box bytes are written only when the run produced no overall error text.
            // BlockBox_Save must parse as a bool ("true" or "false" in any case); "1" gives false.
            if (string.IsNullOrEmpty(GBV.SenTest_M[iDev]._GridView_Cell.strTotleReult_ErrCode))
            {
                bool bBlackBox;
                bBlackBox = false;
                bool.TryParse(GBV.Globe_M[iDev]._SensorTestTool_.GetMainSetValue("Report", "BlockBox_Save", lsMainSetting), out bBlackBox);
                if (bBlackBox == true)
                {
                    if (do_BlockBox(Convert.ToInt32(GBV.Globe_M[iDev]._SensorTestTool_.GetMainSetValue("Report", "BlockBox_Number", lsMainSetting))) == false)
                    {
                        GBV.myconsole.Write("Write TestResult to IC Fail!");
                    }
                }

            
            }
            // The finishing options are read from the profile again, so edits made between runs
            // take effect.
            INI_Tool INI = new INI_Tool(GBV.SenTest.strProfilePath);
            GBV.SenTest.bTestFinishPwrDown = INI.IniReadBool("OP_Mode", "TestFinishPwrDown", false);
            /// Framework Test Finish Function
            Test_Finish(ReportNotCreateFlag, GBV.SenTest.bTestFinishPwrDown);

            // The cancel text replaces the overall error text after the report is written, so the
            // report keeps the earlier text while the grid cell shows "User Cancel".
            if (GBV.SenTest_M[iDev].boCancelFlag)
            {
                GBV.SenTest_M[iDev]._GridView_Cell.strTotleReult_ErrCode = "User Cancel";
            }

            // The read monitor opened for the run and the protocol read thread are stopped before
            // the running flag is cleared.
            GBV.Globe_M[iDev].USBConnectTool.vbStopUSBMonitor();
            GBV.Globe_M[iDev]._Protocol_.LeaveReadThread(true);
            GBV.SenTest_M[iDev].bRunningStatus = false;

            // Both flags are stored on GBV.SenTest; each of the two checks ends the method, as the
            // final statement would anyway.
            GBV.SenTest.bTestAllDone_FailStop = INI.IniReadBool("OP_Mode", "TestAllDone_FailStop", false);
            GBV.SenTest.bTestAllDone_PassClose = INI.IniReadBool("OP_Mode", "TestAllDone_PassClose", false);
            if (GBV.SenTest_M[iDev].iTotalFailCounts > 0 && GBV.SenTest.bTestAllDone_FailStop)
            {
                return;
            }
            if (GBV.SenTest_M[iDev].iTotalFailCounts == 0 && GBV.SenTest.bTestAllDone_PassClose)
            {
                return;
            }
        }

        private bool RunTest_Function()
        {
            // bRet is overwritten by every item that executes, so the return value reflects the
            // last item run. For results false, true, true the method returns true; per-item
            // outcomes live in iFailCnts.
            bool bRet = true;
            List<TestItemNameDefine> ListTestItem = new List<TestItemNameDefine>();
            ListTestItem.AddRange(ArrTestResult.Keys);

            foreach (TestItemNameDefine _TestItemNameDefine in ListTestItem)
            {
                if (ArrTestResult[_TestItemNameDefine].bEnable && ArrTestResult[_TestItemNameDefine].bTestitemVisible)
                {
                    if (!GBV.SenTest_M[iDev].boCancelFlag)
                    {
                        // The current item name is published to the per-device label fields before
                        // its handler runs.
                        GBV.SenTest_M[iDev].strTestItemName = ArrTestResult[_TestItemNameDefine].strTestItemName;
                        GBV.SenTest_M[iDev].boChangeLableInfor = true;
                        GBV.SenTest_M[iDev].strLableInfor = GBV.SenTest_M[iDev].strTestItemName;
                        // Rows of the per-device item table are matched by Testitem_Name equal to
                        // the section name. An item without a row is skipped, keeps iFailCnts -1
                        // and is counted as a failure by Start_Test.
                        int iIndex = GBV.SenTest_M[iDev].lsTestItemDefine.FindIndex(x => x.Testitem_Name.Equals(ArrTestResult[_TestItemNameDefine].strTestItemName));
                        if (iIndex == -1)
                        {
                            continue;
                        }
                        // The handler receives "Test,<strParamter>"; SwitchTestFun inside it
                        // strips the first field.
                        bRet = ExecCmd(GBV.SenTest_M[iDev].lsTestItemDefine[iIndex].delFun, string.Format("{0},{1}", FunType.Test, GBV.SenTest_M[iDev].lsTestItemDefine[iIndex].strParamter));
                        switch (_TestItemNameDefine)
                        {
                            // In the non-BL branch the entry is stored back and
                            // GBV.TuningVariable.bReadParams_done is reset to false after the
                            // firmware step.
                            case TestItemNameDefine.enUpgrade:
                                GBV.SenTest.TestStatus temp=ArrTestResult[_TestItemNameDefine];
                                temp.SPEC.FindIndex(x => x.Name == INI_Name_FW_Verify.FW_CheckOnly.ToString());
                                bool bOnlyChkFW = false;
                                /// 判斷是否在BL mode且要強制測完，如判斷任一時刻掉到BL,測完一律NG
                                if (bOnlyChkFW == false && GBV.TPStudio.NowDeviceFW_Mode == GBV.TPStudio.FW_MODE.BL_MODE)
                                {
                                    temp.strErrCode = temp.strErrCode+"Device is BL_Mode, force stop!";
                                }
                                else
                                {
                                    ArrTestResult[_TestItemNameDefine] = temp;
                                    GBV.TuningVariable.bReadParams_done = false;
                                }
                                break;
                            case TestItemNameDefine.enPanel_Info:
                                // A Panel_Info failure turns on bTestFailStop for the rest of the
                                // run. The item's error text takes the overall error text when
                                // there is one, otherwise a fixed message.
                                if (bRet == false)
                                {
                                    GBV.SenTest_M[iDev].bTestFailStop = true;
                                    GBV.SenTest.TestStatus iTmp = ArrTestResult[_TestItemNameDefine];
                                    if (string.IsNullOrEmpty(GBV.SenTest_M[iDev]._GridView_Cell.strTotleReult_ErrCode))
                                    {
                                        iTmp.strErrCode = iTmp.strErrCode + "Panel Info Error, force stop!";
                                    }
                                    else
                                    {
                                        iTmp.strErrCode = iTmp.strErrCode + GBV.SenTest_M[iDev]._GridView_Cell.strTotleReult_ErrCode;
                                    }
                                    ArrTestResult[_TestItemNameDefine] = iTmp;
                                }
                                break;
                            default:
                                break;
                        }
                        // With fail-stop on, any enabled item that did not pass (iFailCnts -1 or
                        // positive) ends the loop after its error text is extended.
                        if (GBV.SenTest_M[iDev].bTestFailStop && ArrTestResult[_TestItemNameDefine].iFailCnts != 0)
                        {
                            var tmp = ArrTestResult[_TestItemNameDefine];
                            tmp.strErrCode = tmp.strErrCode+ "\r\n      Test fail force stop\r\n";
                            ArrTestResult[_TestItemNameDefine] = tmp;
                            break;
                        }
                    }
                    else
                    {
                        // Cancellation marks only the first enabled, visible item reached after
                        // the flag is set; later items keep their -1 result.
                        var tmp = ArrTestResult[_TestItemNameDefine];
                        tmp.strErrCode = "User cancel test";
                        ArrTestResult[_TestItemNameDefine] = tmp;
                        break;
                    }
                }
            }
            return bRet;
        }


        /// <summary>
        /// Execuse assigned command
        /// </summary>
        /// <param name="function">command fuction for delegate(return is bool)</param>
        /// <param name="arg">command parameter</param>
        private bool ExecCmd(GBV.Globe.delScriptFunc function, string arg)
        {
            // Calls the delegate directly, so any exception from a test handler propagates to the
            // caller.
            return function(arg);
        }

        /***************************************************************
        * Test finish function
        ***************************************************************/

        private void Test_Finish(bool bNoReport,bool bBridgePwrOff)
        {    
            // Disconnecting first means the end time, and so the reported duration, includes the
            // power-down. vbWriteTestReport needs dtEndTime, so it is set before the report is
            // written.
            if (bBridgePwrOff)
            {
                GBV.Globe_M[iDev]._DeviceMain_.vbDisConnect();
            }
            GBV.SenTest_M[iDev].dtEndTime = DateTime.Now;
            vbWriteTestReport(bNoReport);

            GBV.myconsole.Write("\r\n===>Test Finish!\r\n");

        }

        /// <summary>
        /// Builds the report in memory, then writes it to a path chosen from the Report settings,
        /// the end time, the barcode and the overall result. Returns immediately when bNoReport is
        /// set.
        /// </summary>
        private bool vbWriteTestReport(bool bNoReport)
        {
            bool bRet = false;

            if (bNoReport)
            {
                return bRet;
            }

            StreamWriter SW;
            string strFileName = "";
            string strNgName = "";
            string strFullPath = "";
            string strFinalPath = "";
            string strFinalPath_NG = "";

            StringBuilder sbTemp = new StringBuilder();
            List<string> strReportBuf = new List<string>();

            TimeSpan ts = GBV.SenTest_M[iDev].dtEndTime.Subtract(GBV.SenTest_M[iDev].dtStartTime);
            

            // Directory.CreateDirectory also creates any missing parent folders.
            string strCreateReportPath = GetMainSetValue("Report", "Path", lsMainSetting);
            if (!Directory.Exists(strCreateReportPath))
            {
                Directory.CreateDirectory(strCreateReportPath);
            }

            /// NOTICE, IT IS ENUM CODE
            int iReportFolderRule = Convert.ToInt32(GetMainSetValue("Report", "ReportFolderRule", lsMainSetting));
            // Bit 0 of ReportFolderRule adds a <yyyy_MM_dd> folder and bit 1 adds OK and NG
            // subfolders. Rule 3 gives "<date>\OK\" and "<date>\NG\", rule 2 gives "OK\" and
            // "NG\", and rule 1 uses "<date>\" for both outcomes.
            if (Tool.GetIntegerSomeBit(iReportFolderRule, 0) == 1)
            {
                strFileName += string.Format("{0:yyyy_MM_dd}\\", GBV.SenTest_M[iDev].dtEndTime);
                strNgName = strFileName;
                if (!Directory.Exists(strCreateReportPath + "\\" + strFileName))
                {
                    Directory.CreateDirectory(strCreateReportPath + "\\" + strFileName);
                }
            }

            if (Tool.GetIntegerSomeBit(iReportFolderRule, 1) == 1)
            {
                strFileName += "OK\\";
                strNgName += "NG\\";
                if (!Directory.Exists(strCreateReportPath + "\\" + strFileName))
                {
                    Directory.CreateDirectory(strCreateReportPath + "\\" + strFileName);
                }
                if (!Directory.Exists(strCreateReportPath + "\\" + strNgName))
                {
                    Directory.CreateDirectory(strCreateReportPath + "\\" + strNgName);
                }
            }


            /// Notice : Format must correct
            /// Date  {0:yyyy_MM_dd_hh_mm_ss}
            /// Result {OK_NG}
            /// Barcode {Barcode}
            string strReportFormat = GetMainSetValue("Report", "ReportFileFormat", lsMainSetting).Replace(".csv", "");
            // The format is cut at each '}' and every piece has '}' appended again.
            // "Rpt_{Date:yyyyMMdd}_{Result:OK_NG}_{Barcode}" becomes "Rpt_{Date:yyyyMMdd}",
            // "_{Result:OK_NG}", "_{Barcode}" and a lone "}".
            string[] strArraySplit = strReportFormat.Split('}');
            List<string> strLsSplit = strArraySplit.Where(x => !x.Contains(".csv")).Select(x => x.Insert(x.Length, "}")).ToList();

            int iReportFileRule = Convert.ToInt32(GetMainSetValue("Report", "ReportFileRule", lsMainSetting));
            bool bDate = false;
            // Bit 0 of ReportFileRule replaces "{Date:yyyyMMdd}" with the end time formatted as
            // "{0:yyyyMMdd}". Only this branch copies the format into strFullPath and
            // strFinalPath_NG. Without it both start empty, and the result step, which also checks
            // bDate, changes nothing.
            if (Tool.GetIntegerSomeBit(iReportFileRule, 0) == 1)
            {
                bDate = true;
                string strOriDataFormat = strLsSplit.Find(x => x.Contains("Date"));
                int index1 = strOriDataFormat.IndexOf("{");
                string strTargetData1 = strOriDataFormat.Substring(index1, strOriDataFormat.Length - index1);
                string strDataPut = "{0:" + strOriDataFormat.Split(':')[1];
                strReportFormat = strReportFormat.Replace(strTargetData1, string.Format(strDataPut, GBV.SenTest_M[iDev].dtEndTime));
                strFullPath = strReportFormat;
                strFinalPath_NG = strFullPath;
            }

            if (Tool.GetIntegerSomeBit(iReportFileRule, 1) == 1)
            {
                // For "{Result:OK_NG}" the text after ':' splits on '_' into "OK" and "NG". The OK
                // file name gets the first word and the NG file name the second.
                string strOriDataFormat = strLsSplit.Find(x => x.Contains("Result"));
                int index2 = strOriDataFormat.IndexOf("{");
                string strTargetData2 = strOriDataFormat.Substring(index2, strOriDataFormat.Length - index2).Split(':')[1].Replace("}", "");
                string strTargetData2_Src = strOriDataFormat.Substring(index2, strOriDataFormat.Length - index2);
                string strOK = strTargetData2.Split('_')[0];
                string strNG = strTargetData2.Split('_')[1];
                if (bDate)
                {
                    strFullPath = strReportFormat.Replace(strTargetData2_Src, strOK);
                    strFinalPath_NG = strReportFormat.Replace(strTargetData2_Src, strNG);
                }
            }

            bool bBarCode = false;
            // Bit 2 replaces the {Barcode} token with the scanned barcode in both names and also
            // adds a Bar_Code header line.
            if (Tool.GetIntegerSomeBit(iReportFileRule, 2) == 1)
            {
                bBarCode = true;
                string strOriDataFormat = strLsSplit.Find(x => x.Contains("Barcode"));
                int iIndex = strOriDataFormat.IndexOf("{");
                string strTargetData = strOriDataFormat.Substring(iIndex, strOriDataFormat.Length - iIndex);
                strFullPath = strFullPath.Replace(strTargetData, GBV.SenTest_M[iDev].strBarCodeText);
                strFinalPath_NG = strFinalPath_NG.Replace(strTargetData, GBV.SenTest_M[iDev].strBarCodeText);
            }




            // In Multi_OPMode each device appends "Dev<n>" with n = iDev + 1, so device 0 writes
            // "...Dev1.csv".
            if (GBV.Home.GUIMode == GBV.Home.enMode.Multi_OPMode)
            {
                strFullPath += string.Format("Dev{0}", iDev + 1);
                strFinalPath_NG += string.Format("Dev{0}", iDev + 1);
            }

            // The OK folder and name are used only when no failure was counted; otherwise the NG
            // folder and name are used.
            if (GBV.SenTest_M[iDev].iTotalFailCounts == 0)
            {
                strFinalPath = strCreateReportPath + "\\" + strFileName + strFullPath + ".csv";
            }
            else
            {
                strFinalPath = strCreateReportPath + "\\" + strNgName + strFinalPath_NG + ".csv";               
            }
            ///1.Insert INI file
            strReportBuf.Add("==============================================================================");
            strReportBuf.Add(string.Format("IXBENIXTek C-TP Utility {0}: Sensor Test", GetMainSetValue("System", "ITS_Tool_Ver", lsMainSetting)));
            strReportBuf.Add("Confidentiality Notice:");
            strReportBuf.Add("Any information of this tool is confidential and privileged.");
            strReportBuf.Add("@2020 IXBENIX TECHNOLOGY CORP. All Rights Reserved.");
            strReportBuf.Add("==============================================================================");
            // The "r" format prints the time in RFC 1123 layout.
            strReportBuf.Add(string.Format("{0,-23},{1}", "Start_Testing_Time", GBV.SenTest_M[iDev].dtStartTime.ToString("r")));
            if (bBarCode)
            {
                strReportBuf.Add(string.Format("{0,-23},{1}", "Bar_Code", GBV.SenTest_M[iDev].strBarCodeText));
            }
            strReportBuf.Add(string.Format("{0,-23},{1}", "ProFile_Path", GBV.SenTest.strProfilePath));
            strReportBuf.Add(string.Format("{0,-23},{1}", "IC Type", GetMainSetValue("System", "IC_Type", lsMainSetting)));
            strReportBuf.Add(string.Format("{0,-23},X:{1} Y:{2}", "IC Channel",
                GetMainSetValue("Panel_Info", "XChannel", lsMainSetting),
                GetMainSetValue("Panel_Info", "YChannel", lsMainSetting)));
            strReportBuf.Add(string.Format("{0,-23},{1}", "Test_Station", GBV.SenTest_M[iDev].NowStation));
            strReportBuf.Add(string.Format("{0,-23},{1}", "ProFile_Version", GetMainSetValue("System", "ProfileVersion", lsMainSetting)));
            strReportBuf.Add(string.Format("{0,-23},{1}", "ProFile_Date", GetMainSetValue("System", "Save_Date", lsMainSetting)));

            // The version numbers are joined with dots, so {1, 2, 0} prints "1.2.0".
            string strReportVersion = string.Format("{0}", string.Join(".",VersionInfo.ReportVersion.Select(x=>x.ToString()).ToArray()));
            strReportBuf.Add(string.Format("{0,-23},{1}", "Report_Format_Version", strReportVersion));

            bool bBlackBox;
            bBlackBox = false;
            bool.TryParse(GBV.Globe_M[iDev]._SensorTestTool_.GetMainSetValue("Report", "BlockBox_Save", lsMainSetting), out bBlackBox);
            if (bBlackBox == true)
            {
                // The station number is listed only for V6 devices; the station name and block-box
                // status are listed for both protocols.
                if (GBV.Globe_M[iDev].ProtocolType == GBV.Globe.enPROTOCOL.V6)
                {
                    strReportBuf.Add(string.Format("{0,-23},{1}", "Station Number", GetMainSetValue("Report", "BlockBox_Number", lsMainSetting)));
                }
                strReportBuf.Add(string.Format("{0,-23},{1}", "Station Name", GetMainSetValue("Report", "BlockBox_StationName", lsMainSetting)));
                strReportBuf.Add(string.Format("{0,-23},{1}", "BlockBox Status", m_BlockBoxStatus.ToString()));
            }

          // The PID is written as four uppercase hex digits, so 0xC5 prints "0x00C5".
          string strPID = string.Format("{0:X4}", USBHID.lsMain_USBDevInfo[iDev].usPID);
          strReportBuf.Add(string.Format("{0,-23},0x{1}", "Device PID",strPID.ToString()));

            strReportBuf.Add("==============================================================================");

            ///2.Insert testItem Data
            foreach (var item in ArrTestResult)
            {
                sbTemp.Remove(0, sbTemp.Length);
                GBV.SenTest.TestStatus SingleTestResult = ArrTestResult[item.Key];
                // Only items that are both visible and enabled appear. The non-short-circuit &
                // gives the same result as && on two bools.
                if (SingleTestResult.bTestitemVisible & SingleTestResult.bEnable)
                {
                    string str = "[" + SingleTestResult.strTestItemName + "]";
                    sbTemp.AppendFormat("{0},", Tool.AppendRight(str, 33, ' '));

                    // NG for a positive count, OK for zero, and NA for -1, meaning the item
                    // produced no result.
                    if (SingleTestResult.iFailCnts > 0)
                    {
                        sbTemp.Append("NG ,");
                    }
                    else if (SingleTestResult.iFailCnts == 0)
                    {
                        sbTemp.Append("OK ,");
                    }
                    else
                    {
                        sbTemp.Append("NA ,");
                    }
                    strReportBuf.Add(sbTemp.ToString());
                    strReportBuf.Add("");

                    if (SingleTestResult.SPEC.Count > 0)
                    {
                        for (int i = 0; i < SingleTestResult.SPEC.Count; i++)
                        {
                            // Only scalar SPEC values are listed. CRC values get "0x" after every
                            // comma, so "1A,2B" prints "0x1A,0x2B,".
                            if (SingleTestResult.SPEC[i].Format == GBV.SenTest.enSPECFormat._Double ||
                                        SingleTestResult.SPEC[i].Format == GBV.SenTest.enSPECFormat._Hex ||
                                        SingleTestResult.SPEC[i].Format == GBV.SenTest.enSPECFormat._String)
                            {
                                sbTemp.Remove(0,sbTemp.Length);
                                if (SingleTestResult.SPEC[i].Name.Contains("Master_CRC") || SingleTestResult.SPEC[i].Name.Contains("Slave_CRC"))
                                {
                                    sbTemp.AppendFormat("      {0},", Tool.AppendRight(SingleTestResult.SPEC[i].Name, 27, ' '));
                                    string str11 = SingleTestResult.SPEC[i].dtValue.Rows[0][0].ToString().Replace(",", ",0x");
                                    sbTemp.AppendFormat("0x{0},\r\n", str11.ToString());
                                }
                                else
                                {
                                    sbTemp.AppendFormat("      {0},", Tool.AppendRight(SingleTestResult.SPEC[i].Name, 27, ' '));
                                    sbTemp.AppendFormat("{0},", SingleTestResult.SPEC[i].dtValue.Rows[0][0].ToString());
                                }
                                strReportBuf.Add(sbTemp.ToString());
                            }
                        }
                        strReportBuf.Add("");
                    }

                    strReportBuf.Add(SingleTestResult.strErrCode);
                    strReportBuf.Add("");

                    // Result pages are written only for items that declared a positive iResultCnts
                    // in their Init step.
                    int iResultCnts = SingleTestResult.iResultCnts;
                    if (iResultCnts > 0)
                    {
                        WriteReportData(item.Key, iResultCnts, SingleTestResult, ref strReportBuf);
                    }
                    strReportBuf.Add("");



                    // Raw frames are added only when the item asked for them (bWriteOriFrame) and
                    // a frame array exists.
                    if (item.Value.bWriteOriFrame && SingleTestResult.DT_FramDataArr != null)
                    {
                        int iFrameCounts = SingleTestResult.DT_FramDataArr.Length;
                        if (iFrameCounts > 0)
                        {
                            WriteFrameData(item.Key, iFrameCounts, SingleTestResult, ref strReportBuf);
                        }
                    }

                }
            }

            strReportBuf.Add("==============================================================================");
            strReportBuf.Add(Tool.AppendRight("Result_Summary", 25, ' ') + ",\r\n");




            ///3.Insert INI file
            if (!string.IsNullOrEmpty(GBV.SenTest_M[iDev]._GridView_Cell.strTotleReult_ErrCode))
            {
                // The overall error text, such as interface or AP-mode messages, heads the summary
                // section.
                strReportBuf.Add(GBV.SenTest_M[iDev]._GridView_Cell.strTotleReult_ErrCode);
            }

            foreach (var item in ArrTestResult)
            {
                if (item.Value.bTestitemVisible & item.Value.bEnable)
                {
                    sbTemp.Remove(0, sbTemp.Length);
                    // Summary lines use the section name in braces, padded to 42 characters,
                    // followed by NG, OK or NA.
                    sbTemp.AppendFormat("{0},", Tool.AppendRight("   {" + item.Value.strTestItemName + "}", 42, ' '));
                    if (item.Value.iFailCnts > 0)
                    {
                        sbTemp.Append("NG ,");
                    }
                    else if (item.Value.iFailCnts == 0)
                    {
                        sbTemp.Append("OK ,");
                    }
                    else
                    {
                        sbTemp.Append("NA ,");
                    }
                    strReportBuf.Add(sbTemp.ToString());
                }
            }

            strReportBuf.Add("==============================================================================");

            // The total test time is the end time minus the start time, in seconds with two
            // decimals, so 12.3456 prints "12.35sec".
            strReportBuf.Add("End_Testing_Time       ," + GBV.SenTest_M[iDev].dtEndTime.ToString("r"));
            GBV.SenTest_M[iDev].TotalTestTimeSpand = ts.TotalSeconds;
            strReportBuf.Add(string.Format("Total_Testing_Time     ,{0:0.00}sec", GBV.SenTest_M[iDev].TotalTestTimeSpand));
            strReportBuf.Add("==============================================================================");

            // The report path is published only in OP and RD modes.
            if (GBV.Home.GUIMode == GBV.Home.enMode.OPMode || GBV.Home.GUIMode == GBV.Home.enMode.RDMode)
            {
                GBV.SenTest.strFinalReportPath = strFinalPath;
            }

            #region save testReport
            ///Save Test Report
            using (SW = new StreamWriter(strFinalPath, true))
            {
                // The writer is opened in append mode, so a later run that produces the same file
                // name adds its report to the end of the existing file.
                foreach (string str in strReportBuf)
                {
                    SW.WriteLine(str);
                }
                SW.Close();
            }

            // GenResult_TXT rewrites Result.txt in the Report folder on each run: one OK or NG
            // line, plus the barcode when the barcode rule is on.
            bBlackBox = false;
            bool.TryParse(GetMainSetValue("Report", "GenResult_TXT", lsMainSetting), out bBlackBox);
            if (bBlackBox == true)
            {
                string strTxtName = strCreateReportPath + "\\Result.txt";
                using (StreamWriter swTxt = new StreamWriter(strTxtName, false))
                {
                    if (GBV.SenTest_M[iDev].iTotalFailCounts == 0)
                        swTxt.WriteLine("OK");
                    else
                        swTxt.WriteLine("NG");

                    if (bBarCode)
                    {
                        swTxt.WriteLine(GBV.SenTest_M[iDev].strBarCodeText);
                    }
                }
            }

            #endregion

            return bRet;
        }

        private void WriteReportData(TestItemNameDefine Testitem, int iResultCnts, GBV.SenTest.TestStatus SingleTestResult, ref List<string> strReportBuf)
        {
            // Turns an item's result pages into report lines. The short test uses its own row
            // labels; the other items print a page title, column names and RowHeaderName labels.
            StringBuilder sbTemp = new StringBuilder();
            int RowCount = 0;

            if (Testitem == TestItemNameDefine.enShortTest)
            {
                for (int i = 0; i < iResultCnts; i++)
                {
                    // In the short-test layout RowCount holds the column count and iColCount the
                    // row count, so the outer loop goes over rows and the inner loop over columns.
                    RowCount = SingleTestResult.DT_ReportArr[i].Columns.Count;
                    int iColCount = SingleTestResult.DT_ReportArr[i].Rows.Count;
                    string strArrayName = SingleTestResult.ReportPageName[i];
                    List<string> strRowHeader = GetShortRowHeader();

                    for (int j = 0; j < iColCount; j++)
                    {
                        sbTemp.Remove(0, sbTemp.Length);
                        string str = (strRowHeader[j].Contains("_CH")) ? "" : strRowHeader[j];
                        str = (strRowHeader[j].Contains("NULL")) ? "" : strRowHeader[j];
                        // The first row carries the page name as its label. Later rows show their
                        // header, blank for NULL and _CH rows.
                        if (j == 0)
                        {
                            sbTemp.AppendFormat("{0,-20},", string.Format("      {0,6}", strArrayName));
                        }
                        else
                        {
                            sbTemp.AppendFormat("{0,-20},", string.Format("      {0,6}", (str.Contains("_CH") ? "" : str)));
                        }
                        for (int k = 0; k < RowCount; k++)
                        {
                            // DBNull cells are skipped entirely, so a row that was never filled
                            // prints only its label. Cells of _CH rows are wrapped in parentheses,
                            // for example "(3)".
                            if (!SingleTestResult.DT_ReportArr[i].Rows[j][k].GetType().Name.Equals("DBNull"))
                            {
                                string tmp = "";
                                if (str.Contains("_CH"))
                                {
                                    tmp = string.Format("({0})", SingleTestResult.DT_ReportArr[i].Rows[j][k].ToString().Trim());
                                }
                                else
                                {
                                    tmp = string.Format("{0}", SingleTestResult.DT_ReportArr[i].Rows[j][k].ToString().Trim());
                                }
                                sbTemp.AppendFormat("{0,-7},", tmp);
                            }
                        }
                        strReportBuf.Add(sbTemp.ToString());
                        if (i == iResultCnts / 2 - 1)
                        {
                            strReportBuf.Add("\r\n");
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < iResultCnts; i++)
                {
                    // Pages still flagged null, such as a disabled judgement, are left out of the
                    // report.
                    if (SingleTestResult.IsReportNull[i])
                    {
                        continue;
                    }
                    sbTemp.Remove(0, sbTemp.Length);
                    if (SingleTestResult.DT_ReportArr != null && SingleTestResult.DT_ReportArr[i] != null)
                    {
                        RowCount = SingleTestResult.DT_ReportArr[i].Columns.Count;
                        int RawExceptCnt = SingleTestResult.DT_ReportArr[i].Rows.Count;
                        // Panel_Info prints its column name once, then one line per row with the
                        // header padded to 27 characters; cells marked with '*' by
                        // IC_VerifyTest_Test show the failed fields.
                        if (Testitem == TestItemNameDefine.enPanel_Info)
                        {
                            sbTemp.AppendFormat("{0,-33},", string.Format("      ({0})", SingleTestResult.DT_ReportArr[i].Columns[0].ToString()));
                            sbTemp.AppendLine("");
                            for (int j = 0; j < RawExceptCnt; j++)
                            {
                                sbTemp.AppendFormat("      {0},", Tool.AppendRight(SingleTestResult.RowHeaderName[i][j], 27, ' '));
                                for (int k = 0; k < RowCount; k++)
                                {
                                    string chData = SingleTestResult.DT_ReportArr[i].Rows[j][k].ToString();
                                    sbTemp.AppendFormat("{0},", chData);
                                }
                                sbTemp.AppendLine("");
                            }
                        }
                        else if (Testitem != TestItemNameDefine.enUpgrade)
                        {
                            sbTemp.AppendFormat("{0,-20},", string.Format("      {0}", SingleTestResult.ReportPageName[i]));
                            for (int k = 0; k < RowCount; k++)
                            {
                                sbTemp.AppendFormat("{0,-7},", string.Format("({0})", SingleTestResult.DT_ReportArr[i].Columns[k].ToString()));
                            }
                            sbTemp.AppendLine("");

                            for (int j = 0; j < RawExceptCnt; j++)
                            {
                                sbTemp.AppendFormat("{0,-20},", string.Format("      {0}", SingleTestResult.RowHeaderName[i][j]));
                                for (int k = 0; k < RowCount; k++)
                                {
                                    sbTemp.AppendFormat("{0,-7},", SingleTestResult.DT_ReportArr[i].Rows[j][k].ToString());
                                }

                                sbTemp.AppendLine("");
                            }
                        }
                        strReportBuf.Add(sbTemp.ToString());
                    }
                }
            }
        }


        private void WriteFrameData(TestItemNameDefine Testitem, int iFrameCounts, GBV.SenTest.TestStatus SingleTestResult, ref List<string> strReportBuf)
        {
            StringBuilder sbTemp = new StringBuilder();
            int iFramCount = SingleTestResult.DT_FramDataArr.Length;
            // The short-test frames reuse the short row labels: "Frame_<n>" replaces the first
            // label and NULL labels print blank.
            if (Testitem == TestItemNameDefine.enShortTest)
            {

                for (int i = 0; i < iFramCount; i++)
                {

                    if (SingleTestResult.DT_FramDataArr[i] != null)
                    {
                        int col_cnt = SingleTestResult.DT_FramDataArr[i].Columns.Count;
                        int row_cnt = SingleTestResult.DT_FramDataArr[i].Rows.Count;
                        string str = string.Format("Frame_{0}", i + 1);
                        List<string> strRowHeader = GetShortRowHeader();

                        for (int j = 0; j < row_cnt; j++)
                        {
                            sbTemp.Remove(0, sbTemp.Length);
                            string str2 = (strRowHeader[j].ToString().Contains("NULL")) ? "" : strRowHeader[j].ToString();
                            sbTemp.AppendFormat("{0,-20},", string.Format("      {0,6}", (j == 0 ? str : str2)));
                            for (int k = 0; k < col_cnt; k++)
                            {
                                if (!SingleTestResult.DT_FramDataArr[i].Rows[j][k].GetType().Name.Equals("DBNull"))
                                {
                                    string tmp = "";
                                    tmp = string.Format("{0}", SingleTestResult.DT_FramDataArr[i].Rows[j][k].ToString().Trim());
                                    sbTemp.AppendFormat("{0,-7},", tmp);
                                }

                            }
                            strReportBuf.Add(sbTemp.ToString());
                        }
                        strReportBuf.Add("\r\n");
                    }
                }
            }
            else
            {
                for (int i = 0; i < iFramCount; i++)
                {
                    sbTemp.Remove(0, sbTemp.Length);
                    // Empty frame slots are skipped. Row labels come from page 0's RowHeaderName,
                    // so that page must have at least as many labels as a frame has rows to print.
                    DataTable dt = SingleTestResult.DT_FramDataArr[i];
                    if (dt != null)
                    {

                        int col_cnt = dt.Columns.Count;
                        sbTemp.AppendFormat("{0,-20},", string.Format("      Frame_{0}", i + 1));
                        for (int k = 0; k < col_cnt; k++)
                        {
                            sbTemp.AppendFormat("{0,-7},", string.Format("({0})", dt.Columns[k]));
                        }

                        // The MicroOpen frames gain an extra Y_Avg column: the row's cells parsed
                        // as integers (unparsable text counts as 0), averaged and rounded half
                        // away from zero. Cells 10 and 11 give 10.5, which prints 11.
                        if (Testitem == TestItemNameDefine.enMicroOpenTest)
                        {
                            sbTemp.AppendFormat("{0,-7},", string.Format("(Y_Avg)"));
                        }

                        sbTemp.AppendLine("");
                        int Cnt = SingleTestResult.RowHeaderName[0].Count();
                        for (int j = 0; j < Cnt; j++)
                        {
                            sbTemp.AppendFormat("{0,-20},", string.Format("      {0}", SingleTestResult.RowHeaderName[0][j]));

                            if (Testitem == TestItemNameDefine.enMicroOpenTest)
                            {
                                double dSum = 0.0;
                                for (int k = 0; k < dt.Columns.Count; k++)
                                {
                                    string strTmp = dt.Rows[j][k].ToString();
                                    int iTemp = 0;
                                    int.TryParse(strTmp, out iTemp);
                                    sbTemp.AppendFormat("{0,-7},", iTemp);
                                    dSum += iTemp;
                                }
                                sbTemp.AppendFormat("{0,-7},", Math.Round((dSum / (double)dt.Columns.Count), 0, MidpointRounding.AwayFromZero));
                            }
                            else
                            {
                                for (int k = 0; k < dt.Columns.Count; k++)
                                {
                                    sbTemp.AppendFormat("{0,-7},", dt.Rows[j][k].ToString());
                                }
                            }

                            sbTemp.AppendLine("");
                        }
                        strReportBuf.Add(sbTemp.ToString());
                    }
                }
            }

        }

        public void ConsoleWrite_TestItem(string strMsg)
        {
            // Prints a section heading in blue on yellow and then restores white on black.
            Console.ForegroundColor = ConsoleColor.Blue;
            Console.BackgroundColor = ConsoleColor.Yellow;
            GBV.myconsole.Write("{0}\r\n", strMsg);
            Console.ForegroundColor = ConsoleColor.White;
            Console.BackgroundColor = ConsoleColor.Black;
        }

        public void ConsoleWrite_TestProcess(string strTestItem, string strMsg)
        {
            // Progress line indented five spaces, in the form "item : message".
            GBV.myconsole.Write("     {0} : {1}\r\n", strTestItem, strMsg);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="bTestResult"></param>
        public void ConsoleWrite_TestResult(bool bTestResult, string strTestItem)
        {
            // Prints PASS in green or NG in red and restores white text afterwards.
            if (bTestResult)
            {
                Console.ForegroundColor = ConsoleColor.Green;
                GBV.myconsole.Write("  {0} PASS \r\n", strTestItem);
            }
            else
            {
                Console.ForegroundColor = ConsoleColor.Red;
                GBV.myconsole.Write("  {0} NG \r\n", strTestItem);
            }
            Console.ForegroundColor = ConsoleColor.White;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public bool Test_DevInterface(ref string strErrorMsg)
        {
            // The raw-data arrival flags are cleared before the link check so that stale frames
            // are not taken as new data.
            GBV.CDC_M[iDev].CDC_Decode_Type.bMutualRawDataIn = false;
            GBV.CDC_M[iDev].CDC_Decode_Type.bSelfRawDataIn = false;

            /// Notice : Check connect interface
            bool bStatus = true;
            // With no USB device listed, the switch is skipped and the method returns true.
            if (USBHID.lsMain_USBDevInfo.Count > 0)
            {
                #region Switch Interface connect function
                // An HID device must report AP mode and an HID_BL device BL mode. A bridge is
                // initialised, polled until not busy, and must report a known firmware mode. Any
                // other interface type adds its own message and returns false without the
                // "GetDevMode Fail" line.
                switch (USBHID.lsMain_USBDevInfo[iDev].stDeviceType)
                {
                    case USBHID.DEV_INTERFACE_TYPE.HID:
                        bStatus = GBV.Globe_M[iDev]._DeviceMain_.GetDevMode(GBV.TPStudio.FW_MODE.AP_MODE);

                        break;
                    case USBHID.DEV_INTERFACE_TYPE.HID_BL:
                        bStatus = GBV.Globe_M[iDev]._DeviceMain_.GetDevMode(GBV.TPStudio.FW_MODE.BL_MODE);
                        break;
                    case USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE:
                        /// Bridge Connection Flow
                        GBV.Globe_M[iDev]._DeviceMain_.BridgeSettingInit();

                        int tmp2 = 50;
                        if (GBV.Globe_M[iDev]._Protocol_.PollingBusy(ref tmp2, 100) == false)
                        {
                           
                            bStatus = false;
                            strErrorMsg = strErrorMsg + string.Format("Polling Busy timeout!\r\n");
                        }
                        if (GBV.Globe_M[iDev]._DeviceMain_.GetDevMode() == GBV.TPStudio.FW_MODE.UNKNOW_MODE)
                        {
                            bStatus = false;
                        }
                        break;
                    default:
                        strErrorMsg = strErrorMsg+ string.Format("Not Support Interface:{0}", USBHID.lsMain_USBDevInfo[iDev].stDeviceType);
                        return false;

                }
                #endregion
            }    
            if (!bStatus)
            {
                strErrorMsg = strErrorMsg+"GetDevMode Fail\n";               
                return bStatus;
            }
            return bStatus;
        }

        /// <summary>
        /// Get test setting from script file (csv) 
        /// </summary>
        /// <param name="strIn"> Put the command and parameter by description first then direct</param>
        /// <param name="strOut">Parameter after seperate</param>
        public FunType SwitchTestFun(string strIn, out string strOut)
        {
            // Splits the handler argument on commas: "Test,3,17825792" yields FunType.Test and
            // "3,17825792", while a lone "Init" yields Init and an empty remainder. Replace
            // removes every occurrence of the first field's text before the leading comma is
            // dropped.
            FunType Fun = FunType.NULL;
            strOut = "";
            string[] strArg = strIn.Split(',');
            if (Enum.IsDefined(typeof(FunType), strArg[0]))
            {
                Fun = (FunType)Enum.Parse(typeof(FunType), strArg[0]);
            }
            if (strArg.Length > 1)
            {
                /// Notice:simple shot way 12/15 form
                strOut = strIn.Replace(strArg[0], "").Remove(0, 1); //Remove(0,1)是為了拿掉去掉開頭的函數需要的,
            }
            return Fun;
        }

        #region Upgrade

        /// <summary>
        /// "Init"表示做額外的DownloadFW_Init
        /// "test"表示做DownloadFW_Test
        /// strParameter目前為無用的參數預設為空字串
        /// </summary>
        /// <returns></returns>
        public bool FW_Verify_API(string strParameter)
        {
            // Both steps combine into bRet with &=. An argument whose first field is NULL runs
            // neither step and returns true.
            bool bRet = true;
            string parameter = "";
            /// Notice :三個實做要覆蓋此函數
            switch ((FunType)SwitchTestFun(strParameter, out parameter))
            {
                case FunType.Init:
                    bRet &= DownloadFW_Init();
                    break;
                case FunType.Test:
                    bRet &= DownloadFW_Test(parameter);
                    break;
            }
            return bRet;
        }


        /// <summary>
        /// initialize the data of Upgrade 建立內部資料結構
        /// </summary>
        /// <returns></returns>
        public virtual bool DownloadFW_Init()
        {
            // One report page with an unset name; the upgrade item prints no page body in
            // WriteReportData. The SPEC entries declared here are the ones vfLoadProfile fills
            // from the firmware section.
            bool bRet = true;
            GBV.SenTest.TestStatus NowTestitem = ArrTestResult[TestItemNameDefine.enUpgrade];
            NowTestitem.Spec_UI_PageName = ReturnTestName(TestItemNameDefine.enUpgrade);
            NowTestitem.bWriteOriFrame = GBV.SenTest_M[iDev].bDisplayFrameData;
            NowTestitem.iResultCnts = 1;
            NowTestitem.ReportPageName = new string[NowTestitem.iResultCnts];
            NowTestitem.RowHeaderName = new string[NowTestitem.iResultCnts][];

            NowTestitem.DT_ReportArr = new DataTable[NowTestitem.iResultCnts];
            for (int i = 0; i < NowTestitem.iResultCnts; i++)
            {
                NowTestitem.DT_ReportArr[i] = new DataTable();
            }

            AddTestItemAttributes(ref NowTestitem.SPEC, "Path", "", "{0:S}", GBV.SenTest.enSPECFormat._String, 0, 0);
            AddTestItemAttributes(ref NowTestitem.SPEC, "Force_Upgrade", false, "", GBV.SenTest.enSPECFormat._Bool, 0, 0);
            AddTestItemAttributes(ref NowTestitem.SPEC, "FW_Checksum", "0", "0x{0:X}", GBV.SenTest.enSPECFormat._Hex, 0xFFFFFF, 0x000000);
            AddTestItemAttributes(ref NowTestitem.SPEC, "Bridge_HW_Reset", false, "", GBV.SenTest.enSPECFormat._Bool, 0, 0);

            ArrTestResult[TestItemNameDefine.enUpgrade] = NowTestitem;
            return bRet;
        }


        /// <summary>
        /// download fw for all Slaver ICs and Master IC
        /// </summary>
        /// <returns></returns>
        public virtual bool DownloadFW_Test(string strParameter)
        {
            // Base version does nothing and reports failure.
            bool bRet = false;

            return bRet;
        }
        #endregion

        #region Verify
        /// <summary>
        /// Hook returning per-MCU verify codes; the base returns null.
        /// </summary>
        public virtual string[] CalculateVerifyCode(PROTOCOL_DEFAULT.CMD_Def.DevObject DevObj, int iMCU)
        {
            return null;
        }

        /// <summary>
        /// Hook returning firmware versions and CRC strings for an MCU; the base returns two empty
        /// lists.
        /// </summary>
        public virtual void Update_FW_Info(string strMCU, out List<int> lsFW_Ver, out List<string> lsCRC_Array)
        {
            lsFW_Ver = new List<int>();
            lsCRC_Array = new List<string>();
            return;
        }

        /// <summary>
        /// Hook for reading firmware-file details; the base does nothing.
        /// </summary>
        public virtual void UpdateHexInfo(string HexPath)
        {
            return;

        }

        /// <summary>
        /// Decide what to display
        /// </summary>
        /// <param name="strParameter"></param>
        /// <returns></returns>
        public bool IC_VerifyTest_API(string strParameter)
        {
            // Unlike the other API methods, an argument whose first field is not Init or Test
            // returns false here.
            string strPas = "";
            switch ((FunType)SwitchTestFun(strParameter, out strPas))
            {
                case FunType.Init:
                    return IC_VerifyTest_Init(strPas);
                case FunType.Test:
                    return IC_VerifyTest_Test(strPas);
            }
            return false;
        }

        /// <summary>
        /// One page, "IC_Verify", kept null until the test writes a row. Its SPEC values come from
        /// the item's section, except XChannel and YChannel, which vfLoadProfile reads from
        /// Panel_Info because their names contain "Channel".
        /// </summary>
        public bool IC_VerifyTest_Init(string strParameter)
        {

            GBV.SenTest.TestStatus NowTestitem = ArrTestResult[TestItemNameDefine.enPanel_Info];
            NowTestitem.bWriteOriFrame = GBV.SenTest_M[iDev].bDisplayFrameData;
            NowTestitem.Spec_UI_PageName = ReturnTestName(TestItemNameDefine.enPanel_Info);
            NowTestitem.iResultCnts = 1;
            NowTestitem.ReportPageName = new string[NowTestitem.iResultCnts];
            NowTestitem.ReportPageName[0] = "IC_Verify";
            NowTestitem.RowHeaderName = new string[NowTestitem.iResultCnts][];

            NowTestitem.DT_ReportArr = new DataTable[NowTestitem.iResultCnts];
            for (int i = 0; i < NowTestitem.iResultCnts; i++)
            {
                NowTestitem.DT_ReportArr[i] = new DataTable();
            }

            NowTestitem.IsReportNull = Enumerable.Repeat<bool>(true, NowTestitem.iResultCnts).ToList<bool>();

            AddTestItemAttributes(ref NowTestitem.SPEC, "Check_PID", false, "{0}", GBV.SenTest.enSPECFormat._Bool, 0, 0);
            AddTestItemAttributes(ref NowTestitem.SPEC, "IC_Type", "", "{0:S}", GBV.SenTest.enSPECFormat._String, 0, 0);
            AddTestItemAttributes(ref NowTestitem.SPEC, "Interface", "", "{0:S}", GBV.SenTest.enSPECFormat._String, 0, 0);
            AddTestItemAttributes(ref NowTestitem.SPEC, "PID", "0x0001", "0x{0:X}", GBV.SenTest.enSPECFormat._Hex, 0, 0);
            AddTestItemAttributes(ref NowTestitem.SPEC, "XChannel", "0", "{0}", GBV.SenTest.enSPECFormat._Double, 0, 0);
            AddTestItemAttributes(ref NowTestitem.SPEC, "YChannel", "0", "{0}", GBV.SenTest.enSPECFormat._Double, 0, 0);

            ArrTestResult[TestItemNameDefine.enPanel_Info] = NowTestitem;
            return true;
        }

        /// <summary>
        /// Compares the connected device's IC type, interface, PID and channel counts with the
        /// profile. Each mismatch adds one failure and marks its report row.
        /// </summary>
        public bool IC_VerifyTest_Test(string strParameter)
        {

            ConsoleWrite_TestItem("\r\n===>Start IC_Verify Test\r\n");
            GBV.SenTest.TestStatus NowTestitem = ArrTestResult[TestItemNameDefine.enPanel_Info];

            GBV.Globe_M[iDev].USBConnectTool.vfOpenReadMonitor();

            // Counting starts at 0 so that a run with no mismatch reports OK.
            NowTestitem.iFailCnts = 0;

            // A device not in AP mode, or no listed device, ends the test with one failure. These
            // early exits also increment iTotalFailCounts directly and return before the touch
            // mode is changed.
            if (GBV.Globe_M[iDev]._DeviceMain_.GetDevMode() != GBV.TPStudio.FW_MODE.AP_MODE)
            {
                GBV.SenTest_M[iDev]._GridView_Cell.strTotleReult_ErrCode = GBV.SenTest_M[iDev]._GridView_Cell.strTotleReult_ErrCode+"Device mode isn't AP Mode!!\r\n";
                GBV.myconsole.Write("Device mode isn't AP Mode!!\r\n");
                GBV.SenTest_M[iDev].iTotalFailCounts++;
                NowTestitem.iFailCnts += 1;
                ConsoleWrite_TestResult(((NowTestitem.iFailCnts > 0) ? false : true), "IC Verify Test Result : ");
                ArrTestResult[TestItemNameDefine.enPanel_Info] = NowTestitem;
                return (NowTestitem.iFailCnts == 0) ? true : false;
            }

            if (USBHID.lsMain_USBDevInfo.Count == 0)
            {
                GBV.SenTest_M[iDev]._GridView_Cell.strTotleReult_ErrCode = GBV.SenTest_M[iDev]._GridView_Cell.strTotleReult_ErrCode+ "Device not fount!!\r\n";
                GBV.myconsole.Write("Device not fount!!\r\n");
                GBV.SenTest_M[iDev].iTotalFailCounts++;
                NowTestitem.iFailCnts += 1;
                ConsoleWrite_TestResult(((NowTestitem.iFailCnts > 0) ? false : true), "IC Verify Test Result : ");
                ArrTestResult[TestItemNameDefine.enPanel_Info] = NowTestitem;
                return (NowTestitem.iFailCnts == 0) ? true : false;
            }


            // The device goes to suspend mode while information is read and to TestMode once all
            // rows are filled.
            GBV.Globe_M[iDev]._Protocol_.SetTouchMode(GBV.TPStudio.TouchMode.SuspendMode, PROTOCOL_DEFAULT.CMD_Def._SWITCH.Dis);

            string tmpICName = "";
            GBV.Globe_M[iDev]._DeviceMain_.Get_IC_Information(false, ref tmpICName);

            int[] tmpKernelVer;
            GBV.Globe_M[iDev]._Protocol_.Get_KernelVersion(out tmpKernelVer);
           


            // Four rows in this order. Each starts as "0" and is replaced by the measured text,
            // with a '*' prefix when that field fails.
            string[] strHeaders = { "IC_Type", "Interface", "PID", "Channel" };
            string strSpecStdICtype = "";
            string strSpecStdItfc = "";
            string strSpecStdPID = "";
            string strBuff = "";
            NowTestitem.DT_ReportArr[0] = new DataTable();
            string strColumn = "Test Result";
            NowTestitem.DT_ReportArr[0].Columns.Add(strColumn, typeof(string));
            NowTestitem.RowHeaderName[0] = new string[strHeaders.Length];
            int RowIdx = 0;
            bool bRet = true;
            foreach (string iHeader in strHeaders)
            {
                DataRow dr = NowTestitem.DT_ReportArr[0].NewRow();
                dr[strColumn] = "0";
                NowTestitem.DT_ReportArr[0].Rows.Add(dr);

                NowTestitem.RowHeaderName[0][RowIdx] = iHeader;
                bRet = true;
                if (iHeader == strHeaders[0])
                {
                    // The expected IC type is IXBENIX followed by kernel bytes 1 and 0 as two hex
                    // digits each.
                    string str = string.Format("IXBENIX{0:X2}{1:X2}", tmpKernelVer[1], tmpKernelVer[0]);
                    // For example, kernel bytes [0x26, 0x23] give the prefix followed by "2326",
                    // which must equal the IC_Type SPEC text exactly.
                    strBuff = string.Format("{0}", str);
                    GetSpecData(NowTestitem.SPEC, strHeaders[0], out strSpecStdICtype);
                    if (!strSpecStdICtype.Equals(str))
                    {
                        bRet = false;
                    }
                }
                else if (iHeader == strHeaders[1])
                {
                    strBuff = string.Format("{0}", USBHID.lsMain_USBDevInfo[iDev].stDeviceType);
                    GetSpecData(NowTestitem.SPEC, strHeaders[1], out strSpecStdItfc);
                    // The interface passes when its enum name, for example "HID", equals the
                    // Interface SPEC text exactly.
                    if (!USBHID.lsMain_USBDevInfo[iDev].stDeviceType.ToString().Equals(strSpecStdItfc))
                    {
                        bRet = false;
                    }
                }
                else if (iHeader == strHeaders[2])
                {
                    // Check_PID must exist in the SPEC list, since IC_VerifyTest_Init declares it.
                    // The spec text is upper-cased and "0X" removed, so "0x1a2b" becomes "1A2B"
                    // and is compared with the device PID as four hex digits. The PID line is
                    // always added to the error text.
                    int iCheckIdx = NowTestitem.SPEC.FindIndex(x => x.Name == "Check_PID");
                    bool bChkPID = Convert.ToBoolean(NowTestitem.SPEC[iCheckIdx].dtValue.Rows[0][0]);
                    strBuff = string.Format("{0:X4}", USBHID.lsMain_USBDevInfo[iDev].usPID);
                    GetSpecData(NowTestitem.SPEC, strHeaders[2], out strSpecStdPID);

                    strSpecStdPID = strSpecStdPID.ToUpper().Replace("0X", "");
                    if (bChkPID)
                    {
                        if (USBHID.lsMain_USBDevInfo[iDev].usPID.ToString("X4").Equals(strSpecStdPID))
                        {

                        }
                        else
                        {
                            bRet = false;
                        }
                    }

                    NowTestitem.strErrCode = NowTestitem.strErrCode+string.Format("Device PID :,0x{0:X4}\r\n", strBuff);
                }
                else if (iHeader == strHeaders[3])  //Channel
                {
                    // The channel counts are compared with the Panel_Info main settings, not the
                    // SPEC entries; text that does not parse counts as 0.
                    int specXchannel = 0;
                    int.TryParse(GetMainSetValue("Panel_Info", "XChannel", lsMainSetting), out specXchannel);

                    int specYchannel = 0;
                    int.TryParse(GetMainSetValue("Panel_Info", "YChannel", lsMainSetting), out specYchannel);
                    strBuff = string.Format("X:{0} Y:{1}", GBV.CDC_M[iDev].iAA_RawData_X, GBV.CDC_M[iDev].iAA_RawData_Y);
                    if ((GBV.CDC_M[iDev].iAA_RawData_X) != specXchannel || (GBV.CDC_M[iDev].iAA_RawData_Y) != specYchannel)
                    {
                        bRet = false;
                    }
                }

                // A failing field adds one failure and a "[<field>]: <measured>" line to the
                // item's error text.
                if (bRet == false)
                {
                    NowTestitem.iFailCnts += 1;
                    NowTestitem.strErrCode = NowTestitem.strErrCode+string.Format("[{0}]: {1}\r\n", iHeader, strBuff);
                    NowTestitem.DT_ReportArr[0].Rows[RowIdx][0] = "*" + strBuff;
                }
                else
                {
                    NowTestitem.DT_ReportArr[0].Rows[RowIdx][0] =strBuff;
                }
                RowIdx++;
                NowTestitem.IsReportNull[0] = false;
            }

            ArrTestResult[TestItemNameDefine.enPanel_Info] = NowTestitem;
            GBV.Globe_M[iDev]._Protocol_.SetTouchMode(GBV.TPStudio.TouchMode.TestMode, PROTOCOL_DEFAULT.CMD_Def._SWITCH.Dis);
            ConsoleWrite_TestResult(((NowTestitem.iFailCnts > 0) ? false : true), "IC Verify Test Result : ");
            return (NowTestitem.iFailCnts == 0) ? true : false;
        }
        #endregion

        #region ShortTest
        public bool ShortTest_API(string strParameter)
        {
            // Init and Test results combine into bRet with &=; any other first field returns true.
            bool bRet = true;
            string strPas = "";
            switch ((FunType)SwitchTestFun(strParameter, out strPas))
            {
                case FunType.Init:
                    bRet &= vbShortTest_Init(strPas);
                    break;
                case FunType.Test:
                    bRet &= vbShortTest_Test(strPas);
                    break;
                default:
                    break;

            }
            return bRet;
        }

        /// <summary>
        /// Hook declaring the short-test SPEC entries and pages; the base returns true without
        /// doing anything.
        /// </summary>
        public virtual bool vbShortTest_Init(string strParameter)
        {
            return true;
        }

        /// <summary>
        /// Hook running the short test; the base returns true without measuring.
        /// </summary>
        public virtual bool vbShortTest_Test(string strParameter)
        {
            return true;
        }

        /// <summary>
        /// 短路測試用來初始化的部分
        /// </summary>
        /// <param name="inFrameCount"></param>
        /// <param name="HeaderNames"></param>
        /// <param name="NowTestitem"></param>
        public virtual void ShortTest_ReportInit(int inFrameCount, List<string> HeaderNames, ref GBV.SenTest.TestStatus NowTestitem)
        {
            // Column count is the larger channel count, plus the key count when the panel has
            // hardware keys: X=20, Y=12 with 3 keys gives 23 columns named "1" to "23". Each row
            // label gets one row. DT_ReportArr needs a first slot and DT_FramDataArr at least
            // inFrameCount slots.
            NowTestitem.DT_ReportArr[0] = new DataTable();
            bool HW_Key = GBV.Globe_M[iDev]._CDCTool_.IsHW_Key(GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo.Key_Mode);
            int Avg_Header = ((GBV.CDC_M[iDev].iAA_RawData_X) > (GBV.CDC_M[iDev].iAA_RawData_Y)) ? GBV.CDC_M[iDev].iAA_RawData_X : GBV.CDC_M[iDev].iAA_RawData_Y;
            if (HW_Key)
            {
                Avg_Header += (GBV.CDC_M[iDev].iKeyAmounts);
            }
            for (int i = 0; i < Avg_Header; i++)
            {
                NowTestitem.DT_ReportArr[0].Columns.Add(string.Format("{0}", i + 1), typeof(string));
            }
            List<string> strHeaderList = new List<string>();
            foreach (string str in HeaderNames)
            {
                strHeaderList.Add(str.Contains("NULL") ? "" : str);
            }
            NowTestitem.RowHeaderName[0] = strHeaderList.ToArray();
            for (int i = 0; i < NowTestitem.RowHeaderName[0].Length; i++)
            {
                DataRow row = NowTestitem.DT_ReportArr[0].NewRow();
                NowTestitem.DT_ReportArr[0].Rows.Add(row);
            }
            for (int i = 0; i < inFrameCount; i++)
            {
                NowTestitem.DT_FramDataArr[i] = new DataTable();
                for (int j = 0; j < Avg_Header; j++)
                {
                    NowTestitem.DT_FramDataArr[i].Columns.Add(string.Format("{0}", j + 1), typeof(string));
                }
                for (int j = 0; j < NowTestitem.RowHeaderName[0].Length; j++)
                {
                    DataRow row = NowTestitem.DT_FramDataArr[i].NewRow();
                    NowTestitem.DT_FramDataArr[i].Rows.Add(row);
                }
            }
        }
        #endregion

        #region Open

        public bool OpenTest_API(string strParameter)
        {
            // Init and Test results combine into bRet with &=; any other first field returns true.
            bool bRet = true;
            string strPas = "";
            switch ((FunType)SwitchTestFun(strParameter, out strPas))
            {
                case FunType.Init:
                    bRet &= vbOpenTest_Init(strPas);
                    break;
                case FunType.Test:
                    bRet &= vbOpenTest_Test(strPas);
                    break;
            }
            return bRet;
        }

        /// <summary>
        /// Hook declaring the open-test SPEC entries; the base returns true without doing anything.
        /// </summary>
        public virtual bool vbOpenTest_Init(string strParameter)
        {
            return true;
        }

        public bool vbOpenTest_Test(string strParameter)
        {
            ConsoleWrite_TestItem("\r\n===>Start Open Test\r\n");

            if (GBV.SenTest_M[iDev].NowStation == GBV.SenTest.SensorTestStation.FPC)
            {
                string strWarning = GBV.SenTest_M[iDev].lsFPC_Warning[1];
            }
            GBV.SenTest.TestStatus NowTestitem = ArrTestResult[TestItemNameDefine.enOpenTest];
            // The result starts as -1, so a station other than MODULE or FPC leaves the item
            // without a result.
            NowTestitem.iFailCnts = -1;

            Dictionary<INI_Name_OpenTest, int> Limit = new Dictionary<INI_Name_OpenTest, int>();
            int tmp = 0;
            // Each INI_Name_OpenTest key becomes an integer limit; missing or non-integer values
            // are 0.
            foreach (INI_Name_OpenTest inItem in EnumTool.EnumToList<INI_Name_OpenTest>())
            {
                tmp = 0;
                GetSpecData(NowTestitem.SPEC, inItem.ToString(), out tmp);
                Limit.Add(inItem, tmp);
            }
            bool bResult = false;
            if (GBV.SenTest_M[iDev].NowStation == GBV.SenTest.SensorTestStation.MODULE)
            {
                bResult = MODULE_Mode_OpenTest(ref NowTestitem, strParameter, Limit);
            }
            else if (GBV.SenTest_M[iDev].NowStation == GBV.SenTest.SensorTestStation.FPC)
            {
                bResult = FPC_Mode_OpenTest(ref NowTestitem, Limit);
            }

            ArrTestResult[TestItemNameDefine.enOpenTest] = NowTestitem;
            ConsoleWrite_TestResult(((NowTestitem.iFailCnts > 0) ? false : true), "Open Test Result : ");
            return bResult;
        }

        /// <summary>
        /// 模組站開路測試
        /// </summary>
        /// <param name="NowTestitem"></param>
        /// <param name="strParameter"></param>
        /// <param name="_Limit"></param>
        /// <returns></returns>
        protected virtual bool MODULE_Mode_OpenTest(ref GBV.SenTest.TestStatus NowTestitem, string strParameter, Dictionary<INI_Name_OpenTest, int> _Limit)
        {
            // Hook for the module-station open test; the base reports failure.
            return false;
        }


        protected virtual bool FPC_Mode_OpenTest(ref GBV.SenTest.TestStatus NowTestitem, Dictionary<INI_Name_OpenTest, int> Limit)
        {
            // Builds one report page per requested channel test and runs FPC_TestOpen for each.
            // Any failed page makes the method return false.
            double Dump_time = GBV.Globe_M[iDev]._CDCTool_.ReadResDumpTime();
            NowTestitem.iResultCnts = (Limit[INI_Name_OpenTest.FPC_TX_Test_Count] + Limit[INI_Name_OpenTest.FPC_RX_Test_Count]);
            NowTestitem.ReportPageName = new string[NowTestitem.iResultCnts];
            NowTestitem.RowHeaderName = new string[NowTestitem.iResultCnts][];
            NowTestitem.IsReportNull = Enumerable.Repeat<bool>(true, NowTestitem.iResultCnts).ToList<bool>();
            NowTestitem.DT_ReportArr = new DataTable[NowTestitem.iResultCnts];
            for (int i = 0; i < NowTestitem.iResultCnts; i++)
            {
                NowTestitem.DT_ReportArr[i] = new DataTable();
            }

            NowTestitem.iFailCnts = 0;
            NowTestitem.strErrCode = "";

            bool bRet = true;
            GBV.CDC._ShortChannel_ Type = GBV.CDC._ShortChannel_._None;
            int _Ch_Cnt = 0;
            for (int iCntIdx = 0; iCntIdx < NowTestitem.iResultCnts; iCntIdx++)
            {
                // When both counts are nonzero, the first TX-count pages are TX and the rest RX.
                // With TX 2 and RX 3, the pages are TX, TX, RX, RX, RX, and _Ch_Cnt gives them the
                // numbers 1, 2, 1, 2, 3. The type goes into GBV.CDC.ShortChannelType, a static
                // that is not indexed by device.
                if (Limit[INI_Name_OpenTest.FPC_TX_Test_Count] != 0 && Limit[INI_Name_OpenTest.FPC_RX_Test_Count] != 0)
                {
                    GBV.CDC.ShortChannelType = (iCntIdx < Limit[INI_Name_OpenTest.FPC_TX_Test_Count]) ? GBV.CDC._ShortChannel_._TX : GBV.CDC._ShortChannel_._RX;
                }
                else if (Limit[INI_Name_OpenTest.FPC_TX_Test_Count] == 0 && Limit[INI_Name_OpenTest.FPC_RX_Test_Count] != 0)
                {
                    GBV.CDC.ShortChannelType = (GBV.CDC._ShortChannel_._RX);
                }
                else if (Limit[INI_Name_OpenTest.FPC_RX_Test_Count] == 0 && Limit[INI_Name_OpenTest.FPC_TX_Test_Count] != 0)
                {
                    GBV.CDC.ShortChannelType = (GBV.CDC._ShortChannel_._TX);
                }
                else
                {
                    GBV.CDC.ShortChannelType = (GBV.CDC._ShortChannel_._Dual);
                }

                // The count restarts at 1 whenever the channel type changes; the _None start value
                // makes the first page 1.
                if (GBV.CDC.ShortChannelType == Type)
                {
                    _Ch_Cnt += 1;
                }
                else
                {
                    _Ch_Cnt = 1;
                }

                if (bRet == false)
                {
                    string tmp2 = GBV.SenTest_M[iDev].lsFPC_Warning[2];
                }

                FPC_OpenTest_ReportFormatInit(GBV.CDC.ShortChannelType, iCntIdx, _Ch_Cnt, ref NowTestitem);
                // The page layout must exist before FPC_TestOpen fills it, so the format init runs
                // first.
                if (FPC_TestOpen(iCntIdx, _Ch_Cnt, Dump_time, Limit, ref NowTestitem) == false)
                {
                    NowTestitem.iFailCnts += 1;
                }
                Type = GBV.CDC.ShortChannelType;
                bRet = false;
                NowTestitem.IsReportNull[iCntIdx] = false;
            }

            if (NowTestitem.iFailCnts > 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 具體的FPC開路實作 這部分通常在driver_Main實作
        /// </summary>
        /// <param name="iTestCnt"></param>
        /// <param name="iChTypeCnts"></param>
        /// <param name="Dump_time"></param>
        /// <param name="Limit"></param>
        /// <param name="NowTestitem"></param>
        /// <returns></returns>
        public virtual bool FPC_TestOpen(int iTestCnt, int iChTypeCnts, double Dump_time, Dictionary<INI_Name_OpenTest, int> Limit, ref GBV.SenTest.TestStatus NowTestitem)
        {

            // Hook measuring one FPC open page; the base reports failure.
            return false;
        }

        /// <summary>
        /// 初始化Report的文件架構Notice:方便使用外部修改DataTable內容，這邊先保留DataGridView的參考
        /// </summary>
        /// <param name="iReportCount"></param>
        /// <param name="inFrameCount"></param>
        /// <param name="NowTestitem"></param>
        /// <returns></returns>
        public bool Data_ReportInit(uint iReportCount, int inFrameCount, ref GBV.SenTest.TestStatus NowTestitem)
        {
            // Builds one result page for each selected layout, using the next free slot. Normal_2D
            // gives X columns and Y rows, plus a Key_1 row with hardware keys. X_Delta gives X-1
            // columns and Y rows. Y_Avg_VerticalAxis gives one Avg_D column and Y-1 rows. The
            // other flags build no page and take no slot. MicroOpen's mask 16 + 1048576 = 1048592
            // fills page 0 with X_Delta and page 1 with Avg_D.
            bool HW_Key = GBV.Globe_M[iDev]._CDCTool_.IsHW_Key(GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo.Key_Mode);
            IEnumerable<Report_RawDataFormat> Ens = EnumTool.EnumToList<Report_RawDataFormat>();
            int i = 0;
            foreach (var item in Ens)
            {
                uint ret = iReportCount & (uint)item;

                if (Enum.IsDefined(typeof(Report_RawDataFormat), ret))
                {
                    int CntTemp = 0;
                    NowTestitem.DT_ReportArr[i] = new DataTable();
                    switch (item)
                    {
                        case Report_RawDataFormat.Normal_2D:
                            for (int iColIdx = 0; iColIdx < GBV.CDC_M[iDev].iAA_RawData_X; iColIdx++)
                            {
                                NowTestitem.DT_ReportArr[i].Columns.Add(string.Format("X_{0}", iColIdx + 1), typeof(string));
                            }
                            CntTemp = (HW_Key == true) ? GBV.CDC_M[iDev].iAA_RawData_Y + 1 : GBV.CDC_M[iDev].iAA_RawData_Y;
                            NowTestitem.RowHeaderName[i] = new string[CntTemp];
                            for (int iRowIdx = 0; iRowIdx < CntTemp; iRowIdx++)
                            {
                                DataRow dr = NowTestitem.DT_ReportArr[i].NewRow();
                                for (int j = 0; j < dr.ItemArray.Length; j++)
                                {
                                    dr[j] = "";
                                }
                                NowTestitem.DT_ReportArr[i].Rows.Add(dr);
                                if (HW_Key == true && iRowIdx == GBV.CDC_M[iDev].iAA_RawData_Y)
                                {
                                    NowTestitem.RowHeaderName[i][iRowIdx] = string.Format("Key_{0}", 1);
                                }
                                else
                                {
                                    NowTestitem.RowHeaderName[i][iRowIdx] = string.Format("Y_{0}", iRowIdx + 1);
                                }
                            }
                            ++i;
                            break;
                        case Report_RawDataFormat.X_Delta:
                            for (int iColIdx = 0; iColIdx < GBV.CDC_M[iDev].iAA_RawData_X - 1; iColIdx++)
                            {
                                NowTestitem.DT_ReportArr[i].Columns.Add(string.Format("D_{0}", iColIdx + 1), typeof(string));
                            }
                            CntTemp = GBV.CDC_M[iDev].iAA_RawData_Y;
                            NowTestitem.RowHeaderName[i] = new string[CntTemp];
                            for (int iRowIdx = 0; iRowIdx < CntTemp; iRowIdx++)
                            {
                                DataRow dr = NowTestitem.DT_ReportArr[i].NewRow();
                                for (int j = 0; j < dr.ItemArray.Length; j++)
                                {
                                    dr[j] = "";
                                }
                                NowTestitem.DT_ReportArr[i].Rows.Add(dr);
                                if (HW_Key == true && iRowIdx == GBV.CDC_M[iDev].iAA_RawData_Y)
                                {
                                    NowTestitem.RowHeaderName[i][iRowIdx] = string.Format("Key_{0}", 1);
                                }
                                else
                                {
                                    NowTestitem.RowHeaderName[i][iRowIdx] = string.Format("Y_{0}", iRowIdx + 1);
                                }
                            }
                            ++i;
                            break;
                        case Report_RawDataFormat.Y_Avg_VerticalAxis:
                            NowTestitem.DT_ReportArr[i].Columns.Add(string.Format("Avg_D"), typeof(string));
                            CntTemp = GBV.CDC_M[iDev].iAA_RawData_Y;
                            CntTemp -= 1;
                            NowTestitem.RowHeaderName[i] = new string[CntTemp];
                            for (int iRowIdx = 0; iRowIdx < CntTemp; iRowIdx++)
                            {
                                DataRow dr = NowTestitem.DT_ReportArr[i].NewRow();
                                for (int j = 0; j < dr.ItemArray.Length; j++)
                                {
                                    dr[j] = "";
                                }
                                NowTestitem.DT_ReportArr[i].Rows.Add(dr);
                                NowTestitem.RowHeaderName[i][iRowIdx] = string.Format("D_{0}", iRowIdx + 1);
                            }
                            ++i;
                            break;
                    }
                }
            }

            // Frame tables get X columns and Y rows, or Y+1 rows with hardware keys, with every
            // cell preset to an empty string. DT_FramDataArr must hold at least inFrameCount
            // slots.
            for (int iFrameCntIdx = 0; iFrameCntIdx < inFrameCount; iFrameCntIdx++)
            {
                NowTestitem.DT_FramDataArr[iFrameCntIdx] = new DataTable();
                for (int iColIdx = 0; iColIdx < GBV.CDC_M[iDev].iAA_RawData_X; iColIdx++)
                {
                    NowTestitem.DT_FramDataArr[iFrameCntIdx].Columns.Add(string.Format("X_{0:0}", iColIdx + 1), typeof(string));
                }
                int CntTemp = (HW_Key == true) ? GBV.CDC_M[iDev].iAA_RawData_Y + 1 : GBV.CDC_M[iDev].iAA_RawData_Y;
                for (int iRowIdx = 0; iRowIdx < CntTemp; iRowIdx++)
                {
                    DataRow dr = NowTestitem.DT_FramDataArr[iFrameCntIdx].NewRow();
                    for (int j = 0; j < dr.ItemArray.Length; j++)
                    {
                        dr[j] = "";
                    }
                    NowTestitem.DT_FramDataArr[iFrameCntIdx].Rows.Add(dr);
                }
            }

            return true;
        }

        protected virtual bool FPC_JudgeOpenData(GBV.CDC._ShortChannel_ chanType, int iLimit, ref List<KeyValuePair<bool, int>> Buff, ref string ReturnMsg)
        {
            // Hook judging FPC open readings; the base reports failure.
            return false;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="_Ch_Type"></param>
        /// <param name="iReportCnts"></param>
        /// <param name="_Ch_Type_Cnt"></param>
        /// <param name="NowTestitem"></param>
        public void FPC_OpenTest_ReportFormatInit(GBV.CDC._ShortChannel_ _Ch_Type, int iReportCnts, int _Ch_Type_Cnt, ref GBV.SenTest.TestStatus NowTestitem)
        {
            // The page name is the channel type plus its count, for example "_TX_2". TX pages get
            // Y columns "Ch_1", "Ch_2" and so on, and rows for each short label containing "Y_"
            // other than Y_CH. RX pages use X and "X_" the same way. With V6 labels this leaves
            // one row, Y_SLK or X_SLK. Other types add no columns or rows.
            List<string> strRowHeader = GetShortRowHeader();
            NowTestitem.ReportPageName[iReportCnts] = string.Format("{0}_{1}", _Ch_Type, _Ch_Type_Cnt);
            if (_Ch_Type == GBV.CDC._ShortChannel_._TX)
            {
                for (int i = 0; i < GBV.CDC_M[iDev].iAA_RawData_Y; i++)
                {
                    NowTestitem.DT_ReportArr[iReportCnts].Columns.Add(string.Format("Ch_{0:0}", i + 1), typeof(string));
                }
                NowTestitem.RowHeaderName[iReportCnts] = strRowHeader.FindAll(x => x.Contains("Y_") && !string.Equals(x, "Y_CH", StringComparison.OrdinalIgnoreCase)).ToArray();

                NowTestitem.ReportPageName[iReportCnts] = string.Format("{0}_{1}", _Ch_Type, _Ch_Type_Cnt);
                for (int i = 0; i < NowTestitem.RowHeaderName[iReportCnts].Length; i++)
                {
                    DataRow dr = NowTestitem.DT_ReportArr[iReportCnts].NewRow();
                    NowTestitem.DT_ReportArr[iReportCnts].Rows.Add(dr);
                }

            }
            else if (_Ch_Type == GBV.CDC._ShortChannel_._RX)
            {
                for (int i = 0; i < GBV.CDC_M[iDev].iAA_RawData_X; i++)
                {
                    NowTestitem.DT_ReportArr[iReportCnts].Columns.Add(string.Format("Ch_{0:0}", i + 1), typeof(string));
                }

                NowTestitem.RowHeaderName[iReportCnts] = strRowHeader.FindAll(x => x.Contains("X_") && !string.Equals(x, "X_CH", StringComparison.OrdinalIgnoreCase)).ToArray();

                NowTestitem.ReportPageName[iReportCnts] = string.Format("{0}_{1}", _Ch_Type, _Ch_Type_Cnt);
                for (int i = 0; i < NowTestitem.RowHeaderName[iReportCnts].Length; i++)
                {
                    DataRow dr = NowTestitem.DT_ReportArr[iReportCnts].NewRow();
                    NowTestitem.DT_ReportArr[iReportCnts].Rows.Add(dr);
                }
            }
        }
        #endregion

        #region MicroOpen

        public bool MicroOpenTest_API(string strParameter)
        {
            // Init and Test results combine into bRet with &=; any other first field returns true.
            bool bRet = true;
            string Parameter = "";

            switch ((FunType)SwitchTestFun(strParameter, out Parameter))
            {
                case FunType.Init:
                    bRet &= MicroOpenTest_Init(Parameter);
                    break;
                case FunType.Test:
                    bRet &= MicroOpenTest_Action(Parameter);
                    break;
            }

            return bRet;
        }

        private bool MicroOpenTest_Init(string strParameter)
        {
            // Only the MODULE station declares MicroOpen SPEC entries and the two pages. Other
            // stations store the entry back unchanged.
            GBV.SenTest.TestStatus NowTestitem = ArrTestResult[TestItemNameDefine.enMicroOpenTest];

            if (GBV.SenTest_M[iDev].NowStation == GBV.SenTest.SensorTestStation.MODULE)
            {
                NowTestitem.bWriteOriFrame = true;
                AddMicroOpenTestItem(ref NowTestitem);
                NowTestitem.Spec_UI_PageName = ReturnTestName(TestItemNameDefine.enMicroOpenTest);
                IEnumerable<MicroOpen_TestItems> NameEnums = EnumTool.EnumToList<MicroOpen_TestItems>();

                NowTestitem.ReportPageName = NameEnums.Select(x => x.ToString()).ToArray();
                NowTestitem.iResultCnts = NowTestitem.ReportPageName.Length;
                NowTestitem.RowHeaderName = new string[NowTestitem.iResultCnts][];
                NowTestitem.DT_ReportArr = new DataTable[NowTestitem.iResultCnts];
                for (int i = 0; i < NowTestitem.iResultCnts; i++)
                {
                    NowTestitem.DT_ReportArr[i] = new DataTable();
                }
                NowTestitem.IsReportNull = Enumerable.Repeat<bool>(true, NowTestitem.iResultCnts).ToList<bool>();
                ArrTestResult[TestItemNameDefine.enMicroOpenTest] = NowTestitem;
                return true;
            }
            ArrTestResult[TestItemNameDefine.enMicroOpenTest] = NowTestitem;
            return true;
        }

        private void AddMicroOpenTestItem(ref GBV.SenTest.TestStatus NowTestitem)
        {
            // Declares Frame_Count (default 1), then for each MicroOpen item a "<item>_En" flag
            // and a golden-limit entry whose profile section has the item's name, for example
            // "RX_Delta". The threshold keys follow.
            AddTestItemAttributes(ref NowTestitem.SPEC, INI_Name_MicroOpenTest.Frame_Count, 1, "", GBV.SenTest.enSPECFormat._Double, 0, 0);
            foreach (MicroOpen_TestItems item in EnumTool.EnumToList<MicroOpen_TestItems>())
            {
                AddTestItemAttributes(ref NowTestitem.SPEC, string.Format("{0}_En", item), false, "", GBV.SenTest.enSPECFormat._Bool, 0, 0);
                AddTestItemAttributes(ref NowTestitem.SPEC, item.ToString(), null, "", GBV.SenTest.enSPECFormat._DataTable, 0, 0);
            }

            AddTestItemAttributes(ref NowTestitem.SPEC, INI_Name_MicroOpenTest.TX_Avg_Delta_Threshold, 0, "", GBV.SenTest.enSPECFormat._Double, 0, 0);
            AddTestItemAttributes(ref NowTestitem.SPEC, INI_Name_MicroOpenTest.TX_Avg_Delta_Threshold_AvoidCorner, false, "", GBV.SenTest.enSPECFormat._Bool, 0, 0);
            AddTestItemAttributes(ref NowTestitem.SPEC, INI_Name_MicroOpenTest.RX_Delta_Threshold, 0, "", GBV.SenTest.enSPECFormat._Double, 0, 0);
            AddTestItemAttributes(ref NowTestitem.SPEC, INI_Name_MicroOpenTest.RX_Delta_Threshold_Tolerance, 0, "", GBV.SenTest.enSPECFormat._Double, 0, 0);
        }

        private bool MicroOpenTest_Action(string strParameter)
        {
            ConsoleWrite_TestItem("\r\n===>Start MicroOpen Test\r\n");

            GBV.SenTest.TestStatus NowTestitem = ArrTestResult[TestItemNameDefine.enMicroOpenTest];
            // The result stays -1 if MicroOpenTest returns before it sets 0, for example on a
            // malformed parameter, which Start_Test then counts as a failure.
            NowTestitem.iFailCnts = -1;

            Dictionary<MicroOpen_TestItems, bool> _Ens = new Dictionary<MicroOpen_TestItems, bool>();
            Dictionary<MicroOpen_TestItems, List<GBV.SenTest._RawGolden_>> _Tmp = new Dictionary<MicroOpen_TestItems, List<GBV.SenTest._RawGolden_>>();
            string Mark_Name;
            bool temp_bool;
            List<GBV.SenTest._RawGolden_> temp_Rawdata;
            // Each item's enable flag and golden rows are gathered by name so MicroOpenTest and
            // the Judgement calls receive them as ready tables.
            foreach (MicroOpen_TestItems item in EnumTool.EnumToList<MicroOpen_TestItems>())
            {
                Mark_Name = string.Format("{0}_En", item);
                temp_bool = false;
                GetSpecData(NowTestitem.SPEC, Mark_Name, out temp_bool);
                _Ens.Add(item, temp_bool);
                temp_Rawdata = new List<GBV.SenTest._RawGolden_>();
                GetSpecData(NowTestitem.SPEC, item.ToString(), out temp_Rawdata);
                _Tmp.Add(item, temp_Rawdata);

            }
            bool bRet = MicroOpenTest(ref NowTestitem, strParameter, _Ens, _Tmp);
            ArrTestResult[TestItemNameDefine.enMicroOpenTest] = NowTestitem;
            ConsoleWrite_TestResult(((NowTestitem.iFailCnts > 0) ? false : true), "MicroOpen Test Result : ");
            return bRet;
        }


        private bool MicroOpenTest(ref GBV.SenTest.TestStatus NowTestitem, string strParameter, object _Ens, object _Tmp)
        {
            // The parameter must contain "<judge mask>,<layout mask>" as decimal numbers of up to
            // 8 digits each. The first pair found anywhere in the text is used, for example
            // "17825792,1048592".
            Match match = Regex.Match(strParameter, @"([0-9]{1,8}),([0-9]{1,8})");
            if (!match.Success)
            {
                return false;
            }

            int Tolerance = 0;
            GetSpecData(NowTestitem.SPEC, INI_Name_MicroOpenTest.RX_Delta_Threshold_Tolerance.ToString(), out Tolerance);

            uint type = Convert.ToUInt32(match.Groups[2].ToString());
            uint type1 = Convert.ToUInt32(match.Groups[1].ToString());
            int iFrame_Cnts = 1;
            GetSpecData(NowTestitem.SPEC, INI_Name_MicroOpenTest.Frame_Count.ToString(), out iFrame_Cnts);
            // Frame counts below 1 are raised to 1.
            iFrame_Cnts = ((iFrame_Cnts < 1) ? 1 : iFrame_Cnts);

            if (Data_ReportInit(type, iFrame_Cnts, ref NowTestitem) == false)
            {
                return false;
            }

            NowTestitem.iFailCnts = 0;

            // The cache key is the open-test CDC mode of the device's protocol; boxed values of
            // the same enum member compare equal as dictionary keys.
            object typum = V6_CDC_MODE_Define.CDC_Type_Mutual.TEST_MODE_OPEN;
            if (GBV.Globe_M[iDev].ProtocolType == GBV.Globe.enPROTOCOL.V3)
            {
                typum = V3_CDC_MODE_Define.CDC_Type_Mutual.TEST_MODE_OPEN;
            }

            int[][,] inColInfor;
            // Frames are read once per run and mode. When they are already cached, the frame
            // tables are copied from the Open test entry, which must hold at least this item's
            // number of filled tables.
            if (!RawDataCollections.ContainsKey(typum))
            {
                GetRAW_Data(typum, iFrame_Cnts, ref NowTestitem, out inColInfor);
                RawDataCollections.Add(typum, inColInfor);
            }
            else
            {
                GBV.SenTest.TestStatus tmpInforData = ArrTestResult[TestItemNameDefine.enOpenTest];

                for (int i = 0; i < NowTestitem.DT_FramDataArr.Count(); i++)
                {
                    NowTestitem.DT_FramDataArr[i] = tmpInforData.DT_FramDataArr[i].Copy();
                }
            }

            // An empty frame set adds "No Data" and one failure. Any error text, including text
            // left by GetRAW_Data, then stops the test before judging.
            if (RawDataCollections[typum].Length == 0)
            {
                NowTestitem.strErrCode = NowTestitem.strErrCode+"No Data";
                NowTestitem.iFailCnts += 1;
            }

            if(!string.IsNullOrEmpty(NowTestitem.strErrCode))
            {
                return false;
            }

            // Builds the matrices for the layout bits. Judging X_Delta or Y_Avg needs the X_Delta
            // or Y_Avg_VerticalAxis bit set, or the dictionary lookup throws.
            object ArrNowMicroType = ProcessingRawData_Calculate(NowTestitem, type, RawDataCollections[typum]);
            Dictionary<Report_RawDataFormat, int[,]> ArrMicroCalcuteFlow = ArrNowMicroType as Dictionary<Report_RawDataFormat, int[,]>;
            if (Enumerable.Count(ArrMicroCalcuteFlow) == 0)
            {
                return false;
            }

            Dictionary<MicroOpen_TestItems, bool> _Enable = _Ens as Dictionary<MicroOpen_TestItems, bool>;
            int iPageCnt = 0;
            // Conditions are visited in enum order, each taking the next page. A disabled
            // judgement still runs and its page is flagged null so the report omits it. The method
            // returns true; the outcome is carried in iFailCnts.
            foreach (RawDataJudgeCondition item in EnumTool.EnumToList<RawDataJudgeCondition>())
            {
                uint ret = type1 & (uint)item;

                if (Enum.IsDefined(typeof(RawDataJudgeCondition), ret))
                {
                    switch (item)
                    {
                        case RawDataJudgeCondition.X_Delta:
                            Judgement.Judge_Rx_Delta(_Enable[MicroOpen_TestItems.RX_Delta], ArrMicroCalcuteFlow[Report_RawDataFormat.X_Delta], iPageCnt, _Tmp, Tolerance, ref NowTestitem);
                            NowTestitem.IsReportNull[iPageCnt] = (_Enable[MicroOpen_TestItems.RX_Delta] == false) ? true : false;
                            ++iPageCnt;
                            break;
                        case RawDataJudgeCondition.Y_Avg:
                            bool bAvoidCorner = false;
                            GetSpecData(NowTestitem.SPEC, INI_Name_MicroOpenTest.TX_Avg_Delta_Threshold_AvoidCorner.ToString(), out bAvoidCorner);
                            Judgement.Judge_Tx_Delta(_Enable[MicroOpen_TestItems.TX_Avg_Delta], ArrMicroCalcuteFlow[Report_RawDataFormat.Y_Avg_VerticalAxis], iPageCnt, _Tmp, bAvoidCorner, ref NowTestitem);
                            NowTestitem.IsReportNull[iPageCnt] = (_Enable[MicroOpen_TestItems.TX_Avg_Delta] == false) ? true : false;
                            ++iPageCnt;
                            break;
                        default:
                            break;
                    }
                }
            }
            return true;
        }
        #endregion

        #region Uniformity
        public bool vbUniformityTest_API(string strParameter)
        {
            // Init and Test results combine into bRet with &=; any other first field returns true.
            bool bRet = true;
            string strPas = "";
            switch ((FunType)SwitchTestFun(strParameter, out strPas))
            {
                case FunType.Init:
                    bRet &= vbUniformityTest_Init(strPas);
                    break;
                case FunType.Test:
                    bRet &=vbUniformityTest_Test(strPas);
                    break;
            }
            return bRet;
        }

        private void AddUniformityTestItem(ref GBV.SenTest.TestStatus NowTestitem)
        {
            // Seventeen SPEC entries in total. Each sector gets its _En flag, a threshold and
            // tolerance pair for every Uniformity_TestItems name containing the sector name, and a
            // golden-limit entry named after the sector. For example, Uniformity_Win2 adds
            // Uniformity_Win2_En, Uniformity_Win2_Max_Threshold,
            // Uniformity_Win2_Max_Threshold_Tolerance and Uniformity_Win2.
            AddTestItemAttributes(ref NowTestitem.SPEC, "Detail_Log", false, "{0}", GBV.SenTest.enSPECFormat._Bool, 0, 0);
            AddTestItemAttributes(ref NowTestitem.SPEC, "OpenFail_DontTestUniformity", false, "{0}", GBV.SenTest.enSPECFormat._Bool, 0, 0);
            AddTestItemAttributes(ref NowTestitem.SPEC, "Frame_Count", 0, "{0}", GBV.SenTest.enSPECFormat._Double, 0, 100);
            foreach (Uniformity_SectorName item in EnumTool.EnumToList<Uniformity_SectorName>())
            {
                AddTestItemAttributes(ref NowTestitem.SPEC, string.Format("{0}_En", item), false, "", GBV.SenTest.enSPECFormat._Bool, 0, 0);
                string[] names = Enum.GetNames(typeof(Uniformity_TestItems));
                List<string> lsTemp=names.Where(x => x.Contains(item.ToString())).Select(x => x.ToString()).ToList();

                foreach (string itemTmp in lsTemp)
                {
                    AddTestItemAttributes(ref NowTestitem.SPEC, string.Format("{0}_Threshold", itemTmp), 0, "", GBV.SenTest.enSPECFormat._Double, 0, 0);
                    AddTestItemAttributes(ref NowTestitem.SPEC, string.Format("{0}_Threshold_Tolerance", itemTmp), 0, "", GBV.SenTest.enSPECFormat._Double, 0, 0);
                }
                AddTestItemAttributes(ref NowTestitem.SPEC, item.ToString(), null, "", GBV.SenTest.enSPECFormat._DataTable, 0, 0);
            }
        }

        private bool vbUniformityTest_Init(string strParameter)
        {
            GBV.SenTest.TestStatus NowTestitem = ArrTestResult[TestItemNameDefine.enUniformityTest];
            NowTestitem.bWriteOriFrame = GBV.SenTest_M[iDev].bDisplayFrameData;
            AddUniformityTestItem(ref NowTestitem);
            NowTestitem.Spec_UI_PageName = ReturnTestName(TestItemNameDefine.enUniformityTest);

            IEnumerable<Uniformity_TestItems> NameEnums = EnumTool.EnumToList<Uniformity_TestItems>();
            // Page names drop the "Uniformity_" prefix: RawData_Max, RawData_Min, Win1_Max,
            // Win2_Max, which match the integer values of Uniformity_TestItems.
            NowTestitem.ReportPageName = NameEnums.Select(x => x.ToString().Replace("Uniformity_", "")).ToArray();

            NowTestitem.iResultCnts = NowTestitem.ReportPageName.Length;
            NowTestitem.RowHeaderName = new string[NowTestitem.iResultCnts][];
            NowTestitem.DT_ReportArr = new DataTable[NowTestitem.iResultCnts];
            for (int i = 0; i < NowTestitem.iResultCnts; i++)
            {
                NowTestitem.DT_ReportArr[i] = new DataTable();
            }

            NowTestitem.IsReportNull = Enumerable.Repeat<bool>(true, NowTestitem.iResultCnts).ToList<bool>();
            ArrTestResult[TestItemNameDefine.enUniformityTest] = NowTestitem;
            return true;
        }

        public bool vbUniformityTest_Test(string strParameter)
        {
            ConsoleWrite_TestItem("\r\n===>Start Uniformity Test\r\n");
            // Only the second number (the layout mask) is used. For example, "0,4353" selects
            // Normal_2D, XY_Delta and Y_Delta, which the judging step reads for RawData, Win2 and
            // Win1.
            Match match = Regex.Match(strParameter, @"([0-9]{1,8}),([0-9]{1,8})");
            if (!match.Success)
            {
                return false;
            }

            GBV.SenTest.TestStatus NowTestitem = ArrTestResult[TestItemNameDefine.enUniformityTest];


            IntPtr thread_handle = (IntPtr)4;
            NowTestitem.iFailCnts = 0;

            /// Check Open Test is success
            bool bOpenFailNotTest_En = false;
            GetSpecData(NowTestitem.SPEC, "OpenFail_DontTestUniformity", out bOpenFailNotTest_En);
            // With OpenFail_DontTestUniformity on and the Open test failed, one failure is
            // recorded and the method returns without reading frames.
            if (bOpenFailNotTest_En && ArrTestResult[TestItemNameDefine.enOpenTest].iFailCnts > 0)
            {
                NowTestitem.iFailCnts += 1;
                NowTestitem.strErrCode = NowTestitem.strErrCode+string.Format("Open Test Fail (Not test Uniformity)");
                ArrTestResult[TestItemNameDefine.enUniformityTest] = NowTestitem;
                return true;
            }

            bool bShowDetail=false;
            GetSpecData(NowTestitem.SPEC,"Detail_Log",out bShowDetail);

            int inMatrixCounts = 4;
            Dictionary<Uniformity_SectorName, bool> ChkUniformEnCollection = new Dictionary<Uniformity_SectorName, bool>();
            string strTempEn;
            bool bTemp;
            // The sector enable flags are collected in enum order; disabled sectors are still
            // passed to the judging step, which records them as "Not Test".
            foreach (Uniformity_SectorName item in EnumTool.EnumToList<Uniformity_SectorName>())
            {
                strTempEn = string.Format("{0}_En", item);
                bTemp=false;
                GetSpecData(NowTestitem.SPEC, strTempEn, out bTemp);
                ChkUniformEnCollection.Add(item, bTemp);
                if(bTemp)
                {
                    inMatrixCounts++;
                }
            }
            int iFrame_Cnts = 1;
            GetSpecData(NowTestitem.SPEC, INI_Name_UniformityTest.Frame_Count.ToString(), out iFrame_Cnts);
            // Frame counts below 1 are raised to 1.
            iFrame_Cnts = ((iFrame_Cnts < 1) ? 1 : iFrame_Cnts);

            if (UniformityTest_ReportInit(strParameter, iFrame_Cnts, ref NowTestitem) == false)
            {
                return false;
            }
            object typum = null;
            // V3 devices read the all-node mode and other protocols the raw mode; the same key
            // caches frames within the run.
            if (GBV.Globe_M[iDev].ProtocolType == GBV.Globe.enPROTOCOL.V3)
            {
                typum = V3_CDC_MODE_Define.CDC_Type_Mutual.TEST_MODE_ALL_NODE;
            }
            else
            {
                typum = V6_CDC_MODE_Define.CDC_Type_Mutual.TEST_MODE_RAW_NBK;
            }

            int[][,] inColInfor;
            // The && short-circuits, so frames are read only when the mode is not cached, and they
            // are stored only when GetRAW_Data reports success.
            if (!RawDataCollections.ContainsKey(typum)
                && GetRAW_Data(typum, iFrame_Cnts, ref NowTestitem, out inColInfor))
            {
                RawDataCollections.Add(typum, inColInfor);
            }

            // Judging runs only while the item has no error text.
            if (string.IsNullOrEmpty(NowTestitem.strErrCode))
            {
                uint Retype = Convert.ToUInt32(match.Groups[2].ToString());
                object ArrNowUniformType = ProcessingRawData_Calculate(NowTestitem, Retype, RawDataCollections[typum]);
                Dictionary<Report_RawDataFormat, int[,]> ArrCalcMicroData = ArrNowUniformType as Dictionary<Report_RawDataFormat, int[,]>;
                #region Updadted, save

                if (Enumerable.Count(ArrCalcMicroData) != 0)
                {
                    object JudgeList = new List<KeyValuePair<string, string>>();

                    // RawData is judged twice on the last raw frame (Max, then Min), Win1 on the
                    // Y_Delta matrix and Win2 on the XY_Delta matrix. Each lookup needs its layout
                    // bit in the parameter.
                    foreach (KeyValuePair<Uniformity_SectorName, bool> item in ChkUniformEnCollection)
                    {
                        switch (item.Key)
                        {
                            case Uniformity_SectorName.Uniformity_RawData:
                                JudgeUniformity_Test(Uniformity_TestItems.Uniformity_RawData_Max, ref NowTestitem, ArrCalcMicroData[Report_RawDataFormat.Normal_2D], bShowDetail, item, ref JudgeList);
                                JudgeUniformity_Test(Uniformity_TestItems.Uniformity_RawData_Min, ref NowTestitem, ArrCalcMicroData[Report_RawDataFormat.Normal_2D], bShowDetail, item, ref JudgeList);
                                break;
                            case Uniformity_SectorName.Uniformity_Win1:
                                JudgeUniformity_Test(Uniformity_TestItems.Uniformity_Win1_Max, ref NowTestitem, ArrCalcMicroData[Report_RawDataFormat.Y_Delta], bShowDetail, item, ref JudgeList);
                                break;
                            case Uniformity_SectorName.Uniformity_Win2:
                                JudgeUniformity_Test(Uniformity_TestItems.Uniformity_Win2_Max, ref NowTestitem, ArrCalcMicroData[Report_RawDataFormat.XY_Delta], bShowDetail, item, ref JudgeList);
                                break;
                            default:
                                break;
                        }
                    }

                    List<KeyValuePair<string, string>> JList = (List<KeyValuePair<string, string>>)JudgeList;

                    // Each judgement line is appended to the error text; the per-node detail is
                    // added only when Detail_Log is on.
                    foreach (KeyValuePair<string, string> Item in JList)
                    {
                        NowTestitem.strErrCode = NowTestitem.strErrCode+string.Format("\r\n{0}", Item.Key);
                        if (bShowDetail)
                        {
                            NowTestitem.strErrCode = NowTestitem.strErrCode+string.Format("{0}\r\n", Item.Value);
                        }
                    }
                }
                #endregion
            }

            ArrTestResult[TestItemNameDefine.enUniformityTest] = NowTestitem;
            ConsoleWrite_TestResult(((NowTestitem.iFailCnts > 0) ? false : true), "Uniformity Test Result : ");
            // The method returns true after judging; pass or fail is carried in iFailCnts.
            return true;
        }


        #endregion   


        /// <summary>
        /// Get RAW DATA for uniformity function source
        /// </summary>
        /// <param name="inCDC_Type"></param>
        /// <param name="inFrameCount"></param>
        /// <param name="NowTestitem"></param>
        /// <param name="OutCollectionAllData"> For RawData_Copy </param>
        public virtual bool GetRAW_Data(object inCDC_Type, int inFrameCount, ref GBV.SenTest.TestStatus NowTestitem, out int[][,] OutCollectionAllData)
        {
            // Hook that reads raw frames for a CDC mode and fills frame tables; the base returns
            // false with a null collection.
            OutCollectionAllData = null;
            return false;
        }

    

        /// <summary>
        /// Averages one y column across all x. With bAvoidCorner set, the first and last y columns
        /// leave out x = 0. For values 10, 20, 30, 40 the plain average is 25 and the
        /// corner-avoiding one is 30. A matrix with a single x and bAvoidCorner set has nothing to
        /// average on those columns, and Average throws.
        /// </summary>
        private double GetRowAverage(int[,] matrix, int rowNumber, bool bAvoidCorner)
        {
            if(!bAvoidCorner)
            {
                return Enumerable.Range(0, matrix.GetLength(0)).Select(x => matrix[x, rowNumber]).ToArray<int>().Average();
            }

            if (rowNumber==0 || rowNumber==matrix.GetUpperBound(1))
            {
                return Enumerable.Range(1, matrix.GetLength(0) - 1).Select(x => matrix[x, rowNumber]).ToArray<int>().Average();
            }
            return Enumerable.Range(0, matrix.GetLength(0)).Select(x => matrix[x, rowNumber]).ToArray<int>().Average();
        }


        /// <summary>
        /// Calculate by types and return result
        /// </summary>
        /// <param name="DataTypes"></param>
        /// <param name="IN_Array"></param>
        protected object ProcessingRawData_Calculate(GBV.SenTest.TestStatus NowTestitem, uint DataTypes, int[][,] IN_Array)
        {
            // Builds each matrix whose bit is set in DataTypes. Normal_HorizontalAxis has no case
            // and produces nothing.
            Dictionary<Report_RawDataFormat, int[,]> ret = new Dictionary<Report_RawDataFormat, int[,]>();
            foreach (var item in Enum.GetValues(typeof(Report_RawDataFormat)))
            {
                // iX and iY are declared inside the loop, so each case starts from the device
                // channel counts even though some cases shrink them.
                int iX = GBV.CDC_M[iDev].iAA_RawData_X;
                int iY = GBV.CDC_M[iDev].iAA_RawData_Y;
                switch (DataTypes & (uint)item)
                {
                    case (uint)Report_RawDataFormat.Normal_2D:
                        // Normal_2D is a copy of the last frame, not an average.
                        int lastIndexTemp1 = IN_Array.Length - 1;
                        int RowsTemp1 = IN_Array[lastIndexTemp1].GetLength(0);
                        int ColTemp1 = IN_Array[lastIndexTemp1].GetLength(1);
                        int[,] tmp1 = new int[RowsTemp1, ColTemp1];
                        Array.Copy(IN_Array[lastIndexTemp1], 0, tmp1, 0, IN_Array[lastIndexTemp1].Length);
                        ret.Add(Report_RawDataFormat.Normal_2D, tmp1);
                        break;
                    case (uint)Report_RawDataFormat.Y_Avg_VerticalAxis:
                        // The result is one row: for each y, the rounded average over x of the
                        // averaged frame.
                        int[,] IN_Array_Ave = ReturnAverageFrame(iX, iY, IN_Array);
                        bool bAvoidCorner=false;
                        GetSpecData(NowTestitem.SPEC, INI_Name_MicroOpenTest.TX_Avg_Delta_Threshold_AvoidCorner.ToString(),out bAvoidCorner);
                        int LengthTemp = IN_Array_Ave.GetLength(1);
                        int[,] tmp2 = new int[1, LengthTemp];
                        for (int i = 0; i < LengthTemp; i++)
                        {
                            tmp2[0, i] = (int)Math.Round(GetRowAverage(IN_Array_Ave, i, bAvoidCorner), 0, MidpointRounding.AwayFromZero);
                        }
                        ret.Add(Report_RawDataFormat.Y_Avg_VerticalAxis, tmp2);
                        break;
                    case (uint)Report_RawDataFormat.Y_Delta:
                        // |A[x,y] - A[x,y+1]| for each neighbouring pair along y; for example, 100
                        // next to 96 gives 4.
                        int[,] IN_Array_Deta = ReturnAverageFrame(iX, iY, IN_Array);
                        int[,] tmp4 = new int[iX, iY - 1];
                        iY = iY - 1;                                                       //E.G:(col 8 / Rows 16) -> RawData_AvgDelta(col 8 / Rows 15)
                        for (int i = 0; i < iX; i++)
                        {
                            for (int j = 0; j < iY; j++)
                            {
                                int iNum1 = IN_Array_Deta[i, j];
                                int iNum2 = IN_Array_Deta[i, j + 1];
                                tmp4[i, j] = (int)Math.Abs(iNum1 - iNum2);
                            }
                        }
                        ret.Add(Report_RawDataFormat.Y_Delta, tmp4);
                        break;
                    case (uint)Report_RawDataFormat.XY_Delta:
                        // For each 2×2 block the result is |(A[x,y] - A[x+1,y]) - (A[x,y+1] -
                        // A[x+1,y+1])|. With 100, 104 over 101, 99 this gives |-4 - 2| = 6. The
                        // result is (X-1) by (Y-1).
                        int[,] IN_array_XY = ReturnAverageFrame(iX, iY, IN_Array);

                        int[,] tmp6 = new int[iX - 1, iY - 1];
                        iY = iY - 1;
                        iX = iX - 1;

                        for (int i = 0; i < iX; i++)
                        {
                            for (int j = 0; j < iY; j++)
                            {
                                int iNum1 = IN_array_XY[i, j];
                                int iNum2 = IN_array_XY[i + 1, j];
                                int iNum3 = IN_array_XY[i, j + 1];
                                int iNum4 = IN_array_XY[i + 1, j + 1];
                                tmp6[i, j] = Math.Abs((iNum1 - iNum2) - (iNum3 - iNum4));
                            }
                        }
                        ret.Add(Report_RawDataFormat.XY_Delta, tmp6);
                        break;
                    case (uint)Report_RawDataFormat.X_Delta:
                        // |A[x,y] - A[x+1,y]| for each neighbouring pair along x, giving (X-1) by
                        // Y; for example, 100 and 104 give 4.
                        int[,] IN_Array_XDelta = ReturnAverageFrame(iX, iY, IN_Array);
                        int[,] tmp3 = new int[iX - 1, iY];
                        iX = iX - 1;
                        for (int j = 0; j < iY; j++)
                        {
                            for (int i = 0; i < iX; i++)
                            {
                                int iNum1 = IN_Array_XDelta[i, j];
                                int iNum2 = IN_Array_XDelta[i + 1, j];
                                tmp3[i, j] = Math.Abs(iNum1 - iNum2);
                            }
                        }
                        ret.Add(Report_RawDataFormat.X_Delta, tmp3);
                        break;
                }
            }
            return ret;
        }






        /// <summary>
        /// Average of all frames, or the single frame as it is
        /// </summary>
        /// <param name="iX"></param>
        /// <param name="iY"></param>
        /// <param name="IN_Array"> </param>
        protected int[,] ReturnAverageFrame(int iX, int iY, int[][,] IN_Array)
        {
            // A null collection or null first frame gives an all-zero matrix.
            int[,] returnFrame = new int[iX, iY];
            if (IN_Array == null) return returnFrame;
            if (IN_Array[0] == null) return returnFrame;

            // For several frames each node is the mean plus 0.5, truncated. Frames 10 and 11 give
            // 11, and frames 10, 10, 11 give 10.83, which truncates to 10.
            if (IN_Array.Length > 1)
            {
                for (int i = 0; i < iX; i++)
                {
                    for (int j = 0; j < iY; j++)
                    {
                        int frod = 0;
                        int sum = 0;
                        for (int k = 0; k < IN_Array.Length; k++)
                        {
                            frod = frod + IN_Array[k][i, j];
                            sum++;
                        }
                        returnFrame[i, j] = (int)(frod / (double)sum + 0.5);
                    }
                }
            }
            else
            {
                // With hardware keys the frame can be larger than X by Y, so each [x,y] is copied
                // element by element. The flat Array.Copy takes the first X·Y elements in storage
                // order, which match [x,y] only when the frame is exactly X by Y.
                if (GBV.Globe_M[iDev]._CDCTool_.IsHW_Key(GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo.Key_Mode) == true)
                {
                    for (int i = 0; i < iX; i++)
                    {
                        for (int j = 0; j < iY; j++)
                        {
                            returnFrame[i, j] = IN_Array[0][i, j];
                        }
                    }
                }
                else
                {
                    Array.Copy(IN_Array[0], 0, returnFrame, 0, iX * iY);
                }
            }
            return returnFrame;
        }



        private bool JudgeChannelIsMatch(List<GBV.SenTest._RawGolden_> AllNodeJudge, int iDevice_X, int iDevice_Y, ref string strMessage)
        {
            // Empty limits fail with "Profile Empty". Otherwise the node count of the first line
            // must equal iDevice_X and the line count iDevice_Y. Three lines of five nodes against
            // a 5 by 4 matrix report "Profile:(5,3),Device:(5,4)".
            if (AllNodeJudge == null)
            {
                strMessage = "Profile Empty";
                return false;
            }

            if (AllNodeJudge.Count == 0)
            {
                strMessage = "Profile Empty";
                return false;
            }

            int iColumns = Enumerable.Count<string>(AllNodeJudge[0].Value);
            int iRows = Enumerable.Count<GBV.SenTest._RawGolden_>(AllNodeJudge);

            if (iColumns != iDevice_X || iRows != iDevice_Y)
            {
                strMessage = string.Format("Profile not match, Profile:({0},{1}),Device:({2},{3})", iColumns, iRows, iDevice_X, iDevice_Y);
                return false;
            }
            return true;
        }

        /// <summary>
        ///Judge for Uniformity Test and decides output to which part 
        /// </summary>
        /// <param name="ReportIdx"></param>
        /// <param name="NowTestitem"></param>
        /// <param name="RawData"></param>
        /// <param name="bShowDetail"></param>
        private void JudgeUniformity_Test(Uniformity_TestItems ReportIdx, ref GBV.SenTest.TestStatus NowTestitem, int[,] RawData, bool bShowDetail, KeyValuePair<Uniformity_SectorName, bool> TestItem, ref object strError)
        {
            // Compares every node of RawData with the sector's golden limits and writes each value
            // into the page DT_ReportArr[(int)ReportIdx] at row y, column x. It then adds a result
            // line to strError.
            string strTestName = MyTool.Tool.AppendRight(string.Format("      ({0})", ReportIdx), 33, ' ');
            string strBuff = "";
            if (!TestItem.Value)
            {
                strBuff = "Not Test";
                SetErrorMessage(ref strError, strTestName, strBuff);
                ConsoleWrite_TestProcess(strTestName, "Not Test");
                return;
            }

            StringBuilder sbTemp = new StringBuilder();
            int iFailPoints = 0;
            int _maxX = RawData.GetLength(0);       //Normalization 0~5, 1~6, 3~8....._maxX changes
            int _maxY = RawData.GetLength(1);

            if (ReportIdx == Uniformity_TestItems.Uniformity_RawData_Max || ReportIdx == Uniformity_TestItems.Uniformity_RawData_Min)
            {
                if (GBV.Globe_M[iDev]._CDCTool_.IsHW_Key(GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo.Key_Mode))           //會做SliderAmounts+ KeyAmounts那時候X沒加所以原本+1
                {
                    _maxY -= 1;
                }
            }

            // The sector name is also the name of its golden-limit SPEC entry.
            bool bResult = false;
            string strFindKey = ((object)TestItem.Key).ToString();

            List<GBV.SenTest._RawGolden_> tmpInListPro;
            GetSpecData(NowTestitem.SPEC, strFindKey, out tmpInListPro);
            if (!JudgeChannelIsMatch(tmpInListPro, _maxX, _maxY, ref strBuff))
            {
                NowTestitem.iFailCnts += 1;
                SetErrorMessage(ref strError, strTestName, strBuff);
                return;
            }

            // The global threshold and tolerance are read directly from the profile (default 1
            // each), not from the SPEC entries.
            ThirdPartyTools.INI_Tool INI_TXT= new ThirdPartyTools.INI_Tool(GBV.SenTest.strProfilePath);
            string tmpName = ReturnTestName(TestItemNameDefine.enUniformityTest);
            int UniformityTolerance = INI_TXT.IniReadInt(tmpName, string.Format("{0}_Threshold_Tolerance", ReportIdx), 1);
            int UniformityThreshold = INI_TXT.IniReadInt(tmpName, string.Format("{0}_Threshold", ReportIdx), 1);
            for (int x = 0; x < _maxX; x++)
            {
                for (int y = 0; y < _maxY; y++)
                {
                    // Golden rows are indexed by y and nodes within a row by x.
                    double dbNum = RawData[x, y];
                    // A node is judged when its limit entry carries the node-test flag or has no
                    // flag field; nodes with the flag cleared are written to the report unmarked.
                    bool tstEn = (x < tmpInListPro[y]._DefineFunc_.Count) ? tmpInListPro[y]._DefineFunc_[x].bNodeTest_En : true;
                    if (ReportIdx == Uniformity_TestItems.Uniformity_RawData_Min)
                    {
                        double dMinSpec = 0;
                        double.TryParse(tmpInListPro[y].MinValue[x], out dMinSpec);      //ChkSpecData是按Y為標準的
                        tstEn = (x < tmpInListPro[y]._DefineFunc_.Count) ? tmpInListPro[y]._DefineFunc_[x].bNodeTest_En : true;
                        if (dbNum < dMinSpec && tstEn)
                        {
                            // A failing node gets '*' when its own limit equals the global
                            // threshold and '#' when it has a node-specific limit. With threshold
                            // 500, a value of 520 against limit 500 prints "*520" and against
                            // limit 480 prints "#520".
                            if (dMinSpec != UniformityThreshold)
                            {
                                NowTestitem.DT_ReportArr[(int)ReportIdx].Rows[y][x] = string.Format("#{0}", dbNum);
                            }
                            else
                            {
                                NowTestitem.DT_ReportArr[(int)ReportIdx].Rows[y][x] = string.Format("*{0}", dbNum);
                            }
                            iFailPoints += 1;
                            if (bShowDetail)
                            {
                                string strMsg = ((iFailPoints % 5 == 0) ? " ({0}_{1}) {2} < {3},\r\n" : " ({0}_{1}) {2} < {3},");
                                sbTemp.AppendFormat(strMsg, x + 1, y + 1, dbNum, dMinSpec);
                            }
                            // Every failing point beyond the tolerance adds one failure. With
                            // tolerance 2 and four failing points, points 3 and 4 each add one, so
                            // iFailCnts rises by 2.
                            if (iFailPoints > UniformityTolerance)
                            {
                                NowTestitem.iFailCnts += 1;
                                bResult = true;
                            }
                        }
                        else
                        {                
                            NowTestitem.DT_ReportArr[(int)ReportIdx].Rows[y][x] = string.Format("{0}", dbNum);
                        }    
                    }
                    else
                    {
                        // Max-type judgements (RawData_Max, Win1_Max, Win2_Max) fail a node above
                        // its MaxValue; RawData_Min, above, fails a node below its MinValue.
                        double dMaxSpec = 0f;
                        double.TryParse(tmpInListPro[y].MaxValue[x], out dMaxSpec);
                        if (dbNum > dMaxSpec && tstEn)
                        {
                            if (dMaxSpec != UniformityThreshold) //Fail-> Put Threshold
                            {
                                NowTestitem.DT_ReportArr[(int)ReportIdx].Rows[y][x] = string.Format("#{0}", dbNum);
                            }
                            else
                            {
                                NowTestitem.DT_ReportArr[(int)ReportIdx].Rows[y][x] = string.Format("*{0}", dbNum);
                            }
                            iFailPoints += 1;
                            if (bShowDetail)
                            {
                                string strMsg = ((iFailPoints % 5 == 0) ? " ({0}_{1}) {2} > {3},\r\n" : " ({0}_{1}) {2} > {3},"); //For line change
                                sbTemp.AppendFormat(strMsg, x + 1, y + 1, dbNum, dMaxSpec);
                            }
                            if (iFailPoints > UniformityTolerance) //Failpoints> Uniformity tolerance fail
                            {
                                NowTestitem.iFailCnts += 1;
                                bResult = true;
                            }
                        }
                        else
                        {
                            NowTestitem.DT_ReportArr[(int)ReportIdx].Rows[y][x] = string.Format("{0}", dbNum);
                        }
                    }
                }
            }
            
            // The summary line reads, for example, "(FailPoints:    4 >     2)" when four points
            // exceed a tolerance of 2.
            ConsoleWrite_TestProcess(strTestName, (bResult == true) ? "NG" : "OK");
            strBuff = string.Format(" (FailPoints:{0,5} {1} {2,5}),", iFailPoints, (bResult == true) ? ">" : "<=", UniformityTolerance);
            SetErrorMessage(ref strError, strTestName, (bResult == true) ? "NG" : "OK", strBuff, sbTemp.ToString());
            NowTestitem.IsReportNull[(int)ReportIdx] = false;
        }


        /// <summary>
        ///非均值換算的Raw Data值f
        /// </summary>
        /// <param name="strParameter"></param>
        /// <returns></returns>
        public bool UniformityTest_ReportInit(string strParameter, int inFrameCount, ref GBV.SenTest.TestStatus NowTestitem)
        {
            // Every page gets X columns "X_1" onwards and Y rows "Y_1" onwards, all cells empty.
            // Frame tables get Y rows, or Y+1 with hardware keys. DT_FramDataArr must have at
            // least inFrameCount slots.
            bool HW_key = GBV.Globe_M[iDev]._CDCTool_.IsHW_Key(GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo.Key_Mode);
            for (int i = 0; i < NowTestitem.iResultCnts; i++)
            {
                NowTestitem.DT_ReportArr[i] = new DataTable();
                for (int j = 0; j < GBV.CDC_M[iDev].iAA_RawData_X; j++)
                {
                    NowTestitem.DT_ReportArr[i].Columns.Add(string.Format("X_{0:0}", j + 1), typeof(string));
                }
                NowTestitem.RowHeaderName[i] = new string[GBV.CDC_M[iDev].iAA_RawData_Y];
                for (int k = 0; k < GBV.CDC_M[iDev].iAA_RawData_Y; k++)
                {
                    DataRow dr = NowTestitem.DT_ReportArr[i].NewRow();
                    for (int j = 0; j < dr.ItemArray.Length; j++)
                    {
                        dr[j] = "";
                    }
                    NowTestitem.DT_ReportArr[i].Rows.Add(dr);
                    //Draw name of line
                    NowTestitem.RowHeaderName[i][k] = string.Format("Y_{0:0}", k + 1);
                }

            }
            DataRow dr2 = null;
            for (int i = 0; i < inFrameCount; i++)
            {
                NowTestitem.DT_FramDataArr[i] = new DataTable();

                for (int k = 0; k < GBV.CDC_M[iDev].iAA_RawData_X; k++)
                {
                    NowTestitem.DT_FramDataArr[i].Columns.Add(string.Format("X_{0:0}", k + 1), typeof(string));
                }
                int addKeyCnt = (HW_key == true) ? GBV.CDC_M[iDev].iAA_RawData_Y + 1 : GBV.CDC_M[iDev].iAA_RawData_Y;
                for (int k = 0; k < addKeyCnt; k++)
                {
                    dr2 = NowTestitem.DT_FramDataArr[i].NewRow();
                    for (int j = 0; j < dr2.ItemArray.Length; j++)
                    {
                        dr2[j] = "";
                    }
                    NowTestitem.DT_FramDataArr[i].Rows.Add(dr2);
                }
            }
            return true;
        }

        #region P2P

        public bool P2PTest_API(string strParameter)
        {
            // Init and Test results combine into bRet with &=; the remainder after the first field
            // is not passed to either step.
            bool bRet = true;
            string Pas;
            /// Notice : 三個實做要覆蓋此函數
            switch ((FunType)SwitchTestFun(strParameter, out Pas))
            {
                case FunType.Init:
                    bRet &= P2PTest_Init();
                    break;
                case FunType.Test:
                    bRet &= P2PTest_Test();
                    break;
            }
            return bRet;
        }

        public virtual bool P2PTest_Init()
        {
            // One page, "P2P_Delta". Frame_Count (stored as text "1") and P2P_Delta_Threshold
            // (100) are declared for vfLoadProfile to fill.
            GBV.SenTest.TestStatus NowTestitem = ArrTestResult[TestItemNameDefine.enP2PTest];
            NowTestitem.Spec_UI_PageName = ReturnTestName(TestItemNameDefine.enP2PTest);
            NowTestitem.bWriteOriFrame = GBV.SenTest_M[iDev].bDisplayFrameData;
            NowTestitem.iResultCnts = 1;
            NowTestitem.ReportPageName = new string[NowTestitem.iResultCnts];
            NowTestitem.ReportPageName[0] = "P2P_Delta";
            NowTestitem.RowHeaderName = new string[NowTestitem.iResultCnts][];
            NowTestitem.DT_ReportArr = new DataTable[NowTestitem.iResultCnts];
            NowTestitem.IsReportNull = Enumerable.Repeat<bool>(true, NowTestitem.iResultCnts).ToList<bool>();
            for (int i = 0; i < NowTestitem.iResultCnts; i++)
            {
                NowTestitem.DT_ReportArr[i] = new DataTable();
            }

            AddTestItemAttributes(ref NowTestitem.SPEC, INI_Name_P2PTest.Frame_Count, 1, "{0}", GBV.SenTest.enSPECFormat._String, 0, 2147483647);
            AddTestItemAttributes(ref NowTestitem.SPEC, INI_Name_P2PTest.P2P_Delta_Threshold, 100, "{0}", GBV.SenTest.enSPECFormat._Double, 2147483647, -2147483648);
            ArrTestResult[TestItemNameDefine.enP2PTest] = NowTestitem;
            return true;
        }

        public virtual bool P2PTest_Test()
        {
            // Hook running the P2P test; the base reports failure.
            return false;
        }
        #endregion

        #region Block Box
        /// <summary>
        /// Decoded block-box contents: production week and year, firmware and model bytes, per-item
        /// results, barcode and station number.
        /// </summary>
        public struct BlockBoxData
        {
            public int WeekofYear;
            public int Year;
            public List<byte> FirmwareVer;
            public List<byte> ModelName;

            public _SensorTestRes_ ShortTestRes;
            public _SensorTestRes_ OpenTestRes;
            public _SensorTestRes_ SelfCapRes;
            public _SensorTestRes_ AllNodeRes;
            public _SensorTestRes_ DACTestRes;
            public _SensorTestRes_ KeyRawRes;
            public _SensorTestRes_ FinalRes;
            public _SensorTestRes_ MicroOpenRes;

            public List<byte> BarCode;

            public int StatinNum;
        }

        /// <summary>
        /// Uses the en-US calendar rules (week containing January 1 is week 1, weeks start on
        /// Sunday). The year is returned as an offset from 2000.
        /// </summary>
        public void GetWeekofYear(out int week, out int year)
        {
            CultureInfo culture = new CultureInfo("en-US");
            Calendar calendar = culture.Calendar;
            CalendarWeekRule weekRule = culture.DateTimeFormat.CalendarWeekRule;
            DayOfWeek firstDayOfWeek = culture.DateTimeFormat.FirstDayOfWeek;
            week = calendar.GetWeekOfYear(DateTime.Now, weekRule, firstDayOfWeek);
            year =DateTime.Now.Year - 2000;
        }

        /// <summary>
        /// Appends, in order: week and year (2 bytes), 8 firmware bytes, 19 model bytes, three
        /// result bytes, the barcode area and the station field. That totals 100 bytes on V6 and 64
        /// on V3. Module-name zero bytes become spaces (0x20), an empty name and the last three
        /// model bytes are 0xFF, and a non-empty name must have at least 16 entries.
        /// </summary>
        public void Gen_BlockBox_Table(int station_num, ref List<byte> listSettingByte)
        {
            int iWeek = 0;
            int iYear = 0;

            GetWeekofYear(out iWeek,out iYear);
            listSettingByte.Add((byte)iWeek);
            listSettingByte.Add((byte)iYear);

            for (int i = 0; i < 8; i++)
            {
                listSettingByte.Add((byte)GBV.Globe_M[iDev].DevPanelInfo.FirmwareVer[i]);
            }

            for (int i = 0; i < 19; i++)
            {
                if (i < 16)
                {
                    if (GBV.Globe_M[iDev].DevPanelInfo.ModuleName.Count == 0)
                    {
                        listSettingByte.Add((byte)0xFF);
                    }
                    else
                    {
                        if ((byte)GBV.Globe_M[iDev].DevPanelInfo.ModuleName[i] == 0)
                        {
                            listSettingByte.Add((byte)0x20);
                        }
                        else
                        {
                            listSettingByte.Add((byte)GBV.Globe_M[iDev].DevPanelInfo.ModuleName[i]);
                        }
                    }
                }
                else
                {
                    listSettingByte.Add((byte)0xFF);
                }
            }


            int tmp = 0;
            int tmp1 = 0;
            int tmp2 = 0;
            int bit_status = 0;
            // Each enabled item encodes 1 for pass, 2 for fail and 0 for no result. Short goes in
            // bits 0-1, Open in bits 2-3 and Uniformity in bits 6-7 of one byte, and MicroOpen in
            // its own byte. Short pass, Open fail and Uniformity pass give 1 + 8 + 64 = 73.
            foreach (var item in ArrTestResult)
            {
                if (item.Value.bEnable)
                {
                    if (item.Value.iFailCnts > 0)
                    {
                        bit_status = 0x02;
                    }
                    else
                    {
                        if (item.Value.iFailCnts == 0)
                        {
                            bit_status = 0x01;
                        }
                        else
                        {
                            bit_status = 0x00;
                        }
                    }

                    if (string.Compare(item.Key.ToString(), TestItemNameDefine.enShortTest.ToString()) == 0)
                    {
                        tmp |= bit_status;
                    }
                    else if (string.Compare(item.Key.ToString(), TestItemNameDefine.enOpenTest.ToString()) == 0)
                    {
                        tmp |= (bit_status << 2);
                    }
                    else if (string.Compare(item.Key.ToString(), TestItemNameDefine.enUniformityTest.ToString()) == 0)
                    {
                        tmp |= (bit_status << 6);
                    }
                    else if (string.Compare(item.Key.ToString(), TestItemNameDefine.enMicroOpenTest.ToString()) == 0)
                    {
                        tmp2 |= bit_status;
                    }
                }
            }

            // The overall byte is 0x10 when no failure was counted and 0x20 otherwise.
            if (GBV.SenTest_M[iDev].iTotalFailCounts == 0)
            {
                tmp1 |= 0x10;
            }
            else
            {
                tmp1 |= 0x20;
            }

            listSettingByte.Add((byte)tmp);
            listSettingByte.Add((byte)tmp1);
            if (GBV.Globe_M[iDev].ProtocolType == GBV.Globe.enPROTOCOL.V6)
            {
                listSettingByte.Add((byte)tmp2);
            }
            else
            {
                listSettingByte.Add((byte)0xFF);
            }

            // The barcode is ASCII-encoded and cut or padded with 0xFF to 28 bytes on V3 and 67 on
            // other protocols. Characters outside ASCII become '?'.
            byte[] aa = Encoding.ASCII.GetBytes(GBV.SenTest_M[iDev].strBarCodeText);
            int bb = aa.Length;
            int cc = (GBV.Globe_M[iDev].ProtocolType == GBV.Globe.enPROTOCOL.V3) ? 28 : 67;
            for (int i = 0; i < cc; i++)
            {
                if (i < bb)
                {
                    listSettingByte.Add(aa[i]);
                }
                else
                {
                    listSettingByte.Add((byte)0xFF);
                }
            }
            // V6 ends with the station number as one byte, keeping only the low 8 bits (300
            // becomes 44); other protocols end with four zero bytes.
            if (GBV.Globe_M[iDev].ProtocolType == GBV.Globe.enPROTOCOL.V6)
            {
                listSettingByte.Add((byte)station_num);
            }
            else
            {
                for (int i = 0; i < 4; i++)
                {
                    listSettingByte.Add((byte)0x00);
                }
            }
        }

        /// <summary>
        /// Hook writing block-box data to the IC; the base reports success without writing.
        /// </summary>
        public virtual bool do_BlockBox(int station_num)
        {
            return true;
        }

        /// <summary>
        /// Hook reading block-box data back; the base reports success without reading.
        /// </summary>
        public virtual bool decode_BlockBox()
        {
            return true;
        }
        #endregion

    }


}
