/*
 * Exports the hot-topic card to the host through MEF under the card id "Intelligent_topsearch_pc",
 * and only when IPC_Base.IsInChina() is true; otherwise it logs a warning and returns null. Both
 * getters hand out the same CardHotTopic singleton after setting its CardType: getCard sets CCard,
 * and GetCard sets the type it is given.
 */
using DllCardHotTopic.View;
using DllCardHotTopic.ViewModel;
using NS_CardTools;
using NS_Controls;
using System.ComponentModel.Composition;

namespace DllCardHotTopic
{
    [Export(typeof(IGetCards))]
    [ExportMetadata("cardId", "Intelligent_topsearch_pc")]
    public class GetCards : IGetCards
    {
        public Card[] getCard()
        {
            if (!IPC_Base.IsInChina())
            {
                HotTopicViewModel.sm_log.Warn("not in China,get no hot topic card");
                return null;
            }

            Card[] cards = new Card[1];
            CardHotTopic.GetInstance().CardType = enumCardType.CCard;
            cards[0] = CardHotTopic.GetInstance();
            return cards;
        }

        public Card GetCard(enumCardType type)
        {
            if (!IPC_Base.IsInChina())
            {
                HotTopicViewModel.sm_log.Warn("not in China,get no hot topic card");
                return null;
            }

            CardHotTopic.GetInstance().CardType = type;
            return CardHotTopic.GetInstance();
        }

        public string GetAbilityId()
        {
            // The ability id is the same string as the card id.
            return GetCardId();
        }

        public string GetCardId()
        {
            return "Intelligent_topsearch_pc";
        }
    }
}
