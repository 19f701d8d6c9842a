/*
 * Shows a check box container for a message. A left button release on its panel and pointer enter
 * and leave on the control itself become view model calls.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MessageTips.Messages;
using MessageTips.ViewModels.Content.PopupContent;

namespace MessageTips.UIControl.Content.PopupContent
{
    /// <summary>
    /// CheckBoxContainerView.xaml 的交互逻辑
    /// </summary>
    public partial class CheckBoxContainerView : UserControl
    {
        public CheckBoxContainerView(Message tips)
        {
            InitializeComponent();

            ViewModel = new CheckBoxContainerViewModel(tips);

            this.DataContext = ViewModel;
        }

        private CheckBoxContainerViewModel ViewModel;

        //处理StackPanel鼠标左键弹起事件
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
	        // Only a release whose original source is a StackPanel counts. A release that starts
	        // on a child element inside the panel is left unhandled and keeps routing.
	        if (e.OriginalSource is StackPanel)
	        {
		        ViewModel?.LeftButtonUp();
		        e.Handled = true;
	        }
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
	        // Enter/leave are direct events raised on this control itself, so hovering inner
	        // elements does not re-trigger it.
	        if (ReferenceEquals(e.Source, this))
	        {
		        ViewModel?.MouseEnter();
		        e.Handled = true;
	        }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
	        // Uses the same source check as on enter, so the view model hears leave only for this
	        // control and not for its inner elements.
	        if (ReferenceEquals(e.Source, this))
	        {
		        ViewModel?.MouseLeave();
		        e.Handled = true;
	        }
        }
    }
}
