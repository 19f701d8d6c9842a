using System.Linq;

namespace VelveNia.Utils
{
    /// <summary>
    /// The language code rules of App: locale name to language file name, and the supported list.
    /// </summary>
    internal static class LanguageFormat
    {
        /// <summary>
        /// Empty input or input without a separator gives en_US. "zh-cn" becomes "ZH_CN", then
        /// "zh_CN". "ar-KW" becomes "ar_SA".
        /// </summary>
        public static string FormatLanguage(string language)
        {
            //LocaleName 默认为 en_US
            if (language == string.Empty)
            {
                return "en_US";
            }

            //注册表中读取出来的语言与ini文件中的名称，语言地区部分的大小写不一致
            //例如 注册表中：zh_cn,但ini文件中：zh_CN
            string format = language.Replace('-', '_').ToUpper();

            //确保地区后缀部分大写，语言部分小写，语言地区用下划线隔开  例如：ar_SA
            int pos = format.IndexOf('_');
            if (pos == -1)
            {
                return "en_US";
            }

            // Only the language part is lowered. The suffix keeps its leading underscore and stays
            // upper case.
            string prefix = format.Substring(0, pos).ToLower();
            string suffix = format.Substring(pos);

            format = prefix + suffix;

            //阿拉伯语的各地区统一替换为默认地区后缀。 例如: ar_KW -> ar_SA
            if (format.StartsWith("ar_"))
            {
                format = "ar_SA";
            }

            return format;
        }

        public static bool IsSupportLanguage(string language)
        {
            string suportLanguage = "ar_SA|cs_CZ|da_DK|de_DE|el_GR|en_GB|en_US|es_ES|es_MX|fi_FI|fr_CA|fr_FR|\r\n              it_IT|ja_JP|ko_KR|nb_NO|nl_NL|pl_PL|pt_PT|ru_RU|sv_SE|th_TH|tr_TR|zz_ZX|zh_CN";

            Logger.Debug("VelveNia current langguage" + language, "IsSupportLanguage");

            return suportLanguage.Split('|').Select(item => item.Trim()).Contains(language);
        }
    }
}
