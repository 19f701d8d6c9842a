/*
 * Turns a NewsItemsData binding value into a new NewsItem control for it. Convert checks the
 * value's type, GetItemByType picks a control class from the card's template string, and SetData
 * then binds the data into that control. A null value, a value of another type, a card without
 * m_recNewsCard or an unmatched template all give null. ConvertBack always returns null.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace NS_CardNews
{
  internal class DataToNewsItemConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;

            NewsItemsData card = value as NewsItemsData;
            if (card == null)
                return null;
            // Each call builds a new control, so separate conversions of the same card never share
            // a control.
            return GetItemsByNewsData(card);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
        NewsItem GetItemsByNewsData(NewsItemsData card)
        {
            if (card == null || card.m_recNewsCard == null)
                return null;

            NewsItem item = GetItemByType(card.m_recNewsCard.template);                         
            if (item == null)
                return null;
            // SetData also adds the new item to card.m_newItems and applies the card's current
            // status.
            item.SetData(card);
            return item;
        }

        protected NewsItem GetItemByType(string template)
        {
            NewsItem item = null;
            // Only four template codes match. For example, "16" gives ItemPlainTxt, while
            // Template_WholeImage ("1") has no case and gives null.
            switch (template)
            {
                case NewsItemTemplate.Template_Txt: // 文字模版
                    item = new ItemPlainTxt();
                    break;
                case NewsItemTemplate.Template_3Images: // 首页三图
                    item = new Item3Images();
                    break;
                // 图集模版
                case NewsItemTemplate.Template_TxtImage: // 图集模版
                    item = new ItemTxtImage();
                    break;
                case NewsItemTemplate.Template_BigImage: // 首页大图
                    item = new ItemBigImage();
                    break;
            }
            return item;
        }
    }
}
