using System;
using System.Globalization;
using System.Resources;

namespace PenUtils
{
    /// <summary>
    /// Text of the user's language from the string table Languages/Strings (Strings.resx, one
    /// Strings.xx-YY.resx per further language); a language without a table falls back to the
    /// neutral one.
    /// </summary>
    public static class LanguageManager
    {
        private static readonly ResourceManager strings =
            new ResourceManager("PenUtils.Languages.Strings", typeof(LanguageManager).Assembly);

        public static string GetCurrentLanguage()
        {
            return CultureInfo.CurrentUICulture.Name;
        }

        /// <summary>
        /// A key missing from every table gives the key itself.
        /// </summary>
        public static string GetString(string key)
        {
            try
            {
                string text = strings.GetString(key, new CultureInfo(GetCurrentLanguage()));
                if (text != null)
                {
                    return text;
                }
                Logger.LoggerError("No text for key " + key);
            }
            catch (Exception ex)
            {
                Logger.LoggerError(ex.GetType().Name + " thrown while getting text " + key + ", exception message:\n" + ex.Message);
            }
            return key;
        }

        /// <summary>
        /// Arabic, Persian, Hebrew and Urdu are laid out right to left.
        /// </summary>
        public static bool IsArLanguage(string language)
        {
            return language.IndexOf("ar-") != -1 ||
                language.IndexOf("fa-") != -1 ||
                language.IndexOf("iw-") != -1 ||
                language.IndexOf("ur-") != -1;
        }
    }
}
