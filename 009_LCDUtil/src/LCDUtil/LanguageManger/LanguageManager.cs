/*
 * Resolves the UI language by asking BasicLib for the user's language, normalising it and mapping
 * it through a LanguageMapping table in an XML resource embedded in the assembly. Whenever a step
 * fails, it falls back to en-US. It also flags right-to-left languages by prefix. A fixed in-code
 * table gives the extra window height each language needs.
 */
using LCDUtil.CSharpAdapter;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Xml;

namespace LCDUtil.LanguageManger
{
    /// <summary>
    /// 语言信息数据类
    /// </summary>
    class LanguageInfo
    {
        /// <summary>
        /// One row of languageMap: a tag compared exactly against the resolved language, and the
        /// extra height returned for that tag.
        /// </summary>
        public string language;         //语言名称
        public double adjustWinHeight;  //调整窗口高度

        public LanguageInfo(string language, double adjustWinHeight)
        {
            this.language = language;
            this.adjustWinHeight = adjustWinHeight;
        }
    }

    public class LanguageManager
    {
        /// <summary>
        /// Manifest name of the embedded resource, which GetLanguageByLocalName opens on every
        /// call. It must match the resource's name exactly.
        /// </summary>
        private static string languageConfigXml = "LCDUtil.LanguageManager.LanguageConfig.xml";

        /// <summary>
        /// 各个语言需要调整窗口的高度（如希腊语需要40个像素）
        /// </summary>
        private static List<LanguageInfo> languageMap = new List<LanguageInfo>{
            new LanguageInfo("cs-CZ", 20),
            new LanguageInfo("da-DK", 20),
            new LanguageInfo("en-US", 20),
            new LanguageInfo("fi-FI", 20),
            new LanguageInfo("fr-CA", 20),
            new LanguageInfo("fr-FR", 20),
            new LanguageInfo("nl-NL", 20),
            new LanguageInfo("pl-PL", 20),
            new LanguageInfo("pt-PT", 20),
            new LanguageInfo("zz-ZX", 20),
            new LanguageInfo("el-GR", 40)
        };

        /// <summary>
        /// 获取当前系统的语言
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentLanguage()
        {
            // en-US stays in place if the native call fails or throws. Whichever value ends up
            // here still goes through the XML mapping.
            string _lang = "en-US";//default language

            try
            {
                StringBuilder userLanguage = new StringBuilder(1024);
                ResultT getUserLanguage = BasicApi.GetCurrentUserLanguage(userLanguage, 1024);

                if (getUserLanguage == ResultT.RET_SUCC)
                {
                    _lang = userLanguage.ToString();
                }
            }
            catch (Exception getCurLangExp)
            {
                Logger.LoggerError("GetCurrentLanguage Exception:" + getCurLangExp.Message);
            }

            // Trims the value and swaps underscores for hyphens, so "en_US " becomes "en-US"
            // before the lookup.
            return GetLanguageByLocalName(_lang.Trim().Replace('_', '-'));
        }

        public static bool IsArLanguage(string language)
        {
            // Finds each prefix anywhere in the string, so "fa-IR" or "ur-PK" return true. A null
            // argument throws.
            if (language.IndexOf("ar-") != -1 ||
                language.IndexOf("fa-") != -1 ||
                language.IndexOf("iw-") != -1 ||
                language.IndexOf("ur-") != -1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取语言的SDKLanguage（ISO-Language）
        /// </summary>
        /// <param name="localName"></param>
        /// <returns></returns>
        private static string GetLanguageByLocalName(string localName)
        {
            if (localName == null)
            {
                return "en-US";
            }

            // The document is reloaded from the resource on each call. Setting XmlResolver to null
            // keeps the reader from resolving external references.
            XmlDocument xmlDoc = new XmlDocument();

            XmlTextReader tmpXmlReader = new XmlTextReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(languageConfigXml));
            tmpXmlReader.XmlResolver = null;

            xmlDoc.Load(tmpXmlReader);

            // 从配置文件中搜索语言节点
            XmlNode languageMap = xmlDoc.SelectSingleNode("//LanguageMapping"); 

            // In this method the local languageMap is the XML node and hides the static height
            // list. If the node is missing, the method returns en-US.
            if (languageMap == null)
            {
                Logger.LoggerError("LanguageMapping is not defined in file:" + languageConfigXml);
                return "en-US";
            }

            // Looks for a map element at any depth under LanguageMapping whose LocalName equals
            // the normalised tag exactly.
            XmlNode mapNode = languageMap.SelectSingleNode(".//map[@LocalName='" + localName + "']");

            // An unmapped tag falls back to en-US. The exception is zz-ZX, which is returned as is
            // even without a mapping row.
            if (mapNode == null)
            {
                //当配置文件中不存在时，找一个已在配置文件中的语言作为替代，找不到则返回英文
                if (localName == "zz-ZX")
                {
                    return "zz-ZX";
                }
                else
                {
                    Logger.LoggerError(string.Format("localName:{0} is not define in language mapping file" , localName));
                    return "en-US";
                }
            }
            //当系统的语言不为空时，则返回对应的语言，否则返回默认的English.

            XmlAttribute lang = mapNode.Attributes["Language"];
            // A missing Language attribute, or one that is blank after trimming, also gives en-US.
            if (lang == null)
            {
                return "en-US";
            }

            string result = lang.InnerText.Trim();

            Logger.LoggerDebug("localName: " + localName + "; language: " + ((result == string.Empty) ? "en-US" : result));
            return ((result == string.Empty)? "en-US" : result);
        }

        /// <summary>
        /// 根据当前语言获取窗口需要调整的高度
        /// </summary>
        /// <param name="language"></param>
        /// <returns></returns>
        public static double GetAdjustHeightByLanguage(string language)
        {
            // Compares exactly and case-sensitively, in list order. el-GR gets 40, en-US gets 20,
            // and an unlisted language gets 0.
            foreach (var lang in languageMap)
            {
                if (lang.language.Equals(language))
                {
                    return lang.adjustWinHeight;
                }  
            }

            return 0;
        }
    }
}
