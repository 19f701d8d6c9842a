/*
 * Holds app-wide static state and helpers. GetBridaFenSupportStatus sets the support flags from
 * the native layer, and Language.GetCurrentLanguage sets CurrentLanguage and IsChinese.
 * SetGlobalTitle then reads the localized strings from the resource XML, rewrites their
 * placeholders through HandleStrings and measures text to pick font sizes. The string properties
 * stay null until that sequence has run and SetGlobalTitle has returned true. The remaining
 * helpers inspect open WPF windows and read values through Regist: the version, the algorithm flag
 * and a capture flag parsed from the phone-calling status string.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace PriteRa.Common
{
    class CommonUtils
    {
        public enum Command { DEFAULT, PRIVACY, START };

        public static Command privacyCommand;

        public static string VersionStr { get; set; }

        public static string TitleStr { get; private set; }

        public static string StatementStr { get; private set; }

        public static string ErrorStr { get; private set; }

        public static string SettingTitleStr { get; set; }

        public static string AboutTitleStr { get; set; }

        /// <summary>
        /// Set by Language.GetCurrentLanguage, and true only when the resolved language is zh_CN.
        /// </summary>
        public static bool IsChinese { get; set; }

        public static string UriLanguage { get; set; }

        public static double TabFontSize { get; set; }

        public static double PrivacyTitleFontSize { get; set; }

        /// <summary>
        /// True only when the native support status is 1. SetGlobalTitle uses it to choose between
        /// the regular strings and the SUBSTITUDE title and option strings.
        /// </summary>
        public static bool IsSupportHUAWEISOUND { get; set; }

        public static bool IsSupportFeature { get; set; }

        public static string PrivacyContentStr { get; set; }

        public static string PrivacyContentStrOption { get; set; }

        /// <summary>
        /// Assigned only on the pl_PL path of HandleStrings, so it is null for every other
        /// language.
        /// </summary>
        public static string ReplaceStr { get; set; }

        public static string PrivacyNoticeStr { get; set; }

        public static string PrivacyProtectStr { get; set; }

        public static string PrivacyLinkStr { get; set; }
        public static bool IsOpenMicrophonePage { get; set; }

        public static bool IsCapture { get; set; }
        /// <summary>
        /// Lowest version value for which IsSupportVersion3 reports true.
        /// </summary>
        private const int VERSION_3 = 3;

        /// <summary>
        /// Loads all localized strings from the resource XML and fits the tab and privacy title
        /// fonts. A missing key makes SelectSingleNode return null, so InnerText throws and the
        /// method returns false. Call it after GetBridaFenSupportStatus and
        /// Language.GetCurrentLanguage, because the title, option text and placeholder handling
        /// depend on both.
        /// </summary>
        public static bool SetGlobalTitle(XmlDocument doc)
        {
            Logger.Warn("Set Title", "SetGlobalTitle");
            try
            {
                StatementStr = doc.SelectSingleNode("resources/string[@name='IDS_GALVORIO_SOUND_PRIVACY_TITLE']").InnerText;
                SettingTitleStr = doc.SelectSingleNode("resources/string[@name='IDS_GALVORIO_SOUND_MENU_HEADER_SETTINGS']").InnerText;
                AboutTitleStr = doc.SelectSingleNode("resources/string[@name='IDS_GALVORIO_SOUND_MENU_HEADER_ABOUT']").InnerText;
                PrivacyContentStr = doc.SelectSingleNode("resources/string[@name='IDS_GALVORIO_SOUND_SILENT_SPACE_INTRO_BEGIN']").InnerText;
                PrivacyNoticeStr = doc.SelectSingleNode("resources/string[@name='IDS_GALVORIO_SOUND_PRIVACY_NOTICE_CONTENT']").InnerText;
                PrivacyProtectStr = doc.SelectSingleNode("resources/string[@name='IDS_GALVORIO_SOUND_PRIVACY_PROTECTION_CONTENT']").InnerText;
                PrivacyLinkStr = doc.SelectSingleNode("resources/string[@name='IDS_GALVORIO_SOUND_SILENT_SPACE_INTRO_LINK']").InnerText;
                if (IsSupportHUAWEISOUND)
                {
                    TitleStr = doc.SelectSingleNode("resources/string[@name='IDS_GALVORIO_SOUND_TITLE']").InnerText;
                    PrivacyContentStrOption = doc.SelectSingleNode("resources/string[@name='IDS_GALVORIO_SOUND_SILENT_SPACE_INTRO_OPTION']").InnerText;
                }
                else
                {
                    TitleStr = doc.SelectSingleNode("resources/string[@name='IDS_GALVORIO_SOUND_TITLE_SUBSTITUDE']").InnerText;
                    PrivacyContentStrOption = doc.SelectSingleNode("resources/string[@name='IDS_GALVORIO_SOUND_SUBSTITUDE_SILENT_SPACE_INTRO_OPTION']").InnerText;
                }
                HandleStrings();
                // With no process named HWVEAudioService running, the driver-crash text is chosen.
                // With one or more running, the driver-version text is chosen.
                if (Process.GetProcessesByName("HWVEAudioService").Length == 0)
                {
                    ErrorStr = doc.SelectSingleNode("resources/string[@name='IDS_GALVORIO_SOUND_DRIVER_CRASH_ERROR_CONTENT']").InnerText;
                }
                else
                {
                    ErrorStr = doc.SelectSingleNode("resources/string[@name='IDS_GALVORIO_SOUND_DRIVER_VERSION_ERROR_CONTENT']").InnerText;
                }

                string[] tabStrs = { doc.SelectSingleNode("resources/string[@name='IDS_GALVORIO_SOUND_TAB_SPEAKER']").InnerText,
                    doc.SelectSingleNode("resources/string[@name='IDS_GALVORIO_SOUND_TAB_HEADPHONE']").InnerText,
                    doc.SelectSingleNode("resources/string[@name='IDS_GALVORIO_SOUND_TAB_MICROPHONE']").InnerText };
                // Tries 16 and then 14. If a tab label is wider than 88 at both sizes, the loop
                // stops at 12 and returns 12 without measuring it.
                TabFontSize = SetFontSize(tabStrs, 12, 16, 88);                //最大宽度：152-18-12-34 = 88
                Logger.Debug("TabFontSize = " + TabFontSize, "SetGlobalTitle");

                string[] privacyTitleStrs = { StatementStr };
                // Tries 24, 22, 20 and 18 against 660. If the statement title is too wide at all
                // of them, 16 is returned unmeasured.
                PrivacyTitleFontSize = SetFontSize(privacyTitleStrs, 16, 24, 660);
                Logger.Debug("PrivacyTitleFontSize = " + PrivacyTitleFontSize, "SetGlobalTitle");
            }
            catch (Exception e)
            {
                Logger.Error("Set Title Failed : " + e, "SetGlobalTitle");
                return false;
            }
            if (TitleStr == null || StatementStr == null || ErrorStr == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rewrites placeholders in the loaded strings in place, so it needs TitleStr and the raw
        /// strings already set. Each chain is ordered so that a placeholder renamed to a lower
        /// number is not then consumed by an earlier rule.
        /// </summary>
        private static void HandleStrings()
        {
            // Fills the {0} in the statement title with the product title chosen in
            // SetGlobalTitle.
            StatementStr = StatementStr.Replace("{0}", TitleStr);
            // For Polish, every occurrence of ReplaceStr in the intro becomes {0}, but only its
            // last occurrence in the option text does. If the option text lacks it, LastIndexOf
            // gives -1, Substring throws and SetGlobalTitle returns false.
            if (Language.CurrentLanguage == "pl_PL")
            {
                ReplaceStr = "próbkę głosu";
                string tmpStr = "{0}";
                PrivacyContentStr = PrivacyContentStr.Replace(ReplaceStr, tmpStr);
                int index = PrivacyContentStrOption.LastIndexOf(ReplaceStr);
                PrivacyContentStrOption = PrivacyContentStrOption.Substring(0, index) + tmpStr +
                        PrivacyContentStrOption.Substring(index + ReplaceStr.Length, PrivacyContentStrOption.Length - (index + ReplaceStr.Length));
            }
            // {2} in the intro becomes a line break before the option text (with its {0} renamed
            // to {2}) is appended, so the appended {2} survives as a placeholder.
            PrivacyContentStr = PrivacyContentStr.Replace("{2}", Environment.NewLine);
            PrivacyContentStrOption = PrivacyContentStrOption.Replace("{0}", "{2}");
            PrivacyContentStr += PrivacyContentStrOption;

            // The Arabic branch mirrors the other one but fills numbers with Arabic-Indic digits.
            // In both branches, {0} is filled before {1} is renamed to {0}, otherwise the renamed
            // placeholder would also become a digit. Literal backslash-n sequences become real
            // line breaks.
            if (Language.CurrentLanguage == "ar_SA")
            {
                PrivacyNoticeStr = PrivacyNoticeStr.Replace("{0}", "١");
                PrivacyNoticeStr = PrivacyNoticeStr.Replace("{1}", "{0}");
                PrivacyNoticeStr = PrivacyNoticeStr.Replace("{2}", "٢");
                PrivacyNoticeStr = PrivacyNoticeStr.Replace("{3}", "٣");
                PrivacyNoticeStr = PrivacyNoticeStr.Replace("{4}", "٤");
                PrivacyNoticeStr = PrivacyNoticeStr.Replace("{5}", "٥");
                PrivacyNoticeStr = PrivacyNoticeStr.Replace("\\n", Environment.NewLine);
            }
            else
            {
                PrivacyNoticeStr = PrivacyNoticeStr.Replace("{0}", "1");
                PrivacyNoticeStr = PrivacyNoticeStr.Replace("{1}", "{0}");
                PrivacyNoticeStr = PrivacyNoticeStr.Replace("{2}", "2");
                PrivacyNoticeStr = PrivacyNoticeStr.Replace("{3}", "3");
                PrivacyNoticeStr = PrivacyNoticeStr.Replace("{4}", "4");
                PrivacyNoticeStr = PrivacyNoticeStr.Replace("{5}", "5");
                PrivacyNoticeStr = PrivacyNoticeStr.Replace("\\n", Environment.NewLine);
            }

            // {4} and {5} receive the title first, and only then do {6}, {7} and {8} shift down to
            // {4}, {5} and {6}. Reversing the order would put the title into the shifted
            // placeholders. For example, "{4} and {6}" ends as "<title> and {4}".
            PrivacyProtectStr = PrivacyProtectStr.Replace("{4}", TitleStr);
            PrivacyProtectStr = PrivacyProtectStr.Replace("{5}", TitleStr);
            PrivacyProtectStr = PrivacyProtectStr.Replace("{6}", "{4}");
            PrivacyProtectStr = PrivacyProtectStr.Replace("{7}", "{5}");
            PrivacyProtectStr = PrivacyProtectStr.Replace("{8}", "{6}");
            PrivacyProtectStr = PrivacyProtectStr.Replace("\\n", Environment.NewLine);
        }

        /// <summary>
        /// Reads the native status once and derives both flags. 0 means unsupported, 1 means full
        /// support, and any other value, such as 2, means IsSupportFeature without
        /// IsSupportHUAWEISOUND. This must run before SetGlobalTitle.
        /// </summary>
        public static bool GetBridaFenSupportStatus()
        {
            int status = PriteRaTrans.GetInstance().GetSupportStatus();
            IsSupportFeature = (status != 0);
            IsSupportHUAWEISOUND = (status == 1);
            return IsSupportFeature;
        }

        /// <summary>
        /// Steps down by 2 from max and returns the first size at which every string, measured in
        /// Microsoft YaHei with unlimited space, is no wider than maxWidth. The loop ends once the
        /// size is not above min, and the last value is returned unmeasured. With min 12 and max 15
        /// it tries 15 and 13, then returns 11. When min exceeds max, it returns max.
        /// </summary>
        private static double SetFontSize(string[] strs, double min, double max, double maxWidth)
        {
            if (min > max)
            {
                return max;
            }
            double maxValue = max;
            // WPF elements, including this measuring TextBlock, have to be created on an STA
            // thread.
            TextBlock tmpTextBlock = new TextBlock();
            tmpTextBlock.FontFamily = new System.Windows.Media.FontFamily("Microsoft YaHei");
            for (; maxValue > min; maxValue -= 2)               //字体逐渐减小，增加循环的效率
            {
                bool isFit = true;
                foreach (string str in strs)
                {
                    tmpTextBlock.Text = str;
                    tmpTextBlock.FontSize = maxValue;
                    tmpTextBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    Logger.Debug("DesiredSize = " + tmpTextBlock.DesiredSize.Width, "SetFontSize");
                    if (tmpTextBlock.DesiredSize.Width > maxWidth)
                    {
                        isFit = false;
                    }
                }
                if (isFit)
                {
                    return maxValue;
                }
            }
            return maxValue;
        }

        public static bool IsPageExist(Type type)
        {
            // Compares exact runtime types, so a window of a derived class does not count.
            // Application.Current.Windows must be read on the UI thread.
            foreach (Window window in Application.Current.Windows)
            {
                if (window.GetType() == type)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsSupportVersion3()
        {
            // version starts at 0, so the result is false unless the call writes 3 or more.
            int version = 0;
            Regist.GetCurrentBridaFenVersion(ref version);
            return version >= VERSION_3;
        }

        /// <summary>
        ///     判断是不是通过静噪算法在isolate场景使用
        /// </summary>
        public static bool IsAlgorithmUsing()
        {
            // Only the value 1 counts. The starting 0, or any other value, gives false.
            int uiType = 0;
            Regist.GetCurrentBridaFenIsAlgorithm(ref uiType);
            return uiType == 1;
        }

        /// <summary>
        /// Reads the number after "PreTime:" up to the next comma, or to the end. "PreTime:0,..."
        /// gives false and "PreTime:7,..." gives true.
        /// </summary>
        public static bool GetIsCapture()
        {
            string preTimestr = "PreTime:";
            string str = "";
            Regist.GetCurrentPhoneCallingStatus(ref str);
            if (str.Contains(preTimestr))
            {
                int index = str.IndexOf(preTimestr) + preTimestr.Length;
                // "PreTime:12" has no comma after the marker, so data1 is "12" and the result is
                // true. "PreTime:,x" gives an empty data1, which also differs from "0" and gives
                // true.
                int data1_index = str.Substring(index, str.Length - index).IndexOf(",");
                string data1 = data1_index < 0 ? str.Substring(index) : str.Substring(index, str.Length - index).Substring(0, data1_index);
                return data1 != "0";
            }
            // A status string without the marker is logged as an error and treated as not
            // capturing.
            Logger.Error("GetIsCapture Error", "GetIsCapture");
            return false;
        }
    }
}
