/*
 * Keeps a per-device table of named integer variables inside the shared GlobeVariable.GBV.Globe_M
 * entry picked by the constructor's index, and builds command scripts for a bridge and touch
 * device. vfProtocolInit empties that table, registers the Screen names, the PL names and 60
 * numbered register slots at zero, then calls the vfProtocol_Project hook. The virtual vf...
 * builders append rows to a two-column string table and advance a shared row counter; in this
 * class only vfDelay_ms writes a row. vsCMDString turns byte values into comma-separated hex text,
 * vdDecodeCurrent scales raw readings into a current, and PTLDefine holds the command and key
 * numbers.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DrariTra.Protocol
{
    public class IXBENIXProtocol
    {
        /// <summary>
        /// Index of the Globe_M entry that AddVab, RemoveVab, GetVal, SetVal and vfProtocolInit
        /// read and write. The constructor sets it once; the -1 default is never used as an index
        /// by this class unless the constructor fails to run.
        /// </summary>
        private int inDev = -1;

        public int CheckSystemBusy = 80;
        /// <summary>
        /// Codes for script steps. vfDelay_ms writes a member's integer value as decimal text into
        /// column 0 of a script row, so inDelay becomes "6". Renumbering a member changes the text
        /// that is produced.
        /// </summary>
        public enum ScriptName
        {
            inUSBWriteOnly = 0,
            inUSBQuery = 1,
            inUSBQueryRespons = 2,
            inReadThread_En = 3,
            inDecodeMode = 4,
            inReadThread_Dis = 5,
            inDelay = 6,
            inDelegateFunction = 7,
            inUSBWriteAC = 8,
            inUSBAC = 9,
            inUSBCDCData = 10,
        }

        /// <summary>
        /// vfProtocolInit uses only the member names, through Enum.GetNames. Renaming a member
        /// renames the variable it creates; the numeric values play no part there.
        /// </summary>
        public enum Screen
        {
            ScreenInfoXmin = 0,
            ScreenInfoYmin = 1,
            ScreenInfoXmax = 2,
            ScreenInfoYmax = 3,
            AAXmin = 4,
            AAYmin = 5,
            AAXmax = 6,
            AAYmax = 7,
        }



        /// <summary>
        /// Used the same way as Screen: each of the seven member names becomes an upper-cased
        /// variable key with value 0 when vfProtocolInit runs.
        /// </summary>
        public enum PL
        {
            PanelInfoXmax = 0,
            PanelInfoYmax = 1,
            Xchannel_Nu = 2,
            Ychannel_Nu = 3,
            Max_Point = 4,
            TuhKeychaNu = 5,
            TuhKeyScrollmax = 6
        }



        /// <summary>
        /// Only stores the index. It is not range-checked here, so a bad index fails later, at the
        /// first call that touches Globe_M.
        /// </summary>
        public IXBENIXProtocol(int inIndex)
        {
            inDev = inIndex;
        }

        /// <summary>
        /// Rebuilds the variable table from scratch. A derived class that overrides this without
        /// calling the base keeps whatever the table already holds.
        /// </summary>
        public virtual void vfProtocolInit()
        {
            // Clearing must come first because AddVab never overwrites an existing key. Without
            // it, values left from an earlier run would stay in place and the zero starting values
            // below would be ignored.
            GlobeVariable.GBV.Globe_M[inDev].ICMemory.Clear();

            // AddVab upper-cases each name, so ScreenInfoXmin is stored as SCREENINFOXMIN. Later
            // lookups through GetVal or SetVal ignore case for the same reason.
            foreach (string name in Enum.GetNames(typeof(Screen)))
            {
                AddVab(name, 0);
            }

            foreach (string name in Enum.GetNames(typeof(PL)))
            {
                AddVab(name, 0);
            }

            // Creates INICEREGISTDATA_0 through INICEREGISTDATA_59, which is 60 slots, each set to
            // 0.
            for (int i = 0; i < 60; i++)
            {
                AddVab(String.Format("inICERegistData_{0}", i), 0);
            }

            // Runs last, so a derived class sees the base names already registered. If it adds one
            // of those names again, AddVab returns false and the existing zero stays.
            vfProtocol_Project();
        }

        /// <summary>
        /// Empty hook that vfProtocolInit calls after the base variables are registered. Overrides
        /// can add their own variables here.
        /// </summary>
        public virtual void vfProtocol_Project()
        {
        }

        /// <summary>
        /// Empty in this class: the buffer is not read and nothing changes. The decode and painting
        /// hooks below behave the same way until a derived class overrides them.
        /// </summary>
        public virtual void vfDecode(byte[] pBuffer)
        {
        }

        public virtual void vfDrawPaiting()
        {
        }

        protected virtual void vfDecodePainting(byte[] pBuffer)
        {

        }

        public virtual void vfNetworkWriteDecode(byte[] pBuffer)
        {

        }

        /// <summary>
        /// Reads four little-endian 16-bit values from bytes 4 to 11: a raw reading, a zero point,
        /// a reference point and a scale. It maps the raw value linearly between the two points and
        /// divides by 10. A result of 0 means either a real zero or an unmatched header.
        /// </summary>
        public virtual double vdDecodeCurrent(byte[] pBuffer)
        {
            double rNum = 0;
            int RawData = 0;
            int Curr_0mA = 0;
            int Curr_405mA = 0; //High Resolution
            int Curr_50mA = 0;  //Low Resolution

            // Bytes 2 and 3 are read on every call, so the buffer must hold at least 4 bytes. When
            // the header matches, it must hold at least 12 bytes. With bool operands the
            // non-short-circuit & still yields the logical AND.
            if ((pBuffer[2] == 0x0C) & (pBuffer[3] == 0x08))
            {
                // Low byte plus high byte times 256, the value of Math.Pow(2, 8). For example,
                // bytes 0xE8, 0x03 give 232 + 3 * 256 = 1000.
                RawData = (int)(pBuffer[4] + pBuffer[5] * (int)Math.Pow(2, 8));
                Curr_0mA = (int)(pBuffer[6] + pBuffer[7] * (int)Math.Pow(2, 8));
                Curr_405mA = (int)(pBuffer[8] + pBuffer[9] * (int)Math.Pow(2, 8));
                Curr_50mA = (int)(pBuffer[10] + pBuffer[11] * (int)Math.Pow(2, 8));


                // Equal zero and reference points would divide by zero, so rNum stays 0 in that
                // case. The multiply and divide run in int before the /10.0. For example, raw
                // 1001, zero 200, reference 2200 and scale 500 give 801 * 500 / 2000 = 200 (200.25
                // truncated), so the result is 20.0.
                if (Curr_405mA != Curr_0mA)
                    rNum = (RawData - Curr_0mA) * Curr_50mA / (Curr_405mA - Curr_0mA) / 10.0;
            }

            // A raw value below the zero point gives a negative quotient, which is reported as 0.
            if (rNum < 0)
                rNum = 0;

            return rNum;
        }

        /// <summary>
        /// Same linear scaling as the buffer overload, but it takes the four values directly and
        /// uses in10Base as the scale. It returns 0 whenever its guard fails, rather than dividing.
        /// </summary>
        public virtual double vdDecodeCurrent(int inCurr_Now, int inCurr_0mA, int inCurr_45_4mA, int in10Base)
        {
            double rNum = 0;
            // All three must be strictly positive: a reading at or below the zero point, a
            // reference not above zero, or a non-positive base each return 0. For example, now
            // 300, zero 100, reference 500 and base 454 give 200 * 454 / 400 = 227, which is 22.7.
            if ((inCurr_45_4mA - inCurr_0mA > 0) && (inCurr_Now - inCurr_0mA > 0) && (in10Base > 0))
            {
                rNum = (inCurr_Now - inCurr_0mA) * in10Base / (inCurr_45_4mA - inCurr_0mA) / 10.0;
            }
            else
                return 0;

            if (rNum < 0)
                rNum = 0;

            return rNum;
        }



        /// <summary>
        /// Registers a variable with value 0. Names are upper-cased first, so "abc" and "ABC" are
        /// the same key. It returns true only when the key was new; an existing key keeps its value
        /// and the call returns false. A null name throws at ToUpper.
        /// </summary>
        public bool AddVab(string strVab)
        {
            bool rbol = false;
            strVab = strVab.ToUpper();
            if (!GlobeVariable.GBV.Globe_M[inDev].ICMemory.ContainsKey(strVab))
            {
                GlobeVariable.GBV.Globe_M[inDev].ICMemory.Add(strVab, 0);
                rbol = true;
            }
            return rbol;
        }

        /// <summary>
        /// Same as the single-argument form, but stores in32Val. The value is ignored when the name
        /// already exists, so this cannot be used to reset a variable; use SetVal for that.
        /// </summary>
        public bool AddVab(string strVab, int in32Val)
        {
            bool rbol = false;
            strVab = strVab.ToUpper();
            if (!GlobeVariable.GBV.Globe_M[inDev].ICMemory.ContainsKey(strVab))
            {
                GlobeVariable.GBV.Globe_M[inDev].ICMemory.Add(strVab, in32Val);
                rbol = true;
            }
            return rbol;
        }

        /// <summary>
        /// Removing a name that is not present does nothing and reports nothing.
        /// </summary>
        public void RemoveVab(string strVab)
        {
            strVab = strVab.ToUpper();
            if (GlobeVariable.GBV.Globe_M[inDev].ICMemory.ContainsKey(strVab))
            {
                GlobeVariable.GBV.Globe_M[inDev].ICMemory.Remove(strVab);
            }
        }

        /// <summary>
        /// Looks the name up case-insensitively and casts the stored value back to int. A missing
        /// name returns 0, so a caller cannot tell a missing variable from one that holds zero.
        /// </summary>
        public int GetVal(string strVab)
        {
            strVab = strVab.ToUpper();
            if (GlobeVariable.GBV.Globe_M[inDev].ICMemory.ContainsKey(strVab))
            {
                return (int)GlobeVariable.GBV.Globe_M[inDev].ICMemory[strVab];
            }
            return 0;
        }

        /// <summary>
        /// Updates only names that already exist. An unknown name stores nothing and returns false,
        /// so variables must first be registered with AddVab or by vfProtocolInit.
        /// </summary>
        public bool SetVal(string strVab, int in32Val)
        {
            strVab = strVab.ToUpper();
            bool rbol = false;
            if (GlobeVariable.GBV.Globe_M[inDev].ICMemory.ContainsKey(strVab))
            {
                GlobeVariable.GBV.Globe_M[inDev].ICMemory[strVab] = in32Val;
                rbol = true;
            }
            return rbol;
        }


        /// <summary>
        /// Every builder in this group shares one calling convention, shown by vfDelay_ms: write
        /// row inCMDLen of strData, with column 0 holding a ScriptName code and column 1 a
        /// parameter, then increment inCMDLen. The base versions here are empty, add no row and
        /// leave inCMDLen as it was.
        /// </summary>
        public virtual void vfI2CSlave_En(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {

        }

        public virtual void vfI2CSlave_Dis(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {

        }

        public virtual void vfSetI2CAddConfig0(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }

        public virtual void vfSetI2CAddConfig(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }

        public virtual void vfSetI2CTimeConfig(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {

        }

        public virtual void vfCurrentTest_Dis(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }

        public virtual void vfCurrentTest_En(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }

        public virtual void vfWriteStopFlag_Dis(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {

        }

        public virtual void vfWriteStopFlag_En(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {

        }

        public virtual void vfSetIOPower(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }

        public virtual void vfSetSMBHz(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }

        public virtual void vfIntMonitor_Dis(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }

        public virtual void vfIntMonitor_En(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }

        public virtual void vfBridgeStatus(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }

        public virtual void vfGetBridgeVersion(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }
        public virtual void vfGetBridgeHWVersion(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }


        public virtual void vfGetPort0(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }


        public virtual void vfCurrentTest_Qu(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }

        public virtual void vfGetPanelInfo(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }

        public virtual void vfGetScreenInfo(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }

        public virtual void vfGetFirmwareVersion(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }

        public virtual void vfGetInternelFWVersion(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }

        public virtual void vfGetProtocolVersion(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }

        public virtual void vfGetKernelVersion(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }

        /// <summary>
        /// Empty in this class like its neighbours. A caller that relies on a row being added gets
        /// none unless a derived class overrides it.
        /// </summary>
        public virtual void vfIGetI2CCMD_SystemBusy(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }

        public virtual void vfGetDeviceMode(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }

        public virtual void vfGetAllNode_Fast_Data_X(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }

        public virtual void vfGetAllNode_Self_Data(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {

        }

        public virtual void vfSetTPTestMode_En(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }

        public virtual void vfSetTPTestMode_Dis(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }

        public virtual void vfSetAllNodeInitial(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {

        }

        public virtual void vfSetProtocolMode(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }

        public virtual void vfBridgeCDCReset(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }

        public virtual void vfBridgeCDCInit(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }

        public virtual void vfEngineerMode_En(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }

        public virtual void vfEngineerMode_Dis(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }

        public virtual void vfTestMode_En(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }

        public virtual void vfTestMode_Dis(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }

        public virtual void vfSetAckMode_En(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }

        public virtual void vfSetAckMode_Dis(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }

        public virtual void vfSetInterface_I2C(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }

        public virtual void vfStartPainting(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {

        }


        public virtual void vfSetAPMode(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }

        public virtual void vfSetBLMode(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {

        }

        public virtual void vfWriteEnable(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }

        /// <summary>
        /// The only builder in this class that writes a row. strSetParameter is copied as text and
        /// not parsed or checked. strData needs at least inCMDLen + 1 rows and two columns, or the
        /// write throws IndexOutOfRangeException.
        /// </summary>
        public virtual void vfDelay_ms(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
            strData[inCMDLen, 0] = ((int)ScriptName.inDelay).ToString();
            strData[inCMDLen, 1] = strSetParameter;
            // Advancing the counter lets the next builder append after this row. For example, if
            // inCMDLen is 3 and the parameter is "50", row 3 becomes {"6", "50"} and inCMDLen
            // becomes 4.
            inCMDLen++;

        }

        public virtual void vfI2C_GetCodeCheckSum(ref int inCMDLen, ref string[,] strData, string strSetParameter)
        {
        }

        /// <summary>
        /// The overloads from one to nine arguments each print their values as "0x" followed by at
        /// least two upper-case hex digits, joined by commas with no spaces. For example, (0xA3,
        /// 0x10) gives "0xA3,0x10". Values above 0xFF print more digits, such as "0x1FC", and -1
        /// prints as "0xFFFFFFFF".
        /// </summary>
        public string vsCMDString(int inValue0)
        {
            return String.Format("0x{0:X2}", inValue0);
        }

        public string vsCMDString(int inValue0, int inValue1)
        {
            return String.Format("0x{0:X2},0x{1:X2}", inValue0, inValue1);
        }

        public string vsCMDString(int inValue0, int inValue1, int inValue2)
        {
            return String.Format("0x{0:X2},0x{1:X2},0x{2:X2}", inValue0, inValue1, inValue2);
        }

        public string vsCMDString(int inValue0, int inValue1, int inValue2, int inValue3)
        {
            return String.Format("0x{0:X2},0x{1:X2},0x{2:X2},0x{3:X2}", inValue0, inValue1, inValue2, inValue3);
        }

        public string vsCMDString(int inValue0, int inValue1, int inValue2, int inValue3, int inValue4)
        {
            return String.Format("0x{0:X2},0x{1:X2},0x{2:X2},0x{3:X2},0x{4:X2}", inValue0, inValue1, inValue2, inValue3, inValue4);
        }

        public string vsCMDString(int inValue0, int inValue1, int inValue2, int inValue3, int inValue4, int inValue5)
        {
            return String.Format("0x{0:X2},0x{1:X2},0x{2:X2},0x{3:X2},0x{4:X2},0x{5:X2}", inValue0, inValue1, inValue2, inValue3, inValue4, inValue5);
        }

        public string vsCMDString(int inValue0, int inValue1, int inValue2, int inValue3, int inValue4, int inValue5, int inValue6)
        {
            return String.Format("0x{0:X2},0x{1:X2},0x{2:X2},0x{3:X2},0x{4:X2},0x{5:X2},0x{6:X2}", inValue0, inValue1, inValue2, inValue3, inValue4, inValue5, inValue6);
        }

        public string vsCMDString(int inValue0, int inValue1, int inValue2, int inValue3, int inValue4, int inValue5, int inValue6, int inValue7)
        {
            return String.Format("0x{0:X2},0x{1:X2},0x{2:X2},0x{3:X2},0x{4:X2},0x{5:X2},0x{6:X2},0x{7:X2}", inValue0, inValue1, inValue2, inValue3, inValue4, inValue5, inValue6, inValue7);
        }

        public string vsCMDString(int inValue0, int inValue1, int inValue2, int inValue3, int inValue4, int inValue5, int inValue6, int inValue7, int inValue8)
        {
            return String.Format("0x{0:X2},0x{1:X2},0x{2:X2},0x{3:X2},0x{4:X2},0x{5:X2},0x{6:X2},0x{7:X2},0x{8:X2}", inValue0, inValue1, inValue2, inValue3, inValue4, inValue5, inValue6, inValue7, inValue8);
        }

        /// <summary>
        /// Builds two pairs, each a hex value, a comma, a decimal number and a colon. For example,
        /// (0x80, 1, 0x01, 2) gives "0x80,1:0x01,2:". The second and fourth arguments use the D
        /// format, so they print in decimal, not hex.
        /// </summary>
        public string vsCMDString_Q(int inCheckCMD, int inCKLocBit, int inDataLen, int inDLeLocBit)
        {
            return String.Format("0x{0:X2},{1:D}:0x{2:X2},{3:D}:", inCheckCMD, inCKLocBit, inDataLen, inDLeLocBit);
        }

        /// <summary>
        /// Holds the numeric command and key values. Only the fields marked static can be read as
        /// PTLDefine.Name. The rest are instance readonly fields, so code needs a PTLDefine object,
        /// and each object holds its own copies.
        /// </summary>
        public class PTLDefine
        {
            public static readonly int CMD_Default = 0x00;


            public readonly int USBID_Vendor = 0x03;

            public readonly int CMD_SWReset = 0x60;
            public readonly int Key_SWReset = 0xAA;


            public readonly int CMD_ButtonSate = 0xA0;

            public readonly int CMD_Bridge_Write = 0xA1;

            public readonly int CMD_Bridge_Read = 0xA2;

            public static readonly int CMD_USB_ACK = 0xAC;


            public readonly int Key_I2C_Config = 0x01;

            public readonly int Key_I2C_Config0 = 0x00;

            /// <summary>
            /// The B4 to B7 entries come in V1X, V2X and V3X variants, selected by name. B5 is 0x10
            /// in all three, while B4 and B7 differ between variants.
            /// </summary>
            public readonly int Key_I2C_Config0_B4_V1X = 0x09;

            public readonly int Key_I2C_Config0_B4_V2X = 0x01;

            public readonly int Key_I2C_Config0_B4_V3X = 0x1F;

            public readonly int Key_I2C_Config0_B5_V1X = 0x10;

            public readonly int Key_I2C_Config0_B5_V2X = 0x10;

            public readonly int Key_I2C_Config0_B5_V3X = 0x10;

            public readonly int Key_I2C_Config0_B6_CLKMode = 0x81;

            public readonly int Key_I2C_Config0_B6_PollMode = 0x00;

            public readonly int Key_I2C_Config0_B7_V1X = 0x00;

            public readonly int Key_I2C_Config0_B7_V2X = 0x81;

            public readonly int Key_I2C_Config0_B7_V3X = 0x00;

            public readonly int Key_Bridge_Version = 0x02;

            public readonly int Key_Bypass_en = 0x03;

            public readonly int Key_Bypass_dis = 0x04;

            public readonly int Key_I2CSlave_dis = 0x05;

            public readonly int Key_HostDelay = 0x06;

            public readonly int Key_I2CSlave_en = 0x0B;

            /// <summary>
            /// Polling90 and FreeRun are both 0x00, so a stored value of 0 cannot be traced back to
            /// one of the two names.
            /// </summary>
            public readonly int Key_SampleDelay_B3_Default = 0x0A;

            public readonly int Key_SampleDelay_B3_Polling100 = 0x09;

            public readonly int Key_SampleDelay_B3_Polling80 = 0x0C;

            public readonly int Key_SampleDelay_B3_Polling90 = 0x00;

            public readonly int Key_SampleDelay_B3_FreeRun = 0x00;

            /// <summary>
            /// Each value equals in decimal the number in its name: 0x0A is 10, 0x0F is 15 and 0x28
            /// is 40. Default is 0x14, the same as the 20ms entry.
            /// </summary>
            public readonly int Key_WrToRdDelay_B4_Default = 0x14;

            public readonly int Key_WrToRdDelay_B4_10ms = 0x0A;

            public readonly int Key_WrToRdDelay_B4_15ms = 0x0F;

            public readonly int Key_WrToRdDelay_B4_20ms = 0x14;

            public readonly int Key_WrToRdDelay_B4_25ms = 0x19;

            public readonly int Key_WrToRdDelay_B4_30ms = 0x1E;

            public readonly int Key_WrToRdDelay_B4_40ms = 0x28;

            public readonly int Key_IO_Power = 0x0E;

            public readonly int Key_Get_HW_Ver = 0x0F;

            public readonly int Key_SMB_Frequency = 0xFE;

            /// <summary>
            /// Values come in Version0/Version1 pairs with the same suffix. The first value alone
            /// repeats across many names (0x03 appears over twenty times), so only both values
            /// together narrow it to one name.
            /// </summary>
            public static readonly int RDValue_MCUKernelVersion0_Silab349_ = 0x01;
            public static readonly int RDValue_MCUKernelVersion1_Silab349_ = 0x00;
            public static readonly int RDValue_MCUKernelVersion0_Silab381_ = 0x01;
            public static readonly int RDValue_MCUKernelVersion1_Silab381_ = 0x01;
            public static readonly int RDValue_MCUKernelVersion0_Silab342_ = 0x01;
            public static readonly int RDValue_MCUKernelVersion1_Silab342_ = 0x02;
            public static readonly int RDValue_MCUKernelVersion0_M2I_ = 0x03;
            public static readonly int RDValue_MCUKernelVersion1_M2I_ = 0x00;
            public static readonly int RDValue_MCUKernelVersion0_M2J_ = 0x03;
            public static readonly int RDValue_MCUKernelVersion1_M2J_ = 0x01;
            public static readonly int RDValue_MCUKernelVersion0_M2K_ = 0x03;
            public static readonly int RDValue_MCUKernelVersion1_M2K_ = 0x02;
            public static readonly int RDValue_MCUKernelVersion0_M2L_ = 0x03;
            public static readonly int RDValue_MCUKernelVersion1_M2L_ = 0x19;
            public static readonly int RDValue_MCUKernelVersion0_M2V_ = 0x03;
            public static readonly int RDValue_MCUKernelVersion1_M2V_ = 0x20;
            public static readonly int RDValue_MCUKernelVersion0_2201_ = 0x06;
            public static readonly int RDValue_MCUKernelVersion1_2201_ = 0x00;
            public static readonly int RDValue_MCUKernelVersion0_2102S_ = 0x02;
            public static readonly int RDValue_MCUKernelVersion1_2102S_ = 0x00;
            public static readonly int RDValue_MCUKernelVersion0_2103S_ = 0x02;
            public static readonly int RDValue_MCUKernelVersion1_2103S_ = 0x01;
            public static readonly int RDValue_MCUKernelVersion0_2102T_ = 0x02;
            public static readonly int RDValue_MCUKernelVersion1_2102T_ = 0x02;
            public static readonly int RDValue_MCUKernelVersion0_2103T_ = 0x02;
            public static readonly int RDValue_MCUKernelVersion1_2103T_ = 0x03;
            public static readonly int RDValue_MCUKernelVersion0_2111_ = 0x02;
            public static readonly int RDValue_MCUKernelVersion1_2111_ = 0x04;
            public static readonly int RDValue_MCUKernelVersion0_2190_ = 0x02;
            public static readonly int RDValue_MCUKernelVersion1_2190_ = 0x05;
            public static readonly int RDValue_MCUKernelVersion0_2113_BL_ = 0x05;
            public static readonly int RDValue_MCUKernelVersion1_2113_BL_ = 0x00;
            public static readonly int RDValue_MCUKernelVersion0_2113A_ = 0x05;
            public static readonly int RDValue_MCUKernelVersion1_2113A_ = 0x11;
            public static readonly int RDValue_MCUKernelVersion0_2113B_ = 0x05;
            public static readonly int RDValue_MCUKernelVersion1_2113B_ = 0x12;
            public static readonly int RDValue_MCUKernelVersion0_2139_ = 0x05;
            public static readonly int RDValue_MCUKernelVersion1_2139_ = 0x13;
            public static readonly int RDValue_MCUKernelVersion0_2125_ = 0x05;
            public static readonly int RDValue_MCUKernelVersion1_2125_ = 0x14;
            public static readonly int RDValue_MCUKernelVersion0_2839_ = 0x05;
            public static readonly int RDValue_MCUKernelVersion1_2839_ = 0x81;
            public static readonly int RDValue_MCUKernelVersion0_2839G_ = 0x05;
            public static readonly int RDValue_MCUKernelVersion1_2839G_ = 0xC2;
            public static readonly int RDValue_MCUKernelVersion0_2830_ = 0x05;
            public static readonly int RDValue_MCUKernelVersion1_2830_ = 0xC3;
            /// <summary>
            /// This pair (0x03, 0x00) is the same as the _M2I_ pair, so matching on the two values
            /// does not separate those two names.
            /// </summary>
            public static readonly int RDValue_MCUKernelVersion0_2107_ = 0x03;
            public static readonly int RDValue_MCUKernelVersion1_2107_ = 0x00;
            public static readonly int RDValue_MCUKernelVersion0_2107T_ = 0x03;
            public static readonly int RDValue_MCUKernelVersion1_2107T_ = 0x03;
            public static readonly int RDValue_MCUKernelVersion0_2107F_ = 0x03;
            public static readonly int RDValue_MCUKernelVersion1_2107F_ = 0x04;
            public static readonly int RDValue_MCUKernelVersion0_2107U_ = 0x03;
            public static readonly int RDValue_MCUKernelVersion1_2107U_ = 0x05;
            public static readonly int RDValue_MCUKernelVersion0_2150_ = 0x03;
            public static readonly int RDValue_MCUKernelVersion1_2150_ = 0x06;
            public static readonly int RDValue_MCUKernelVersion0_2197_ = 0x03;
            public static readonly int RDValue_MCUKernelVersion1_2197_ = 0x0D;
            public static readonly int RDValue_MCUKernelVersion0_2151_ = 0x03;
            public static readonly int RDValue_MCUKernelVersion1_2151_ = 0x07;
            public static readonly int RDValue_MCUKernelVersion0_2151U_ = 0x03;
            public static readonly int RDValue_MCUKernelVersion1_2151U_ = 0x0C;
            public static readonly int RDValue_MCUKernelVersion0_2645_ = 0x03;
            public static readonly int RDValue_MCUKernelVersion1_2645_ = 0x0E;
            public static readonly int RDValue_MCUKernelVersion0_2645U_ = 0x03;
            public static readonly int RDValue_MCUKernelVersion1_2645U_ = 0x0F;
            public static readonly int RDValue_MCUKernelVersion0_2656_ = 0x03;
            public static readonly int RDValue_MCUKernelVersion1_2656_ = 0x0A;
            public static readonly int RDValue_MCUKernelVersion0_2656U_ = 0x03;
            public static readonly int RDValue_MCUKernelVersion1_2656U_ = 0x10;
            public static readonly int RDValue_MCUKernelVersion0_2303_ = 0x03;
            public static readonly int RDValue_MCUKernelVersion1_2303_ = 0x22;
            public static readonly int RDValue_MCUKernelVersion0_2807_ = 0x03;
            public static readonly int RDValue_MCUKernelVersion1_2807_ = 0x15;
            public static readonly int RDValue_MCUKernelVersion0_2856_ = 0x03;
            public static readonly int RDValue_MCUKernelVersion1_2856_ = 0x17;
            public static readonly int RDValue_MCUKernelVersion0_2108_ = 0x03;
            public static readonly int RDValue_MCUKernelVersion1_2108_ = 0x08;
            public static readonly int RDValue_MCUKernelVersion0_2108U_ = 0x03;
            public static readonly int RDValue_MCUKernelVersion1_2108U_ = 0x09;
            public static readonly int RDValue_MCUKernelVersion0_2108A_ = 0x03;
            public static readonly int RDValue_MCUKernelVersion1_2108A_ = 0x0B;
            public static readonly int RDValue_MCUKernelVersion0_2665_ = 0x03;
            public static readonly int RDValue_MCUKernelVersion1_2665_ = 0x11;
            public static readonly int RDValue_MCUKernelVersion0_2665U_ = 0x03;
            public static readonly int RDValue_MCUKernelVersion1_2665U_ = 0x12;
            public static readonly int RDValue_MCUKernelVersion0_2672_ = 0x03;
            public static readonly int RDValue_MCUKernelVersion1_2672_ = 0x13;
            public static readonly int RDValue_MCUKernelVersion0_2672U_ = 0x03;
            public static readonly int RDValue_MCUKernelVersion1_2672U_ = 0x14;
            public static readonly int RDValue_MCUKernelVersion0_2872_ = 0x03;
            public static readonly int RDValue_MCUKernelVersion1_2872_ = 0x18;
            public static readonly int RDValue_MCUKernelVersion0_2302_ = 0x03;
            public static readonly int RDValue_MCUKernelVersion1_2302_ = 0x21;


            /// <summary>
            /// Values 0x01 to 0x09, one per name, with none repeated.
            /// </summary>
            public static readonly int RDValue_MCUKernel_CDCVersion_2101_ = 0x01;
            public static readonly int RDValue_MCUKernel_CDCVersion_11bit2106_ = 0x02;
            public static readonly int RDValue_MCUKernel_CDCVersion_08bit2106_ = 0x03;
            public static readonly int RDValue_MCUKernel_CDCVersion_10bit2113_ = 0x04;
            public static readonly int RDValue_MCUKernel_CDCVersion_08bit2113_ = 0x05;
            public static readonly int RDValue_MCUKernel_CDCVersion_10bit2301_ = 0x06;
            public static readonly int RDValue_MCUKernel_CDCVersion_08bit2301_ = 0x07;
            public static readonly int RDValue_MCUKernel_CDCVersion_10bit2115_ = 0x08;
            public static readonly int RDValue_MCUKernel_CDCVersion_08bit2115_ = 0x09;

            public readonly int Set_Freq_100K = 0x01;

            public readonly int Set_Freq_200K = 0x02;

            public readonly int Set_Freq_300K = 0x03;

            public readonly int Set_Freq_400K = 0x04;

            public readonly int Key_LEDControl = 0x07;

            /// <summary>
            /// Each mask is the previous one shifted left by one bit. G0 0xFE is seven ones in bits
            /// 1 to 7, and G1 is 0xFE &lt;&lt; 1 = 0x1FC; G7 is 0x7F00, with the ones in bits 8 to
            /// 14.
            /// </summary>
            public readonly int LEDMSG_G0 = 0xFE;
            public readonly int LEDMSG_G1 = 0x01FC;
            public readonly int LEDMSG_G2 = 0x03F8;
            public readonly int LEDMSG_G3 = 0x07F0;
            public readonly int LEDMSG_G4 = 0x0FE0;
            public readonly int LEDMSG_G5 = 0x1FC0;
            public readonly int LEDMSG_G6 = 0x3F80;
            public readonly int LEDMSG_G7 = 0x7F00;

            /// <summary>
            /// Each mask has exactly one bit clear: 0xDF clears bit 5, 0xBF clears bit 6 and 0xEF
            /// clears bit 4. ANDing a byte with one of them zeroes only that bit.
            /// </summary>
            public readonly int LEDMSG_Testing_msk = 0xDF;
            public readonly int LEDMSG_Pass_msk = 0xBF;
            public readonly int LEDMSG_NG_msk = 0xEF;

            /// <summary>
            /// Key_Port3Control has the same value, 0x07, as Key_LEDControl above.
            /// </summary>
            public readonly int Key_Port3Control = 0x07;
            public readonly int Key_Port0Control = 0x08;
            public readonly int Key_Port1Control = 0x09;
            public readonly int Key_Port2Control = 0x0A;


            /// <summary>
            /// Both Low values are 0xFF with one bit cleared, bit 0 for I2CRESET_Low and bit 3 for
            /// TS2_Low. Both High values are 0xFF.
            /// </summary>
            public readonly int I2CRESET_Low = 0xFE;
            public readonly int I2CRESET_High = 0xFF;
            public readonly int TS2_High = 0xFF;
            public readonly int TS2_Low = 0xF7;


            public readonly int Key_I2CWStopControl = 0x12;
            public readonly int I2CWStopControl_En = 0x01;
            public readonly int I2CWStopControl_Dis = 0x00;

            /// <summary>
            /// Same value, 0x60, as CMD_SWReset at the top of this class.
            /// </summary>
            public readonly int CMD_TPSWReset = 0x60;

            public readonly int Key_Program_DataFlash = 0x01;
            public readonly int Key_Program_AP = 0x00;

            public readonly int TP_CMD = 0xA3;
            /// <summary>
            /// TPCMD_TouchInfomation, TPCMD_TouchINF_V2x and TPCMD_TouchINF_V3x all hold 0x10. The
            /// matching _Num fields differ (9, 0x01, 0x1F), so the name chosen decides the count,
            /// not the command byte.
            /// </summary>
            public readonly int TPCMD_TouchInfomation = 0x10;
            public readonly int TouchInfomation_Num = 9;
            public readonly int TPCMD_TouchINF_V2x = 0x10;
            public readonly int TouchINF_V2x_Num = 0x01;
            public readonly int TPCMD_TouchReport_V2x = 0x11;
            public readonly int TouchReport_V2x_Num = 0x05;
            public readonly int TPCMD_TouchINF_V3x = 0x10;
            public readonly int TouchINF_V3x_Num1 = 0x1F;
            public readonly int TPCMD_PanelInformation = 0x20;
            public readonly int PanelInformation_Num = 10;
            public readonly int TPCMD_ScreenInformation = 0x21;
            public readonly int ScreenInformation_Num = 8;
            public readonly int TPCM0_KeyInformation = 0x22;
            public readonly int TPCMD_SleepMode = 0x30;
            public readonly int TPCMD_FWVersion = 0x40;
            public readonly int FWVersion_Num = 4;
            public readonly int TPCMD_VenderID = 0x41;
            public readonly int VenderVersion_Num = 4;
            public readonly int TPCMD_ProtocolVersion = 0x42;
            public readonly int ProtocolVersion_Num = 3;
            public readonly int TPCMD_InternelFWVersion = 0x43;
            public readonly int InternelFWVersion_Num = 4;
            public readonly int TPCMD_GestureModeCheck = 0x52;
            public readonly int Key_GestureMode_En = 0x51;
            public readonly int Key_GestureMode_Dis = 0x50;
            public readonly int GestureModeCheck_Num = 0x01;





            public readonly int TPCMD_MCUKernelVersion = 0x61;
            public readonly int MCUKernelVersion_Num = 5;

            public readonly int TPCMD_SystemBusy = 0x80;
            public readonly int SystemBusy_Num = 0x01;
            public readonly int Key_SystemBusy_Free = 0x50;

            public readonly int TPCMD_BL_AP_ModeCheck = 0xC0;
            public readonly int Key_APMode = 0x5A;
            public readonly int Key_BLMode = 0x55;

            public readonly int TPCMD_BL_SetAPMode = 0xC1;
            public readonly int TPCMD_BL_SetBLMode = 0xC2;

            public readonly int TPCMD_BL_Ctrl = 0xC3;

            public readonly int TPCMD_BL_WriteEnabled = 0xC4;
            public readonly int WriteEn_Num = 0x0A;
            /// <summary>
            /// Key1 0xA5 is the bitwise complement of Key0 0x5A (0101 1010 against 1010 0101). The
            /// calibration keys below use the same pair.
            /// </summary>
            public readonly int Key_BL_WriteEn_Key0 = 0x5A;
            public readonly int Key_BL_WriteEn_Key1 = 0xA5;
            /// <summary>
            /// Each equals 0x80 ORed with the matching Key_Program_ value above: AP 0x00 gives 0x80
            /// and DataFlash 0x01 gives 0x81.
            /// </summary>
            public readonly int Key_INT_Program_AP = 0x80;
            public readonly int Key_INT_Program_DataFlash = 0x81;

            public readonly int TPCMD_BL_ReadData = 0xC5;

            public readonly int TPCMD_BL_ReadFlashSize = 0xC6;

            public readonly int TPCMD_BL_ReadCheckSum = 0xC7;

            public readonly int TPCMD_BL_SetFlashAddress = 0xC8;

            public readonly int TPCMD_Calibration = 0xCC;
            public readonly int Calibration_Num = 0x03;
            public readonly int Key_BL_Calibration_Key0 = 0x5A;
            public readonly int Key_BL_Calibration_Key1 = 0xA5;

            public readonly int TPCMD_CalibrationStatus = 0xCD;
            public readonly int CalibrationSattus_Num = 0x01;
            public readonly int Key_MassCalib = 0x5A;
            public readonly int Key_PWROnCalib = 0xA5;
            public readonly int Key_ReCalibFailed = 0xA1;
            public readonly int Key_CalibFailed = 0xA2;

            public readonly int TPCMD_MassCalibStatusErase = 0xCE;




            /// <summary>
            /// The TPCMDRd_ and Key_ fields with the same suffix share a value (0xE0 to 0xE3 and
            /// 0xE8). 0xE4 and 0xE5 exist only as Key_ fields, and 0xE6 and 0xE7 only as TPCMDRd_
            /// fields.
            /// </summary>
            public readonly int TPCMDRd_AllDriven_Data_X = 0xE0;

            public readonly int TPCMDRd_AllDriven_Data_Y = 0xE1;

            public readonly int TPCMDRd_AllNode_Data_X = 0xE2;

            public readonly int TPCMDRd_AllNode_Data_Y = 0xE3;

            public readonly int TPCMDRd_AllNode_Fast_Data_X = 0xE6;

            public readonly int TPCMDRd_AllNode_Fast_Data_Y = 0xE7;

            public readonly int TPCMDRd_Btn_CDC = 0xE8;

            public readonly int TPCMD_CDC_Initial = 0xEF;

            public readonly int Key_AllDriven_X_Data = 0xE0;

            public readonly int Key_AllDriven_Y_Data = 0xE1;

            public readonly int Key_AllNode_X_Data = 0xE2;

            public readonly int Key_AllNode_Y_Data = 0xE3;

            public readonly int Key_SingleEnded_X_Data = 0xE4;

            public readonly int Key_SingleEnded_Y_Data = 0xE5;

            public readonly int Key_Btn_CDC = 0xE8;



            public readonly int TPCMDWr_TPTestMode = 0xF2;
            public readonly int Key_TPTestMode_En = 0x01;
            public readonly int Key_TPTestMode_Dis = 0x00;

            public readonly int TPCMDWr_AllNodeInitial = 0xF3;

            public readonly int Key_AllNode_NoCalibration_ = 0x00;

            public readonly int Key_AllNode_Normal_Delta_ = 0x01;

            public readonly int Key_AllNode_Normal_RAW_ = 0x02;

            public readonly int Key_AllNode_11bits_Delta_ = 0x03;

            public readonly int Key_AllNode_11bits_RAW_ = 0x04;

            public readonly int Key_AllNode_08bits_Delta_ = 0x05;

            public readonly int Key_AllNode_08bits_RAW_ = 0x06;

            /// <summary>
            /// Same value, 0x06, as Key_AllNode_08bits_RAW_ above.
            /// </summary>
            public readonly int Key_AllNode_Uniformity_ = 0x06;

            public readonly int Key_AllNode_08bits_Type2_RAW_ = 0x0B;
            public readonly int Key_AllDriven_MicroShort_ICOnly_ = 0x09;
            /// <summary>
            /// These delay values are written in decimal (30 and 1000), unlike the hex keys around
            /// them.
            /// </summary>
            public readonly int DelayTime_MicroShort_ICOnly_ = 30;
            public readonly int Key_AllDriven_MicroShort_wLoading_ = 0x0a;
            public readonly int DelayTime_MicroShort_wLoading_ = 1000;
            public readonly int Key_AllNode_08bits_2301_Open_ = 0x0C;
            /// <summary>
            /// Same value, 0x02, as Key_AllNode_Normal_RAW_ and Key_Single_Drive.
            /// </summary>
            public readonly int Key_AllNode_08bits_2115_Open_ = 0x02;

            public readonly int Key_Single_Drive = 0x02;

            public readonly int Key_Multi_Drive = 0x03;

            public readonly int TPCMDWr_ProtocolMode = 0xF4;
            public readonly int ProtocolMode_Num = 0x01;
            public readonly int Key_Protocol_WelroVik = 0x51;
            public readonly int Key_Protocol_Default = 0x50;

            public readonly int TPCMDWr_TPEnhanceTestMode = 0xF5;
            public readonly int TPEnhanceTestMode_Num = 0x01;
            public readonly int Key_INT_High = 0x05;
            public readonly int Key_INT_Low = 0x01;
            public readonly int Key_Leave_Mode = 0x04;



            /// <summary>
            /// USBCMD_TestMode 0xF2, USBCMD_IntMonitor 0xF3 and USBCMD_AckMode 0xF4 repeat
            /// TPCMDWr_TPTestMode, TPCMDWr_AllNodeInitial and TPCMDWr_ProtocolMode, so the byte
            /// alone does not tell those commands apart.
            /// </summary>
            public readonly int USBCMD_EngineerMode = 0xF1;
            public readonly int Key_EngineerMode_En = 0x01;
            public readonly int Key_EngineerMode_Dis = 0x00;

            public readonly int USBCMD_TestMode = 0xF2;
            public readonly int Key_USBTestMode_En = 0x01;
            public readonly int Key_USBTestMode_Dis = 0x00;

            public readonly int USBCMD_IntMonitor = 0xF3;
            public readonly int Key_IntMonitor_En = 0x01;
            public readonly int Key_IntMonitor_Dis = 0x00;
            public readonly int Key_IntMonitor_AC = 0xAD;

            public readonly int USBCMD_AckMode = 0xF4;
            public readonly int Key_AckMode_En = 0x01;
            public readonly int Key_AckMode_Dis = 0x00;
        }
    }
}
