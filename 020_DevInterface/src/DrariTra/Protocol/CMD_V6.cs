/*
 * Extends the default command definitions with two V6 enums: report format numbers 0 to 3, and an
 * ordered list of panel-information entries.
 */
using DevInterface;
using GlobeVariable;


namespace DrariTra.Protocol
{
    public class CMD_V6 : PROTOCOL_DEFAULT.CMD_Def
    {
        //V6
        public enum ReportFormat
        {
            Default = 0,
            Format_1 = 1,
            Format_2 = 2,
            Format_3 = 3,
        }


        /// <summary>
        /// Members take implicit values 0 to 14 in declaration order, so inserting or reordering an
        /// entry shifts the value of every later one.
        /// </summary>
        public enum enum_PANEL_INFO
        {
            PANEL_INF_X_Res_L,
            PANEL_INF_X_Res_H,
            PANEL_INF_Y_Res_L,
            PANEL_INF_Y_Res_H,
            PANEL_INF_AA_XchNum_L,
            PANEL_INF_AA_XchNum_H,
            PANEL_INF_AA_YchNum_L,
            PANEL_INF_AA_YchNum_H,
            MaxFingerPoint,
            TouchKey_Num,
            Chip_Counts,
            MODESWITCH_SUPPORT_MODE,
            Report_Format,
            DieNum,
            BlockNumber,
        };
    }


}
