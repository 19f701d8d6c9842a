/*
 * Code-behind for the text-only news item. It uses the same three title colors as the image items,
 * and because it has no image, Dispose only clears the data and the title and source bindings.
 */
using System.Windows.Controls;
using System.Windows.Data;

namespace NS_CardNews
{
    /// <summary>
    /// ItemPlainTxt.xaml 的交互逻辑
    /// </summary>
    public partial class ItemPlainTxt : NewsItem
    {
        public ItemPlainTxt()
        {
            this.InitializeComponent();
        }
        #region 状态
        /// <summary>
        /// 选中
        /// </summary>
        public override void SelectedItem()
        {
            // The resource is looked up by name at run time, so a changed brush in the resources
            // also takes effect here.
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

        public override void Dispose()
        {
            // Both the field and the DataContext are cleared, because SetData sets both.
            cardBindingData = null;
            DataContext = null;
            BindingOperations.ClearAllBindings(ui_title);
            BindingOperations.ClearAllBindings(ui_source);
            BindingOperations.ClearAllBindings(this);
            base.Dispose();
        }
        #endregion
    }
}
