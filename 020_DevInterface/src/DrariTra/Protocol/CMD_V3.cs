/*
 * Extends the base command definitions with a panel-information layout in which each member is a
 * byte position in a panel reply. Values wider than one byte are split into a low entry and a high
 * entry.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace DrariTra.Protocol
{
    public class CMD_V3 : PROTOCOL_DEFAULT.CMD_Def
    {
        public CMD_V3()
        {
        }

        /// <summary>
        /// Members run from 0 to 14 with no gaps. Get_PanelInfo uses the member count (15) as its
        /// reply length, so adding a member lengthens that query.
        /// </summary>
        public enum enum_PANEL_INFO
        {
            PANEL_INF_X_Res_L = 0,
            PANEL_INF_X_Res_H = 1,
            PANEL_INF_Y_Res_L = 2,
            PANEL_INF_Y_Res_H = 3,
            PANEL_INF_AA_XchNum = 4,
            PANEL_INF_AA_YchNum = 5,
            MaxFingerPoint = 6,
            TouchKey_Num = 7,
            TouchKey_Scroll_Max_L = 8,
            TouchKey_Scroll_Max_H = 9,
            Touch_Channel_Y_Start = 10,
            Touch_Channel_Y_End = 11,
            Touch_Channel_X_Start = 12,
            Touch_Channel_X_End = 13,
            MODESWITCH_SUPPORT_MODE = 14
        }
    }
}
