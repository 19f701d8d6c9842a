/*
 * Holds shared state for reading tuning data from device 0, plus the types that describe noise
 * scans and parameter tables. Receive_Tuning_Data is called once per incoming packet and appends
 * its payload to the global GBV.TuningClass.iTuningDataOriginal buffer. m_NowAlreadyReadInx
 * carries the write position from one call to the next. vbSwitchTuningMode is a stub that
 * subclasses replace.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GlobeVariable;
using DrariTra;

namespace DevInterface
{
    //===============================================================================
    /// <summary>
    /// TuningTool base
    /// </summary>
    //===============================================================================
    public class TuningTool
    {
        /// <summary>
        /// Every member here addresses device 0 in the global USB and GBV tables.
        /// </summary>
        protected const int iDev = 0;

        public bool bRunningStatus;
        /// <summary>
        /// Next write position in iTuningDataOriginal; it resets to 0 when the buffer fills.
        /// </summary>
        public int m_NowAlreadyReadInx;
        public int m_write_param_CRC_ret;
        public _NoiseFreDatas_ NoiseFreDatasSine;
        public _NoiseFreDatas_ NoiseFreDatasSWCap;
        public _NoiseFreDatas_ NoiseFreDatasSelf;
        public int iDataTypeCnt;
        public int iFrameNum;
        public int iScanDataRet;
        public bool bNoiseMaxVal;
        public bool bNoiseAvgVal;
        public bool bNoiseFrCnt;

        /// <summary>
        /// The base version changes nothing and reports failure.
        /// </summary>
        public virtual bool vbSwitchTuningMode(byte mode)
        {
            return false;
        }

        public virtual bool Receive_Tuning_Data(byte[] InBuffer)
        {
            int iMaxPacketSize = USBConnect_forTinyTool.iFW_PrePacketSize;

            // A packet is accepted only if its first byte holds the value expected for the
            // interface type. Otherwise nothing is copied and the index stays unchanged.
            if (USBHID.lsMain_USBDevInfo[iDev].stDeviceType == USBHID.DEV_INTERFACE_TYPE.USB_BRIDGE)
            {
                if (InBuffer[0] != 0x05)
                {
                    return false;
                }
            }
            else
            {
                // First throws if no Dev_Item_Tag entry has a HID buffer larger than the packet
                // size.
                USBHID.lsMain_USBDevInfo[iDev].Dev_Item_Tag.First(x => iMaxPacketSize < x.Value.HID_Buff_Size);
                if (InBuffer[0] != 0x03)
                {
                    return false;
                }
            }

            int iReadLength;
            // The last packet of a frame is trimmed to the bytes still missing. Example: a
            // 150-byte buffer with 64-byte packets takes 64, then 64, then 22.
            if (m_NowAlreadyReadInx + iMaxPacketSize <= GBV.TuningClass.iTuningDataOriginal.Length)
            {
                iReadLength = iMaxPacketSize;
            }
            else
            {
                iReadLength = GBV.TuningClass.iTuningDataOriginal.Length - m_NowAlreadyReadInx;
            }

            // The payload starts after a 6-byte header from protocol 0x604 on, and after 2 bytes
            // before that. InBuffer must hold the header plus iReadLength bytes.
            int iDataOffset = (int)GBV.Globe_M[iDev].Protocol_VerNum >= 0x604 ? 6 : 2;
            for (int i = 0; i < iReadLength; i++)
            {
                GBV.TuningClass.iTuningDataOriginal[m_NowAlreadyReadInx + i] = InBuffer[i + iDataOffset];
            }

            m_NowAlreadyReadInx += iReadLength;
            // Wrapping to 0 makes the next accepted packet start a new frame.
            if (m_NowAlreadyReadInx >= GBV.TuningClass.iTuningDataOriginal.Length)
            {
                m_NowAlreadyReadInx = 0;
            }
            return true;
        }

        public class _NoiseFreDatas_
        {
            public int iStartFre;
            public int iEndFre;
            public int iStepFre;
            public int iTotalCount;
            public int iMinSignal;
            public int iSuggestFre;
            public int iSuggestAvg;
            public int iSuggestFrCnt;
            public int iTXPW;
            public List<_NoiseData_> m_listNoiseMaxDatas;
            public List<_NoiseData_> m_listNoiseAvgDatas;
            public List<_NoiseData_> m_listNoiseFrCnt;
            public int[] iMin_Fre = new int[3];
            public int[] iMin_Avg = new int[3];
            public int[] iMin_FrCnt = new int[3];

            public struct _NoiseData_
            {
                public int iFre;
                public int iValue;

                public _NoiseData_(int iFre, int iVaule)
                {
                    this.iFre = iFre;
                    iValue = iVaule;
                }
            }
        }

        public enum DataType
        {
            [Description("Display (SINE)")]
            _SINE_ = 0,
            [Description("Display (SW-Cap)")]
            _SW_Cap_ = 1,
            [Description("Display (SELF)")]
            _SELF_ = 2,
        }

        public enum enPageData
        {
            Pagename = 0,
            PageID = 1,
            ModeID = 2,
            Start_Address = 3,
            Gen = 4,
            Addr = 5,
            Length = 6,
            Data = 7,
        }

        public enum enXML_Basic
        {
            Name = 0,
            AddrOffset = 1,
            BytLen = 2,
            Value = 3,
            Min = 4,
            Max = 5,
            Classify = 6,
            ValueFormat = 7,
            ShowType = 8,
            BoxValue = 9,
            FontColor = 10,
            Share = 11,
            Visible = 12,
            Hint_Eng = 13,
            Hint_Cht = 14,
            Hint_Chs = 15,
            GroupCharacter = 16,
        }
    }
}
