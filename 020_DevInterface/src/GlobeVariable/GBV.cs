/*
 * Holds the program's shared state: per-device objects kept in four-slot arrays, plus static
 * settings, flags, enums and small record types used by the device, CDC, painting, firmware,
 * sensor-test and tuning code. InitMultiDevice fills every slot of the per-device arrays. It hands
 * the slot index to the classes whose constructors take one, so slot i of Globe_M, CDC_M and
 * ThirdPartyTool all describe the same device. Several flags sit behind properties that take a
 * Mutex while the field is written, so worker threads and the UI can share them. Static members
 * are shared by all devices, while instance members exist once per slot. Most other types are
 * enums and structs whose numbers serve as indexes, bit masks, window-message ids or version
 * codes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;
using System.IO;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Reflection;


namespace GlobeVariable
{
    /// <summary>
    /// Static container; every per-device array and the nested types below are reached through GBV,
    /// e.g. GBV.Globe_M[iDev] or GBV.CDC.enSelf.
    /// </summary>
    public class GBV
    {
        /// <summary>
        /// Sets the length of every per-device array below. Static field initializers run in
        /// textual order, so this line must stay above them. Declared further down, it would still
        /// read 0 when the arrays are created, and each array would be empty.
        /// </summary>
        public static readonly int iSupportBridgeMaxCounts = 4;
        public static MyTool.Console_Ctrl myconsole;
        /// <summary>
        /// Each array starts as four null slots and stays that way until InitMultiDevice runs.
        /// Index i in CDC_M, Firmware_M, Globe_M and the arrays below refers to the same device.
        /// </summary>
        public static CDC[] CDC_M = new CDC[iSupportBridgeMaxCounts];
        public static Firmware[] Firmware_M = new Firmware[iSupportBridgeMaxCounts];
        public static Globe[] Globe_M = new Globe[iSupportBridgeMaxCounts];
        public static Home[] Home_M = new Home[iSupportBridgeMaxCounts];
        public static Paint[] Paint_M = new Paint[iSupportBridgeMaxCounts];
        public static SenTest[] SenTest_M = new SenTest[iSupportBridgeMaxCounts];
        /// <summary>
        /// Built per slot with the slot index, like Globe and CDC, so each third-party tool object
        /// knows which device it serves.
        /// </summary>
        public static MyTool.Tool[] ThirdPartyTool =new MyTool.Tool[iSupportBridgeMaxCounts];
        public static TPConsole[] TPConsole_M = new TPConsole[iSupportBridgeMaxCounts];
        /// <summary>
        /// Same type as TPConsole_M but a separate set of instances, so messages stored in one
        /// array are not seen through the other.
        /// </summary>
        public static TPConsole[] HomeConsole_M = new TPConsole[iSupportBridgeMaxCounts];
        /// <summary>
        /// A single instance shared by every device, unlike the four-slot arrays above.
        /// </summary>
        public static TuningVariable TuningClass = new TuningVariable();
        /// <summary>
        /// Four flags, all false at start; InitMultiDevice does not reset them.
        /// </summary>
        public static bool [] bBridges_Pwr_En = new bool[iSupportBridgeMaxCounts];

        /// <summary>
        /// Replaces every slot with fresh objects, so calling it again discards the earlier
        /// per-device state. The loop bound is Globe_M.Length, which is 4, and that matches the
        /// other arrays because they all use iSupportBridgeMaxCounts. Each Globe construction
        /// clears and refills the static RemoteInformationString, so four passes leave one entry
        /// per RemoteInformation member.
        /// </summary>
        public static void InitMultiDevice()
        {
            for (int idev = 0; idev < GBV.Globe_M.Length; idev++)
            {
                // Firmware, Home, Paint, SenTest and TPConsole take no index; Globe, CDC and
                // MyTool.Tool receive idev and keep it for later calls.
                GBV.Firmware_M[idev] = new GBV.Firmware();
                GBV.Globe_M[idev] = new GBV.Globe(idev);
                GBV.Home_M[idev] = new GBV.Home();
                GBV.Paint_M[idev] = new GBV.Paint();
                GBV.CDC_M[idev] = new GBV.CDC(idev);
                GBV.TPConsole_M[idev] = new GBV.TPConsole();
                GBV.SenTest_M[idev] = new SenTest();
                GBV.ThirdPartyTool[idev] = new MyTool.Tool(idev);
                GBV.HomeConsole_M[idev] = new GBV.TPConsole();
            }
        }
        //20150917 將 USB接收端 所接收的資料類型進行區分
        public struct ReturnData_Format
        {
            public byte CMD;                        //20150925 根據不同的類型轉發送側資料
            public byte[] DataLength;               //USB Device接收端所接受的資料長度
            public List<string> DataFormat;         //切割方式
            public AnalysisType AnalysisMethod;     //USB 解碼方式

            /// <summary>
            /// Copies the four arguments as given. DataLength and DataFormat are stored by
            /// reference, so later changes to the caller's array or list show through this value.
            /// Assigning the struct copies its fields but not the array and list they point to.
            /// </summary>
            public ReturnData_Format(byte _CMD, byte[] _DataLength, AnalysisType AnalysisMethod, List<string> _DataFormat)
            {
                this.CMD = _CMD;
                this.DataLength = _DataLength;
                this.AnalysisMethod = AnalysisMethod;
                this.DataFormat = _DataFormat;
            }
        }

        //20150917 根據切割方式對USB送出的窗口進行繪製
        public enum AnalysisType
        {
            /// <summary>
            /// Stored in ReturnData_Format.AnalysisMethod. Only the numbers 0 to 2 reach code that
            /// compares or stores them; the Description texts are labels read through reflection.
            /// </summary>
            [Description("Return data to somewhere buffer, like CDC...")] Direct      = 0,
            [Description("Return Feature data to buffer")]                Feature_Packet    = 1,    //有關於判斷訊息是要繪製手指點還是手背點的程序
            [Description("Return data total buffer, => GBV.Globe_M[iDev].ICMemory")] Indirect      = 2     //處理回傳資訊之後，把USB資料放置於 List<byte> ICMemory, ICMemory 會被後期的Script讀取
        }

        #region STRUCT ENUM WM
        /// <summary>
        /// Every member is static, so one set of bridge settings serves all device slots, and an
        /// instance of this class holds nothing.
        /// </summary>
        public class BridgeSettings
        {
            public static bool bRepeatStart = false;
            public static bool bPOWERON_RESET = false;
            /// <summary>
            /// Stores the clock as an I2CCLK member name in strCLKName rather than as a number. The
            /// getter turns that name back into a byte, so a set followed by a get returns the same
            /// value only when the index names a member.
            /// </summary>
            public static byte byI2CClock_CM
            {
                set
                {
                    if (value < 0) 
                        strCLKName = "";
                    else
                    {
                        // Enum.GetNames lists names by value, and I2CCLK runs 0 to 4 with no gaps,
                        // so the list index equals the enum value. Setting 3 stores "C300KHz";
                        // setting 5 or more stores an empty string, which the getter later reads
                        // as 0 (DefaultHz).
                        var arr = new List<string>(Enum.GetNames(typeof(I2CCLK)));
                        strCLKName = (value < arr.Count) ? arr[value] : "";
                    }
                } get
                {
                    // Parses the stored name back to its value, e.g. "C400KHz" gives 4. An empty
                    // name gives 0.
                    return (strCLKName != "")?(byte)Enum.Parse(typeof(I2CCLK), strCLKName):(byte)0;
                }
            }
            /// <summary>
            /// The settings below are plain static fields with no locking, unlike the Mutex-wrapped
            /// flags elsewhere in GBV.
            /// </summary>
            public static int HostDelay = 0;
            public static int iI2CAddress = 0;
            public static bool bAckModeIsEn = false;
            public static bool bIsHID_Over_I2C = false;
            public static string strSettingIniPath = "";

            /// <summary>
            /// Backing store for byI2CClock_CM; it holds an I2CCLK member name or an empty string.
            /// </summary>
            private static string strCLKName = "";
            
            /// <summary>
            /// Two display labels; index 0 is "3.3V" and index 1 is "2.8V".
            /// </summary>
            public static string[] strVDD = { "3.3V", "2.8V" };
            public static int VDD_CMD = 0;
            public static int VDDIO_CMD = 0;
            /// <summary>
            /// Backed by byte; members run 0 to 4, which is what lets byI2CClock_CM use the list
            /// index from GetNames as the value.
            /// </summary>
            public enum I2CCLK : byte
            {
                [Description("Default")]    DefaultHz = 0,
                [Description("100KHz")]     C100KHz = 1,
                [Description("200KHz")]     C200KHz = 2,
                [Description("300KHz")]     C300KHz = 3,
                [Description("400KHz")]     C400KHz = 4
            }
            /// <summary>
            /// Numbered 0 to 3 in rising voltage order; the Description text gives the label for
            /// each.
            /// </summary>
            public enum enVDDIO_CMD
            {
                [Description("1.8V")]       V180 = 0,
                [Description("2.4V")]       V240 = 1,
                [Description("2.8V")]       V280 = 2,
                [Description("3.3V")]       V330 = 3
            }
        }
        #endregion

        #region STRUCT ENUM AP
        public static class ITS_Directory
        {
            /// <summary>
            /// Each path is computed once, when the class is first used, from the application's
            /// base directory. That directory string ends in a separator, so appending
            /// "Config\Setting.ini" yields a full path without adding one.
            /// </summary>
            public static string Tool_CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            public static string CDCTool = System.AppDomain.CurrentDomain.BaseDirectory + @"Config\CDCTool.ini";
            public static string FWUpgrade = System.AppDomain.CurrentDomain.BaseDirectory + @"Config\FWUpgrade.ini";
            public static string Setting = System.AppDomain.CurrentDomain.BaseDirectory + @"Config\Setting.ini";
        }
        
        
        
        /// <summary>
        /// Per-device CDC state: mutual, self and key raw-data frames with Max, Min, Signal,
        /// first-frame and Delta companions, playback lists, short-test data and decode flags.
        /// Instance fields belong to one device slot; the static fields here are shared by all four
        /// CDC objects.
        /// </summary>
        public class CDC
        {
            public CDC(int inIndex)
            {
                // The only constructor, so the -1 default of iDev is always replaced by the slot
                // index.
                iDev = inIndex;
            }
            #region MEMBERS
            private int iDev = -1;
            /// <summary>
            /// Each CDC instance gets its own decode-flag object, and so its own mutex, so one
            /// device's flags never block another's.
            /// </summary>
            public CDC_DECODE_TYPE CDC_Decode_Type = new CDC_DECODE_TYPE();
            public GridData griddata = new GridData();

            /// <summary>
            /// Static, so the current CDC mode selection is shared by every device slot, not held
            /// once per slot.
            /// </summary>
            public static DevInterface.V6_CDC_MODE_Define.CDC_Contain V6_NowSelect_CDC;
            public static DevInterface.V3_CDC_MODE_Define.CDC_Contain V3_NowSelect_CDC;

            public int iDieNum = 0;
            /// <summary>
            /// Plain fields without locking; only bForceStopCDC below is guarded by a mutex.
            /// </summary>
            public bool bRunningStatus = false;             //CDC收送封包是否停止
            public bool bRecord = false;                    //是否紀錄？
            public bool bNewLine = false;

            public int iAA_RawData_X = 0;
            public int iAA_RawData_Y = 0;
            public int iAA_MutualRawData_Points = 0;

            public int Rcv_IntrptData_MaxLimit = 0;
            public int Rcv_IntrptData_Cnt = 0;

            private Mutex Mutex_CDC_StopFlag = new System.Threading.Mutex();
            private bool bCDC_StopFlag;
            /// <summary>
            /// Guards bCDC_StopFlag with a private Mutex so another thread can request a stop while
            /// a CDC loop reads it. The setter writes while holding the mutex. The getter waits for
            /// the mutex, releases it and then returns the field. A Mutex must be released by the
            /// thread that took it, and both accessors release before returning, so callers never
            /// hold it.
            /// </summary>
            public bool bForceStopCDC
            {
                get{
                    Mutex_CDC_StopFlag.WaitOne();
                    if (Mutex_CDC_StopFlag != null)
                    {
                        Mutex_CDC_StopFlag.ReleaseMutex();
                    }
                    return bCDC_StopFlag;
                }
                set
                {
                    Mutex_CDC_StopFlag.WaitOne();
                    bCDC_StopFlag = value;
                    if (Mutex_CDC_StopFlag != null)
                    {
                        Mutex_CDC_StopFlag.ReleaseMutex();
                    }
                }
            }

            /// <summary>
            /// Plain strings with no locking; each starts empty.
            /// </summary>
            public string strCDCFormat = "";                //CDC 封包格式
            public string strCDCOption = "";                //CDC 額外選項，例如：金手指或相位調整...
            public string strDataFormat = "";               //CDC 輸出資料格式型別轉換(目前應用於 bCDCTxtFileGen)
            public string strMutual_X_Y = "";

            /// <summary>
            /// Each frame array starts as a 1×1 array rather than null, so GetLength(0) and
            /// GetLength(1) report 1 until a larger array is assigned.
            /// </summary>
            public int[,] iMutualRawData = new int[1, 1];
            public int[,] iMutualRawData_Max = new int[1, 1];
            public int[,] iMutualRawData_Min = new int[1, 1];
            public int[,] iMutualRawData_Signal = new int[1, 1];
            public int[,] iMutualRawData_1stFrame = new int[1, 1];
            public int[,] iMutualRawData_Delta = new int[1, 1];

            /// <summary>
            /// The key arrays have no initializer, so unlike the mutual arrays above they are null
            /// until assigned.
            /// </summary>
            public int[] iMutualKeyRawData;     //在22系列Key CDC的原始資料
            public int[] iMutualKeyRawData_Max;
            public int[] iMutualKeyRawData_Min;
            public int[] iMutualKeyRawData_Signal;
            public int[] iMutualKeyRawData_1stFrame;

            /// <summary>
            /// Playback buffers; each element holds one frame, and every list starts empty.
            /// </summary>
            public List<int[,]> lsPlayBack_MutualRawData = new List<int[,]>();
            public List<int[]> lsPlayBack_MutualRawData_Self_X = new List<int[]>();
            public List<int[]> lsPlayBack_MutualRawData_Self_Y = new List<int[]>();

            public List<int[]> lsPlayBack_MutualKeyRawData = new List<int[]>();
            public List<int[]> lsPlayBack_SelfKeyRawData_X = new List<int[]>();
            public List<int[]> lsPlayBack_SelfKeyRawData_Y = new List<int[]>();


            /// <summary>
            /// Each self array has iEnumSize slots (2, one per enSelf member), indexed as
            /// iSelfRawData[(int)enSelf.Drive]. The inner arrays stay null until assigned. The
            /// static iEnumSize is already set when these instance initializers run, because static
            /// initialization ends before the first instance is built.
            /// </summary>
            public int[][] iSelfRawData = new int[iEnumSize][];
            public int[][] iSelfRawData_Max = new int[iEnumSize][];
            public int[][] iSelfRawData_Min = new int[iEnumSize][];
            public int[][] iSelfRawData_Signal = new int[iEnumSize][];
            public int[][] iSelfRawData_1stFrame = new int[iEnumSize][];
            public int[][] iSelfRawData_Delta = new int[iEnumSize][];

            public int[][] iSelfKeyRawData = new int[iEnumSize][];
            public int[][] iSelfKeyRawData_Max = new int[iEnumSize][];
            public int[][] iSelfKeyRawData_Min = new int[iEnumSize][];
            public int[][] iSelfKeyRawData_Signal = new int[iEnumSize][];
            public int[][] iSelfKeyRawData_1stFrame = new int[iEnumSize][];
            public int[][] iSelfKeyRawData_Delta = new int[iEnumSize][];


            /// <summary>
            /// Static, so the first-frame request is shared by all device slots.
            /// </summary>
            public static bool bGet1stFrame = false;
            /// <summary>
            /// Per-device byte buffer, empty at start.
            /// </summary>
            public List<byte> One_Frame_AllNode = new List<byte>();
            public List<SHORT_STRUCT> iShortValue = new List<SHORT_STRUCT>();
            /// <summary>
            /// A fixed 256-byte buffer, zero-filled at creation.
            /// </summary>
            public byte [] iMutualRawData_Short = new byte[256];
            
            /// <summary>
            /// Frame counters are unsigned, so they cannot hold negative values; each starts at 0.
            /// </summary>
            public uint iToTalFrames = 0;
            public uint iStartFrame = 0;
            public uint iEndFrame = 0;

            public int inCDCAllDriven_XY_Data = 0;  //2110 Format Choose

            public int iCDC_Data_Style = 0;

            public int iSxChannel = 0;
            public int iSyChannel = 0;

            /// <summary>
            /// A single static thread slot for all devices, so only one turbo-mode thread can be
            /// referenced at a time.
            /// </summary>
            public static Thread ThreadTurboMode = null;

            #region @2110

            

            /// <summary>
            /// Per-device counters, both 0 at start.
            /// </summary>
            public int iKeyAmounts = 0;
            public int inCDCReadDataSize = 0;

            public static bool boCDCAppDoEvents = false;
            public static bool boOptionChangeFlag = false;
            public static bool boRecrodeStatus = false;
            public static bool boSNRStatus = false;
            public static int inSNRCaptureFlag = 0;
            #endregion

            /// <summary>
            /// Parameter arrays with no initializer; each stays null until assigned.
            /// </summary>
            public int[] iSetAllNodeInitParameter_mutual;
            public int[] iSetAllNodeInitParameter_Self;
            public int[] iSetAllNodeInitParameter_M_key;
            public int[] iSetAllNodeInitParameter_S_key;

            #region CDC DATA FORMAT
            public static int inCDCDataFormat = 0;
            

            #endregion

            #region SNR STATUS
            public static int inFramCount = Int32.MinValue;
            /// <summary>
            /// Jagged tables with one outer slot whose 2D array is null until assigned.
            /// </summary>
            public static int[][,] inSNRTableNoTouch_X_Y = new int[1][,];
            public static int[][,] inSNRTableTouch_X_Y = new int[1][,];
            public static int inTChartSelfYIndex = 1;   //If There are 4 type of data bandled in T cahrt => 0: mutual 1: self_Y 2: self_X 3: Key
            public static int inTotalFramCount = 0;     //For T Chart On 2344, if inSorting SY SX Key are on same Chart
            public static string strTChartTitle = "CDC";//for multi funciton purpose, 2130/19-2130 there are get A&B data from PC storage to draw same time  
            /// <summary>
            /// Numbered 0 to 3 in the order listed.
            /// </summary>
            public enum _SNRStatus_
            {
                NoTouch = 0,
                Change = 1,
                Touch = 2,
                Analysis = 3,
            }
            #endregion

            /// <summary>
            /// The default starting mode, DEFAULT, is 3, placed after the three 2110 modes 0 to 2.
            /// </summary>
            public enum _CDC_CHART_MODE_
            {
                //2110 Need Get Painting Method Type
                PAINT_ONLY = 0,
                CDC_ONLY = 1,
                PAINT_WITH_CDC = 2,

                //Original
                DEFAULT = 3,
            }
            /// <summary>
            /// Static, so one chart mode applies to every device slot.
            /// </summary>
            public static _CDC_CHART_MODE_ UI_CHART_MODE = _CDC_CHART_MODE_.DEFAULT;

            #region ENUM SHORT
            #region ENUM SHORT V6
            /// <summary>
            /// A struct kept in a List (iShortValue). The list indexer returns a copy, so changing
            /// a field means reading an element, editing the copy and storing it back. ListArray is
            /// a reference and stays shared between copies.
            /// </summary>
            public struct SHORT_STRUCT
            {
                public string Name;
                public int index;
                public List<int> ListArray;
                public double ResistancePara;
                public double VrefL;
            }

            /// <summary>
            /// Bit-style values: _Dual is 3, which equals _TX (1) OR _RX (2), matching its "X
            /// channel &amp; Y channel" description.
            /// </summary>
            public enum _ShortChannel_
            {
                [Description("")]                               _None = 0,

                [Description("Y channel")]                      _TX = 1,
                [Description("X channel")]                      _RX = 2,
                [Description("X channel & Y channel")]          _Dual = 3
            }

            /// <summary>
            /// Starts as _Dual, so both channel groups are selected by default.
            /// </summary>
            public static _ShortChannel_ ShortChannelType = _ShortChannel_._Dual;

            public enum enShortDataFormat
            {
                [Description("Original")]                   inOriginal = 0,
                [Description("Resistance")]                 iResistance = 1
            }

            /// <summary>
            /// Four names numbered 0 to 3; X entries come first, then Y.
            /// </summary>
            public enum SHORT_NAME
            {
                X_SLK = 0,
                X_LK = 1,
                Y_SLK = 2,
                Y_LK = 3
            }
            #endregion
            #endregion
            #region STRUCT
            /// <summary>
            /// strStyleValue holds .NET numeric format strings indexed by Style: StInt (0) uses "0"
            /// and StDounble (1) uses "0.00". For example, 3.14159 formats as "3" and "3.14".
            /// </summary>
            public class GridData
            {
                public enum Style
                {
                    StInt = 0,
                    StDounble = 1
                }

                public static string[] strStyleValue = { "0", "0.00" };
                public int inStyleFlag =0;
            }
            #endregion
            #region ENUM CDC DRAW
            /// <summary>
            /// Each member sets its own bit, so styles can be combined with OR and tested with AND.
            /// For example, Mutual | Key is 0x1001, and (value &amp; Self_X) != 0 checks for
            /// Self_X.
            /// </summary>
            public enum enCDCSMStyle
            {
                Mutual = 0x01,
                Self_X = 0x10,
                Self_Y = 0x100,
                Key    = 0x1000
            }

            /// <summary>
            /// Numbered 0 to 4 in the order listed; the Description text is the display label for
            /// each.
            /// </summary>
            public enum enCDCDataFormat
            {
                [Description("Original")]           inOriginal = 0,
                [Description("Max Hold")]           inMax = 1,
                [Description("Min Hold")]           inMin = 2,
                [Description("Delta (Max-Min)")]    iDelta = 3,
                [Description("Signal")]             iSignal = 4
            }

            public enum enTeeChart
            {
                in2D = 0,
                in3D = 1
            }

            /// <summary>
            /// MUTUAL is 0 and SELF_XY is 1.
            /// </summary>
            public enum enCDC_Type
            {
                MUTUAL = 0,
                SELF_XY = 1
            }

            /// <summary>
            /// Its member count sets iEnumSize, so adding a member here grows every self array in
            /// this class.
            /// </summary>
            public enum enSelf 
            {
                Sense = 0,
                Drive = 1
            }

            /// <summary>
            /// Enum.GetNames(typeof(enSelf)) returns two names, Sense and Drive, so iEnumSize is 2.
            /// </summary>
            public static int iEnumSize = Enum.GetNames(typeof(enSelf)).Length;
            #endregion
            #region CDC DECODE FRAMEWORK
            /// <summary>
            /// Decode flags for one device. The b*In fields are plain bools with no locking. The
            /// two properties below share a single mutex.
            /// </summary>
            public class CDC_DECODE_TYPE
            {
                //22AA algorithm I can retrive first 2 bytes for packet index
                //2312/2510 for Mutual Data In!
                public bool bMutualRawDataIn = false;
                public bool bSelfRawDataIn = false;
                public bool bFreeRunRawDataIn = false;
                public bool bShortRawDataIn = false;
                public bool bKeyRawDataIn = false;
                public bool bGetTuningData = false;
                public bool bGetBlockBox = false;
                public bool bGetNoiseFreData = false;


                /// <summary>
                /// Public, and used by both bContinueDataAllRcved and bV3OpenDataIn, so code that
                /// holds it blocks both properties until it is released.
                /// </summary>
                public Mutex Mutex_CDC_StopFlag_ = new System.Threading.Mutex();

                //Data in Flag
                private bool _bIsDataReady;
                /// <summary>
                /// Wraps _bIsDataReady. The setter writes while holding Mutex_CDC_StopFlag_; the
                /// getter waits for the mutex, releases it and then returns the field.
                /// </summary>
                public bool bContinueDataAllRcved
                {
                    get
                    {
                        Mutex_CDC_StopFlag_.WaitOne();
                        if (Mutex_CDC_StopFlag_ != null)
                        {
                            Mutex_CDC_StopFlag_.ReleaseMutex();
                        }
                        return _bIsDataReady;
                    }
                    set
                    {
                        Mutex_CDC_StopFlag_.WaitOne();
                        _bIsDataReady = value;
                        if (Mutex_CDC_StopFlag_ != null)
                        {
                            Mutex_CDC_StopFlag_.ReleaseMutex();
                        }
                    }
                }

                private bool _bGetMultiFrame;
                /// <summary>
                /// Wraps _bGetMultiFrame and takes the same mutex as bContinueDataAllRcved, so the
                /// two properties serialize against each other.
                /// </summary>
                public bool bV3OpenDataIn
                {
                    get
                    {
                        Mutex_CDC_StopFlag_.WaitOne();
                        Mutex_CDC_StopFlag_.ReleaseMutex();
                        
                        return _bGetMultiFrame;
                    }
                    set
                    {
                        Mutex_CDC_StopFlag_.WaitOne();
                        _bGetMultiFrame = value;
                        Mutex_CDC_StopFlag_.ReleaseMutex();
                    }
                }
            }
            #endregion
            #region FREE CDC

            /// <summary>
            /// Free-run CDC values for this device, empty at start.
            /// </summary>
            public List<int> m_listFreeCDC = new List<int>();
            #endregion
            #endregion
        }

        /// <summary>
        /// All static, so one console state is shared by every device slot.
        /// </summary>
        public class Console
        {
            public static bool bRunningStatus = false;
            public static List<byte> byReceiverData = new List<byte>();
            /// <summary>
            /// Fixed 64-byte write buffer, zero-filled at creation.
            /// </summary>
            public static byte[] byWriteData = new byte[64];
        }

        /// <summary>
        /// Per-device firmware state. strFilePath is static, so one path is shared by all slots
        /// while the rest is held per device.
        /// </summary>
        public class Firmware
        {
            #region Enum

            /// <summary>
            /// There is no member with value 0, so a default-initialized DualIC_Role holds 0, which
            /// matches neither M3 nor M2.
            /// </summary>
            public enum DualIC_Role
            {
                M3 = 1,
                M2 = 2,
            }
            #endregion

            public bool bRunningStatus = false;
            public static string strFilePath;             //檔案路徑
            public bool bIncludeTuningCode = false;     //判斷Firmware Code Bin是否包含TPL Tuning Code        
            /// <summary>
            /// Holds a StreamReader; nothing in this class opens, reads or disposes it.
            /// </summary>
            public StreamReader srHex;

            #region HEX Struct
            /// <summary>
            /// Starts at 1.
            /// </summary>
            public int iIC_Counts = 1;          //目前參雜IC數量
            
            /// <summary>
            /// A struct kept in List CodeBlock. CodeBlock[i].Index = 2 does not compile, because
            /// the indexer returns a copy; read the element, change it and assign it back. The
            /// dictionaries, lists and arrays inside are references, so copies share them.
            /// </summary>
            public struct HEX_CONTENT
            {
                public bool bNeedUpgrade;
                public Dictionary<uint, string> HEX_Data;       //UTF-16, IXBENIX, ITE_3.0 
                public Dictionary<uint, byte[]> HEX_DataArr;
                public List<byte> MappingData;                  //Firmware複合式生成Firmware存放的BIN Buffer
                public int Index;                               //Slave編號
                public string FW_Ver;
                public int Block_Checksum;
                public uint Block_CRC16;
                public byte[] OneBlockData;
                public uint StartAddress;
                public uint HexRealData_EndAddress;             //真實資料區段，最後一筆資料的位址
                public uint FlashBlock_EndAddress;              //最後燒錄位址
                public int iSectorCounts;                       //有效資料的Sector數目
                public int BlockSize;                           //Flash Block Size
              
            }
            /// <summary>
            /// A list of structs, so the same copy-and-store-back rule applies when updating an
            /// entry.
            /// </summary>
            public List<_DIE_ID_INFO_> DIE_ID_INFO = new List<_DIE_ID_INFO_>();
            public struct _DIE_ID_INFO_
            {
                public int iBitNum;             //Die 編號
                public bool IsNeedUpgrade;      //是否需要升級
            }

            public List<HEX_CONTENT> CodeBlock = new List<HEX_CONTENT>();

            /// <summary>
            /// A struct stored in a field, not in a list, so members can be set in place, e.g.
            /// Firmware_M[i].HEX_Panel_Info.iIC_Counts = 2. Hex_VerifyCodes stays null until
            /// assigned.
            /// </summary>
            public _HEX_PANEL_INFO HEX_Panel_Info = new _HEX_PANEL_INFO();
            public struct _HEX_PANEL_INFO
            {
                public int iHex_MCU;
                
                //20150907 收集Firmware Hex內部判斷字串的位址
                public List<string> Hex_VerifyCodes;

                //20150916 用以修正20XX 兩顆IC Panel判別用
                public int iIC_Counts;

                //20150917 Get Info. Start Address
                public int iHexInfo_StartAddr;
            }

            /// <summary>
            /// Plain int, 0 at start.
            /// </summary>
            public int BlockNumber;
            #endregion
        }
        
        /// <summary>
        /// Version and identity data read from a panel.
        /// </summary>
        public class BasePanelInfo
        {
            public List<int> KernelVer;
            public List<int> FirmwareVer;
            public List<int> CoreVersion;
            public List<int> TuningVersion;
            public List<string> VerifyCode;
            public int MCU;
            public List<int> ModuleName;

            public DrariTra.Protocol.PROTOCOL_DEFAULT._Key_Prototype_ g_KeyInfo;

            /// <summary>
            /// Creates empty lists for the four version lists and ModuleName and sets MCU to 0.
            /// VerifyCode is not allocated and stays null until assigned.
            /// </summary>
            public BasePanelInfo()
            {
                KernelVer = new List<int>();
                FirmwareVer = new List<int>();
                CoreVersion = new List<int>();
                TuningVersion = new List<int>();

                MCU = 0;
                ModuleName = new List<int>();
            }
        }
        /// <summary>
        /// Per-device hub. Its constructor builds every protocol, CDC, firmware, device-main,
        /// sensor-test and tuning object for one slot. Its static members hold window handles,
        /// playback state and shared buffers for the whole program.
        /// </summary>
        public class Globe
        {
            #region Struct

            /// <summary>
            /// No initializer, so it is null until a BasePanelInfo is assigned.
            /// </summary>
            public BasePanelInfo DevPanelInfo;
            #endregion
            #region USER WIN MESSAGE
            /* 注意！誰傳送WMvalue給接收端就把此enum搬到該處以避免造成confuse */
            public enum WM_MSG
            {
                /// <summary>
                /// The first two entries are the standard Windows codes for a non-client
                /// left-button press and a device change. The rest are WM_USER (1024) plus an
                /// offset, spanning 1025 to 1075. Each id must stay unique, and MSG_TOUCH uses 1024
                /// + 53, just above this range.
                /// </summary>
                WM_NCLBUTTONDOWN = 0x0A1,
                WM_Devicechange = 0x0219,
                WM_I2CError = 1024 + 1,
                WM_ToolClose = 1024 + 2,
                WM_ShowTips = 1024 + 3,
                WM_tabControlSwitch = 1024 + 4,
                WM_AutoSelectIC = 1024 + 5,
                WM_DBG_MSG_Show = 1024 + 6,
                WM_GUI_SET_BTNs = 1024 + 7,
                WM_PLEASE_WAIT = 1024 + 8,
                WM_ShowColorGrid = 1024 + 9,

                WM_CDC_Start = 1024 + 10,
                WM_CDC_Stop = 1024 + 11,
                WM_CDC_FrameShow = 1024 + 12,
                WM_CDC_RecoverZoomed = 1024 + 13,

                WM_CDC_Replay_FrameInfo = 1024 + 14,
                WM_CDC_Replay_SwitchTab = 1024 + 15,
                WM_CDC_Replay_ChengeStatus = 1024 + 16,

                WM_SetProgressBar = 1024 + 17,
                WM_FWProgressValue_WIFI = 1024 + 18,
                WM_SetProgressBar_Maximum = 1024 + 19,
                WM_FWTextBoxResult = 1024 + 20,
                WM_FWUpgradeStart = 1024 + 21,
                WM_FWUpgrade_UI_Status = 1024 + 22,
                WM_FWUpgrade_Status_Msg = 1024 + 23,
                WM_FWProgramButton = 1024 + 24,
                WM_FWProgramMessage = 1024 + 25,



                WM_PaintDrawingLine = 1024 + 26,
                WM_PaintCMMonitorData = 1024 + 27,
                WM_PaintCMMonitor_Close = 1024 + 28,
                WM_PaintMenuClose = 1024 + 29,

                WM_SNRTool = 1024 + 30,
                WM_SNRGetFrameStatus = 1024 + 31,

                WM_SenTestStop = 1024 + 32,

                WM_SenTest_UIUpdata = 1024 + 33,
                WM_SenTest_TesMode = 1024 + 34,
                WM_SenTest_Warning_FormShow = 1024 + 35,
                WM_SenTest_PaintPatternReset = 1024 + 36,
                WM_SenTest_PaintFinish = 1024 + 37,

                WM_ReceiverData = 1024 + 38,
                WM_AppendLog = 1024 + 39,
                WM_NetworkWriteData = 1024 + 40,

                WM_TuningChangeControl = 1024 + 41,
                WM_Tuning_UI_Init = 1024 + 42,

                WM_AutoScanCH_Message = 1024 + 43,

                WM_WiFiDisconnection = 1024 + 44,       //Wifi 斷線

                WM_LineTestInfoUpdate = 1024 + 45,      //Line Test Status Bar
                WM_LineTestChangeRibbonUI = 1024 + 46,  //Line Test 
                WM_LineTestFuncGenOperator = 1024 + 47,
                WM_LineTestSpecialAction = 1024 + 48,
                WM_PaintFullScreenExit = 1024 + 49,
                WM_PaintFullScreenClear = 1024 + 50,
                WM_PaintBackToHome = 1024 + 51,
            }

            /// <summary>
            ///  Delegate Function Style
            /// </summary>
            public delegate bool delScriptFunc(string strParameter);

            #endregion
            #region ENUM
            /// <summary>
            /// Values 1 to 5 name input modes and 99 is the catch-all. Int_InDataType starts at
            /// OTHER_MODE.
            /// </summary>
            public enum enInt_InDataType
            {
                PaintingMode        = 0x01,
                SenTest_PaintingMode= 0x02,
                Console_Tool        = 0x03,
                CDC_InterruptMode   = 0x04,
                FreSpecMode         = 0x05,
                OTHER_MODE = 99
            }

            public enInt_InDataType Int_InDataType = enInt_InDataType.OTHER_MODE;
             
            /// <summary>
            /// Err is -1; the rest count on from 0: Play 0, Stop 1, Forward 2, Backward 3.
            /// </summary>
            public enum enPlaybackStatus
            {
                Err = -1, Play, Stop, Forward, Backward
            }

            /// <summary>
            /// One distinct bit per text box (0x01, 0x10, 0x100), so they can be combined with OR.
            /// </summary>
            public enum TextBox
            {
                textBox_Max = 0x01,
                textBox_Min = 0x10,
                textBox_Delta = 0x100
            }
            /// <summary>
            /// Free is 80, Busy_System 81 and Busy_TP_Init 82 by implicit increment; Empty is 255.
            /// </summary>
            public enum SysBusy
            {
                Free = 80, Busy_System, Busy_TP_Init, Empty = 255
            }

            /// <summary>
            /// The same 1024 base used by WM_MSG and MSG_TOUCH.
            /// </summary>
            public const int WM_USER = 1024;

            /// <summary>
            /// enPROTOCOL and _PROTOCOL_ carry the same names and numbers, so a cast converts one
            /// to the other, e.g. (_PROTOCOL_)enPROTOCOL.V6 is V6. ProtocolType and Protocol below
            /// each use one of them.
            /// </summary>
            public enum enPROTOCOL
            {
                none = 0,
                V3 = 3,
                V6 = 6
            }

            public enum _PROTOCOL_
            {
                none = 0,
                V3 = 3,
                V6 = 6
            }

            /// <summary>
            /// Numbered 0 to 8 in the order listed.
            /// </summary>
            public enum _STATUS_
            {
                SENDING_FILE = 0,
                PROGRAM_SLAVE = 1,
                RECONNECTING = 2,
                SEARCH_DEV = 3,
                FINISH = 4,
                SWITCH_MODE = 5,
                PROGRAM_FAIL = 6,
                SHOW = 7,
                HIDE = 8
            }

            public enum GUIInitMode
            {
                DataInit = 1,
                DataSave = 2
            }

            public enum ButtonVisibleState
            {
                bHide = 0,
                bShow = 1
            }
            /// <summary>
            /// bEnable is 0 and bDisable is 1, the reverse of converting true/false to 1/0, so a
            /// bool cannot be mapped by cast.
            /// </summary>
            public enum ButtonEnableState
            {
                bEnable = 0,
                bDisable = 1
            }


            /// <summary>
            /// Each member is one bit, bit_0 to bit_4 as the descriptions show, so APPEND, COVER
            /// and CLEAR can be combined with OR.
            /// </summary>
            public enum _DBG_MSG_
            {
                [Description("bit_0")] INFO_MSG_APPEND      = 0x01,
                [Description("bit_1")] ERROR_MSG_APPEND     = 0x02,
                [Description("bit_2")] INFO_MSG_COVER       = 0x04,
                [Description("bit_3")] ERROR_MSG_COVER      = 0x08,
                [Description("bit_4")] CLEAR                = 0x10
            }

            public enum _Main_tabPage_
            {
                /// <summary>
                /// Numbered 0 to 7 in tab order, starting with tabPage_Home at 0.
                /// </summary>
                tabPage_Home = 0, tabPage_Console, tabPage_PaintTool, tabPage_CDCTool, tabPage_FWUpgrade, tabPage_Tuning, tabPage_SensorTest_D, tabPage_SensorTest_S
            }
            #endregion
            #region USB 
            /// <summary>
            /// Wraps boThreadUSBRuningStatus with the ThreadUSBRuningStatus mutex. The setter
            /// writes while holding it; the getter waits for it, releases it and then returns the
            /// field. Instance field initializers run before the constructor body, so the mutex
            /// declared below already exists when the property is first used.
            /// </summary>
            public bool bReadThread_En
            {
                get
                {
                    ThreadUSBRuningStatus.WaitOne();
                    if (ThreadUSBRuningStatus != null)
                    {
                        ThreadUSBRuningStatus.ReleaseMutex();
                    }
                    return boThreadUSBRuningStatus;
                }
                set
                {
                    ThreadUSBRuningStatus.WaitOne();
                    boThreadUSBRuningStatus = value;
                    if (ThreadUSBRuningStatus != null)
                    {
                        ThreadUSBRuningStatus.ReleaseMutex();
                    }
                }
            }
            private Mutex ThreadUSBRuningStatus = new System.Threading.Mutex();
            #endregion
            #region 
            /// <summary>
            /// Static flags shared by every device slot; both start false.
            /// </summary>
            public static bool bI2C_ERROR_RETURN_HOME = false;             //For Home I2C Bus 發生錯誤時，是否要返回主頁面 
            public static bool bofmInitStatus = false;

            /// <summary>
            /// 20151007 用以指示CDC播放紀錄檔的狀態
            /// </summary>

            public static bool bCDCPlayStatus = false;
            #endregion 
            #region HOME_TS 接收封包解碼機制
            /// <summary>
            /// Backing field and mutex for the IntFlag property.
            /// </summary>
            private bool bIntFlag;
            private Mutex mutIntFlag = new System.Threading.Mutex();
            #endregion 
            #region  功能性變數
            /// <summary>
            /// Null until an array of buttons is assigned.
            /// </summary>
            public static Button[] btnMainButtons = null;
            public static DateTime dtPnpTrigerTime;
            #endregion 
            #region Third Party Tool Variavle
            public static string ITS_ToolVer = "";                   //ITS 工具(TP Studio)目前的版本          
            #endregion
            #region Multi Deivce
            //------------------------------------------------------------------------------------------

            public static string strICType = "";
            public static int iICType = 0;

            #region V6_Interface
            public static DrariTra.USBHID.DEV_INTERFACE_TYPE enTestInterface = DrariTra.USBHID.DEV_INTERFACE_TYPE.UNKNOWN;
            #endregion

            public static bool boNetworkLink = false;       //Check for is start speak with Server(TP_Console)

            /// <summary>
            /// Static map from each RemoteInformation member to its upper-case name, e.g.
            /// Tool_Version_Major to "TOOL_VERSION_MAJOR". Every Globe constructor clears and
            /// refills it.
            /// </summary>
            public static Dictionary<RemoteInformation, string> RemoteInformationString = new Dictionary<RemoteInformation, string>();


            public static bool bDualIC_M2_Exist = false;

            public static int iNowDeviceCnts = 0;

            public static int inLinkNumber = 0;    //Linking Device Number= Dev1:0, Dev2:1, Dev3:2, Dev4:3


            /// <summary>
            /// A static list shared by all devices, with a static Mutex declared beside it.
            /// </summary>
            public static List<byte[]> lsbyAsyncBuf = new List<byte[]>();
            public static Mutex mutAsyncBuf = new System.Threading.Mutex();

            public static string NowSelectedProtocol = "";
            public static string LastSelectedProtocol = "";

            #endregion
            #region Playback_Mode
            /// <summary>
            /// Starts disabled, stopped and with repeat on. stuPlayback is a struct, so copying
            /// Playback_Mode into a local and editing the copy leaves the static field unchanged;
            /// write through GBV.Globe.Playback_Mode itself.
            /// </summary>
            public static stuPlayback Playback_Mode = new stuPlayback(enPlayback.Disable, enPlaybackStatus.Stop, true);

            public enum enPlayback
            {
                Enable, Disable
            }


            public struct stuPlayback
            {
                public enPlayback enEnable;
                public enPlaybackStatus enStatus;
                public bool boRepeat;
                public stuPlayback(enPlayback enEnable, enPlaybackStatus enStatus, bool boRepeat)
                {
                    this.enEnable = enEnable;
                    this.enStatus = enStatus;
                    this.boRepeat = boRepeat;
                }
            }
            #endregion

            //Program Thread Variables

            public DrariTra.USBHID HIDHandle;

            public bool bThreadListening = false;
            public bool boThreadUSBInitFlag = false;
            public Thread ThreadUSBMonitor = null;
            private bool boThreadUSBRuningStatus = false;

            /// <summary>
            /// Builds every protocol and tool object for one device slot.
            /// </summary>
            public Globe(int inIndex)
            {
                // Assigned first because every object created below receives iDev; moving this
                // line later would hand them -1.
                iDev = inIndex;

                //Clear
                GBV.Globe.RemoteInformationString.Clear();
                foreach (var item in ThirdPartyTools.EnumTool.EnumToList<GBV.RemoteInformation>())  //20161109 Chagened Format
                    GBV.Globe.RemoteInformationString.Add(item, item.ToString().ToUpper());

                DCS = new DevInterface.DecodeScript(iDev);

                HIDHandle = new DrariTra.USBHID();
                USBConnectTool = new DrariTra.USBConnect_forTinyTool(iDev);


                // All protocol variants (default, V3 and V6, each over I2C and HID) are created up
                // front, so each is non-null once construction ends.
                _Protocol_  = new DrariTra.Protocol.PROTOCOL_DEFAULT(iDev);
                V3_I2C      = new DrariTra.Protocol.PROTOCOL_V3_I2C(iDev); 
                V3_HID      = new DrariTra.Protocol.PROTOCOL_V3_HID(iDev);
                V6_I2C      = new DrariTra.Protocol.PROTOCOL_V6_I2C(iDev); 
                V6_HID      = new DrariTra.Protocol.PROTOCOL_V6_HID(iDev);




                _CDCTool_       = new DevInterface.CDCTool(iDev);
                _V3_CDCTool_    = new DevInterface.CDCTool_V3(iDev);
                _V6_CDCTool_    = new DevInterface.CDCTool_V6(iDev);


                _FWUpgrade_     = new DevInterface.FirmwareUpgrade(iDev);
                _V3_Old_FWUpgrade   = new DevInterface.FirmwareUpgrade_V3_Old(iDev);
                _V3_New_FWUpgrade   = new DevInterface.FirmwareUpgrade_V3_New(iDev);
                _V6_FirmwareUpgrade_ = new DevInterface.FirmwareUpgrade_V6(iDev);
                _2326_I2C_FWUpgrade = new DevInterface.SupportV6_I2C.IC_2326._2326_I2C_FirmwareUpgrade(iDev);
                _2326_HID_FWUpgrade = new DevInterface.SupportV6_HID.IC_2326._2326_HID_FirmwareUpgrade(iDev);

                _DeviceMain_    = new DevInterface.DeviceMain(iDev);
                _V3_DeviceMain_ = new DevInterface.DeviceMain_V3(iDev);
                _V6_DeviceMain_ = new DevInterface.DeviceMain_V6(iDev);

                _SensorTestTool_    = new DevInterface.SensorTestTool(iDev);
                _V6_SensorTestTool_ = new DevInterface.SensorTestTool_V6(iDev);
                _NewV3_SensorTestTool_ = new DevInterface.SensorTestTool_V3(iDev);

                // The tuning tools take no device index, unlike every other object built here.
                _TuningTool_ = new DevInterface.TuningTool();
                _V6_I2C_TuningTool_ = new DevInterface.TuningTool_V6_I2C();
                _V6_HID_TuningTool_ = new DevInterface.TuningTool_V6_HID();
                _V3_I2C_TuningTool_ = new DevInterface.TuningTool_V3_I2C();
                _V3_HID_TuningTool_ = new DevInterface.TuningTool_V3_HID();


                


            }

            #region VAR
            private int iDev = -1;
            public string strPaintingTestParamter = "";
            /// <summary>
            /// Non-generic SortedList: keys are kept in order by the default comparer, so all keys
            /// must be of comparable types, or an insert throws.
            /// </summary>
            public System.Collections.SortedList ICMemory = new System.Collections.SortedList();
            #endregion
            #region CLASS OBJECT
            //NEW
            public DevInterface.DecodeScript DCS;
            //Protocol
            public enPROTOCOL ProtocolType;
            /// <summary>
            /// new Protocol_Ver() is 0, which is Protocol_Ver.None.
            /// </summary>
            public Protocol_Ver Protocol_VerNum = new Protocol_Ver();
            /// <summary>
            /// Wraps bIntFlag with mutIntFlag. The setter writes while holding it; the getter waits
            /// for it, releases it and then returns the field.
            /// </summary>
            public bool IntFlag
            {
                get
                {
                    mutIntFlag.WaitOne();
                    if (mutIntFlag != null)
                    {
                        mutIntFlag.ReleaseMutex();
                    }
                    return bIntFlag;
                }
                set
                {
                    mutIntFlag.WaitOne();
                    bIntFlag = value;
                    if (mutIntFlag != null)
                    {
                        mutIntFlag.ReleaseMutex();
                    }
                }
            }
            //Device Status
            public enDevStatus DevStatus        = new enDevStatus();
            //CLSS_Object
            public System.ComponentModel.BackgroundWorker bgwWorker = null;
            /// <summary>
            /// Null until a thread is assigned.
            /// </summary>
            public Thread ThreadFun = null;
            public _PROTOCOL_ Protocol;
            public DrariTra.Protocol.PROTOCOL_DEFAULT _Protocol_;
            public DrariTra.Protocol.PROTOCOL_V3_HID V3_HID;
            public DrariTra.Protocol.PROTOCOL_V3_I2C V3_I2C;
            public DrariTra.Protocol.PROTOCOL_V6_HID V6_HID;
            public DrariTra.Protocol.PROTOCOL_V6_I2C V6_I2C;
            public DrariTra.USBConnect_forTinyTool USBConnectTool;
            public DevInterface.DeviceMain_V3           _V3_DeviceMain_;
            public DevInterface.DeviceMain_V6           _V6_DeviceMain_;
            public DevInterface.DeviceMain              _DeviceMain_;
            public DevInterface.FirmwareUpgrade_V3_New  _V3_New_FWUpgrade;
            public DevInterface.FirmwareUpgrade_V3_Old _V3_Old_FWUpgrade;
            public DevInterface.FirmwareUpgrade_V6      _V6_FirmwareUpgrade_;
            public DevInterface.SupportV6_I2C.IC_2326._2326_I2C_FirmwareUpgrade _2326_I2C_FWUpgrade;
            public DevInterface.SupportV6_HID.IC_2326._2326_HID_FirmwareUpgrade _2326_HID_FWUpgrade;
            public DevInterface.FirmwareUpgrade _FWUpgrade_;
            public DevInterface.CDCTool_V3 _V3_CDCTool_;
            public DevInterface.CDCTool_V6 _V6_CDCTool_;
            public DevInterface.CDCTool _CDCTool_;
            public DevInterface.TuningTool_V6_I2C _V6_I2C_TuningTool_;
            public DevInterface.TuningTool_V6_HID _V6_HID_TuningTool_;
            public DevInterface.TuningTool_V3_I2C _V3_I2C_TuningTool_;
            public DevInterface.TuningTool_V3_HID _V3_HID_TuningTool_;
            public DevInterface.TuningTool _TuningTool_;
            public DevInterface.SensorTestTool_V3 _NewV3_SensorTestTool_;
            public DevInterface.SensorTestTool_V6 _V6_SensorTestTool_;
            public DevInterface.SensorTestTool _SensorTestTool_;
            #endregion

            #region GUI WIN MESSAGE FORM
            /// <summary>
            /// Static window handles are IntPtr.Zero until a form stores its handle. Zero means no
            /// window has registered yet.
            /// </summary>
            public static bool boConnectStatus   = false;
            public static IntPtr PlayBarFormHandle    = IntPtr.Zero;
            public static IntPtr MainFormHandle       = IntPtr.Zero;
            public static IntPtr ProgramPanelHandle   = IntPtr.Zero;
            public static IntPtr AutoScanFormHandle   = IntPtr.Zero;
            public static IntPtr AutoScanPanelHandle  = IntPtr.Zero;
            public static IntPtr WriteParametersHandle = IntPtr.Zero;
            public static IntPtr CDCToolformHandle    =IntPtr.Zero;
            public static IntPtr MonitorFormHandle    = IntPtr.Zero;
            public static bool m_GetCmdData           = false;
            public static Form ParentForm             = null;
            #endregion
        }

        /// <summary>
        /// Home page state. The message boxes, track bar and labels are static, so one set of
        /// controls serves every device slot.
        /// </summary>
        public class Home
        {
            public enum enMode
            {
                RDMode = 1,
                OPMode = 2,
                Multi_OPMode = 3
            }

            /// <summary>
            /// Starts in RDMode (1).
            /// </summary>
            public static enMode GUIMode = enMode.RDMode;
            public static RichTextBox m_ERR_MSG = new RichTextBox();
            public static RichTextBox m_INFO_MSG = new RichTextBox();
            public static TrackBar m_TrackBarCDCPlay = new TrackBar();
            public static Label lbFrame_Number = new Label();
            public static Label lbMax_Value = new Label();
            public static Label lbMin_Value = new Label();
            public static Label lbDelta_Value = new Label();
            public static Label m_CDC_FileName = new Label();
            public bool bUSBMonitor_Opened = false;

            public int NowConnectedMCU;

            /// <summary>
            /// The backing field starts true, so the property reads true before anything sets it.
            /// The setter writes under mutUSBDataFlag; the getter waits for the mutex, releases it
            /// and then returns the field.
            /// </summary>
            public bool HID_Receive_ACK
            {
                get
                {
                    mutUSBDataFlag.WaitOne();
                    if (mutUSBDataFlag != null)
                    {
                        mutUSBDataFlag.ReleaseMutex();
                    }
                    return tmpUSBDataFlag;
                }
                set
                {
                    mutUSBDataFlag.WaitOne();
                    tmpUSBDataFlag = value;
                    if (mutUSBDataFlag != null)
                    {
                        mutUSBDataFlag.ReleaseMutex();
                    }
                }
            }

            private Mutex mutUSBDataFlag = new System.Threading.Mutex();
            private bool tmpUSBDataFlag = true;
            private Mutex mutCheckI2C = new Mutex();
            public string LastUnMatchString = "";
        }

        /// <summary>
        /// Per-device painting state, plus static display settings, colours and buffers shared by
        /// all slots.
        /// </summary>
        public class Paint
        {
            public Paint()
            {
            }

            #region STATIC FUNCTION UI PARAMETER
            /// <summary>
            /// Plain get/set wrappers with no locking or checks.
            /// </summary>
            public class _Settings
            {
                private bool _Display_AlgoInfo_;
                private bool _bTouchUpCircle_;
                private bool _DisplayCoordinate_;

                public bool DisplayCoordinate
                {
                    get
                    {
                        return _DisplayCoordinate_;
                    }
                    set
                    {
                        _DisplayCoordinate_ = value;
                    }
                }
                public bool Display_AlgoInfo
                {
                    get
                    {
                        return _Display_AlgoInfo_;
                    }
                    set
                    {
                        _Display_AlgoInfo_ = value;
                    }
                }
                public bool TouchUpCircle_En
                {
                    get
                    {
                        return _bTouchUpCircle_;
                    }
                    set
                    {
                        _bTouchUpCircle_ = value;
                    }
                }

                /// <summary>
                /// Starts as a one-item list holding Normal. The setter replaces the list reference
                /// instead of copying items.
                /// </summary>
                private List<enSpinDirection> _SpinDirection_ = new List<enSpinDirection>() { enSpinDirection.Normal };
                public List<enSpinDirection> SpinDirection
                {
                    get { return _SpinDirection_; }
                    set { _SpinDirection_ = value; }
                }
            }
            /// <summary>
            /// Two counters with no initializers, so both are 0 by default.
            /// </summary>
            public struct ReportIndex
            {
                public int inContactCount;
                public int inAlgoMode;
            }
            public class FingerStatus
            {
                public bool bDataIn;
                public bool bTouch;
                public int inPosition_X;
                public int inPosition_Y;
                public int inPressure;
                public List<byte> Data;

                /// <summary>
                /// Copies the five scalar fields but shares the Data list with inObj, so adding to
                /// one object's Data also changes the other's.
                /// </summary>
                public FingerStatus(FingerStatus inObj)
                {
                    bDataIn = inObj.bDataIn;
                    bTouch = inObj.bTouch;
                    inPosition_X = inObj.inPosition_X;
                    inPosition_Y = inObj.inPosition_Y;
                    inPressure = inObj.inPressure;
                    Data = inObj.Data;
                }

                /// <summary>
                /// Creates an empty Data list, so Data is never null after this constructor.
                /// </summary>
                public FingerStatus()
                {
                    bDataIn = false;
                    bTouch = false;
                    inPosition_X = 0;
                    inPosition_Y = 0;
                    inPressure = 0;
                    Data = new List<byte>();
                }

                /// <summary>
                /// Copies _Data into a new list, so later changes to the caller's list do not show
                /// here. When _Data is null, Data is left null.
                /// </summary>
                public FingerStatus(bool _bDataIn, bool _bTouch, int _inPosition_X, int _inPosition_Y, int _inPressure, List<byte> _Data)
                {
                    bDataIn = _bDataIn;
                    bTouch = _bTouch;
                    inPosition_X = _inPosition_X;
                    inPosition_Y = _inPosition_Y;
                    inPressure = _inPressure;

                    if (_Data != null)
                        Data = new List<byte>(_Data);
                }
            }
            public struct Pressure
            {
                public Boolean Visible;

                public int inPenWidth_Max;
                public int inPenWidth_Min;

                public int inDataRange_Max;
                public int inDataRange_Min;

                public double douScale;
            }

            public enum DataDisplayMode
            {
                ListMode = 0,
                FullScreen
            }

            public enum enSpinDirection
            {
                Normal = 0, Horizontal, Vertical
            }
            #endregion
            #region CLASS OBJECT
            public static _Settings Settings = new _Settings();
            #endregion
            #region VARIBLES
            /*20150917 由於以下記憶體空間的初始化需要依賴 globe創建完畢以後才進行所以memory不會先被定義 */
            public int[] iChangeFlag = new int[1];      //90 = Old Status, A0 = New Status, 初始化的位置不能放在此處 Globe_M[iDev].Paint,因為它被視為Static 
            /// <summary>
            /// Starts at 10.
            /// </summary>
            public int iMaxTouchPoint = 10;
            /// <summary>
            /// One-element arrays. stuTouchKey is a struct, so the element holds bTouch false and
            /// pressure 0 rather than null.
            /// </summary>
            public stuTouchKey[] strKey_New = new stuTouchKey[1];
            public stuTouchKey[] strKey_Old = new stuTouchKey[1];
            /// <summary>
            /// FingerStatus is a class, so each one-element array holds null until a FingerStatus
            /// is assigned.
            /// </summary>
            public FingerStatus[] stuFinger_New = new FingerStatus[1];
            public FingerStatus[] stuFinger_Old = new FingerStatus[1];
            public static bool bRunningStatus = false;
            public static bool bPaintingMonitor_Runing = false;


            public struct stuTouchKey
            {
                public bool bTouch;
                public int inPressure;
                public stuTouchKey(bool _boTouchStatus, int _inPressure)
                {
                    bTouch = _boTouchStatus;
                    inPressure = _inPressure;
                }
            }

            public int iFingerID;
            public bool bKeyChanged;
            public int iKeyAmounts;
            public int inTxFREQ;        //為2110 獨有


            //其他彈性數據與Global所定義的一樣
            public static Dictionary<int, int> _BasicColor_ = new Dictionary<int, int>() 
            {{0, 0x993333},{1,0x333333}, {2,0x99CC00}, {3,0x0099CC},
             {4, 0x999966},{5,0x336666}, {6,0xFF9966}, {7,0x996600},
             {8, 0x666666},{9,0x999966}, {10,0x33CC33}, {11,0x6666CC},
             {12, 0xCCCC33},{13, 0xFFCC33}, {14,0x993399}, {15,0xCC6600},
             {16, 0xCC9933},{17,0x333366}, {18,0x6699CC}, {19,0x339933},
             {20, 0x663366},{21,0x003300}, {22,0xFF3399}, {23,0x009966},
             {24, 0x66CCCC},{25,0x9966CC}, {26,0xCCCC00}, {27,0xFF9966},
             {28, 0x663399},{29,0xFF6666}, {30,0x006633}, {31,0x333300},
             {32, 0x663300},{33,0xCCCC66}, {34,0x336699}, {35,0x9933FF},
             {36, 0x0000CC},{37,0x666600}, {38,0xFF9900}, {39, 0x99CC33}
         };

            /// <summary>
            /// No initializer; both arrays are null until assigned.
            /// </summary>
            public static int[] inFingerColorRBG;
            public static Color[] coFingerColor;
            //For Monitor Data Painting 20150622 Added for mutual CH Painting mode
            public static FingerStatus[] MonitorFingerBuff;

            //Mintor Int => 0xA003
            public static stuTouchKey[] stuKeyBuf;//普通觸控,包含邊界觸控

            public static string[] strMonitorPar = new string[1];   //新增:顯示監看參數資訊

            /// <summary>
            /// Outer array of length 1 whose single inner array is null.
            /// </summary>
            public static IntPtr[][] inPressurePen = new IntPtr[1][];

            public static int inMonitorParClientCount = 0;
            public static int inMonitorParServerCount = 0;

            public static IntPtr[] _Pen;
            #region Pressure Struct
            /// <summary>
            /// Static struct, so members can be set in place through GBV.Paint.stuPressure; all
            /// start at zero or false.
            /// </summary>
            public static Pressure stuPressure;            //block 
            public static ReportIndex stuReportIndex;
            #endregion
            #region REPORT 0XC7
            /// filter class //Data one to one UI style
            public static int inFigSeverCount = 0;
            public static int inKeySeverCount = 0;
            public static int AlgoMode = 0;
            public static int iReportRateCount = 0;
            #endregion
            #region PAINTING LOCATION
            public enum ScreenList
            {
                Keep_aspect_ratio = 0, Fill_Form
            }
            
            /// <summary>
            /// Starts as Fill_Form (1); Keep_aspect_ratio is 0.
            /// </summary>
            public static ScreenList ScreenShow = ScreenList.Fill_Form;
            public static double douScale_Width = 0.0F;
            public static double douScale_Height = 0.0F;
            public static int infmWidth = 0;
            public static int infmHeight = 0;
            public static DataDisplayMode CoordinateDisplayMode = DataDisplayMode.ListMode;       //Default display mode
            #endregion



            public static enSpinDirection _SpinDirection = enSpinDirection.Normal;

            /// <summary>
            /// Each entry is a pair of bytes; the list starts empty.
            /// </summary>
            public List<System.Collections.Generic.KeyValuePair<byte, byte>> _DebugMessage = new List<System.Collections.Generic.KeyValuePair<byte, byte>>(); //Used to record debug byte B0 & B1
            #region Virtual Button
            /// <summary>
            /// Text starts empty and both points start at (0,0).
            /// </summary>
            public class _VirtualBtn
            {
                public bool bVisible;
                public string Text = "";
                public Point StartPos = new Point();
                public Point EndPos = new Point();
                public int iWidth;
                public int iHeight;
            }
            #endregion
            #endregion
        }

        /// <summary>
        /// Per-device sensor-test state, with static report paths, auto-test switches and shared
        /// settings.
        /// </summary>
        public class SenTest
        {
            public SenTest()
            {
            }

            #region ENUM SensorTest
            /// <summary>
            /// Its one member is 0.
            /// </summary>
            public enum enDefineFunction
            { 
                [Description("000001b")] NodeTest_En
            }


            public enum enSPECFormat
            {
                _Hex, _Double, _String, _Bool, _DataTable
            }

            public enum enSPECShowType
            {
                TextBox = 0, ComboBox, DataTable, Checkbox
            }

            public enum enSPECVisible
            {
                False = 0, True, Setting_Only
            }


            public enum _FPCItem
            {
                SHORT = 0, OPEN
            }

            public enum enPaintingItemGroup
            {
                [Description("Gp 1")] Group1 = 0x01, 
                [Description("Gp 2")] Group2 = 0x02, 
                [Description("Gp 3")] Group3 = 0x03, 
                [Description("Gp 4")] Group4 = 0x04
            }

            /// <summary>
            /// Numbered 0 to 3 to match the UI combobox index. stuLineSetting relies on these
            /// numbers when it reads a direction given as a digit.
            /// </summary>
            public enum enLineDirection  // 20160613 modify sequence for UI combobox index
            {
                [Description("Left to Right")]     LeftToRight = 0, [Description("Top to Bottom")]    TopToBottom,
                [Description("Right to Left")]     RightToLeft,     [Description("Bottom to Top")]    BottomToTop
            }
            #endregion
            #region STRUCT
            /// <summary>
            /// A struct; its arrays and lists have no initializers and stay null until assigned.
            /// </summary>
            public struct TestStatus
            {
                public bool bEnable;
                public bool bTestitemVisible;
                public bool bWriteOriFrame;
                public string Spec_UI_PageName;
                public string[] ReportPageName;
                /*  Report DataTable Row Header Name 
                 *  two elements are set to store 
                 *  two page of Report DataTable.
                 */
                public string[][] RowHeaderName;
                                
                public System.Data.DataTable[] DT_FramDataArr;
                public System.Data.DataTable[] DT_ReportArr;
                public List<Boolean> IsReportNull;
                public List<_SPEC_> SPEC;
                public int iRowIndex;
                public int iResultCnts;
                public int iFailCnts;
                public string strErrCode;
                public string strTestItemName;

                public int inSPEC_Row;
            }

            public struct LineTestSetting
            {
                public string Name;
                public double Spec_Up;
                public double Spec_Low;
                public string strDefaultValue;
                public enSPECFormat ValueFormat;
                public string strDisplayType;
                public enSPECShowType ShowType;
                public enSPECVisible Visible; //Keep Enable, User will set specific VarName to shown or set globalstring SPEC_Visible=True to shown
            }



            public class GridView_Cell
            {
                public enum ResultTable
                {
                    Enable = 0, TestName, SPEC, Status, Processbar, ReportLink
                }

                public string strTotleReult_ErrCode = "";
            }

            /// <summary>
            /// One line-test stroke. The constructor reads a seven-item list in the order group, X,
            /// Y, width, height, direction, ID, and ToString(true) writes the same order back.
            /// </summary>
            public struct stuLineSetting
            {
                public int inID;
                public int inGroup;
                public int inXCoordinate;
                public int inYCoordinate;
                public int inWidth;
                public int inHeight;
                public enLineDirection DirectionRule;

                /// <summary>
                /// Needs at least seven items: indexes 0 to 6 are read, and a shorter list makes
                /// the indexer throw ArgumentOutOfRangeException. Every TryParse leaves 0 in its
                /// field when the text is not a whole number, e.g. "12.5" or "".
                /// </summary>
                public stuLineSetting(List<object> lsbuff)
                {
                    int.TryParse( lsbuff[0].ToString(), out inGroup);
                    int.TryParse( lsbuff[1].ToString(), out inXCoordinate);
                    int.TryParse( lsbuff[2].ToString(), out inYCoordinate);
                    int.TryParse( lsbuff[3].ToString(), out inWidth);
                    int.TryParse( lsbuff[4].ToString(), out inHeight);

                    // Tries the text as a member name first. Enum.IsDefined with a string matches
                    // the exact case, so "RightToLeft" passes but "righttoleft" falls through to
                    // the numeric branch.
                    if (Enum.IsDefined(typeof(GBV.SenTest.enLineDirection), (string)lsbuff[5].ToString())) // wive MyEnum allows ToString instead of string[]
                        DirectionRule = (enLineDirection)System.Enum.Parse(typeof(GBV.SenTest.enLineDirection), (string)lsbuff[5].ToString());
                    else
                    {
                        // Numeric fallback: "2" gives RightToLeft. Enum.ToObject does not
                        // range-check, so "9" stores the undefined value 9, and text that is not a
                        // number stores 0 (LeftToRight).
                        int iDir = 0;
                        int.TryParse(lsbuff[5].ToString(), out iDir); 
                        DirectionRule = (GBV.SenTest.enLineDirection)Enum.ToObject(typeof(GBV.SenTest.enLineDirection), iDir);
                    }

                    // The seventh item supplies the ID, which the ToString overload below writes
                    // last.
                    int.TryParse(lsbuff[6].ToString(), out inID); //選填，查看是否為[,,,,,LTR,TEST_ONLY]
                }

                /// <summary>
                /// With bIncludeID, group 1, X 10, Y 20, width 300, height 5, LeftToRight and ID 3
                /// gives "1,10,20,300,5,LeftToRight,3". The direction is written by name, so it
                /// parses back through the name branch. Without the ID only six fields are written,
                /// and the constructor would need a seventh item to read it back.
                /// </summary>
                public string ToString(bool bIncludeID)
                {
                    if (bIncludeID)
                        return string.Format("{0},{1},{2},{3},{4},{5},{6}", inGroup, inXCoordinate, inYCoordinate, inWidth, inHeight, DirectionRule, inID);
                    else
                        return string.Format("{0},{1},{2},{3},{4},{5}", inGroup, inXCoordinate, inYCoordinate, inWidth, inHeight, DirectionRule);
                }

            }

            #endregion
            
            #region  GlueTest Scripting

            /// <summary>
            /// 此結構應用於代替 BackGroundWork 基於其為Background Work, 因此無法追蹤結果, 目前新增的LineTest會需要用到此function
            /// </summary>
            public struct TestControl
            {
                public string Testitem_Name;
                public GBV.Globe.delScriptFunc delFun; //FileName消除
                public string TableName;               //引用

                /***
                 * Painting => (AssignWithoutClean =>  )_[Param1_1]
                 *SenTest  => (CreateSeverLine=> String_Param1[_id_|_Log_] ) _[Param1_1]_String_Param1[_id_|_Log_] => Format X
                 * WT       => (_[Param1_1]_String_Param1[_id_|_Log_]) or (_[Param1_1]) =>Format O
                 */
                public string strParamter;
                public bool bTestEnable;              //True To Enable , False To 
                /// <summary>
                /// Copies the arguments; delFun is a delegate that takes one string and returns
                /// bool.
                /// </summary>
                public TestControl(string strName, string _TableName, GBV.Globe.delScriptFunc delFun, string strParamter, bool boDefEnable)
                {
                    Testitem_Name = strName;
                    this.delFun = delFun;
                    TableName = _TableName;
                    this.strParamter = strParamter;
                    bTestEnable = boDefEnable;
                }
            }
            #endregion
            
            #region 全域變數
            //Run Discription
            public bool bRunningStatus;
            public bool bDisplayFrameData;
            public bool bReportShowResistance;
            public bool bTestFailStop;
            public bool boCancelFlag;

            /// <summary>
            /// Plain per-device fields with no locking.
            /// </summary>
            public bool boChangeLableInfor;
            public double TotalTestTimeSpand;

            public int BlinkTimer;
            public int iTotalFailCounts;
            public int iMonitorNum = 1;
            public string strBarCodeText = "";
            public DateTime dtEndTime = new DateTime();

            public DateTime dtStartTime = new DateTime();
            public GridView_Cell _GridView_Cell = new GridView_Cell();

            
            /// <summary>
            /// A struct field, so its three counters can be updated in place through this SenTest
            /// instance.
            /// </summary>
            public _ResultStatistics_ AllTestCount = new _ResultStatistics_();

            //Tuning Version
            public bool b_FWVerCheck = true;

            //Line Setting;
            public List<stuLineSetting> lsLineSetting = new List<stuLineSetting>();

            /// <summary>
            /// 從 INI 檔先行讀入各項要檢測的項目，使工具能夠判別目前要檢測的Image
            /// </summary>
            public string strLableInfor = "";
            //Struct
            public List<TestControl> lsTestItemDefine = new List<TestControl>();
            public string INI_ProtocolVersion = "";
            public string strTestItemName = "";
            public string strIC = "";

            public List<string> lsFPC_Warning = new List<string>(); 
            #endregion


            #region 變數及物件
            /// <summary>
            /// Static table shared by every device slot.
            /// </summary>
            public static DataTable DT_SensorTest   = new DataTable();
            public static bool bSettingsChange      = false;
            public static string strFinalReportPath = "";
            public static string strProfilePath     = "";
            public enum StopOption
            {
                RemoveDevice = 0, AddDevice, I2CErr, ForceStop
            }
            public struct MainSetting
            {
                public string strName;
                public string strKey;
                public string strDefault;
                public string strValue;

                public MainSetting(string Name, string Key, string Default, string Vaule)
                {
                    strName = Name;
                    strKey = Key;
                    strDefault = Default;
                    strValue = Vaule;
                }
            }
            //20150930 Master盤測試流程的Switch
            // M108
            public static bool bToolStart_AutoTest      = false;
            /// <summary>
            /// Static switches shared by every slot; all start false.
            /// </summary>
            public static bool bTestAllDone_FailStop    = false;
            public static bool bTestAllDone_PassClose   = false;
            public static bool bTestFinishPwrDown       = false;

            // M103 判斷Jigs Port方向是否正確
            public static List<int> Firmware_Arr = new List<int>();

            /// <summary>
            /// NA is -1, OK 0 and NG 1.
            /// </summary>
            public enum TestResult
            { 
                NA = -1 , OK, NG
            }

            public enum PIDOption
            {
                /// <summary>
                /// ConfirmWrite is 0 and ForceWrite is 1.
                /// </summary>
                ConfirmWrite, ForceWrite
            }
            public struct _ResultStatistics_
            {
                public int iTotalCounts;        //記錄所有測試項目的數目
                public int iPassCounts;         //通過的計數器
                public int iFailCounts;         //失敗計數器
            }
            #endregion
            #region BRIDGE HW RESET
            /// <summary>
            /// When Bridge Hardware Reset is Funciton. Bridge and I2C will be reset. 
            /// And will not enter bootloader and enter to AP mode which will cause 
            /// CheckI2CSendendCmd is fail and return INI file error. This setting
            /// makes sure when an test script uses the Bridge Hardware is executed, 
            /// it will not check the AP mode sending STOPn to INI setting first byte.
            /// 
            /// It also become a special setting in line test, after test item with bridge
            /// Hardware Reset has been executed, all following test items IC have to be
            /// reset and finish bootloader.
            /// 
            /// </summary>
            public static bool bBridge_HW_Reset = false;

            #endregion
            #region REPORT FILE NAME AND PATH 

            public enum ReportFolderRule
            {
                /// <summary>
                /// The values are 0 and 1, while each Description shows the matching single bit:
                /// value n carries 1 shifted left by n, e.g. ResultFolder (1) is 0010b.
                /// </summary>
                [Description("0001b")] DateFolder     = 0,
                [Description("0010b")] ResultFolder   = 1
            }

            public enum ReportFileRule
            {
                /// <summary>
                /// Same rule as ReportFolderRule: enBarcode (2) carries 000100b, which is 1 shifted
                /// left by 2.
                /// </summary>
                [Description("000001b")] enDate     = 0,
                [Description("000010b")] enResult   = 1,
                [Description("000100b")] enBarcode   = 2
            }
            #endregion

            #region SENSOR TEST CURRENT DOMAIN AND MODE
            public enum SensorTestStation
            {
                [Description("Module_Mode")] MODULE = 0,
                [Description("FPC_Mode")]    FPC = 1,
                CELL = 2
            }

            /// <summary>
            /// Defaults to MODULE (0) until assigned.
            /// </summary>
            public SensorTestStation NowStation;

            /// <summary>
            /// Numbered 0 to 3: Button, BarCode, GPIO, I2C.
            /// </summary>
            public enum TriggerMode
            {
                [Description("Button")] Button = 0,
                [Description("BarCode")] BarCode ,  //BarCode Manual Works
                [Description("Auto_Mode(GPIO)")]      GPIO,                    //Auto Test Mode works, when with DUT in
                [Description("Auto_Mode(I2C)")]      I2C                    //Auto Test Mode works, when with DUT in. But trigger by I2C Command
            }
            
            public struct _DefineFunction
            {
                public bool bNodeTest_En;
            }

            public struct _RawGolden_
            {
                public List<string> Value;
                public List<string> MaxValue;
                public List<string> MinValue;
                public List<_DefineFunction> _DefineFunc_;
            }

            /// <summary>
            /// One spec entry; dMax and dMin bound numeric items, while dtValue and the lists hold
            /// table and drawing specs. The reference members stay null until assigned.
            /// </summary>
            public struct _SPEC_
            {
                public string Name;
                public string strDataFormatGroupID;
                public string strDataFormat;
                public enSPECFormat Format;
                public double dMax;
                public double dMin;
                public DataTable dtValue;
                public List<_RawGolden_> lsDataTable_Value;
                public List<LineTestSetting> lsDrawingSpec;
            }



            #endregion
        }

        /// <summary>
        /// All static, shared by every device slot.
        /// </summary>
        public class SenTest_S
        {
            public static bool bRunningStatus = false;
            public static bool bTriggerByBridge = false;
        }

        public class TPConsole 
        {
            /// <summary>
            /// Both strings start empty.
            /// </summary>
            public string strErrorMessage = "";          //儲存Console的錯誤訊息，可寫入CSV檔案
            public string strInforMessage = "";
        }

        /// <summary>
        /// Static connection, firmware-mode and status state for the tool as a whole.
        /// </summary>
        public class TPStudio
        {
            public TPStudio()
            {

            }

            public static int iNetWorkAck;

            /// <summary>
            /// Starts as None (255), which lies outside the 0 to 2 range of the other members.
            /// </summary>
            public static DominInterface Domin_Selected = DominInterface.None;
            public enum DominInterface
            {
                None            = 255,
                Local           = 0,
                Network_C       = 1,
                Network_S       = 2
            }

            public struct _IC_STATUS_
            {
                public FW_MODE MODE;
                public DrariTra.Protocol.PROTOCOL_DEFAULT.CMD_Def.DevObject ObjType;
                public int CRC;
            }

            /// <summary>
            /// Static list of per-IC mode and CRC records; it starts empty.
            /// </summary>
            public static List<_IC_STATUS_> Multi_FWMode = new List<_IC_STATUS_>();
            public static TPStudio.FW_MODE NowDeviceFW_Mode = TPStudio.FW_MODE.UNKNOW_MODE;
            /// <summary>
            /// UNKNOW_MODE (0xFF) is the starting value of NowDeviceFW_Mode. AP_MODE is 0x5A and
            /// BL_MODE 0x55.
            /// </summary>
            public enum FW_MODE
            {
                UNKNOW_MODE = 0xFF,
                AP_MODE = 0x5A,
                BL_MODE = 0x55
            }

            /// <summary>
            /// Starts as Disconnect, the middle member (1).
            /// </summary>
            public static DevStatus NowDevStatus = DevStatus.Disconnect;
            /// <summary>
            /// Playback is 0xFF, set well apart from the device modes 0 to 3.
            /// </summary>
            public enum TouchMode
            {
                NormalMode = 0x00,
                TestMode = 0x01,
                DebugMode = 0x02,
                SuspendMode = 0x03,

                Playback = 0xFF
            }
            public enum TouchMode_UI
            {
                UI_Only = 0,
                CMD_Only = 1,
                CMD_and_UI = 2
            }
            public enum EngineerMode
            {
                _Disable_ = 0x00,
                _Enable_ = 0x01
            };
            public static DomainState TP_LinkDomain = DomainState.Local;
            public enum DomainState
            {
                Local = 0,
                Network = 1
            }

            public enum DevStatus
            {
                DeviceRemove,
                Disconnect,
                Connected
            }

            /// <summary>
            /// Numbered 0 to 3 in the order listed.
            /// </summary>
            public enum TuningPage
            {
                WriteParaPage = 0,
                AutoScanCHPage,
                NoiseFrePage,
                TuningCompare

            }

            #region ENUM FUNCTION
            public struct EnableFlag
            {
                public bool Visible;
                public string ControlBox;
                public Object obj;
            }
            #endregion
        }

        /// <summary>
        /// Tuning-page data types and static tuning state. TuningClass in GBV is the single
        /// instance.
        /// </summary>
        public class TuningVariable
        {
            public enum Format
            {
                HEX = 0, DEC, BIN
            }

            public enum ShowType
            {
                COMBOBOX = 0, TEXTBOX
            }

            public enum Hide
            {
                DISPLAY = 0, HIDE
            }

            /// <summary>
            /// Each value is the field size in bytes: 8 bits is 1, 16 is 2, 32 is 4.
            /// </summary>
            public enum Length
            {
                TOTAL_8_BITS = 1, TOTAL_16_BITS = 2, TOTAL_32_BITS = 4
            }

            public struct TuningParameter
            {
                public string strName;
                public int inOffset;
                public int inLen;

                public ArrayList alValue;

                public uint inMin;
                public uint inMax;

                public string strClassify;
                public string strGroup;
                public Format inFormat;
                public int inShowType;
                public ArrayList inBoxValue;
                public string strFontColor;
                public bool boShare;
                public bool boVisible;
                public string strHint;

                /// <summary>
                /// Copies every argument. The two ArrayList arguments are stored by reference, so
                /// the caller's lists and this struct share contents.
                /// </summary>
                public TuningParameter(string Name, int offset, int Len, ArrayList Value, uint Min,
                                       uint Max, string Classify, string Group, Format Format,
                                       int ShowType, ArrayList BoxValue, string FontColor,
                                       bool Share, bool Visible,  string Hint)
                {
                    strName      = Name;
                    inOffset     = offset;
                    inLen        = Len;
                    alValue      = Value;
                    inMin        = Min;
                    inMax        = Max;
                    strClassify  = Classify;
                    strGroup     = Group;
                    inFormat     = Format;
                    inShowType   = ShowType;
                    inBoxValue   = BoxValue;
                    boShare      = Share;
                    boVisible    = Visible;
                    strFontColor = FontColor;
                    strHint      = Hint;
                }
            }

            public struct XML_DATA
            {
                public string strPageName;
                public int inPageID;
                public int inModeID;
                public uint inStartAddr;
                public List<TuningParameter> lsTuningVar;
            }

            /// <summary>
            /// One-byte placeholder until a full buffer is assigned.
            /// </summary>
            public byte[] iTuningDataOriginal = new byte[1];
            public int s32_Cell_TestTune_Data_Length;

            /// <summary>
            /// Static lists shared by every device; each starts empty.
            /// </summary>
            public static List<XML_DATA> lsXML = new List<XML_DATA>();
            public static List<XML_DATA> lsGroup = new List<XML_DATA>();
            public static List<string> lsXMLGroups = new List<string>();
            public static bool bRunningStatus = false;

            #region OLD TUNNING FUNCTION
            public static int inDummyDataAddr = 0;
            public static int inDummyDataLen = 0;
            public static int inDummyData = 0;
            #endregion 
            #region ENUM TUNING UI
            //Tuning UI

            public static string strFileName = null;
            public static string strTPLPathandFileName = "";
            public static string strTPLPath = "";
            public static string strXmlPath = "";
            public static int inFWSupportModes = 0;
            public static int inFWEnabledMode = 0;
            public static int inFWCurrentMode = 0;
            public static string strTuningVersionTPL = "";
            public static string strTuningVersionHex = "";
            public static bool bFWSupportCRC = false;           // Used on 20XX Style Tooles
            public static bool bReadParams_done = false;

            #endregion
        }

        /// <summary>
        /// Constants are copied into the code that uses them at compile time, so changing these
        /// values needs every user rebuilt.
        /// </summary>
        public static class En_Status
        {
            public const bool _Enable = true;
            public const bool _Disable = false;
        }

        /// <summary>
        /// Backed by int; values 0xA1 to 0xA4.
        /// </summary>
        public enum Head_0XA : int
        {
            BridgeW_0xA1 = 0xA1,
            BridgeR_0xA2 = 0xA2,
            IC_0xA3 = 0xA3,
            BridgeLong_0xA4 = 0xA4
        }

        /// <summary>
        /// 1024 and 2048 bytes, the same sizes as PacketSz_1024 and PacketSz_2048 below.
        /// </summary>
        public const int USB_PACKET_SIZE_1024 = 1024;
        public const int USB_PACKET_SIZE_2048 = 2048;

        /// <summary>
        /// 1024 + 53 is 1077, two above WM_PaintBackToHome (1075), so it does not clash with
        /// WM_MSG.
        /// </summary>
        public enum MSG_TOUCH
        {
            MSG_TOUCH_MCU_Flow = Globe.WM_USER + 53
        }

        public enum TP_Parameter
        {
            PanelInfo
        }

        /// <summary>
        /// _0x0E is written as decimal 14, which equals 0x0E. Each Description holds a pair of
        /// labelled numbers, one for I2C and one for HID.
        /// </summary>
        public enum REPORT_ID
        {           
            [Description("I2C:33,HID:0")]       _0X02 = 0x02,
            [Description("I2C:139,HID:0")]      _0x0E = 14,
            [Description("I2C:1089,HID:0")]     _0X04 = 0x04,
            [Description("I2C:2177,HID:0")]     _0X05 = 0x05,
            [Description("I2C:273,HID:0")]      _0X06 = 0x06,
            [Description("I2C:0,HID:263")]      _0X07 = 0x07,
            [Description("I2C:4096,HID:1031")]  _0x13 = 0x13,
            [Description("I2C:0,HID:2055")]     _0X09 = 0x09,
            [Description("I2C:0,HID:4103")]     _0X0A = 0x0A
        }

        /// <summary>
        /// NoDevice is 0 and the rest count up to Finish at 5. new enDevStatus(), as used for
        /// Globe.DevStatus, is NoDevice.
        /// </summary>
        public enum enDevStatus
        {
            NoDevice        = 0x00,
            HaveDevice,
            Link,
            Wait,
            Running,
            Finish
        }


        public enum enum_SCREEN_INFO
        {
            /// <summary>
            /// Low and High alternate, so each bound takes two consecutive indexes with Low first:
            /// Xmin 0–1, Ymin 2–3, Xmax 4–5, Ymax 6–7.
            /// </summary>
            ScreenINF_Xmin_Low=0,
            ScreenINF_Xmin_High,
            ScreenINF_Ymin_Low,
            ScreenINF_Ymin_High,
            ScreenINF_Xmax_Low,
            ScreenINF_Xmax_High,
            ScreenINF_Ymax_Low,
            ScreenINF_Ymax_High
        }

        /// <summary>
        /// Numbered 0 to 11 in the order listed; the Description texts are display labels.
        /// </summary>
        public enum ParserDefine
        {
            [Description("IC Type")]            IC_Type = 0,
            [Description("Protocol Type")]      Protocol_Type,
            [Description("Sensing Method")]     Sensing_Method,
            [Description("Data Format")]        Data_Format,
            [Description("Over 8 Bits")]        Over_8_Bits,
            [Description("CDC Type")]           CDC_Type,
            [Description("MCU Type")]           MCU_Type,
            [Description("X Channel")]          X_Channel,
            [Description("Y Channel")]          Y_Channel,
            [Description("Key Amounts")]        Key_Amounts,
            [Description("Support HW Key")]     Support_HW_Key,
            [Description("Key Mode")]           Key_Mode
        }

        //RD Header       Tag(2bytes)
        //                Page(1bytes)
        //                Length(2bytes)

        //Checksum        CRC(2bytes)
        //                End Tag(32bytes)

        //WR Header       Tag(2bytes)
        //                Page(1bytes)
        //                Default(1byte)
        public enum TuningData_Magic_Num
        {
            /// <summary>
            /// WR_HeaderSz 4 is the sum of the write header above: Tag 2 + Page 1 + Default 1.
            /// End_Tag_Sz 32 and CRC_Sz 2 also match the sizes listed there.
            /// </summary>
            RD_HeaderSz_V603 = 2,
            RD_HeaderSz_V604 = 6,
            WR_HeaderSz = 4,
            HID_WR_HeaderSz = 10,
            /// <summary>
            /// 0x100 is 256, 0x400 is 1024 and 0x800 is 2048.
            /// </summary>
            PacketSz_256 = 0x100,
            PacketSz_1024 = 0x400,
            PacketSz_2048 = 0x800,
            End_Tag_Sz = 32,
            CRC_Sz = 0x02,
            _16_Align = 16
        }

        /// <summary>
        /// Each value is the version written as hex: v310 = 784 = 0x310, v340 = 832 = 0x340, v600 =
        /// 1536 = 0x600, and v601 to v604 count up from there.
        /// </summary>
        public enum Protocol_Ver
        {
            v310 = 784 ,  //Version  0x310  \       0.0.9.6 版本 以下都不適用此Version
            v340 = 832 ,  //Version  0x340   \ 
            v600 = 1536,  //Version  0x600 \
            v601 = 1537,  //Version  0x601  V = >    0.0.4.0 版本 已經支援此Version
            v602 = 1538,
            v603 = 1539,

            v604 = 1540,  //Version  0x604  V = >    0.0.9.9 版本 已經支援此Version

            /// <summary>
            /// Takes the next number after v604, 1541. v331 is 0x331 (817), and None is 0, the
            /// default of Protocol_Ver.
            /// </summary>
            vUnknow,      //Version Unknow
            v331 = 0x331,
            None = 0
        }


        public enum V6_MCU
        {
            //Same MCU_Series Need to use same Flash Writing method and Self/Mutaul  
            //High Byte => Chang, TC_Series, if another High Byte is changed d, 
            //packet needed to Big Enough 2K Packet Size 
            //Middel Byte => MCU_Series
            //Low Byte Sensing Type or Packet Format

            IC_2520   = 0x2520, //MCU_Series 1 Half19Dop
            /// <summary>
            /// Each value is the IC number written as hex, e.g. IC_2326 = 0x2326.
            /// </summary>
            IC_2521   = 0x2521, //MCU_Series 4 TD4100
            IC_2322   = 0x2322, //MCU_Series 2 Half19Dop
            IC_2323   = 0x2323, //MCU_Series 5 TD4100
            IC_2316   = 0x2316, //MCU_Series 3 TDDI          AA/RC 20150605
            IC_2130   = 0x2130, //MCU_Series 6
            IC_2131   = 0x2131, //MCU_Series 6  DrawLine/AA/FreqSpectrum
            IC_2132   = 0x2132, //MCU_Series 7

            IC_2326   = 0x2326, //MCU_Series 8  DrawLine /AA/FreqSpec/Keys 
        }

        /// <summary>
        /// Same rule as V6_MCU: IC_2510 is 0x2510.
        /// </summary>
        public enum V3_MCU
        {                                           // Packet Transfer Type
            IC_2312   = 0x2312,
            IC_2315   = 0x2315, 

            IC_2510   = 0x2510,                     // AA and two tables of pin mapping and also support cascade, IXBENIX7807F
            IC_2511   = 0x2511,                     // 2312 Digital ,not support cascade //IC_2523 is already out

            IC_2712   = 0x2712
        }

        /// <summary>
        /// Numbered 0 to 7; these members are the keys of Globe.RemoteInformationString.
        /// </summary>
        public enum RemoteInformation
        {
            Tool_Name = 0,
            Tool_Version_Major,
            Tool_Version_Minor,
            Tool_Version_Release,
            Tool_Version_Build,
            Protocol_Version_Major,
            Protocol_Version_Minor,
            Protocol_Version_Release
        }
        #endregion
    }
}
