/*
 * Renders a message's title row. The fold callback goes to the view model, and a left button
 * release on a Rectangle runs the view model's handler.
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
    /// ContentTitleView.xaml 的交互逻辑
    /// </summary>
    public partial class ContentTitleView : UserControl
    {
        public ContentTitleView(Message tips, Func<bool> foldUiAction)
        {
            InitializeComponent();

            Model = new ContentTitleViewModel(tips, foldUiAction);

            this.DataContext = Model;
        }

        private ContentTitleViewModel Model { get; set; }
        //处理Rectangle鼠标左键弹起事件
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
	        // Only a Rectangle as original source counts, and releases on any other element pass
	        // through unhandled.
	        if (e.OriginalSource is Rectangle)
	        {
		       // Model is assigned in the constructor before any input can reach this override, so
		       // no null check is made.
		       Model.MouseLeftButtonUp();
		        e.Handled = true;
	        }
        }
    }
}
