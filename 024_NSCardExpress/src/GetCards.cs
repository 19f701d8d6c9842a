/*
 * Exposes the express card to the host through MEF, exported as IGetCards with cardId metadata
 * "BUILTIN_LOGISTICS", and answers the host's requests for the card, its icon, and its ability and
 * card ids. Both card getters return null when IPC_Base.IsInChina is false. Otherwise they set the
 * shared CardExpress.Instance() to TYPE_LIST and hand out that same object, so every caller gets
 * one instance.
 */
using System.ComponentModel.Composition;
using Microsoft.Win32;
using NS_CardTools;
using NS_Controls;
using System.Windows.Media.Imaging;

namespace NS_CardExpress
{
    [Export(typeof(IGetCards))]
    [ExportMetadata("cardId", "BUILTIN_LOGISTICS")]
    public class GetCards : IGetCards
    {
        public Card[] getCard()
        {
            if (!IPC_Base.IsInChina())
            {
                ExpressData.sm_log.Warn("IPC_Base.IsInChina is false");
                return null;
            }

            // The array has one slot. If setting the type or the localized name throws, the
            // warning is logged and the array is still returned, with its slot left null.
            Card[] cards = new Card[1];
            try
            {
                CardExpress.Instance().CardType = enumCardType.TYPE_LIST;
                CardExpress.Instance().CardName = GlobalTools.GetResourceValue("IDS_Express_Express").ToString();
                cards[0] = CardExpress.Instance();
            }
            catch
            {
                ExpressData.sm_log.Warn("produce card[] failed");
            }
            return cards;
        }


        public BitmapImage getCardIcon()
        {
            return ControlTools.GetLocalImage("pack://application:,,,/DllCardExpress;component/Resources/images/tab_myPackage.png");
        }

        /// <summary>
        /// 根据类型获取当前对应的卡片
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public Card GetCard(enumCardType type)
        {
            if (!IPC_Base.IsInChina())
            {
                Log.sm_log.Warn("IPC_Base.IsInChina is false");
                return null;
            }

            // Unlike getCard, the type argument is not read and the card name is not set here; the
            // singleton is returned as it stands after its type is forced to TYPE_LIST.
            CardExpress.Instance().CardType = enumCardType.TYPE_LIST;
            return CardExpress.Instance();
        }

        /// <summary>
        /// 获取卡片的能力id
        /// </summary>
        /// <returns></returns>
        public string GetAbilityId()
        {
            return "Intelligent_express_pc";
        }

        /// <summary>
        /// 得到卡片
        /// </summary>
        /// <returns></returns>
        public string GetCardId()
        {
            return "BUILTIN_LOGISTICS";
        }
    }     
}
