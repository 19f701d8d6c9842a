/*
 * Drives the checkbox image and label of a popup tip, switching among enabled, hover and pressed
 * images according to the message's IsChecked flag. The message object is kept and changed
 * directly, so the checked state lives on the shared Message rather than in this class. Releasing
 * the left button flips that flag, shows the pressed image and reports the new state through the
 * MessageVM singleton. Mouse enter and leave only redraw the image from the current flag.
 */
using MessageTips.Common;
using MessageTips.Messages;
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace MessageTips.ViewModels.Content.PopupContent
{
    public class CheckBoxContainerViewModel : NotifyBase
    {
        public string CheckboxText
        {
            get
            {
                return checkboxText;
            }
            set
            {
                checkboxText = value;
                DoNotify("CheckboxText");
            }
        }

        private string checkboxText;

        public BitmapImage CheckboxImage
        {
            get 
            {
                return checkboxImage;
            }
            set
            {
                checkboxImage = value;
                DoNotify("CheckboxImage");
            }
        }

        private BitmapImage checkboxImage;
        private const string BASIC_URL = "pack://application:,,,/MessageTips;component/Resource/Images/";

        private Visibility checkboxVisibility;
        public Visibility CheckboxVisibility
        {
            get
            {
                return checkboxVisibility;
            }
            set
            {
                checkboxVisibility = value;
                DoNotify("CheckboxVisibility");
            }
        }

        /// <summary>
        /// The first image is the checked one when IsChecked is set at construction.
        /// </summary>
        private const string DEFAULT_URL = BASIC_URL + "Checkbox_selected_Enabled@1.5x.png";
        private Message message;

        public CheckBoxContainerViewModel(Message tips)
        {
            message = tips;
            // DEFAULT_URL is the selected-enabled image. A message that arrives with IsChecked
            // true starts checked; one with false starts unchecked.
            CheckboxImage = new BitmapImage(new Uri(tips.IsChecked ? DEFAULT_URL : BASIC_URL + "Checkbox_Unselected_Enabled@1.5x.png"));
            // A null or empty label hides the whole checkbox, not just its text.
            CheckboxVisibility = string.IsNullOrEmpty(tips.CheckboxText) ? Visibility.Collapsed : Visibility.Visible;
            CheckboxText = tips.CheckboxText;
        }

        /// <summary>
        /// 鼠标进入事件
        /// </summary>
        public void MouseEnter()
        {
            string fileName = message.IsChecked ? "Checkbox_Selected_Hover@1.5x.png" : "Checkbox_Unselected_Hover@1.5x.png";
            fileName = BASIC_URL + fileName;
            CheckboxImage = new BitmapImage(new Uri(fileName));
        }

        /// <summary>
        /// 鼠标离开事件
        /// </summary>
        public void MouseLeave()
        {
            // These are the same two enabled images the constructor chooses from, so leaving
            // restores the resting look for the current state.
            string fileName = message.IsChecked ? "Checkbox_selected_Enabled@1.5x.png" : "Checkbox_Unselected_Enabled@1.5x.png";
            fileName = BASIC_URL + fileName;
            CheckboxImage = new BitmapImage(new Uri(fileName));
        }

        /// <summary>
        /// 左键抬起事件
        /// </summary>
        public void LeftButtonUp()
        {
            // The flag is toggled before the image and reply are chosen, so both reflect the new
            // state. For example, an unchecked box becomes checked, shows the selected pressed
            // image and sends "1".
            message.IsChecked = !message.IsChecked;
            string fileName = message.IsChecked ? "Checkbox_Selected_Pressed@1.5x.png" : "Checkbox_Unselected_Pressed@1.5x.png";
            fileName = BASIC_URL + fileName;
            CheckboxImage = new BitmapImage(new Uri(fileName));
            MessageVM.GetInstance().SetUIReply(message.Guid, ConstDefine.REPLY_EVENT.REPLY_EVENT_CLICK_CHECKBOX, message.IsChecked ? "1" : "0");
        }
    }
}
