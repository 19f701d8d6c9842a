/*
 * Defines the data model for capacitive readout modes. It holds one record type that bundles a
 * mode's commands, display text and data format, plus the enums that name its values. Several
 * enums are bit-flag sets whose members are powers of two, and the mode enums carry Description
 * attributes that can be read at run time as display text.
 */
using System.ComponentModel;

namespace DevInterface
{
    public class V3_CDC_MODE_Define
    {
        public V3_CDC_MODE_Define()
        {
        }

        public class CDC_Contain
        {
            /// <summary>
            /// Arguments are positional and unboxed in a fixed order of twelve. Index 0 is the int
            /// index, 1 the format text, 2 the mutual type, 3 to 5 the three commands, 6 the data
            /// style, 7 the grid unit, 8 and 9 the mutual resolution and sign, and 10 and 11 the
            /// self resolution and sign. Fewer than twelve items throws IndexOutOfRangeException,
            /// and a wrongly typed item throws InvalidCastException. Extra items are ignored.
            /// </summary>
            public CDC_Contain(params object[] inVars)
            {
                index = (int)inVars[0];
                strCDCFormatText = (string)inVars[1];
                Type_Name = (V3_CDC_MODE_Define.CDC_Type_Mutual)inVars[2];
                Mutual_CDC_Command = (int)inVars[3];
                Self_CDC_Command = (int)inVars[4];
                MutualKey_CDC_Command = (int)inVars[5];
                iCDC_Data_Style = (int)inVars[6];
                CDC_GridData_Unit = (int)inVars[7];
                DATA_Resolution_Mutual = (_DATA_Resolution)inVars[8];
                CDC_Signed_Mutual = (_CDC_Signed)inVars[9];
                DATA_Resolution_Self = (_DATA_Resolution)inVars[10];
                CDC_Signed_Self = (_CDC_Signed)inVars[11];

            }

            /// <summary>
            /// These members up to strCDCFormatText can be set only by the constructor. The
            /// resolution and sign properties below stay publicly writable.
            /// </summary>
            public int Mutual_CDC_Command { get; private set; }
            public int Self_CDC_Command { get; private set; }
            public int MutualKey_CDC_Command { get; private set; }
            public int iCDC_Data_Style { get; private set; }
            public int index { get; private set; }
            public CDC_Type_Mutual Type_Name { get; private set; }
            public string strCDCFormatText { get; private set; }
            public _DATA_Resolution DATA_Resolution_Mutual { get; set; }
            public _CDC_Signed CDC_Signed_Mutual { get; set; }
            public _DATA_Resolution DATA_Resolution_Self { get; set; }
            public _CDC_Signed CDC_Signed_Self { get; set; }
            /// <summary>
            /// This is a public field rather than a property, so any caller can overwrite it after
            /// construction.
            /// </summary>
            public int CDC_GridData_Unit;
        }

        public enum _CDC_Signed
        {
            _Signed = 0,
            _Unsigned = 1
        }

        public enum _DATA_Resolution
        {
            _8_Bits = 0,
            _16_Bits = 1
        }

        /// <summary>
        /// There is no member with value zero, so default(CDC_Type_Mutual) is not one of the named
        /// modes.
        /// </summary>
        public enum CDC_Type_Mutual
        {
            [Description("Mutual Raw Data")]
            TEST_MODE_RAW_BK = 0x0001_00E6,
            [Description("Mutual BG Data")]
            TEST_MODE_BG = 0x0002_00E6,
            [Description("Mutual SignalEnd Data(BG - RAW)")]
            TEST_MODE_SE = 0x0003_00E6,
            [Description("Calibration Data(DAC_P)")]
            TEST_MODE_DAC_P = 0x0020_00E6,
            [Description("Calibration Data(DAC_N)")]
            TEST_MODE_DAC_N = 0x0021_00E6,
            [Description("Mutual All Node")]
            TEST_MODE_ALL_NODE = 0x0B00_E600,
            [Description("Mutual All Node(No BK)")]
            TEST_MODE_ALL_NODE_NBK = 0x0B00_E601,
            [Description("Mutual Open Data")]
            TEST_MODE_OPEN = 0x0C00_E600,
            [Description("Short data")]
            TEST_MODE_SHORT = 0x0C00_E601,
        }

