/*
 * Switches the display to extend mode through FunctionApi, logs the boolean result and returns it
 * unchanged to the caller.
 */
using Microsoft.Win32;
using LCDUtil.CSharpAdapter;
using LCDUtil;


namespace LCDAssistant
{
    class Handler
    {
        /// <summary>
        /// 设置系统扩展模式
        /// </summary>        
        public static bool SetMonitorExtendMode()
        {
            bool ret = FunctionApi.SetMonitorExtendMode();
            Logger.LoggerInfo("IsAutoRefreshRate SetMonitorExtenDmode,ret =" + ret);
            return ret;
        }
    }
}
