/*
 * News list item with a title, a source and three images, whose title color reflects its state.
 * SelectedItem, ReadedItem and NormalItem each point the title foreground at a different theme
 * brush by resource reference, so later theme changes still apply. Dispose clears the three image
 * sources, the data and every binding on the title, source, images and the item itself before
 * calling the base Dispose.
 */
using NS_CardTools;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace NS_CardNews
{
    /// <summary>
    /// Item3Images.xaml 的交互逻辑
    /// </summary>
    public partial class Item3Images : NewsItem
    {
        public Item3Images()
        {
            InitializeComponent();
        }
        public override void SelectedItem()
        {
            this.ui_title.SetResourceReference(TextBlock.ForegroundProperty, "brushTextLink");
        }
        public override void ReadedItem()
        {
            this.ui_title.SetResourceReference(TextBlock.ForegroundProperty, "brushTextTertiary");
        }
        public override void NormalItem()
        {
            this.ui_title.SetResourceReference(TextBlock.ForegroundProperty, "brushTextPrimary");
        }
        public override void Dispose()
        {
            this.ui_img1.Source = null;
            this.ui_img1.UpdateLayout();
            this.ui_img2.Source = null;
            this.ui_img2.UpdateLayout();
            this.ui_img3.Source = null;
            this.ui_img3.UpdateLayout();
            this.cardBindingData = null;
            this.DataContext = null;
            BindingOperations.ClearAllBindings(this.ui_title);
            BindingOperations.ClearAllBindings(ui_source);
            BindingOperations.ClearAllBindings(this.ui_img1);
            BindingOperations.ClearAllBindings(this.ui_img2);
            BindingOperations.ClearAllBindings(this.ui_img3);
            BindingOperations.ClearAllBindings(this);
            // Runs only after this class has released its own images, data and bindings.
            base.Dispose();
        }
    }
}
