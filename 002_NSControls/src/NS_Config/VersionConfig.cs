/*
 * Loads per-version card release data from an embedded VersionData.json resource into a dictionary
 * keyed by parsed Version, built once through a lazily created singleton. getNewCards joins the
 * new-card text of every entry at or after a given version, choosing the domestic or overseas text
 * by IPC_Base.IsInChina. getAllCardsId and getAllCardsDllName instead collect card ids or DLL file
 * names from every entry at or before a given version. Their string overloads return an empty list
 * when parsing fails.
 */
using NS_CardTools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using Newtonsoft.Json;
using ZXing;

namespace NS_Config
{
    /// <summary>
    /// One release entry as deserialized from the JSON. CardsInfo is a plain field and may be null,
    /// which the list builders check.
    /// </summary>
    public struct versionData
    {
        private string m_version;
        public string version
        {
            get
            {
                return m_version;
            }
            set
            {
                m_version = value;
            }
        }
        private string m_newCards;
        public string newCards
        {
            get { return m_newCards; }
            set
            {
                m_newCards = value;
            }
        }

        private string m_newCards_overse;
        public string newCards_overse
        {
            set
            {
                m_newCards_overse = value;
            }
            get { return m_newCards_overse; }
        }

        public List<CardsInfo> CardsInfo;
    }
    
    public class VersionConfig
    { 
        private Dictionary<System.Version, versionData> versiondatas = new Dictionary<Version, versionData>();
        
        static VersionConfig configs;
        /// <summary>
        /// The private constructor reads the resource and hands the parsed list to the internal
        /// constructor.
        /// </summary>
        private VersionConfig() : this(LoadConfigFile())
        {
        }

        internal VersionConfig(List<versionData> cards)
        {
            foreach (var card in cards)
            {
                System.Version temp;
                // Entries whose version string fails to parse are skipped; a version that repeats
                // one already added makes Add throw.
                System.Version.TryParse(card.version, out temp);
                if (temp == null)
                {
                    continue;
                }
                versiondatas.Add(temp, card);
            }
        }

        static List<versionData> LoadConfigFile()
        {
            // The pack URI addresses Resources/VersionData.json compiled into the DllControl
            // assembly, which is read whole as text before deserialization.
            Uri uri = new Uri("pack://application:,,,/DllControl;component/Resources/VersionData.json");
            var stream = Application.GetResourceStream(uri);
            var str = new StreamReader(stream.Stream).ReadToEnd();

            return JsonSerialization.JsonToObject<List<versionData>>(str);
        }

        public static VersionConfig getInstatnce()
        {
            if (configs == null)
            {
                configs = new VersionConfig();
            }
            return configs;
        }

        public string getNewCards(System.Version version)
        {
            if (null == version)
            {
                return "";
            }
            StringBuilder strRet = new StringBuilder();

            if (IPC_Base.IsInChina())
            {
                foreach (var card in versiondatas)
                {
                    // Example: with entries 1.0, 2.0 and 3.0 and version 2.0, the texts for 2.0
                    // and 3.0 are joined with no separator, in the dictionary's enumeration order.
                    if (card.Key >= version)
                    {
                        strRet.Append(card.Value.newCards);
                    }
                }
            }
            else
            {
                foreach (var card in versiondatas)
                {
                    if (card.Key >= version)
                    {
                        strRet.Append(card.Value.newCards_overse);
                    }
                }
            }
            return strRet.ToString();
        }

        public List<string> getAllCardsId(System.Version version)
        {
            List<string> cardIds = new List<string>();
            if (null == version)
            {
                return cardIds;
            }
            foreach (var card in versiondatas)
            {
                // The bound is inclusive: for version 2.0 the cards of 1.0 and 2.0 are listed, but
                // not those of 3.0.
                if (card.Key <= version)
                {
                    if (card.Value.CardsInfo != null)
                        foreach (var cardinfo in card.Value.CardsInfo)
                        {
                            cardIds.Add(cardinfo.cardId);
                        }
                }
            }
            return cardIds;
        }
        public List<string> getAllCardsId(string strVersion)
        {
            try
            {
                // Version.Parse throws on null or malformed text, and the catch turns that into an
                // empty list.
                System.Version version = System.Version.Parse(strVersion);
                return getAllCardsId(version);
            }
            catch
            {
                return new List<string>();
            }
        }

        public List<string> getAllCardsDllName(System.Version version)
        {
            List<string> cardIds = new List<string>();
            if (null == version)
            {
                return cardIds;
            }
            foreach (var card in versiondatas)
            {
                if (card.Key <= version)
                {
                    if (card.Value.CardsInfo != null)
                        foreach (var cardinfo in card.Value.CardsInfo)
                        {
                            // Each file name is the card's dllname with .dll appended.
                            cardIds.Add(cardinfo.dllname+".dll");
                        }
                }
            }
            return cardIds;
        }
        public List<string> getAllCardsDllName(string strVersion)
        {
            try
            {
                System.Version version = System.Version.Parse(strVersion);
                return getAllCardsDllName(version);
            }
            catch
            {
                return new List<string>();
            }
        }
    }
}
