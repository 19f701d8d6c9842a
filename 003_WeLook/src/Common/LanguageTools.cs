using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;

namespace WeLook.Common
{
    /// <summary>
    /// Maps a Windows locale name to one of the bundled dictionaries under Resources/Language and
    /// merges it into the application resources.
    /// </summary>
    class LanguageTools
    {
        /// <summary>
        /// Turns "ll-CC" into "ll_CC". For example, "es-CO" becomes "es-MX" and then "es_MX", and
        /// "ar-EG" becomes "ar_SA". An empty string yields "en_US".
        /// </summary>
        public static string FormatLanguage(string language)
        {
            if (language == string.Empty)
                return "en_US";

            IList<string> supportedLang = new List<string>() {
                "es-UY", "es-GT", "es-EC", "es-CO", "es-CR", "es-DO", "es-NI", "es-PY", "es-PA", "es-CL", "es-HN", "es-BO", "es-PE", "es-SV" };
            // The match is exact and case-sensitive, and it runs before the case is normalized.
            if (supportedLang.Contains(language))
            {
                // replace by es_MX font and resource library
                language = "es-MX";
            }

            language = language.Replace('-', '_').ToUpper();
            int firstIdxOf = language.IndexOf('_');
            // A name without a region, such as "en", falls back to English.
            if (firstIdxOf == -1)
                return "en_US";
            //There is probably an easier way of doing that, but this should be enough
            // Length of both languages should be equal to 2
            string part1 = language.Substring(0, firstIdxOf).ToLower(); // first should be in lowercase
            // This keeps the underscore, so "ES_MX" splits into "es" + "_MX".
            string part2 = language.Substring(firstIdxOf);               // second should be in uppercase 

            language = part1 + part2;

            if (language.StartsWith("ar_")) 
                language = "ar_SA";
            if (language == "ru_KZ")
                language = "ru_RU";

            return language;
        }

        /// <summary>
        /// The loaded name is always a supported one. Properties and App.currentLang store it with
        /// a hyphen, while the file name uses an underscore.
        /// </summary>
        public static void SetLanguage(string language)
        {
            string newLang = FormatLanguage(language);
            if (!IsSupportLanguage(newLang))
                newLang = "en_US"; // default language 
            Application.Current.Properties["currentLang"] = newLang.Replace('_', '-');
            App.currentLang = newLang.Replace('_', '-');
            ResourceDictionary langRd = Application.LoadComponent(new Uri(@"Resources/Language/" + newLang + ".xaml", UriKind.Relative)) as ResourceDictionary;

            // Only one language dictionary stays merged, because the previous one is removed
            // before the new one is added.
            if (App.oldlangRd != null)
            {
                Application.Current.Resources.MergedDictionaries.Remove(App.oldlangRd);
            }

            Application.Current.Resources.MergedDictionaries.Add(langRd);
            App.oldlangRd = langRd;
        }

        public static bool IsSupportLanguage(string language)
        {   
            switch (language)
            {
                case "ar_SA":   //Arabic
                case "cs_CZ":   //Czech
                case "da_DK":   //Danish
                case "nl_NL":   //Netherlands
                case "en_US":   //English
                case "en_GB":   //English
                case "fi_FI":   //Finnish
                case "fr_FR":   //France
                case "fr_CA":   //French(Canada)
                case "de_DE":  //German
                case "el_GR":   //Greek
                case "it_IT":   //Italian
                case "ja_JP":   //japanese
                case "ko_KR":   //korean
                case "zh_CN":   //chinese 
                case "nb_NO":   //norwegian 
                case "pl_PL":   //polish
                case "pt_PT":   //portugal
                case "ru_RU":   //russian
                case "es_ES":   //spanish
                case "es_MX":   //spanish Mexican
                case "sv_SE":   //Swedish 
                case "th_TH":   //Thai
                case "tr_TR":   //turkish 
                case "zz_ZX":   //pseudo language
                    return true;
                default: 
                    return false;
            }
        }
        
        /// <summary>
        /// Returns an empty string when the key is missing, and FormatLanguage maps that to
        /// English.
        /// </summary>
        public static string GetLanguage()
        {
             string lang = string.Empty;

            RegistryKey keyLocalMachine = Registry.CurrentUser;
            RegistryKey key = keyLocalMachine.OpenSubKey(@"Control Panel\International" , true);

            if (null != key)
            {
                lang = Convert.ToString(key.GetValue("LocaleName"));
                key.Close();
            }

            keyLocalMachine.Close();
            return lang;
        }

        public static string GetUnicodeSpace(string value)
        {
            if (value == null)
            {
                return "";
            }
            if (App.currentLang == "nl-NL")
            {
                value = value.ToString().Replace(@"\u200b", "\u200b");
            }

            return value;
        }
        //calling GetResourceValue, when resourceKey not exist, then output default value without null 
        //problem is that possible not good for memory 
        public static object GetResourceValue(object resourceKey)
        {
            // A key missing from the current resources is looked up in a freshly loaded English
            // dictionary. If it is absent there too, an empty string comes back, so callers can
            // use ToString() without a null check.
            if (Application.Current.TryFindResource(resourceKey) == null)
            {
                //init with default language for exceptional case
                ResourceDictionary langRd = Application.LoadComponent(new Uri(@"Resources/Language/en_US.xaml",UriKind.Relative)) as ResourceDictionary;
                if (langRd[resourceKey] == null)
                    return "";
                else
                    return langRd[resourceKey];
            }
            else
            {
                return Application.Current.TryFindResource(resourceKey);
            }
        }
    }
}
