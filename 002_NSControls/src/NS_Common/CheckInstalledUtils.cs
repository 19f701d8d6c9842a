/*
 * Reads the install_path value under SOFTWARE\PCSearch in the current user's registry hive, either
 * to report whether it is set or to return it.
 */
using Microsoft.Win32;
using System.Windows.Forms;
using NS_CardTools;

namespace NS_Common
{
    public class CheckInstalledUtils
    {
        public static bool CheckPCSearchInstalled()
        {
            string inteSetBoxPath = "SOFTWARE\\PCSearch";
            string strDir = string.Empty;
            try
            {
                RegistryKey threeDview = Registry.CurrentUser.OpenSubKey(inteSetBoxPath);
                if (threeDview != null)
                {
                    // If the key exists but has no install_path value, GetValue returns null and
                    // ToString throws, which lands in the catch block and yields false.
                    strDir = threeDview.GetValue("install_path").ToString();
                    threeDview.Close();
                }

                if (!string.IsNullOrEmpty(strDir))
                {
                    return true;
                }

                return false;
            }
            catch
            {
                Log.sm_log.Error("CheckPCSearchInstalled exception occurred.");
                return false;
            }
        }

        public static string GetPCSearchInstallpath()
        {
            string inteSetBoxPath = "SOFTWARE\\PCSearch";
            string strDir = string.Empty;
            try
            {
                RegistryKey threeDview = Registry.CurrentUser.OpenSubKey(inteSetBoxPath);
                if (threeDview != null)
                {
                    // Any failure here is logged and swallowed, so callers receive an empty string
                    // both when the key is absent and when reading it fails.
                    strDir = threeDview.GetValue("install_path").ToString();
                    threeDview.Close();
                }
            }
            catch
            {
                Log.sm_log.Error("GetPCSearchInstallpath exception occurred.");
            }

            return strDir;
        }
    }
}
