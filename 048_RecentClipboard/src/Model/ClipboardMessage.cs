/*
 * The bindable model for one clipboard history entry, adding item type, date, body text and
 * clear-related flags to the tip fields inherited from TipsBase and TipsMessage. Each setter
 * raises PropertyChanged. Entries are filled either from a full native ClipboardMessage_IPC
 * record, copied by matching property and field names, or from a ClipboardUpdate_IPC record that
 * sets only type, date and body. The Date string also serves as the entry's key in ClipboardVM.
 */
using RecentClipboard.Common;
using static RecentClipboard.ConstDefine;

namespace RecentClipboard.Model
{
    public class ClipboardMessage : TipsBase
    {
        private CLIPBOARD_ITEM_TYPE itemType;
        private string date;
        private string body;
        private bool showSlectClear = false;
        private bool clearEnable;

        public CLIPBOARD_ITEM_TYPE ItemType
        {
            get { return this.itemType; }
            set
            {
                this.itemType = value;
                this.OnPropertyChanged("ItemType");
            }
        }

        public bool ClearEnable
        {
            get { return this.clearEnable; }
            set
            {
                this.clearEnable = value;
                this.OnPropertyChanged("ClearEnable");
            }
        }

        public bool ShowSlectClear
        {
            get { return this.showSlectClear; }
            set
            {
                this.showSlectClear = value;
                this.OnPropertyChanged("ShowSlectClear");
            }
        }

        public string Date
        {
            get { return this.date; }
            set
            {
                this.date = value;
                this.OnPropertyChanged("Date");
            }
        }
        public string Body
        {
            get { return this.body; }
            set
            {
                this.body = value;
                this.OnPropertyChanged("Body");
            }
        }

        /// <summary>
        /// Copies a native record by reflection. Each public property of this class, including
        /// inherited ones, is set from a public instance field of the same name in the IPC struct.
        /// Setting Timestamp this way also recomputes TimestampDescription through its setter.
        /// </summary>
        public void CopyFromClipboardMessage_IPC(ConstDefine.ClipboardMessage_IPC message)
        {
            // Replaced with a fresh list first, so calling this twice does not append options to
            // the old list.
            this.CloseOption = new System.Collections.Generic.List<string>();
            System.Reflection.PropertyInfo[] properties = typeof(ClipboardMessage).GetProperties();
            foreach (System.Reflection.PropertyInfo property in properties)
            {
                string propertyName = property.Name;
                if (propertyName == "CloseOption")
                {
                    for (int i = 0; i < message.CloseOptionLength; i++)
                    {
                        // Each pointer is read as a NUL-terminated UTF-16 string. The first
                        // CloseOptionLength entries of the array are read.
                        string option = System.Runtime.InteropServices.Marshal.PtrToStringUni(message.CloseOption[i]);
                        this.CloseOption.Add(option);
                    }
                }
                else
                {
                    System.Reflection.PropertyInfo my_property = typeof(ClipboardMessage).GetProperty(propertyName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
                    System.Reflection.FieldInfo field_info = typeof(ConstDefine.ClipboardMessage_IPC).GetField(propertyName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
                    // Properties with no same-named field, and fields with no property, are
                    // skipped. If a field's type cannot be assigned to the property, SetValue
                    // throws.
                    if (my_property != null && field_info != null)
                    {
                        my_property.SetValue(this, field_info.GetValue(message));
                    }
                }
            }
        }

        /// <summary>
        /// Only type, date and body are copied. Guid, Timestamp, Level and CloseOption keep their
        /// defaults. Date is later used as the dictionary key.
        /// </summary>
        public void CopyFromClipboardUpdate_IPC(ClipboardUpdate_IPC message)
        {
            this.ItemType = message.ItemType;
            this.Date = message.Date;
            this.Body = message.Body;
        }
    }
}
