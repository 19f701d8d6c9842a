/*
 * Code-behind that only loads the control's XAML layout and adds no properties or logic.
 */
using System.Windows.Controls;

namespace MessageTips.UIControl.BottomButton
{
    /// <summary>
    /// DropListItemView.xaml 的交互逻辑
    /// </summary>
    public partial class DropListItemView : UserControl
    {
        public DropListItemView()
        {
            InitializeComponent();
        }
    }
}
