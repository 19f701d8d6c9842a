/*
 * Wraps a message's content area in a control that mirrors the shared text direction. Its view
 * model reports through result whether it could build the content, and later updates go to the
 * same view model with a callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MessageTips.Messages;
using MessageTips.ViewModels.Content;
using MessageTips.Views;

namespace MessageTips.UIControl.Content
{
    /// <summary>
    /// ContentView.xaml 的交互逻辑
    /// </summary>
    public partial class ContentView : UserControl
    {
        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="tips"></param>
        public ContentView(Message tips, out bool result)
        {
            InitializeComponent();
            this.FlowDirection = DllMessageView.flowDirection;
            
            // result is assigned inside the view model constructor, so the caller can rely on it
            // only after this line has run.
            Model = new ContentViewModel(tips, out result);
            this.DataContext = Model;
        }

        private ContentViewModel Model;

        public void UpdateContext(Message tips,Action action)
        {
            Model?.UpdateContext(tips,action);
        }
    }
}
