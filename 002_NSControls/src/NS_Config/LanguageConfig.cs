/*
 * Lazily created singleton that loads config/LanguageConfig.xml from the application base
 * directory once. It maps each child element's LocalName attribute to its Language attribute and
 * answers lookups with en-US as the fallback.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using NS_CardTools;

namespace NS_Config
{
    public class LanguageConfig
    {
        static LanguageConfig instance;
        private bool isLoadConfig { get; set; }
        public bool IsLoadConfig { get { return isLoadConfig; } }
        Dictionary<string, string> languageMap = new Dictionary<string, string>();
        private LanguageConfig()
        {
            ReadConfig();
        }

        public static LanguageConfig GetInstance()
        {
            if (instance == null)
            {
                instance = new LanguageConfig();
            }

            return instance;
        }

        void ReadConfig()
        {
            languageMap.Clear();
            string strConfigPath = AppDomain.CurrentDomain.BaseDirectory + @"config/LanguageConfig.xml";

            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.Load(strConfigPath);
                // The flag turns true as soon as the file parses, even if no usable entries
                // follow.
                isLoadConfig = true;
            }
            catch
            {
                Log.sm_log.Error("read LanguageConfig failed");
                // On a load failure the map stays empty and IsLoadConfig stays false, so every
                // lookup returns en-US.
                return;
            }

            foreach (XmlNode node in xmlDoc.DocumentElement.ChildNodes)
            {
                if (node != null)
                {
                    try
                    {
                        // A child that lacks either attribute, or whose LocalName was already
                        // added, throws here and is silently skipped, so the first entry for a
                        // name wins.
                        string strName = node.Attributes.GetNamedItem("LocalName").Value;
                        string strValue = node.Attributes.GetNamedItem("Language").Value;
                        languageMap.Add(strName, strValue);
                    }
                    catch
                    { }
                }
            }
        }

        public string GetLanguageSouce(string strLan)
        {
            string strSource = string.Empty;
            if (languageMap.TryGetValue(strLan, out strSource))
            {
                return strSource;
            }

            return "en-US";
        }
    }
}
