using NS_CardTools;
using NS_Controls;
using System;
using System.Collections.Generic;

namespace NS_CardContainer
{
    /// <summary>
    /// One card of the layout: card id, position "N-1234", spec "2*4" and the cloud subscription data.
    /// </summary>
    public class ConfigData
    {
        public string cardId;
        public string posit;
        public string spec;
        public string subtype;
        public string taskId;
        public int zIndex;

        public bool isEqualCard(Card card)
        {
            return card != null && cardId == card.m_cardID && spec == card.GetSpec();
        }

        public static ConfigData GetConfigDataByCard(Card card, string posit, CloudCardConfig cloudCardConfig)
        {
            return new ConfigData()
            {
                cardId = card.m_cardID,
                spec = card.GetSpec(),
                posit = posit,
                subtype = cloudCardConfig == null ? "1" : cloudCardConfig.subtype,
                taskId = cloudCardConfig == null ? "" : cloudCardConfig.taskid,
                zIndex = 1
            };
        }
    }

    /// <summary>
    /// The layout of one user as stored in the registry (JSON).
    /// </summary>
    public class ConfigDatas
    {
        public string HiboardVersion;
        public List<ConfigData> configDatas = new List<ConfigData>();
        public DateTime modifiedtime;

        public void Sort()
        {
            configDatas.Sort((first, second) => CardPanel.comparStringposit(first.posit, second.posit));
        }

        public void UpdatePosit()
        {
            CardContainer container = GlobalTools.g_container as CardContainer;
            if (container == null)
            {
                return;
            }
            List<KeyValuePair<Card, string>> card_posits = null;
            container.ui_cardPanel.GetCardPosit(out card_posits);
            foreach (KeyValuePair<Card, string> o in card_posits)
            {
                foreach (ConfigData config in configDatas)
                {
                    if (config.cardId == o.Key.m_cardID)
                    {
                        config.posit = o.Value;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The cloud's subscription data of one ability.
    /// </summary>
    public class CloudCardConfig
    {
        public string abilityId;
        public string spec;
        public string subtype;
        public string taskid;
    }

    /// <summary>
    /// An entry of the old layout format: the card's assembly full name.
    /// </summary>
    public class DllNameAndCardName
    {
        public string DllName;
        public string CardName;
    }

    public class ConfigChangeEventArgs : EventArgs
    {
        public object Object;
    }
}
