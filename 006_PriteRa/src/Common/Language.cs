/*
 * Resolves the UI language from the LocaleName value under HKCU\Control Panel\International. The
 * value is normalized to a lowercase language, an underscore and an uppercase remainder, and
 * regional Arabic, Spanish and Russian variants are folded into one locale each. Anything outside
 * the supported list becomes en_US. GetCurrentLanguage stores the result in CurrentLanguage and
 * sets CommonUtils.IsChinese, which the string handling in CommonUtils depends on.
 */
using System;
using System.Linq;

namespace PriteRa.Common
{
    class Language
    {
        public static String CurrentLanguage { get; set; }

        private const String defaultLanguage = "en_US";

        /// <summary>
        ///     获取当前语言类型
        /// </summary>
        public static string GetCurrentLanguage()
        {
            string currentLanguage = string.Empty;
            Microsoft.Win32.RegistryKey currentUser = Microsoft.Win32.Registry.CurrentUser;
            Microsoft.Win32.RegistryKey internationKey = currentUser.OpenSubKey(@"Control Panel\International", true);
            // A missing key leaves the locale empty, which FormatLanguage turns into en_US.
            if (internationKey != null)
            {
                currentLanguage = Convert.ToString(internationKey.GetValue("LocaleName"));
                internationKey.Close();
            }

            currentUser.Close();
            string language = FormatLanguage(currentLanguage);
            if (!IsSupportLanguage(language))
            {
                language = defaultLanguage;
            }
            // 统一替换成PriteRa的格式
            CurrentLanguage = language.Replace('-', '_');
            CommonUtils.IsChinese = (CurrentLanguage == "zh_CN");
            return CurrentLanguage;
        }

        /// <summary>
        ///     格式化语言类型
        /// </summary>
        private static string FormatLanguage(string language)
        {
            if (language == string.Empty)
            {
                return defaultLanguage;
            }
            // 格式化为: 小写-大写。 例如: zh-CN, en-US, ko-KR
            string formatLanguage = (language.Replace('-', '_')).ToUpper();
            int indexOf = formatLanguage.IndexOf('_');
            if (indexOf == -1)
            {
                return defaultLanguage;
            }
            // Only the part before the first underscore is lowercased. "zh-Hans-CN" becomes
            // "zh_HANS_CN" and "en-us" becomes "en_US", while "fr" with no separator falls back to
            // en_US.
            string country = formatLanguage.Substring(0, indexOf).ToLower();
            string area = formatLanguage.Substring(indexOf);
            formatLanguage = country + area;

            // 不同国家共用一种语言
            string strAr = "ar_AE|ar_TD|ar_JO|ar_IQ|ar_YE|ar_SY|ar_TN|ar_SO|ar_SD|ar_001|ar_IL|ar_SS|ar_QA|ar_ER|ar_DJ|" +
                "ar_EG|ar_PS|ar_BH|ar_MA|ar_MR|ar_KW|ar_KM|ar_DZ|ar_OM|ar_LB";
            // Both variant lists are matched by substring, so "ar_EG" maps to "ar_SA" and "es_CL"
            // maps to "es_MX".
            if (strAr.Contains(formatLanguage))
            {
                formatLanguage = "ar_SA";
            }
            string strEs = "es_UY|es_GT|es_EC|es_CO|es_CR|es_DO|es_NI|es_PY|es_PA|es_CL|es_HN|es_BO|es_PE|es_SV";
            if (strEs.Contains(formatLanguage))
            {
                formatLanguage = "es_MX";
            }
            if (formatLanguage == "ru_KZ")
            {
                formatLanguage = "ru_RU";
            }
            return formatLanguage;
        }

        /// <summary>
        ///     根据语言类型获取智音云控的语言类型
        /// </summary>
        private static bool IsSupportLanguage(string language)
        {
            string lanUnited = "ar_SA|cs_CZ|da_DK|de_DE|el_GR|en_GB|en_US|es_ES|es_MX|fi_FI|fr_CA|fr_FR|" +
                "it_IT|ja_JP|ko_KR|nb_NO|nl_NL|pl_PL|pt_PT|ru_RU|sv_SE|th_TH|tr_TR|zz_ZX|zh_CN";

            // Also a substring test on the pipe-joined list. "de_DE" passes, while "de_AT" fails
            // and GetCurrentLanguage falls back to en_US.
            return lanUnited.Contains(language);
        }
    }
}
