/*
 * Shows a second-style item for a message, with a view model built from the message and bound as
 * the data context.
 */
using System.Windows;
using System.Windows.Controls;
using MessageTips.Messages;
using MessageTips.ViewModels.Content.PopupContent;

namespace MessageTips.UIControl.Content.PopupContent
{
    /// <summary>
    /// ItemType2View.xaml 的交互逻辑
    /// </summary>
    public partial class ItemType2View : UserControl
    {
        public ItemType2View(Message tips)
        {
            InitializeComponent();

            this.DataContext = new ItemType2ViewModel(tips);
        }

    }
}
