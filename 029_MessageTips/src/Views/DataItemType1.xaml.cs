/*
 * A list row whose display comes from XAML bindings to the model passed to DataBinding, and whose
 * selection state is read back from the btnSelect control through GetSelectStatus.
 */
using MessageTips.Models;
using System.Windows;
using System.Windows.Controls;
using static MessageTips.ConstDefine;

namespace MessageTips.Views
{
    /// <summary>
    /// DataItemType1.xaml 的交互逻辑
    /// </summary>
    public partial class DataItemType1 : UserControl
    {
        public DataItemType1()
        {
            InitializeComponent();
        }

        public void DataBinding(Models.DataItemType1 data_item)
        {
            this.DataContext = data_item;
           
        }

        public SELECT_STATUS GetSelectStatus()
        {
            return this.btnSelect.SelectStatus;
        }
    }
}
