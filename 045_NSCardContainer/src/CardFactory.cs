/*
 * Init builds a MEF catalog from the card assemblies that the version config lists for the current
 * host version, skipping any listed file that is not in the program directory. GetCardDatas then
 * composes that catalog on each call and turns each IGetCards export into a CardData holding its
 * non-null cards and a card id. Init must run first; until it does, GetCardDatas returns an empty
 * list. An export that throws is logged and skipped, so the other assemblies still yield their
 * cards.
 */
using NS_CardTools;
using NS_Config;
using NS_Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;

namespace NS_CardContainer
{
    /// <summary>
    /// The cards of one card assembly, all its sizes.
    /// </summary>
    public class CardData
    {
        public string cardId;
        public Card[] Cards;

        public void dispose()
        {
            Cards = null;
        }
    }

    /// <summary>
    /// Finds the card assemblies of this version beside the program and makes their cards through their IGetCards exports.
    /// </summary>
    public static class CardFactory
    {
        /// <summary>
        /// Null until Init runs, and GetCardDatas treats null as no cards. Each call to Init
        /// replaces the whole catalog, so calling it again rebuilds the list from the current
        /// config.
        /// </summary>
        private static AggregateCatalog m_catalog = null;

        public static void Init()
        {
            m_catalog = new AggregateCatalog();
            foreach (string dllName in VersionConfig.getInstatnce().getAllCardsDllName(IPC_Base.GetHiboardVersion()))
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dllName);
                if (!File.Exists(path))
                {
                    CardContainer.sm_log.Warn("card assembly not found: " + dllName);
                    continue;
                }
                m_catalog.Catalogs.Add(new AssemblyCatalog(path));
            }
        }

        public static List<CardData> GetCardDatas(ProtocolStatus status, ConfigDatas configs = null)
        {
            List<CardData> cardDatas = new List<CardData>();
            if (m_catalog == null)
            {
                return cardDatas;
            }
            // A new container is built on each call, so each call gets fresh export instances
            // rather than ones shared with an earlier call.
            CompositionContainer container = new CompositionContainer(m_catalog);
            foreach (Lazy<IGetCards, IDictionary<string, object>> export in container.GetExports<IGetCards, IDictionary<string, object>>())
            {
                try
                {
                    Card[] cards = export.Value.getCard();
                    if (cards == null)
                    {
                        continue;
                    }
                    object cardId = null;
                    export.Metadata.TryGetValue("cardId", out cardId);
                    // Metadata "cardId" wins when it is a string; otherwise the export's own
                    // GetCardId supplies the id. Null entries in the returned array are dropped.
                    CardData cardData = new CardData()
                    {
                        cardId = cardId as string ?? export.Value.GetCardId(),
                        Cards = cards.Where(c => c != null).ToArray()
                    };
                    // Stamps every card with its group's id, which ConfigData.isEqualCard later
                    // compares against the stored layout.
                    foreach (Card card in cardData.Cards)
                    {
                        card.m_cardID = cardData.cardId;
                    }
                    cardDatas.Add(cardData);
                }
                catch (Exception ex)
                {
                    CardContainer.sm_log.Error("GetCards failed: " + ex.Message);
                }
            }
            return cardDatas;
        }

        public static List<CardData> GetUnProtocolCardDatas()
        {
            return GetCardDatas(ProtocolStatus.Unused);
        }
    }
}
