/*
 * Sends usage reports as a name and a text value through BasicApi.DataReportUpload: the colour
 * field mode's enum name, the white point status, and the eye-protect framework type joined to its
 * status with a colon.
 */
using LCDUtil.CSharpAdapter;

namespace LCDUtil
{
    public class DataReportHelper
    {
        public static void DataReportColorFieldMode(ColorFieldMode mode)
        {
            BasicApi.DataReportUpload("ColorFieldMode", mode.ToString());
        }

        public static void WhitePointEnableReport()
        {
            BasicApi.DataReportUpload("WhitePointEnable", ConfigApi.GetWhitePointStatus(SwitchT.SWITCH_DISABLE).ToString());
        }

        public static void DataReportEyeProtectFramework()
        {
            BasicApi.DataReportUpload("EyeProtectFramework", FeatureManager.GetFrameWorkType() + ":" + ConfigApi.GetEyeProtectStatus(SwitchT.SWITCH_DISABLE));
        }
    }
}
