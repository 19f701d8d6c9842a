using System;
using System.ComponentModel;

namespace DevInterface
{
    /// <summary>
    /// Command codes and style records for V6 CDC modes. The numeric enum values are the mode codes
    /// used for each data type.
    /// </summary>
    public class V6_CDC_MODE_Define
    {
        public V6_CDC_MODE_Define() { }

        /// <summary>
        /// Base on the enum of CDC Mode to defined CDC Mutual Type...
        /// </summary>
        public enum CDC_Type_Mutual
        {
            /// <summary>
            /// Mutual Raw Data(Have BK)
            /// </summary>
            [Description("Mutual Raw Data(Have BK)")]
            TEST_MODE_RAW_BK = 1,
            /// <summary>
            /// Mutual Raw Data(No BK)
            /// </summary>
            [Description("Mutual Raw Data(No BK)")]
            TEST_MODE_RAW_NBK = 2,
            /// <summary>
            /// Mutual BG(BackGround) Data(Have BK)
            /// </summary>
            [Description("Mutual BG Data(Have BK)")]
            TEST_MODE_BG_BK = 3,
            /// <summary>
            /// Mutual SignalEnd Data(Have BK, bg - raw)
            /// </summary>
            [Description("Mutual SignalEnd Data(Have BK, bg - raw)")]
            TEST_MODE_SE_BK = 4,
            /// <summary>
            /// Mutual DAC_P Data
            /// </summary>
            [Description("Calibration Data(DAC_P, Mutual)")]
            TEST_MODE_DAC_P = 5,
            /// <summary>
            /// Mutual DAC_N Data
            /// </summary>
            [Description("Calibration Data(DAC_N, Mutual)")]
            TEST_MODE_DAC_N = 6,
            /// <summary>
            /// Mutual P2P Data
            /// </summary>
            [Description("Mutual Raw Data P2P")]
            TEST_MODE_P2P = 7,
            /// <summary>
            /// Mutual Open Data
            /// </summary>
            [Description("Mutual Open Data")]
            TEST_MODE_OPEN = 0x19,
            /// <summary>
            /// Sensor pin (RX/DV TX/XV) short data...
            /// </summary>
            [Description("Sensor pin short data")]
            TEST_MODE_SHORT = 0x1A1B,
        }
        /// <summary>
        /// 根据枚举的CDC Mode 来定义CDC MutualKey sMode类别
        /// </summary>
        public enum CDC_Type_MutualKey
        {
            /// <summary>
            /// NONE
            /// </summary>
            NONE = 0,
            /// <summary>
            /// Mutual Open Data
            /// </summary>
            TEST_MODE_OPEN = 0x18,
            /// <summary>
            /// Mutual Short Data
            /// </summary>
            TEST_MODE_SHORT = 0x1C,
            /// <summary>
            /// Mutual Raw Data(Have BK)
            /// </summary>
            TEST_MODE_RAW_BK = 0x21,
            /// <summary>
            /// Mutual Raw Data(No BK)
            /// </summary>
            TEST_MODE_RAW_NBK = 0x22,
            /// <summary>
            /// Mutual BG(BackGround) Data(Have BK)
            /// </summary>
            TEST_MODE_BG_BK = 0x23,
            /// <summary>
            /// Mutual SignalEnd Data(Have BK, bg - raw)
            /// </summary>
            TEST_MODE_SE_BK = 0x24,
            /// <summary>
            /// Mutual DAC_P Data
            /// </summary>
            TEST_MODE_DAC_P = 0x25,
            /// <summary>
            /// Mutual DAC_N Data
            /// </summary>
            TEST_MODE_DAC_N = 0x26,
        }
        /// <summary>
        /// 根据枚举的CDC Mode 来定义CDC Self sMode类别
        /// </summary>
        public enum CDC_Type_Self
        {
            /// <summary>
            /// NONE
            /// </summary>
            NONE = 0,
            /// <summary>
            /// Self Raw Data(Have BK)
            /// </summary>
            TEST_MODE_RAW_BK = 0x09,
            /// <summary>
            /// Self Raw Data(No BK)
            /// </summary>
            TEST_MODE_RAW_NBK = 0x0a,
            /// <summary>
            /// Self BG(BackGround) Data(Have BK)
            /// </summary>
            TEST_MODE_BG_BK = 0x0b,
            /// <summary>
            /// Self SignalEnd Data(Have BK, bg - raw)
            /// </summary>
            TEST_MODE_SE_BK = 0x0c,
            /// <summary>
            /// Self DAC_P Data
            /// </summary>
            TEST_MODE_DAC_P = 0x0d,
            /// <summary>
            /// Self DAC_N Data
            /// </summary>
            TEST_MODE_DAC_N = 0x0e,
        }
        /// <summary>
        /// 根据枚举的CDC Mode 来定义CDC Self key sMode类别
        /// </summary>
        public enum CDC_Type_SelfKey
        {
            /// <summary>
            /// NONE
            /// </summary>
            NONE = 0,
            /// <summary>
            /// Self Key Raw Data(Have BK)
            /// </summary>
            TEST_MODE_RAW_BK = 0x29,
            /// <summary>
            /// Self Key Raw Data(No BK)
            /// </summary>
            TEST_MODE_RAW_NBK = 0x2A,
            /// <summary>
            /// Self Key BG(BackGround) Data(Have BK)
            /// </summary>
            TEST_MODE_BG_BK = 0x2B,
            /// <summary>
            /// Self Key SignalEnd Data(Have BK, bg - raw)
            /// </summary>
            TEST_MODE_SE_BK = 0x2C,
            /// <summary>
            /// Self Key DAC_P Data
            /// </summary>
            TEST_MODE_DAC_P = 0x2D,
            /// <summary>
            /// Self Key DAC_N Data
            /// </summary>
            TEST_MODE_DAC_N = 0x2E,
        }
        
