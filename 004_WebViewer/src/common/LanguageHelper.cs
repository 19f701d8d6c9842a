using Microsoft.Win32;

namespace WebViewer.common
{
    class LanguageHelper
    {
        private const string DEFAULT_LANGUAGE = "en-US";

        /// <summary>
        /// The user's LocaleName under HKCU\Control Panel\International (the value the main window
        /// watches), e.g. "zh-CN"; en-US when it is not set.
        /// </summary>
        public static string GetCurrentLanguage()
        {
            string language = string.Empty;
            using (RegistryKey international = Registry.CurrentUser.OpenSubKey(@"Control Panel\International"))
            {
                if (international != null)
                {
                    language = System.Convert.ToString(international.GetValue("LocaleName"));
                }
            }
            return language == string.Empty ? DEFAULT_LANGUAGE : language;
        }

        /// <summary>
        /// The text of the loaded language dictionary under key; null when no dictionary holds it.
        /// </summary>
        public static object GetResourceValue(object key)
        {
            return System.Windows.Application.Current.TryFindResource(key);
        }
    }
}
