/*
 * MEF export that supplies the agenda card under the id "Cloud_calendar". Both getCard and GetCard
 * log a warning and return null when IPC_Base.IsInChina is false. Otherwise each call builds a new
 * CardAgenda marked as a QuickCard, and getCard wraps it in a one-element array. GetAbilityId
 * returns the same id as GetCardId.
 */
using log4net;
using NS_CardTools;
using NS_Controls;
using System.ComponentModel.Composition;
using System.Windows.Media.Imaging;

namespace NS_CardAgenda
{
    /// <summary>
    /// The cardId metadata repeats the string that GetCardId returns.
    /// </summary>
    [Export(typeof(IGetCards))]
    [ExportMetadata("cardId", "Cloud_calendar")]
    public class GetCards : IGetCards
    {
        /// <summary>
        /// 在 卡片本机化之前，获取所有的卡片；卡片本机化之后，获取指定卡片
        /// </summary>
        /// <returns></returns>
        public Card[] getCard()
        {
            //非中国区不支持,全球版原生有该卡
            if (!IPC_Base.IsInChina())
            {
                CardAgenda.sm_log.Warn("not in China,get no agenda card");
                return null;
            }

            Card[] cs = new Card[1];
            CardAgenda ca = new CardAgenda();
            ca.CardType = enumCardType.QuickCard;
            cs[0] = ca;
            return cs;
        }

        public BitmapImage getCardIcon()
        {
            return CardAgenda.sm_icon;
        }

        public Card GetCard(enumCardType type)
        {
            if (!IPC_Base.IsInChina())
            {
                CardAgenda.sm_log.Warn("not in China,get no agenda card");
                return null;
            }

            CardAgenda ca = new CardAgenda();
            ca.CardType = enumCardType.QuickCard;
            return ca;
        }

        public string GetAbilityId()
        {
            return GetCardId();
        }

        public string GetCardId()
        {
            return "Cloud_calendar";
        }
    }
}
