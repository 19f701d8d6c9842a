/*
 * Reports whether the pallet process is running; when it is not, launches the executable from the
 * StartUri folder, so false means the process was either just started or not found.
 */
using System.Configuration;
using System.Diagnostics;
using System.IO;

namespace LCD_Service
{
    public class CheckPalletIsRun
    {
        private static readonly string palletName = "MonitorManageStart";

        public static bool PalletIsRun()
        {
            if (Process.GetProcessesByName(palletName).Length > 0)
            {
                Log.Write("CheckPalletIsRun", palletName + " is running");
                return true;
            }

            // With StartUri unset, the path is just the file name, resolved against the working
            // directory.
            string palletPath = Path.Combine(ConfigurationManager.AppSettings["StartUri"] ?? "", palletName + ".exe");
            if (!File.Exists(palletPath))
            {
                Log.Write("CheckPalletIsRun", palletPath + " is not exist");
                return false;
            }

            Process.Start(palletPath);
            Log.Write("CheckPalletIsRun", palletName + " started");
            return false;
        }
    }
}
