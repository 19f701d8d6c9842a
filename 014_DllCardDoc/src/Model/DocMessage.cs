/*
 * A bindable model of one recent-document card item. Every property setter raises
 * OnPropertyChanged with the property's name on each assignment, whether or not the value changed.
 * CopyFromDocMessageIPC fills the item from a full native message, including the TipsBase header
 * and the close options. CopyFromDocUpdateIPC refreshes only ID, Guid, Timestamp and the document
 * fields, leaving everything else as set before.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace DllCardDoc.Model
{
    /// <summary>
    /// One recent document on the card. Index is the native side's key for it in every reply;
    /// Progress 100 marks a file that is on this PC.
    /// </summary>
    public class DocMessage : TipsBase
    {
        private int progress;
        private int index;
        private long docTimestamp;
        /// <summary>
        /// String fields start as empty strings, so before any copy they read as "" and not null.
        /// </summary>
        private string imagePath = "";
        private string filePath = "";
        private string origin = "";
        private string originIcon = "";
        /// <summary>
        /// The copy methods never set these five flags; they stay false until assigned through
        /// their properties.
        /// </summary>
        private bool isTitle;
        private bool needToSelect;
        private bool needToRemove;
        private bool showLine;
        private bool showLongLine;

        public int Progress
        {
            get { return progress; }
            set
            {
                progress = value;
                // The name string must match the property exactly for bindings to refresh; every
                // setter below repeats this pattern.
                OnPropertyChanged("Progress");
            }
        }

        public int Index
        {
            get { return index; }
            set
            {
                index = value;
                OnPropertyChanged("Index");
            }
        }

        public long DocTimestamp
        {
            get { return docTimestamp; }
            set
            {
                docTimestamp = value;
                OnPropertyChanged("DocTimestamp");
            }
        }

        public string ImagePath
        {
            get { return imagePath; }
            set
            {
                imagePath = value;
                OnPropertyChanged("ImagePath");
            }
        }

        public string FilePath
        {
            get { return filePath; }
            set
            {
                filePath = value;
                OnPropertyChanged("FilePath");
            }
        }

        public string Origin
        {
            get { return origin; }
            set
            {
                origin = value;
                OnPropertyChanged("Origin");
            }
        }

        public string OriginIcon
        {
            get { return originIcon; }
            set
            {
                originIcon = value;
                OnPropertyChanged("OriginIcon");
            }
        }

        public bool IsTitle
        {
            get { return isTitle; }
            set
            {
                isTitle = value;
                OnPropertyChanged("IsTitle");
            }
        }

        public bool NeedToSelect
        {
            get { return needToSelect; }
            set
            {
                needToSelect = value;
                OnPropertyChanged("NeedToSelect");
            }
        }

        public bool NeedToRemove
        {
            get { return needToRemove; }
            set
            {
                needToRemove = value;
                OnPropertyChanged("NeedToRemove");
            }
        }

        public bool ShowLine
        {
            get { return showLine; }
            set
            {
                showLine = value;
                OnPropertyChanged("ShowLine");
            }
        }

        public bool ShowLongLine
        {
            get { return showLongLine; }
            set
            {
                showLongLine = value;
                OnPropertyChanged("ShowLongLine");
            }
        }

        /// <summary>
        /// Every field is assigned through its property setter, so each of the seven document
        /// properties raises its own notification on each copy.
        /// </summary>
        public void CopyFromDocMessageIPC(ConstDefine.DocMessageIPC message)
        {
            this.ID = message.ID;
            this.Guid = message.Guid;
            this.Timestamp = message.Timestamp;
            this.Mode = message.Mode;
            this.MonopolyTimeout = message.MonopolyTimeout;
            this.Level = message.Level;
            this.Type = message.Type;
            this.GuidDes = message.GuidDes;
            this.ShowMode = message.ShowMode;
            this.AutoClose = message.AutoClose;
            this.HideClose = message.HideClose;
            this.CloseDelay = message.CloseDelay;
            // Only the first CloseOptionLength pointers are read, each as a UTF-16 string through
            // PtrToStringUni, which gives null for a zero pointer; a length of 0 gives an empty
            // list, never null.
            List<string> closeOption = new List<string>();
            for (int i = 0; i < message.CloseOptionLength; i++)
            {
                closeOption.Add(Marshal.PtrToStringUni(message.CloseOption[i]));
            }
            // A new list replaces the old one, so earlier close options do not carry over.
            this.CloseOption = closeOption;
            this.TitleIcon = message.TitleIcon;
            this.TitleTxt = message.TitleTxt;
            this.TitleShowhtml = message.TitleShowhtml;
            this.AutoCloseToNotificationCenter = message.AutoCloseToNotificationCenter;
            this.PopupId = message.PopupId;
            this.LastButtonName = message.LastButtonName;
            this.HisButtonName = message.HisButtonName;
            this.Progress = message.Progress;
            this.Index = message.Index;
            this.DocTimestamp = message.DocTimestamp;
            this.ImagePath = message.ImagePath;
            this.FilePath = message.FilePath;
            this.Origin = message.Origin;
            this.OriginIcon = message.OriginIcon;
        }

        /// <summary>
        /// Update messages carry the common header and the document fields only.
        /// </summary>
        public void CopyFromDocUpdateIPC(ConstDefine.DocUpdateIPC message)
        {
            // Header fields other than ID, Guid and Timestamp (mode, level, title, buttons, close
            // options) keep what an earlier full copy set.
            this.ID = message.ID;
            this.Guid = message.Guid;
            this.Timestamp = message.Timestamp;
            this.Progress = message.Progress;
            this.Index = message.Index;
            this.DocTimestamp = message.DocTimestamp;
            this.ImagePath = message.ImagePath;
            this.FilePath = message.FilePath;
            this.Origin = message.Origin;
            this.OriginIcon = message.OriginIcon;
        }
    }
}
