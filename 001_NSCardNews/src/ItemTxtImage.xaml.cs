/*
 * Code-behind for the news item that shows text with an image. The state overrides recolor the
 * title, and Dispose clears the image first and then the data and bindings, in the same order as
 * the big-image item.
 */
using System.Windows.Controls;
using System.Windows.Data;

namespace NS_CardNews
{
    /// <summary>
    /// ItemTxtImage.xaml 的交互逻辑
    /// </summary>
    public partial class ItemTxtImage : NewsItem
    {
        public ItemTxtImage()
        {
            this.InitializeComponent();
        }

        #region 状态
        /// <summary>
        /// 选中
        /// </summary>
        public override void SelectedItem()
        {
            // The three states differ only in the resource key given to the title's foreground.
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
            // Clearing Source drops the image reference held by the control before the bindings
            // are removed.
            ui_img.Source = null;
            ui_img.UpdateLayout();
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
