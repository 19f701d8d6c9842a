/*
 * Holds a new-function notice as a bindable model. CopyFromMessageNewFunc_IPC copies the five
 * fields from the IPC struct through the setters, and each setter raises PropertyChanged.
 * IPCHelper builds a fresh instance per callback, and MessageVM reads IsRead to decide whether to
 * show the notice or remove it.
 */
using MessageTips.Common;

namespace MessageTips.Models
{
    /// <summary>
    /// The new-function notice, copied from MessageNewFunc_IPC.
    /// </summary>
    public class MessageNewFunc : NotifyBase
    {
        private bool isRead;
        private string key = "";
        private string title = "";
        private string content = "";
        private string bkImage = "";

        public bool IsRead { get { return isRead; } set { isRead = value; DoNotify("IsRead"); } }

        public string Key { get { return key; } set { key = value; DoNotify("Key"); } }

        public string Title { get { return title; } set { title = value; DoNotify("Title"); } }

        public string Content { get { return content; } set { content = value; DoNotify("Content"); } }

        public string BkImage { get { return bkImage; } set { bkImage = value; DoNotify("BkImage"); } }

        public void CopyFromMessageNewFunc_IPC(ConstDefine.MessageNewFunc_IPC message)
        {
            // Assigning through the properties rather than the fields means a copy onto an
            // instance that is already bound refreshes the view.
            IsRead = message.IsRead;
            Key = message.Key;
            Title = message.Title;
            Content = message.Content;
            BkImage = message.BkImage;
        }
    }
}
