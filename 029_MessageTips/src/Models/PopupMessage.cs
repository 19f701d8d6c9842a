/*
 * Extends TipsBase with the body of a pop-up: texts, three buttons, progress, image, link,
 * checkbox, three drop lists and an item list. CopyFromPopupStyle1Message fills all three levels
 * of the hierarchy from one native PopupStyle1Message, assigning through the public setters so
 * each field raises PropertyChanged as it is copied. Pointer arrays in the struct become managed
 * lists. String options go through GetStrings, and each item-row pointer is read as an
 * ITEM_DATA_TXT. Every text and list field starts non-null, so a pop-up that has not been filled
 * binds as empty rather than failing on null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace MessageTips.Models
{
    /// <summary>
    /// A pop-up tip: content, buttons, drop lists, checkbox and item list, copied from PopupStyle1Message.
    /// </summary>
    public class PopupMessage : TipsBase
    {
        private string contentTitle = "";
        private string content = "";
        private string totalText = "";
        private string firstBtnText = "";
        private string secondBtnText = "";
        private string thirdBtnText = "";
        private string progressDescription = "";
        /// <summary>
        /// Starts at 0 and is copied as sent, with no clamping to any range.
        /// </summary>
        private int progressValue;
        private string imagePath = "";
        private string imageText = "";
        private string hyperlinkContent = "";
        private string checkboxText = "";
        private bool isChecked;
        /// <summary>
        /// Each list starts as its own empty instance, so two pop-ups never share a default list.
        /// </summary>
        private List<string> dropListOption = new List<string>();
        private List<string> secondDropListOption = new List<string>();
        private List<string> thirdDropListOption = new List<string>();
        private List<DataItemType2> itemsTxt = new List<DataItemType2>();
        private bool isCheckboxListEnabled;
        /// <summary>
        /// Folding starts at the NONE member until the native value is copied in.
        /// </summary>
        private ConstDefine.FOLD_STATUS foldStatus = ConstDefine.FOLD_STATUS.FOLD_STATUS_NONE;

        public string ContentTitle { get { return contentTitle; } set { contentTitle = value; DoNotify("ContentTitle"); } }

        public string Content { get { return content; } set { content = value; DoNotify("Content"); } }

        public string TotalText { get { return totalText; } set { totalText = value; DoNotify("TotalText"); } }

        public string FirstBtnText { get { return firstBtnText; } set { firstBtnText = value; DoNotify("FirstBtnText"); } }

        public string SecondBtnText { get { return secondBtnText; } set { secondBtnText = value; DoNotify("SecondBtnText"); } }

        public string ThirdBtnText { get { return thirdBtnText; } set { thirdBtnText = value; DoNotify("ThirdBtnText"); } }

        public string ProgressDescription { get { return progressDescription; } set { progressDescription = value; DoNotify("ProgressDescription"); } }

        public int ProgressValue { get { return progressValue; } set { progressValue = value; DoNotify("ProgressValue"); } }

        public string ImagePath { get { return imagePath; } set { imagePath = value; DoNotify("ImagePath"); } }

        public string ImageText { get { return imageText; } set { imageText = value; DoNotify("ImageText"); } }

        public string HyperlinkContent { get { return hyperlinkContent; } set { hyperlinkContent = value; DoNotify("HyperlinkContent"); } }

        public string CheckboxText { get { return checkboxText; } set { checkboxText = value; DoNotify("CheckboxText"); } }

        public bool IsChecked { get { return isChecked; } set { isChecked = value; DoNotify("IsChecked"); } }

        /// <summary>
        /// The setter replaces the whole list. A List&lt;string&gt; raises no collection-change
        /// events, so bindings see a new list but not edits made inside the old one.
        /// </summary>
        public List<string> DropListOption { get { return dropListOption; } set { dropListOption = value; DoNotify("DropListOption"); } }

        public List<string> SecondDropListOption { get { return secondDropListOption; } set { secondDropListOption = value; DoNotify("SecondDropListOption"); } }

        public List<string> ThirdDropListOption { get { return thirdDropListOption; } set { thirdDropListOption = value; DoNotify("ThirdDropListOption"); } }

        public List<DataItemType2> ItemsTxt { get { return itemsTxt; } set { itemsTxt = value; DoNotify("ItemsTxt"); } }

        public bool IsCheckboxListEnabled { get { return isCheckboxListEnabled; } set { isCheckboxListEnabled = value; DoNotify("IsCheckboxListEnabled"); } }

        public ConstDefine.FOLD_STATUS FoldStatus { get { return foldStatus; } set { foldStatus = value; DoNotify("FoldStatus"); } }

        public void CopyFromPopupStyle1Message(ConstDefine.PopupStyle1Message message)
        {
            // Base-class fields come first: TipsMessage's id, guid and time, then TipsBase's
            // display settings, then this class's own content.
            ID = message.ID;
            Guid = message.Guid;
            Timestamp = message.Timestamp;
            // The description is taken as sent rather than recomputed. UpdateTimestampDescription
            // can rebuild it later from Timestamp.
            TimestampDescription = message.TimestampDescription;
            Mode = message.Mode;
            MonopolyTimeout = message.MonopolyTimeout;
            Level = message.Level;
            Type = message.Type;
            GuidDes = message.GuidDes;
            ShowMode = message.ShowMode;
            AutoClose = message.AutoClose;
            HideClose = message.HideClose;
            CloseDelay = message.CloseDelay;
            // CloseOption, like the three drop lists, arrives as a pointer array with a separate
            // length field.
            CloseOption = GetStrings(message.CloseOption, message.CloseOptionLength);
            TitleIcon = message.TitleIcon;
            TitleTxt = message.TitleTxt;
            TitleShowhtml = message.TitleShowhtml;
            AutoCloseToNotificationCenter = message.AutoCloseToNotificationCenter;
            PopupId = message.PopupId;
            LastButtonName = message.LastButtonName;
            HisButtonName = message.HisButtonName;
            ContentTitle = message.ContentTitle;
            Content = message.Content;
            TotalText = message.TotalText;
            FirstBtnText = message.FirstBtnText;
            SecondBtnText = message.SecondBtnText;
            ThirdBtnText = message.ThirdBtnText;
            ProgressDescription = message.ProgressDescription;
            ProgressValue = message.ProgressValue;
            ImagePath = message.ImagePath;
            ImageText = message.ImageText;
            HyperlinkContent = message.HyperlinkContent;
            CheckboxText = message.CheckboxText;
            IsChecked = message.IsChecked;
            // For example, with DropListOptionLength 2 only the first two pointers of
            // DropListOption are read, and any later entries are ignored.
            DropListOption = GetStrings(message.DropListOption, message.DropListOptionLength);
            SecondDropListOption = GetStrings(message.SecondDropListOption, message.SecondDropListOptionLength);
            ThirdDropListOption = GetStrings(message.ThirdDropListOption, message.ThirdDropListOptionLength);
            // Rows are collected in a local list and assigned once, so ItemsTxt raises a single
            // change holding the complete list.
            List<DataItemType2> items = new List<DataItemType2>();
            for (int i = 0; i < message.ItemsTxtLength; i++)
            {
                // Each pointer is read as an ITEM_DATA_TXT and turned into a bindable
                // DataItemType2 carrying its title, description and selection.
                var item = (ConstDefine.ITEM_DATA_TXT)Marshal.PtrToStructure(message.ItemsTxt[i], typeof(ConstDefine.ITEM_DATA_TXT));
                items.Add(new DataItemType2 { Title = item.Title, Description = item.Description, Selected = item.Selected });
            }
            ItemsTxt = items;
            IsCheckboxListEnabled = message.IsCheckboxListEnabled;
            FoldStatus = message.FoldStatus;
        }

        /// <summary>
        /// Reads the first length pointers as null-terminated UTF-16 strings. A length of 0 returns
        /// an empty list. A length greater than items.Length throws IndexOutOfRangeException, so
        /// length must not exceed the array.
        /// </summary>
        private static List<string> GetStrings(IntPtr[] items, int length)
        {
            List<string> result = new List<string>();
            for (int i = 0; i < length; i++)
            {
                result.Add(Marshal.PtrToStringUni(items[i]));
            }
            return result;
        }
    }
}
