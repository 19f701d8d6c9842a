/*
 * Builds popup content for a message. The view model receives this control and returns an update
 * action through the out parameter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MessageTips.Messages;
using MessageTips.ViewModels.Content.PopupContent;

namespace MessageTips.UIControl.Content.PopupContent
{
    /// <summary>
    /// PopupContentView.xaml 的交互逻辑
    /// </summary>
    public partial class PopupContentView : UserControl
    {
        public PopupContentView(Message tips,out Action<Message> action)
        {
            InitializeComponent();

            this.DataContext =new PopupContentViewModel(tips, this, out action);
        }
    }
}