        /// <summary>
        /// The CDC style for DEBUG mode...
        /// </summary>
        public enum DEBUG_MODE_CDC_Type
        {            
            /// <summary>
            /// Signal Data(BG - Raw, Self + Mutual)
            /// </summary>
            [Description("Signal Data(BG - Raw, Mutual + Self)")]
            SIGNAL_DATA = 0x23
        }
        /// <summary>
        /// The contains of CDC styles...
        /// </summary>
        public class CDC_Contain
        {
            /// <summary>
            /// Constructor of storaged CDC styles...
            /// </summary>
            /// <param name="inVars"></param>
            public CDC_Contain(params Object[] inVars)
            {
                // Arguments are positional and cast without checks, so a wrong order or type
                // throws InvalidCastException. Boxed values must already be int; a byte or short
                // in a slot fails too.
                index= (int)inVars[0];
                strCDCFormatText= (string)inVars[1];
                Type_Name= (CDC_Type_Mutual)inVars[2];
                MutualCDC_CMD= (int)inVars[3];
                SelfCDC_CMD= (int)inVars[4];
                MutualKey_CDC_CMD= (int)inVars[5];
                SelfKey_CDC_CMD= (int)inVars[6];
                iCDC_Data_Style= (int)inVars[7];
                CDC_GridData_Unit = (int)inVars[8];                
            }
            public int index { get; private set; }
            public string strCDCFormatText { get; private set; }
            public CDC_Type_Mutual Type_Name { get; private set; }
            public int MutualCDC_CMD { get; private set; }
            public int SelfCDC_CMD { get; private set; }
            public int MutualKey_CDC_CMD { get; private set; }
            public int SelfKey_CDC_CMD { get; private set; }
            public int iCDC_Data_Style { get; private set; }
            /// <summary>
            /// Unlike the other members, this is a public field and can be changed after
            /// construction.
            /// </summary>
            public int CDC_GridData_Unit;
        }
    }

}