        public enum CDC_Type_Self
        {
            /// <summary>
            /// NONE is zero, so a defaulted value of this type reads as no self mode. The same
            /// holds for CDC_Type_Key.
            /// </summary>
            [Description("None")]
            NONE = 0,
            [Description("Self_TxRx, Mutual Raw Data(BK)")]
            TEST_MODE_RAW_BK_SELF = 0x0004_00E6,
            [Description("Self_TxRx, Mutual BG Data")]
            TEST_MODE_BG_SELF = 0x0005_00E6,
            [Description("Self_TxRx, Mutual SignalEnd Data(BG - RAW)")]
            TEST_MODE_SE_SELF = 0x0006_00E6,
            [Description("Self_TxRx, Calibration Data(DAC_P)")]
            TEST_MODE_DAC_P_SELF = 0x0022_00E6,
            [Description("Self_TxRx, Calibration Data(DAC_N)")]
            TEST_MODE_DAC_N_SELF = 0x0023_00E6,
        }

        public enum CDC_Type_Key
        {
            [Description("None")]
            NONE = 0,
            [Description("Key, Mutual Raw Data(BK)")]
            TEST_MODE_RAW_BK_KEY = 0x0012_00E8,
            [Description("Key, Mutual BG Data")]
            TEST_MODE_BG_KEY = 0x0013_00E8,
            [Description("Key, Mutual SignalEnd Data(BG - RAW)")]
            TEST_MODE_SE_KEY = 0x0014_00E8,
        }

        /// <summary>
        /// The members other than notSupport are distinct powers of two from 1 to 128, so they fit
        /// in one byte as OR-ed flags. For example, RAW_BK, BG and SE together give 1 | 2 | 4 = 7.
        /// </summary>
        public enum DataLengthIndex
        {
            notSupport = 0,
            TEST_MODE_RAW_BK = 1,
            TEST_MODE_BG = 2,
            TEST_MODE_SE = 4,
            TEST_MODE_RAW_BK_SELF = 8,
            TEST_MODE_BG_SELF = 16,
            TEST_MODE_SE_SELF = 32,
            Touch_Key = 64,
            Tuning_Support = 128,
        }

        /// <summary>
        /// These flags use only the low four bits, 1 to 8.
        /// </summary>
        public enum DAC_DataLengthIndex
        {
            notSupport = 0,
            TEST_MODE_DAC_N_SELF = 1,
            TEST_MODE_DAC_N = 2,
            TEST_MODE_DAC_P_SELF = 4,
            TEST_MODE_DAC_P = 8
        }

        /// <summary>
        /// This uses the same bit layout as DataLengthIndex, so one bit position refers to the same
        /// mode in both masks.
        /// </summary>
        public enum Data_SIGN
        {
            notSupport = 0,
            TEST_MODE_RAW_BK = 1,
            TEST_MODE_BG = 2,
            TEST_MODE_SE = 4,
            TEST_MODE_RAW_BK_SELF = 8,
            TEST_MODE_BG_SELF = 16,
            TEST_MODE_SE_SELF = 32,
            Touch_Key = 64,
            Tuning_Support = 128,
        }

        /// <summary>
        /// These flags use the high four bits, 16 to 128. They never overlap DAC_DataLengthIndex,
        /// so both can share one byte.
        /// </summary>
        public enum DAC_Data_SIGN
        {
            TEST_MODE_DAC_N_SELF = 16,
            TEST_MODE_DAC_N = 32,
            TEST_MODE_DAC_P_SELF = 64,
            TEST_MODE_DAC_P = 128
        }

        public enum TEST_MODE_SHORT
        {
            [Description("Short data,X_LK")]
            TEST_MODE_SHORT_X_LK = 0x000900E0,
            [Description("Short data,X_SLK")]
            TEST_MODE_SHORT_X_SLK = 0x000A00E0,
            [Description("Short data,Y_LK")]
            TEST_MODE_SHORT_Y_LK = 0x000900E1,
            [Description("Short data,Y_SLK")]
            TEST_MODE_SHORT_Y_SLK = 0x000A00E1,
        }

    }
}
