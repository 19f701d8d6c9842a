/*
 * A list row with an optional image checkbox. DataBinding stores the model, makes it the
 * DataContext, and shows the checkbox only when Tag holds a PopupMessage with
 * IsCheckboxListEnabled, so Tag must be assigned before DataBinding is called. The mouse handlers
 * swap the checkbox image according to Data.Selected. A left click also toggles Selected and
 * reports the new state to the MessageVM singleton.
 */
using MessageTips.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using static MessageTips.ConstDefine;

namespace MessageTips.Views
{
    /// <summary>
    /// DataItemType2.xaml 的交互逻辑
    /// </summary>
    public partial class DataItemType2 : UserControl
    {
        public int Index { get; set; }

        public Models.DataItemType2 Data { get;set;}

        private PopupMessage popMsg;

        public DataItemType2()
        {
            InitializeComponent();
        }

        public void DataBinding(Models.DataItemType2 dataItem)
        {
            this.DataContext = dataItem;
            Data = dataItem;

            if (string.IsNullOrEmpty(dataItem.Description))
            {
                // With no description, this column sizes to its content instead of keeping its
                // declared width.
                this.descriptionColumn.Width = GridLength.Auto;
            }

            this.popMsg = Tag as PopupMessage;
            if(this.popMsg != null && this.popMsg.IsCheckboxListEnabled)//是否启用Checkbox
            {
                //默认参数
                CheckboxImgMouseLeave(null, null);
                // The preceding call to the leave handler with null arguments loads the idle image
                // for the current Selected value before the checkbox becomes visible.
                checkboxImg.Visibility = Visibility.Visible;
            }
        }

        //鼠标离开
        private void CheckboxImgMouseLeave(object sender, MouseEventArgs e)
        {
            string pngFile = Data.Selected ? "Checkbox_selected_Enabled@1.5x.png" : "Checkbox_Unselected_Enabled@1.5x.png";
            pngFile = @"pack://application:,,,/MessageTips;component/Resource/Images/" + pngFile;
            var src = new BitmapImage(new Uri(pngFile));
            checkboxImg.Source = src;
        }

        //鼠标悬浮
        private void CheckboxImgMouseEnter(object sender, MouseEventArgs e)
        {
            string pngFile = this.Data.Selected?"Checkbox_Selected_Hover@1.5x.png":"Checkbox_Unselected_Hover@1.5x.png";
            pngFile = @"pack://application:,,,/MessageTips;component/Resource/Images/" + pngFile;
            var src = new BitmapImage(new Uri(pngFile));
            checkboxImg.Source = src;
        }

        //左键按下
        private void CheckboxImgMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Selected is toggled first so that the pressed image and the reply both reflect the
            // new value.
            Data.Selected = !Data.Selected;
            string pngFile = Data.Selected ? "Checkbox_Selected_Pressed@1.5x.png" : "Checkbox_Unselected_Pressed@1.5x.png";
            pngFile = @"pack://application:,,,/MessageTips;component/Resource/Images/" + pngFile;
            var src = new BitmapImage(new Uri(pngFile));
            checkboxImg.Source = src;

            // The payload joins the row Index and the new state; for example, Index 3 just checked
            // gives "3_1". popMsg?.Guid passes null when Tag held no PopupMessage.
            MessageTips.Models.MessageVM.GetInstance().SetUIReply(popMsg?.Guid, REPLY_EVENT.REPLY_EVENT_CLICK_CHECKBOX, Data.Selected?String.Format("{0}_1", Index): String.Format("{0}_0", Index));
        }
    }
}
