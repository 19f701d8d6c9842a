/*
 * Exposes the recent-clipboard card to a MEF host as an IGetCards export, tagged with the same
 * card ID that GetCardId returns. Both card getters set up and return the shared CardClipboardMini
 * singleton.
 */
using System;
using System.ComponentModel.Composition;
using NS_Controls;
using NS_CardTools;
using System.Windows.Media.Imaging;
using RecentClipboard.Common;

namespace RecentClipboard
{
    [Export(typeof(IGetCards))]
    [ExportMetadata("cardId", "Intelligent_clipboard_pc")]
    public class GetCards : IGetCards
    {
        public string GetAbilityId()
        {
            return GetCardId();
        }

        public Card[] getCard()
        {
            // Returns null, not an empty array, when either the phone-support check or the
            // history-clipboard check fails; otherwise it returns a one-element array.
            if (!UICommonTools.IsSupportSpecificFun("is_support_phone") || !CommonTools.IsSupportHistoryClipboard())
            {
                UIControl.Common.LogTools.LOGGER_WARN("Not support clipboard card");
                return null;
            }
            Card[] card = new Card[1];

            CardClipboardMini cardClipboard = CardClipboardMini.GetInstance();
            cardClipboard.CardType = enumCardType.specialCard;
            cardClipboard.CardName = CommonTools.GetResourceValue("IDS_MESSAGE_TIPS_RECENT_CLIPBOARD").ToString();
            cardClipboard.m_cardID = GetCardId();

            card[0] = cardClipboard;

            return card;
        }


        /// <summary>
        /// The type argument is ignored and no support check runs here, unlike getCard; both
        /// methods overwrite the type, name and ID on the same singleton.
        /// </summary>
        public Card GetCard(enumCardType type)
        {
            CardClipboardMini cardClipboard = CardClipboardMini.GetInstance();
            cardClipboard.CardType = enumCardType.specialCard;
            cardClipboard.CardName = CommonTools.GetResourceValue("IDS_MESSAGE_TIPS_RECENT_CLIPBOARD").ToString(); ;
            cardClipboard.m_cardID = GetCardId();
            return cardClipboard;
        }

        public BitmapImage getCardIcon()
        {
            // Builds a new BitmapImage from a pack URI into the assembly's resources on every
            // call.
            return new BitmapImage(new Uri("pack://application:,,,/DllCardClipboard;component/Resources/Images/ic_recent_clipboard_112.png"));
        }

        public string GetCardId()
        {
            // Keep this equal to the cardId export metadata on the class.
            return "Intelligent_clipboard_pc";
        }
    }
}
