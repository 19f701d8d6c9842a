/*
 * Hosts a popup user control whose code-behind only loads its XAML markup and sets no data context
 * of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using MessageTips.Messages;
using MessageTips.ViewModels.BottomButton;

namespace MessageTips.UIControl.BottomButton
{
    /// <summary>
    /// PopupView.xaml 的交互逻辑
    /// </summary>
    public partial class BottomButtonPopupView : UserControl
    {
        public BottomButtonPopupView()
        {
            InitializeComponent();
        }
    }
}
