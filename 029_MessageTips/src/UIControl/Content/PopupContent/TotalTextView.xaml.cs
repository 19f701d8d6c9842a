/*
 * Shows the total text for a message through a view model built from that message and set as the
 * data context.
 */
using System.Windows;
using System.Windows.Controls;
using MessageTips.Messages;
using MessageTips.ViewModels.Content.PopupContent;

namespace MessageTips.UIControl.Content.PopupContent
{
    /// <summary>
    /// TotalTextView.xaml 的交互逻辑
    /// </summary>
    public partial class TotalTextView : UserControl
    {
        public TotalTextView(Message tips)
        {
            InitializeComponent();

            this.DataContext = new TotalTextViewModel(tips);
        }
    }
}
