/*
 * Checks whether a registry key under HKLM exists with an "installed" value, and opens the given
 * URL or command through Process.Start only when that check passes. Any exception during the check
 * is logged and treated as not installed.
 */
using Logger = BelvaRel.Util.Logger;
using System.Diagnostics;
using Microsoft.Win32;

namespace OobeMain.Common.personalcenter
{

    internal class PersonalCenterUtil
    {
        /// <summary>
        /// judge Personal Center Is Installed
        /// </summary>
        /// <returns></returns>
        internal static bool IsPersonalCenterInstalled()
        {

            try
            {
                var hkmlKey = Registry.LocalMachine;
                var personMachineKey = hkmlKey.OpenSubKey("SOFTWARE\\Galvorio\\Personal Center", false);

                if (personMachineKey == null)
                {
                    hkmlKey.Close();
                    Logger.Error("[win11OOBE] - OpenPersonalCenter Exception: Path is not exists.");
                    return false;
                }

                // Only the presence of the value is checked, so a value of 0 still counts as
                // installed.
                if (personMachineKey.GetValue("installed") == null)
                {
                    personMachineKey.Close();
                    hkmlKey.Close();
                    Logger.Error("[win11OOBE] - OpenPersonalCenter Exception: Key is not exists.");
                    return false;
                }

                personMachineKey.Close();
                hkmlKey.Close();

            }
            catch
            {
                // Exceptions while opening or reading the key, such as access denial, end here and
                // give false.
                Logger.Error("[win11OOBE] - OpenPersonalCenter Error.");
                return false;
            }

            return true;
        }

        internal static void OpenPersonalCenter(string personalCenterOpenUrl)
        {
            if (IsPersonalCenterInstalled())
            {
                // Process.Start hands the string to the shell, so it can be a URL or a program
                // path.
                Process.Start(personalCenterOpenUrl);
            }
        }
    }

    /// <summary>
    /// Plain data holder pairing a message text with an icon URL.
    /// </summary>
    public class FunctionInfo
    {
        /// <summary>
        /// 提示信息
        /// </summary>
        public string Content { get; set; }
        
        /// <summary>
        /// 图标URL
        /// </summary>
        public string Icon { get; set; }
    }
}
