/*
 * Exposes the built-in weather card to a MEF host: the class is exported as IGetCards with cardId
 * metadata equal to the value GetCardId returns. Both card getters refuse to serve outside China
 * by returning null, and otherwise hand back the single shared large card from
 * CardWeatherLarge.GetInstance. The remaining members return fixed identifiers and an icon loaded
 * from a pack URI.
 */
using NS_CardTools;
using NS_CardWeather.Views;
using NS_Controls;
using System.ComponentModel.Composition;
using System.Windows.Media.Imaging;
using static NS_CardTools.Log;

namespace NS_CardWeather
{
    [Export(typeof(IGetCards))]
    [ExportMetadata("cardId", "BUILTIN_WEATHER")]
    public class GetCards : IGetCards
    {
        /// <summary>
        /// 实现获取卡片方法
        /// </summary>
        /// <returns>返回卡片列表</returns>
        public Card[] getCard()
        {
            //不在中国区域返回空
            if (!IPC_Base.IsInChina())
            {
                sm_log.Warn("not in china ,return null");
                // Returns null rather than an empty array, so callers must null-check before
                // indexing.
                return null;
            }
            Card[] arrCard = new NS_Controls.Card[1];
            arrCard[0] = CardWeatherLarge.GetInstance();

            return arrCard;
        }

        /// <summary>
        /// 实现获取服务卡片授权图标方法
        /// </summary>
        /// <returns>返回图标</returns>
        public BitmapImage getCardIcon()
        {
            return ControlTools.GetLocalImage("pack://application:,,,/DllCardWeather;component/Resources/images/weatherLogoInServiceMarkert.png");
        }

        /// <summary>
        /// 实现获取指定卡片大小方法
        /// </summary>
        /// <param name="type">卡片大小</param>
        /// <returns>返回卡片列表</returns>
        public Card GetCard(enumCardType type)
        {
            //不在中国区域返回空
            if (!IPC_Base.IsInChina())
            {
                sm_log.Warn("IPC_Base.IsInChina is false");
                return null;
            }
            if (enumCardType.large == type)
            {
                // This is the same instance getCard places in its array, so both entry points
                // share one card.
                return CardWeatherLarge.GetInstance();
            }
            // Any size other than large yields null, even inside China.
            return null;
        }

        /// <summary>
        /// 实现获取产品包名
        /// </summary>
        /// <returns>返回产品包名</returns>
        public string GetAbilityId()
        {
            return "Intelligent_weather_pc";
        }

        /// <summary>
        /// 实现获取卡片ID方法
        /// </summary>
        /// <returns>返回卡片ID</returns>
        public string GetCardId()
        {
            return "BUILTIN_WEATHER";
        }
    }
}
