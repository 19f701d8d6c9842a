/*
 * View model for one row of a message's checkbox list. The constructor reads selection, title and
 * description from tips.ItemsTxt at the given index. When the message enables the checkbox list,
 * it shows a checkbox image. The mouse handlers swap that image between enabled, hover and pressed
 * variants chosen by Selected. A left-button press toggles Selected and reports the new state
 * through MessageVM.GetInstance().SetUIReply, tagged with the owning message's Guid.
 */
using System;
using System.ComponentModel;
using MessageTips.Common;
using MessageTips.Messages;

namespace MessageTips.ViewModels.DataItem
{
    public class DataItemType2ViewModel : NotifyBase
    {
        private string title;
        private string description;
        private System.Windows.Media.Imaging.BitmapImage imageSource;
        private System.Windows.Visibility checkboxImgVibility;

        /// <summary>
        /// Each image file name is appended to this pack URI base, so every file must exist as a
        /// resource under Resource/Images in the MessageTips assembly.
        /// </summary>
        private const string BASIC_URL = "pack://application:,,,/MessageTips;component/Resource/Images/";
        private const string SELECTED_HOVER = "Checkbox_Selected_Hover@1.5x.png";
        private const string UNSELECTED_HOVER = "Checkbox_Unselected_Hover@1.5x.png";
        private const string SELECTED_PRESSED = "Checkbox_Selected_Pressed@1.5x.png";
        private const string UNSELECTED_PRESSED = "Checkbox_Unselected_Pressed@1.5x.png";
        private const string SELECTED_ENABLED = "Checkbox_selected_Enabled@1.5x.png";
        private const string UNSELECTED_ENABLED = "Checkbox_Unselected_Enabled@1.5x.png";

        /// <summary>
        /// Kept so the click reply can carry the owning message's Guid.
        /// </summary>
        private Message Message;
        public int Index { get; set; }
        public string Title
        {
            get => title;
            set
            {
                title = value;
                DoNotify("Title");
            }
        }
        public string Description
        {
            get => description;
            set
            {
                description = value;
                DoNotify("Description");
            }
        }
        public System.Windows.Media.Imaging.BitmapImage ImageSource
        {
            get => imageSource;
            set
            {
                imageSource = value;
                DoNotify("ImageSource");
            }
        }
        public System.Windows.Visibility CheckboxImgVibility
        {
            get => checkboxImgVibility;
            set
            {
                checkboxImgVibility = value;
                DoNotify("CheckboxImgVibility");
            }
        }
        /// <summary>
        /// Plain auto-property with no change notification; the view sees the selection only
        /// through ImageSource.
        /// </summary>
        public bool Selected { get; set; }

        /// <summary>
        /// tips must be non-null and index must be within tips.ItemsTxt, since both are
        /// dereferenced here before any check and a bad index throws.
        /// </summary>
        public DataItemType2ViewModel(Message tips, int index)
        {
            this.Message = tips;
            Index = index;
            Selected = tips.ItemsTxt[index].Selected;
            Title = tips.ItemsTxt[index].Title;
            Description = tips.ItemsTxt[index].Description;

            // Hidden by default; ImageSource stays unset unless the checkbox list is enabled.
            CheckboxImgVibility = System.Windows.Visibility.Collapsed;

            // 设置图片
            if (tips.IsCheckboxListEnabled)
            {
                // Reuses the leave handler to load the resting image for the initial Selected
                // state before the image becomes visible.
                DoMouseLeave();
                CheckboxImgVibility = System.Windows.Visibility.Visible;
            }
        }

        public void DoMouseLeftButtonDown()
        {
            // The toggle comes first so the pressed image and the reply both reflect the new
            // state.
            Selected = !Selected;
            string imgUrl = Selected ? SELECTED_PRESSED : UNSELECTED_PRESSED;
            ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(BASIC_URL + imgUrl));

            // The reply payload is the index and state joined by an underscore: row 3 becoming
            // selected sends "3_1", and deselected sends "3_0".
            MessageVM.GetInstance().SetUIReply(Message?.Guid, ConstDefine.REPLY_EVENT.REPLY_EVENT_CLICK_CHECKBOX, Selected ? $"{Index}_1" : $"{Index}_0");
        }

        public void DoMouseEnter()
        {
            // Hover shows the current state without changing it.
            string imgUrl = Selected ? SELECTED_HOVER : UNSELECTED_HOVER;
            ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(BASIC_URL + imgUrl));
        }

        public void DoMouseLeave()
        {
            // Returns to the resting image for the current state when the pointer leaves.
            string imgUrl = Selected ? SELECTED_ENABLED : UNSELECTED_ENABLED;
            ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(BASIC_URL + imgUrl));
        }
    }
}
