/*
 * Reads, applies and saves white-point fine-tuning values for whichever color-field mode is stored
 * as current. Each public method first stamps the value with that mode, and with the active user
 * profile's id when the mode is user-design. Get then reads the value from config, Set sends it to
 * the native layer, and Save writes it to config and reports it.
 */
using LCDUtil.CSharpAdapter;

namespace LCDUtil
{
    public class WhitePointFineTue
    {
        public static WhitePointFineTue instance = null;
        /// <summary>
        /// Resolved once when the type initializes, so the shared UserDesign instance exists before
        /// any method here runs.
        /// </summary>
        private static UserDesign userDesign = UserDesign.Instance();

        public static WhitePointFineTue Instance()
        {
            if (instance == null)
            {
                instance = new WhitePointFineTue();
            }

            return instance;
        }

        public ResultT GetWhitePointFineTueValue(ref WhitePointFineTueValue whitePoint )
        {
            AddModeInfo(ref whitePoint);
            ResultT ret = ConfigApi.GetWhitePointTueValue(ref whitePoint);
            if (ret != ResultT.RET_SUCCESS)
            {
                Logger.LoggerError("Get current mode white point value fail");                
            }

            return ret;
        }

        public ResultT SetWhitePointFineTueValue(ref WhitePointFineTueValue whitePoint)
        {
            AddModeInfo(ref whitePoint);
            ResultT ret = FunctionApi.WhitePointFineTue(ref whitePoint);
            if (ret != ResultT.RET_SUCCESS)
            {
                Logger.LoggerError("Set current mode white point value fail");
            }

            return ret;
        }

        public ResultT SaveWhitePointFineTueValue(ref WhitePointFineTueValue whitePoint)
        {
            AddModeInfo(ref whitePoint);
            ResultT ret = ConfigApi.SetWhitePointTueValue(ref whitePoint);
            if (ret != ResultT.RET_SUCCESS)
            {
                Logger.LoggerError("Save current mode white point value fail");
                return ret;
            }

            DataReportHelper.WhitePointEnableReport();

            return ret;
        }

        private void AddModeInfo(ref WhitePointFineTueValue whitePoint)
        {
            // The id is filled in only for the user-design mode, looked up from the profile name
            // stored in the registry. In other modes it keeps whatever the caller passed.
            if (ConfigApi.GetColorFieldCurrentMode(ColorFieldMode.DEFAULT_MODE) == ColorFieldMode.USRDESIGN_MODE)
            {
                string currentModeName = userDesign.GetCurrentUsrMode();
                whitePoint.id = userDesign.GetIdByModeName(currentModeName);
            }

            whitePoint.mode = ConfigApi.GetColorFieldCurrentMode(ColorFieldMode.DEFAULT_MODE);
        }
    }
}
