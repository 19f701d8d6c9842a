/*
 * Shows the common content area for a message, with a view model built from that message.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MessageTips.Messages;
using MessageTips.ViewModels.Content.CommonContent;

namespace MessageTips.UIControl.Content.CommonContent
{
    /// <summary>
    /// CommonContentView.xaml 的交互逻辑
    /// </summary>
    public partial class CommonContentView : UserControl
    {
        public CommonContentView(Message tips, out Action<Message> action)
        {
            InitializeComponent();
            
            // The out action comes from the view model constructor and is handed straight back to
            // the caller.
            this.DataContext = new CommonContentViewModel(tips, out action);
        }
    }
}
