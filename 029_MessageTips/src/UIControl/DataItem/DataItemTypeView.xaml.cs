/*
 * Displays a data item whose view model is built by the caller and passed in, rather than built
 * from a message here.
 */
using System.Windows;
using System.Windows.Controls;
using MessageTips.Messages;
using MessageTips.ViewModels.DataItem;

namespace MessageTips.UIControl.DataItem
{
    /// <summary>
    /// DataItemTypeView.xaml 的交互逻辑
    /// </summary>
    public partial class DataItemTypeView : UserControl
    {
        public DataItemTypeView(DataItemType1ViewModel dataItem)
        {
            InitializeComponent();
            this.DataContext = dataItem;
        }
    }
}
