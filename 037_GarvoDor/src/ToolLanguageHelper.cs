/*
 * Looks up translated text by node name in an XML resource embedded in a DLL that sits beside the
 * running executable. GetNodeName gets the language from the user's Windows locale through
 * GetCurrentLanguage and FormatLanguage. It loads the matching embedded XML once per DLL name and
 * caches it in resourceMap. It then searches the children of the resources element by their name
 * attribute. A missing resource or name yields an empty string.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Xml;
namespace GarvoDor
{
    public class ToolLanguageHelper
    {
        /// <summary>
        /// Static cache keyed by DLL name. An entry is added only after its resource loads, so a
        /// lookup that fails is retried on the next call.
        /// </summary>
        private static Dictionary<string, XmlDocument> resourceMap
            = new Dictionary<string, XmlDocument>();//dll和资源文件的Map

        /// <summary>
        /// 获取节点名称的多语言翻译
        /// </summary>
        /// <param name="NodeName">节点名称</param>
        /// <returns>返回对应的节点信息</returns>
        public static string GetNodeName(string DllName, string NodeName) {
            if (resourceMap.ContainsKey(DllName))
            {
                return GetTextFromXmlDoc(resourceMap[DllName], NodeName);
            }
            else
            {

                // The language and the DLL are resolved only on a cache miss, so a cached DLL
                // keeps the language chosen when it was first loaded.
                string language = GetCurrentLanguage();
                string str = Process.GetCurrentProcess().MainModule.FileName;
                // Cuts the executable path back to its folder, so dir\app.exe becomes dir and the
                // DLL is looked for next to the executable.
                str = str.Substring(0, str.LastIndexOf("\\"));
                string fileName = str + "\\" + DllName + ".dll";
                Assembly assembly = Assembly.LoadFrom(fileName);
                if (string.IsNullOrWhiteSpace(DllName) || string.IsNullOrWhiteSpace(language))
                {
                    return "";
                }

                // Example: DllName Tools with language de_DE gives the resource name
                // Tools.Language.de_DE.xml.
                string fullResourceName = DllName + ".Language." + language + ".xml";
                Stream resourceStream = assembly.GetManifestResourceStream(fullResourceName);
                if (resourceStream == null)
                {
                    return "";
                }
                XmlDocument doc = new XmlDocument();
                // With no resolver, external entities and DTDs are not fetched during loading.
                doc.XmlResolver = null;
                doc.Load(resourceStream);
                resourceMap.Add(DllName, doc);
                return GetTextFromXmlDoc(doc, NodeName);
            }
        }


        private static string GetCurrentLanguage()
        {

            string languageLocal = string.Empty;
            RegistryKey localMchine = Registry.CurrentUser;
            // Reads LocaleName, such as de-DE. If the key is missing, the empty string makes
            // FormatLanguage return en_US.
            RegistryKey nodeLocalMchine2 = localMchine.OpenSubKey(@"Control Panel\International", true);
            if (nodeLocalMchine2 != null)
            {
                languageLocal = Convert.ToString(nodeLocalMchine2.GetValue("LocaleName"));
                nodeLocalMchine2.Close();
            }
            localMchine.Close();
            string language = FormatLanguage(languageLocal);
            if (IsSupportLanguage(language) == false)
            {
                language = "en_US";
            }
            return language;
        }


        private static bool IsSupportLanguage(string language)
        {
            string SupportLanguage = @"ar_SA|cs_CZ|da_DK|de_DE|el_GR|en_GB|en_US|es_ES|es_MX|fi_FI|fr_CA|fr_FR|
                it_IT|ja_JP|ko_KR|nb_NO|nl_NL|pl_PL|pt_PT|ru_RU|sv_SE|th_TH|tr_TR|zz_ZX|zh_CN";
            // This is a substring test on the pipe-separated list, so any text that appears inside
            // the list counts as supported.
            return SupportLanguage.Contains(language);
        }

        private static string FormatLanguage(string language)
        {
            if (language == string.Empty)
            {
                return "en_US";
            }

            IList<string> list = new List<string>
            {
                // 很奇怪的语言区域
                "es-UY", "es-GT", "es-EC", "es-CO", "es-CR", "es-DO", "es-NI", "es-PY", "es-PA", "es-CL",
                "es-HN", "es-BO", "es-PE", "es-SV"
            };

            // The listed Spanish regions share es-MX, so es-CL ends up as es_MX.
            if (list.Contains(language))
            {
                language = "es-MX"; // 对应首选语言es-MX
            }

            // Trace for de-de: it becomes DE_DE, then the part before the first underscore is
            // lowercased, giving de_DE.
            string formatLanguage = language.Replace('-', '_').ToUpper();
            int length = formatLanguage.IndexOf('_');
            // A locale with no region part, such as de, falls back to en_US.
            if (length == -1)
            {
                return "en_US";
            }

            string lang = formatLanguage.Substring(0, length).ToLower();
            string loc = formatLanguage.Substring(length);
            formatLanguage = lang + loc;

            // sa|sy|ae|bh|dz|eg|iq|jo|kw|lb|ly|ma|om|qa|sa|sy|tn|ye
            if (formatLanguage.StartsWith("ar_"))
            {
                // Every Arabic region collapses to ar_SA, so ar_EG becomes ar_SA.
                formatLanguage = "ar_SA";
            }

            // 哈萨克语和俄语
            if (formatLanguage == "ru_KZ")
            {
                formatLanguage = "ru_RU";
            }
            return formatLanguage;
        }
        private static string GetTextFromXmlDoc(XmlDocument doc, string NodeName) {
            if (doc == null || NodeName == null)
            {
                return "";
            }
            // Expects a root named resources and returns the inner text of the first child element
            // whose name attribute equals NodeName.
            XmlNode xn = doc.SelectSingleNode("resources");
            XmlNodeList xnlove = xn.ChildNodes;
            if (xnlove.Count > 0) {
                foreach (XmlNode xn1 in xnlove)
                {
                    XmlElement xe = xn1 as XmlElement;
                    if (xe != null)
                    {
                        if (xe.GetAttribute("name") == NodeName)
                        {
                            return xe.InnerText;
                        }
                    }
                }
            }
            return "";
        }
    }
}
