/*
 * Code-behind for the big-image news item. Its state overrides recolor only the title, and Dispose
 * releases the image, the data and the bindings before calling the base Dispose.
 */
using System.Windows.Controls;
using System.Windows.Data;

namespace NS_CardNews
{
    /// <summary>
    /// Item1Image.xaml 的交互逻辑
    /// </summary>
    public partial class ItemBigImage : NewsItem
    {
        public ItemBigImage()
        {
            this.InitializeComponent();
        }

        #region 状态

        /// <summary>
        /// 选中
        /// </summary>
        public override void SelectedItem()
        {
            // SetResourceReference keeps the title linked to the named resource, so swapping that
            // brush in the resources also recolors items already shown.
            ui_title.SetResourceReference(TextBlock.ForegroundProperty, "brushTextLink");
        }

        /// <summary>
        /// 已读
        /// </summary>
        public override void ReadedItem()
        {
            ui_title.SetResourceReference(TextBlock.ForegroundProperty, "brushTextTertiary");
        }
        
        /// <summary>
        /// 还原
        /// </summary>
        public override void NormalItem()
        {
            ui_title.SetResourceReference(TextBlock.ForegroundProperty, "brushTextPrimary");
        }
        #endregion
        public override void Dispose()
        {
            // The image source is cleared first so the control drops its reference to the loaded
            // image.
            ui_img.Source = null;
            ui_img.UpdateLayout();
            // Dispose does not remove the item from the card's m_newItems list that SetData added
            // it to.
            cardBindingData = null;
            DataContext = null;
            BindingOperations.ClearAllBindings(ui_title);
            BindingOperations.ClearAllBindings(ui_source);
            BindingOperations.ClearAllBindings(ui_img);
            BindingOperations.ClearAllBindings(this);
            base.Dispose();
        }
    }
}
