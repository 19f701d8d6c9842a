/*
 * Ends every running process named MonitorManage, matched by process name without extension. If
 * none is running, nothing happens.
 */
using System.Diagnostics;

namespace LCDUtil.Tools
{
    public class MonitorManageProcess
    {
        private const string MONITOR_MANAGE = "MonitorManage";
        public static void Kill()
        {
            Process[] processes = System.Diagnostics.Process.GetProcessesByName(MONITOR_MANAGE);
            if (processes != null )
            {
                foreach(Process process in processes)
                {
                    process.Kill();
                }
            }
        }
    }
}
