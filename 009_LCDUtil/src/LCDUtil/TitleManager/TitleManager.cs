/*
 * Supplies the window title for the display app or the DP in/out mode-switch app in a given
 * language, read from a Language.xml at a fixed install path. GetTitleByLanguage loads both titles
 * together and caches them in static fields along with the language they belong to. The file is
 * read again only when the language changes or an earlier load failed.
 */
using LCDUtil.CSharpAdapter;
using System;
using System.Xml;

namespace LCDUtil.TitleManager
{
    /// <summary>
    /// 程序标题管理类
    /// </summary>
    public class TitleManager
    {
        private static string titleXml = @"C:\Program Files\Galvorio\RenveDex\Language.xml";
        private static string languageStr = "";
        private static string displayTitle = "";
        private static string dpInOutTitle = "";
        /// <summary>
        /// Set only after a successful load. Together with languageStr, it decides whether the
        /// cached titles can be returned.
        /// </summary>
        private static bool isInit = false;

        /// <summary>
        /// Any type other than display or DP in/out logs an error and returns an empty string.
        /// </summary>
        public static string GetTitleByType(APP_TYPE type, string language)
        {
            if (APP_TYPE.APP_TYPE_DISPLAY == type)
            {
                return GetDisplayTitle(language);
            }
            else if (APP_TYPE.APP_TYPE_DP_IN_OUT == type)
            {
                return GetDpInOutTitle(language);
            }
            else
            {
                Logger.LoggerError("[GetTitleByType] invalid app type:" + type.ToString());
                return string.Empty;
            }
        }

        /// <summary>
        /// 获取显示型标题
        /// </summary>
        /// <param name="language"></param>
        /// <returns></returns>
        private static string GetDisplayTitle(string language)
        {
            if (isInit && languageStr.Equals(language))
            {
                return displayTitle;
            }
            
            // After a failed load, this returns the previously cached title, or the initial empty
            // string.
            GetTitleByLanguage(language);

            return displayTitle;
        }

        /// <summary>
        /// 获取模块切换标题
        /// </summary>
        /// <param name="language"></param>
        /// <returns></returns>
        private static string GetDpInOutTitle(string language)
        {
            if (isInit && languageStr.Equals(language))
            {
                return dpInOutTitle;
            }

            GetTitleByLanguage(language);

            return dpInOutTitle;
        }

        private static void GetTitleByLanguage(string language)
        {
            // Cleared first, so a failed read below leaves the cache invalid and the next call
            // tries again.
            isInit = false;
            if (!System.IO.File.Exists(titleXml))
            {
                Logger.LoggerError("file path:" + titleXml + " is not exists!");
                return;
            }
            try
            {
                XmlDocument xmlDoc = new XmlDocument();

                xmlDoc.Load(titleXml);

                // The lookup uses the trimmed name, but languageStr later stores it untrimmed, so
                // a cache hit needs the same spelling.
                XmlNode xn = xmlDoc.SelectSingleNode("//language[@name='" + language.ToString().Trim() + "']");
                if (xn != null)
                {
                    XmlNode displayNode = xn.SelectSingleNode("display");
                    // A missing display or modeswitch child is only logged. The other title is
                    // still read, the language is still marked as loaded, and the missing title
                    // keeps its old value.
                    if (displayNode != null)
                    {
                        displayTitle = displayNode.InnerText.Trim();
                    }
                    else
                    {
                        Logger.LoggerError("GetTitleByLanguage get display title faild!");
                    }

                    XmlNode inOutNode = xn.SelectSingleNode("modeswitch");
                    if (inOutNode != null)
                    {
                        dpInOutTitle = inOutNode.InnerText.Trim();
                    }
                    else
                    {
                        Logger.LoggerError("GetTitleByLanguage get dpInOut title faild!");
                    }

                    languageStr = language;
                    isInit = true;

                    return;
                }
            }
            catch (Exception e)
            {
                Logger.LoggerError("GetTitleByLanguage Exception:" + e.Message);
            }
            // Reached when the language node is absent or an exception was thrown.
            Logger.LoggerError("GetTitleByLanguage failed! language:" + language);
        }
    }
}
