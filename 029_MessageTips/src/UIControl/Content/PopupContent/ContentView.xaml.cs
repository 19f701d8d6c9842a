/*
 * Renders the body of popup content with the same Rectangle click handling as the title row. Its
 * view model also receives this control itself, along with the message and the fold callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using MessageTips.Messages;
using MessageTips.ViewModels.Content.PopupContent;

namespace MessageTips.UIControl.Content.PopupContent
{
    /// <summary>
    /// ContentView.xaml 的交互逻辑
    /// </summary>
    public partial class ContentView : UserControl
    {
        public ContentView(Message tips, Func<bool> foldUiAction)
        {
            InitializeComponent();

            // The control is passed in before DataContext is set, so the view model first sees it
            // with no data context.
            Model = new ContentViewModel(tips,this, foldUiAction);

            this.DataContext = Model;
        }

        private ContentViewModel Model { get; set; }
        //处理Rectangle鼠标左键弹起事件
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
	        // A release on a Rectangle runs the handler and stops routing upward.
	        if (e.OriginalSource is Rectangle)
	        {
		       Model.MouseLeftButtonUp();
		        e.Handled = true;
	        }
        }
    }
}
