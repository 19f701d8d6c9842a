/*
 * Shows progress content for a message. The update action created by the view model constructor is
 * passed back to the caller.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MessageTips.Messages;
using MessageTips.ViewModels.Content.ProgressContent;

namespace MessageTips.UIControl.Content.ProgressContent
{
    /// <summary>
    /// ProgressContentView.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressContentView : UserControl
    {

        public ProgressContentView(Message tips, out Action<Message> action)
        {
            InitializeComponent();

            this.DataContext = new ProgressContentViewModel(tips, out action);
        }
    }
}
