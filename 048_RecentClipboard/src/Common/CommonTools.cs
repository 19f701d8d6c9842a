/*
 * Static helpers for the clipboard UI. They declare P/Invoke entry points into native libraries
 * for localized number formatting, usage reports, clipboard commands and feature queries, plus
 * Win32 registry calls. They also decide the UI language and look up XAML resources.
 * GetCurrentLanguage reads the user's locale name from the registry, normalizes it with
 * FormatLanguage and checks it with IsSupportLanguage, falling back to en_US whenever a step
 * fails. GetResourceValue uses the running application's resources and falls back to the bundled
 * en_US dictionary.
 */
using System;
using System.Runtime.InteropServices;
using UIControl.Common;
using static RecentClipboard.ConstDefine;

namespace RecentClipboard.Common
{
    public class CommonTools
    {
        /// <summary>
        /// Formats the localized pattern localStr with the integers in nums for the given language
        /// and writes the text into the caller's byte buffer. The one-byte bool return is
        /// marshalled as I1. The caller in TipsMessage passes a 1024-byte array, decodes it as
        /// UTF-16 and cuts it at the first NUL.
        /// </summary>
        [DllImport("MessageCenterICU.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern Boolean GetMultiVarStrForDotnet([MarshalAs(UnmanagedType.LPWStr)] String localStr, Int32[] nums, Int32 numsLength,
            [MarshalAs(UnmanagedType.LPWStr)] String language,
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 1024)] byte[] value, Int32 length = 1024);

        [DllImport("MessageCenterUITrans.dll")]
        public static extern void DataReport([MarshalAs(UnmanagedType.LPStr)] String id, [MarshalAs(UnmanagedType.LPStr)] String msg = "");

        [DllImport("MessageCenterUITrans.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool SendClipboardClear();

        [DllImport("MessageCenterUITrans.dll")]
        public static extern void SendUICloseTips([MarshalAs(UnmanagedType.LPWStr)] string guid);

        /// <summary>
        /// ClipboardVM.SetUIReply calls this after its own local handling, for every reply event it
        /// receives.
        /// </summary>
        [DllImport("MessageCenterUITrans.dll")]
        public static extern void SendClipboardReply(CLIPBOARD_REPLY_EVENT reply_event, [MarshalAs(UnmanagedType.LPWStr)] string para);


        [DllImport("MessageCenterUITrans.dll")]
        public static extern void SendRefreshMessageRequire(UInt32 moduleId);

        [DllImport("MessageCenterUITrans.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool SetClipboardCardStatus(bool add);

        /// <summary>
        /// Fills the caller's byte buffer with the link text. urlLen defaults to 1024, the same as
        /// the marshalled array size.
        /// </summary>
        [DllImport("MessageCenterUITrans.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool GetPrivacyStatementLink([MarshalAs(UnmanagedType.LPArray, SizeConst = 1024)] byte[] url, Int32 urlLen = 1024);

        [DllImport("advapi32.dll")]
        public static extern int RegNotifyChangeKeyValue(IntPtr hKey, bool bWatchSubtree, int dwNotifyFilter, int hEvent, bool fAsynchronus);


        [DllImport("advapi32.dll")]
        public static extern int RegOpenKey(uint hKey, string lpSubKey, ref IntPtr phkResult);


        [DllImport("advapi32.dll")]
        public static extern int RegCloseKey(IntPtr hKey);

        [DllImport("MessageCenterUITrans.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool IsITVersion();

        [DllImport("MessageCenterUITrans.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool IsSupportHistoryClipboard();

        /// <summary>
        /// Resolves the language code from HKCU\Control Panel\International\LocaleName. Every
        /// failure path yields en_US.
        /// </summary>
        public static string GetCurrentLanguage()
        {
            string strLanguage = string.Empty;
            
            Microsoft.Win32.RegistryKey rootKey = Microsoft.Win32.Registry.CurrentUser;
            // Opened writable. If the key is missing, strLanguage stays empty. If the value is
            // missing, the null-conditional gives null. FormatLanguage maps both cases to en_US.
            Microsoft.Win32.RegistryKey key2 = rootKey.OpenSubKey(@"Control Panel\International", true);
            if (key2 != null)
            {
                strLanguage = key2.GetValue("LocaleName")?.ToString();
                key2.Close();
            }
            rootKey.Close();

            strLanguage = FormatLanguage(strLanguage);
            // The locale may be well formed but not in the supported list, for example zh_HANS_CN
            // from zh-Hans-CN. In that case en_US is used.
            if (!IsSupportLanguage(strLanguage))
            {
                strLanguage = "en_US";
            }

            return strLanguage;
        }

        /// <summary>
        /// Turns a locale name into lowercase language plus uppercase remainder joined by
        /// underscore. For example, en-us becomes EN_US and then en_US. A name with no separator,
        /// such as de, returns en_US, and so do null and empty input.
        /// </summary>
        public static string FormatLanguage(string language)
        {
            if (string.IsNullOrEmpty(language))
            {
                return "en_US";
            }

            string tmpLanguage = language.Replace('-', '_').ToUpper();
            int index = tmpLanguage.IndexOf('_');
            if (index == -1)
            {
                return "en_US";
            }

            // suffix keeps the underscore and stays uppercase. For example, PT_BR becomes pt and
            // _BR, giving pt_BR.
            string prefix = tmpLanguage.Substring(0, index).ToLower();
            string suffix = tmpLanguage.Substring(index);
            tmpLanguage = prefix + suffix;

            // Any Arabic region, such as ar_EG, collapses to ar_SA, and ru_KZ becomes ru_RU. Both
            // targets are in the supported list.
            if (tmpLanguage.StartsWith("ar_"))
            {
                tmpLanguage = "ar_SA";
            }
            if (tmpLanguage == "ru_KZ")
            {
                tmpLanguage = "ru_RU";
            }

            return tmpLanguage;
        }

        /// <summary>
        /// Exact, case-sensitive match against the fixed list. Any other string, including null,
        /// returns false.
        /// </summary>
        public static bool IsSupportLanguage(string language)
        {
            switch (language)
            {
                case "zh_CN":
                case "en_US":
                case "en_GB":
                case "fr_CA":
                case "fr_FR":
                case "de_DE":
                case "ja_JP":
                case "it_IT":
                case "es_ES":
                case "es_MX":
                case "nl_NL":
                case "pt_PT":
                case "ru_RU":
                case "cs_CZ":
                case "da_DK":
                case "fi_FI":
                case "nb_NO":
                case "pl_PL":
                case "sv_SE":
                case "tr_TR":
                case "zz_ZX":
                case "ar_SA":
                case "el_GR":
                case "ko_KR":
                case "th_TH":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns the resource from the current application if found. Otherwise it loads
        /// Xaml/en_US.xaml on each miss and returns that entry, or an empty string. This lets
        /// callers such as TipsMessage call ToString on the result.
        /// </summary>
        public static object GetResourceValue(object resourceKey)
        {
            if (System.Windows.Application.Current.TryFindResource(resourceKey) == null)
            {
                System.Windows.ResourceDictionary res = System.Windows.Application.LoadComponent(new Uri("Xaml/en_US.xaml", UriKind.Relative)) as System.Windows.ResourceDictionary;
                if (res != null && res[resourceKey] != null)
                {
                    return res[resourceKey];
                }
                else
                {
                    return "";
                }
            }
            return System.Windows.Application.Current.TryFindResource(resourceKey);
        }
    }
}
