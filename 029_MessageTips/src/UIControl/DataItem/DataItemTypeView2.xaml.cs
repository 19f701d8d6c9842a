/*
 * Shows one indexed data item for a message. Pointer down, enter and leave are forwarded to the
 * view model only when their original source is an Image.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MessageTips.Messages;
using MessageTips.ViewModels.DataItem;

namespace MessageTips.UIControl.DataItem
{
    /// <summary>
    /// DataItemTypeView2.xaml 的交互逻辑
    /// </summary>
    public partial class DataItemTypeView2 : UserControl
    {
        public DataItemType2ViewModel Model;

        public DataItemTypeView2(Message tips,int index)
        {
            InitializeComponent();
            // Tag holds the message itself, so code holding only this control can cast Tag back to
            // Message.
            this.Tag = tips;
            Model = new DataItemType2ViewModel(tips, index);
            this.DataContext = Model;
        }
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
	        // A press on any other part of the item stays unhandled and keeps routing.
	        if (e.OriginalSource is Image)
	        {
		        Model?.DoMouseLeftButtonDown();
		        e.Handled = true;
	        }
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            if (e.OriginalSource is Image)
            {
	            Model?.DoMouseEnter();
	            e.Handled = true;
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            if (e.OriginalSource is Image)
            {
	            Model?.DoMouseLeave();
	            e.Handled = true;
            }
        }
    }
}
