/*
 * Holds one market card entry as a bindable view model. Notifying properties feed the UI, while
 * plain fields such as cardData, showCardIndex and addIndex hold state that raises no change
 * notice. getCardName and getShowCard pick the card at showCardIndex from cardData.Cards. CopyData
 * refreshes an already bound instance in place: it clears it with Dispose, then assigns each value
 * through the notifying setters. Card2PreviewPicConverter turns a bound Card into its preview for
 * display, one way only.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using NS_Controls;
using System;
using NS_CardTools;
namespace NS_CardContainer
{
    public class CardDataInMarket : BindableObject
    {
        #region 数据定义
        ///本地卡片数据

        public string m_cardID;   //此处为url

        public CardData cardData = null;

        /// <summary>
        /// Index into cardData.Cards of the card to show; getCardName and getShowCard read it, and
        /// changing it sends no notice to bindings.
        /// </summary>
        public int showCardIndex = 0;
        public int addIndex = -1; //添加卡片时的索引
        public bool _isNeedAdd = true;
        public string cardName = "";

        public Visibility newTip { set { _newTip = value; OnPropertyChanged("newTip"); } get { return _newTip; } }
        private Visibility _newTip = Visibility.Collapsed;
        #endregion

        #region 绑定属性

        private BitmapImage _logo = null;

        /// <summary>
        /// 服务主题LOGO图片，一般从远程下载而来
        /// </summary>
        public BitmapImage logo { set { _logo = value; OnPropertyChanged("logo"); } get { return _logo; } }    
        
        private string _showName;

        /// <summary>
        /// 服务主题名称
        /// </summary>
        public string showName { set { _showName = value; OnPropertyChanged("showName"); } get { return _showName; } }

        private string _brief;
 
        /// <summary>
        /// 服务主题简短介绍
        /// </summary>
        public string brief { set { _brief = value; OnPropertyChanged("brief"); } get { return _brief; } }


        private string _cardIntroBody;

        /// <summary>
        /// 服务主题关于卡片的介绍
        /// </summary>
        public string cardIntroBody { set { _cardIntroBody = value; OnPropertyChanged("cardIntroBody"); } get { return _cardIntroBody; } }


        private string _developer;

        
        /// <summary>
        /// 服务主题开发者
        /// </summary>
        public string developer { set { _developer = value; OnPropertyChanged("developer"); } get { return _developer; } }
        
        /// <summary>
        /// Setting the public _isNeedAdd field directly skips this setter, so bindings get no
        /// change notice.
        /// </summary>
        public bool IsNeedAdd
        {
            set { _isNeedAdd = value; OnPropertyChanged("IsNeedAdd"); }
            get { return _isNeedAdd; }
        }

        private object _privateDeclaim;
        /// <summary>
        /// 是否请求了隐私声明
        /// </summary>
        public object PrivateDeclaim { set { _privateDeclaim = value; OnPropertyChanged("PrivateDeclaim"); } get { return _privateDeclaim; } }

        /// <summary>
        /// Returns the runtime type name of the shown card, or an empty string when there is no
        /// data or showCardIndex is not below the array length. For example, with two cards, index
        /// 1 gives the second card's type name and index 2 gives "".
        /// </summary>
        public string getCardName()
        {
            if(cardData == null || cardData.Cards == null)
            {
                return "";
            }
            if(cardData.Cards.Length > showCardIndex)
            {
                return cardData.Cards[showCardIndex].GetType().Name;
            }
            return "";
        }

        /// <summary>
        /// Unlike getCardName, this reads cardData.Cards without a null check, so cardData must be
        /// set first; an index past the end returns null.
        /// </summary>
        public Card getShowCard()
        {
            if (cardData.Cards.Length > showCardIndex)
            {
                return cardData.Cards[showCardIndex];
            }
            return null;
        }
        #endregion

        #region 数据交换

        //由于这个类会被绑定，那么就不能直接赋值，由于这个应用的数据量比较少，就直接逐个赋值吧
        public void CopyData(CardDataInMarket data)
        {
            // Clears the current values before copying; cardName is not copied and keeps whatever
            // it held.
            this.Dispose();
            this.logo = data.logo;
            this.showCardIndex = data.showCardIndex;
            this.addIndex = data.addIndex;
            this.IsNeedAdd = data.IsNeedAdd;
            this.cardData = data.cardData;
            this.showName = data.showName;
            this.brief = data.brief;
            this.cardIntroBody = data.cardIntroBody;
            this.developer = data.developer;
            this.PrivateDeclaim = data.PrivateDeclaim;
            this.newTip = data.newTip;
            this.m_cardID = data.m_cardID;
        }

        /// <summary>
        /// Nulls the references and notifying text properties so bindings show empty values;
        /// newTip, showCardIndex, addIndex, IsNeedAdd, m_cardID and cardName stay as they are.
        /// </summary>
        public void Dispose()
        {
            logo = null;
            cardData = null;
            showName = null;
            brief = null;
            cardIntroBody = null;
            developer = null;
            PrivateDeclaim = null;
        }
        #endregion
    }

    class Card2PreviewPicConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Values that are not a Card, null included, pass through unchanged.
            Card c = value as Card;
            if(c != null)
            {
                return c.GetCardpPreview();
            }
            else
            {
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // UnsetValue means nothing is written back from the target.
            return DependencyProperty.UnsetValue;
        }
    }
}
