/*
 * MEF exports this class as an IGetCards, tagged with cardId metadata equal to the id that
 * GetCardId returns. It hands out the CardDocLarge singleton, set up as a custom card named from a
 * resource string. getCard returns null when the phone-support flag is off, while GetCard skips
 * that check. Both methods set the same properties on the one shared instance, so each call sets
 * up that same object again.
 */
using DllCardDoc.Common;
using System;
using System.ComponentModel.Composition;
using System.Windows.Media.Imaging;

using NS_CardTools;
using UIControl.Common;
using CommonTools = DllCardDoc.Common.CommonTools;
using NS_Controls;

namespace DllCardDoc
{
    [Export(typeof(IGetCards))]
    [ExportMetadata("cardId", "Intelligent_documents_pc")]
    internal class GetCards : IGetCards
    {
        public string GetAbilityId()
        {
            return GetCardId();
        }

        public Card[] getCard()
        {
            if (!CommonTools.IsSupportSpecificFun("is_support_phone"))
            {
                LogTools.LOGGER_WARN("Not support CardDocLarge card");
                // Callers get null, not an empty array, when the feature is unsupported.
                return null;
            }
            Card[] cards = new Card[1];
            CardDocLarge cardDoc = CardDocLarge.GetInstance();
            cardDoc.CardType = enumCardType.CardTypeCustom;
            cardDoc.CardName = CommonTools.GetResourceValue("IDS_MESSAGE_TIPS_RECENT_DOC").ToString();
            cardDoc.m_cardID = GetCardId();
            cards[0] = cardDoc;
            return cards;
        }

        public Card GetCard(enumCardType type)
        {
            // Unlike getCard, this returns the card whatever the phone-support flag says.
            CardDocLarge cardDoc = CardDocLarge.GetInstance();
            cardDoc.CardType = enumCardType.CardTypeCustom;
            cardDoc.CardName = CommonTools.GetResourceValue("IDS_MESSAGE_TIPS_RECENT_DOC").ToString();
            cardDoc.m_cardID = GetCardId();
            return cardDoc;
        }

        public BitmapImage getCardIcon()
        {
            // The pack URI loads the icon image from this assembly's embedded resources.
            return new BitmapImage(new Uri("pack://application:,,,/DllCardDoc;component/Resources/Image/ic_recent_documents_112.png"));
        }

        public string GetCardId()
        {
            return "Intelligent_documents_pc";
        }
    }
}
