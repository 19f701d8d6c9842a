/*
 * A list row for the card container that shows a logo and a name and carries two public data
 * objects, m_commonService and m_serviceDetail, which this class never reads. The Logo and
 * ItemName dependency properties each register a change callback that copies the new value
 * straight into the named XAML elements. Setting either property, directly or through a binding,
 * updates the visible row.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using NS_CardTools;

namespace NS_CardContainer
{
    public partial class CardListItem : ListViewItem
    {
        public CommonService m_commonService = null;
        public ResServiceDetail m_serviceDetail = null;
        public CardListItem()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty LogoProperty =
        DependencyProperty.Register("Logo", typeof(BitmapSource), typeof(CardListItem),
                new PropertyMetadata(LogoChangedCallback));
        public BitmapSource Logo
        {
            get { return (BitmapSource)GetValue(LogoProperty); }
            set { SetValue(LogoProperty, value); }
        }
        /// <summary>
        /// Runs only when Logo actually changes. It copies the new bitmap, which may be null, into
        /// ui_image.Source, so the image is cleared when Logo is reset.
        /// </summary>
        public static void LogoChangedCallback(DependencyObject d,
          DependencyPropertyChangedEventArgs e)
        {
            CardListItem custom = d as CardListItem;
            custom.ui_image.Source = e.NewValue as BitmapSource;
        }
        public static readonly DependencyProperty ItemNameProperty =
        DependencyProperty.Register("ItemName", typeof(string), typeof(CardListItem),
                new PropertyMetadata(ItemNameChangedCallback));

        public string itemName
        {
            get { return (string)GetValue(ItemNameProperty); }
            set { SetValue(ItemNameProperty, value); }
        }
        /// <summary>
        /// Mirrors ItemName into ui_textBlock.Text. The callback is keyed to the registered name
        /// "ItemName", while code sets the value through the itemName wrapper.
        /// </summary>
        public static void ItemNameChangedCallback(DependencyObject d,
         DependencyPropertyChangedEventArgs e)
        {
            CardListItem custom = d as CardListItem;
            custom.ui_textBlock.Text = e.NewValue as string;
        }
    }
}
