/*
 * Hosts a button user control whose code-behind only loads its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using MessageTips.Messages;
using MessageTips.ViewModels.BottomButton;

namespace MessageTips.UIControl.BottomButton
{
    /// <summary>
    /// ButtonView.xaml 的交互逻辑
    /// </summary>
    public partial class ButtonView : UserControl
    {
        public ButtonView()
        {
            InitializeComponent();
        }
    }
}
