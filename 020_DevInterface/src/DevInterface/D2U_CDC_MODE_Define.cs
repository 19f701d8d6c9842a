using System;

namespace DevInterface
{
    /// <summary>
    /// Data-style bits of a CDC frame (GBV.CDC.iCDC_Data_Style): the same bits CDCTool tests as
    /// 0x100 (self X), 0x10 (self Y) and 0x1000 (key).
    /// </summary>
    public class D2U_CDC_MODE_Define
    {
        [Flags]
        public enum D2U_DATA_STYLE
        {
            MAIN = 0x01,
            SELF_Y = 0x10,
            SELF_X = 0x100,
            KEY = 0x1000
        }
    }
}
