/*
 * Looks up localized strings by node name in XML resources embedded in assemblies that sit beside
 * the program. Each assembly's document is loaded once and then cached by assembly name.
 * GetNodeName finds or loads the document, and GetTextFromXmlDoc scans the children of the root
 * "resources" element for a matching name attribute.
 */
using BelvaRel.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;

namespace BelvaRel
{
    public class LanguageHelper
    {
        /// <summary>
        /// Keyed by assembly name only, so the language in effect at first load stays in use for
        /// every later call.
        /// </summary>
        private static Dictionary<string, XmlDocument> resourceMap
            = new Dictionary<string, XmlDocument>();

        /// <summary>
        /// Text of the node named NodeName in the resource "DllName.Language.xx_YY.xml" embedded in
        /// DllName.dll beside the program, for the current language; "" when there is none.
        /// </summary>
        public static string GetNodeName(string DllName, string NodeName)
        {
            if (string.IsNullOrWhiteSpace(DllName))
            {
                return "";
            }
            if (resourceMap.ContainsKey(DllName))
            {
                return GetTextFromXmlDoc(resourceMap[DllName], NodeName);
            }

            // The language appears in the resource name, for example "Foo.Language.en_US.xml" for
            // DllName "Foo".
            string language = CommonTools.GetCurrentLanguage();
            if (string.IsNullOrWhiteSpace(language))
            {
                return "";
            }
            string fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DllName + ".dll");
            Assembly assembly = Assembly.LoadFrom(fileName);
            string fullResourceName = DllName + ".Language." + language + ".xml";
            Stream resourceStream = assembly.GetManifestResourceStream(fullResourceName);
            // A missing resource is not cached, so the next call loads and searches the assembly
            // again.
            if (resourceStream == null)
            {
                return "";
            }
            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the resource are not
            // fetched.
            doc.XmlResolver = null;
            using (resourceStream)
            {
                doc.Load(resourceStream);
            }
            resourceMap.Add(DllName, doc);
            return GetTextFromXmlDoc(doc, NodeName);
        }

        private static string GetTextFromXmlDoc(XmlDocument doc, string NodeName)
        {
            if (doc == null || NodeName == null)
            {
                return "";
            }
            XmlNode xn = doc.SelectSingleNode("resources");
            if (xn == null)
            {
                return "";
            }
            foreach (XmlNode xn1 in xn.ChildNodes)
            {
                XmlElement xe = xn1 as XmlElement;
                // The first element whose name attribute equals NodeName wins, compared
                // case-sensitively. Comments and other non-element children are skipped.
                if (xe != null && xe.GetAttribute("name") == NodeName)
                {
                    return xe.InnerText;
                }
            }
            return "";
        }
    }
}
