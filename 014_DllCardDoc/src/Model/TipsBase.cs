/*
 * Adds the display settings of a tip on top of the id, guid and time fields of TipsMessage: level,
 * type, mode, show mode, title, closing behavior, popup id and button names. Each property stores
 * its field and calls the inherited OnPropertyChanged with its own name so bound views refresh.
 * Only TitleTxt skips that call when the value is unchanged. Nothing here reads these values or
 * enforces any relation between them.
 */
using System.Collections.Generic;

using DllCardDoc.IPC;

namespace DllCardDoc.Model
{
    public class TipsBase : TipsMessage
    {
        /// <summary>
        /// Level and type start at their NONE members and the strings start empty, so a fresh tip
        /// has empty rather than null text; closeOption alone starts as null.
        /// </summary>
        private ConstDefine.TIPS_LEVEL level = ConstDefine.TIPS_LEVEL.TIPS_LEVEL_NONE;
        private ConstDefine.TIPS_TYPE type = ConstDefine.TIPS_TYPE.TIPS_TYPE_NONE;
        private string guidDes = "";
        /// <summary>
        /// mode and showMode have no initializer, so they start at their enum's default, the member
        /// with value zero.
        /// </summary>
        private ConstDefine.TIPS_MODE mode;
        /// <summary>
        /// monopolyTimeout and closeDelay are unsigned, so they cannot hold a negative value, and
        /// both start at zero.
        /// </summary>
        private ulong monopolyTimeout;
        private string titleIcon = "";
        private string title_txt = "";
        private ConstDefine.SHOW_MODE showMode;
        private bool autoClose;
        private bool hideClose;
        private ulong closeDelay;
        private List<string> closeOption;
        /// <summary>
        /// The only flag that defaults to true; autoClose, hideClose and titleShowhtml all start
        /// false.
        /// </summary>
        private bool autoCloseToNotificationCenter = true;
        private bool titleShowhtml;
        /// <summary>
        /// popupId starts at zero, and nothing here assigns or checks it apart from the property.
        /// </summary>
        private int popupId;
        private string lastButtonName = "";
        private string hisButtonName = "";

        public ConstDefine.TIPS_MODE Mode
        {
            get
            {
                return mode;
            }
            set
            {
                mode = value;
                OnPropertyChanged("Mode");
            }
        }

        public ulong MonopolyTimeout
        {
            get
            {
                return monopolyTimeout;
            }
            set
            {
                monopolyTimeout = value;
                OnPropertyChanged("MonopolyTimeout");
            }
        }

        public ConstDefine.TIPS_LEVEL Level
        {
            get
            {
                return level;
            }
            set
            {
                level = value;
                OnPropertyChanged("Level");
            }
        }

        public ConstDefine.TIPS_TYPE Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
                OnPropertyChanged("Type");
            }
        }

        public string GuidDes
        {
            get
            {
                return guidDes;
            }
            set
            {
                guidDes = value;
                OnPropertyChanged("GuidDes");
            }
        }

        public ConstDefine.SHOW_MODE ShowMode
        {
            get
            {
                return showMode;
            }
            set
            {
                showMode = value;
                OnPropertyChanged("ShowMode");
            }
        }

        public bool AutoClose
        {
            get
            {
                return autoClose;
            }
            set
            {
                autoClose = value;
                OnPropertyChanged("AutoClose");
            }
        }

        public bool HideClose
        {
            get
            {
                return hideClose;
            }
            set
            {
                hideClose = value;
                OnPropertyChanged("HideClose");
            }
        }

        public ulong CloseDelay
        {
            get
            {
                return closeDelay;
            }
            set
            {
                closeDelay = value;
                OnPropertyChanged("CloseDelay");
            }
        }

        /// <summary>
        /// The setter replaces the list reference and notifies; adding to or removing from the list
        /// in place raises no notification at all.
        /// </summary>
        public List<string> CloseOption
        {
            get
            {
                return closeOption;
            }
            set
            {
                closeOption = value;
                OnPropertyChanged("CloseOption");
            }
        }

        public string TitleIcon
        {
            get
            {
                return titleIcon;
            }
            set
            {
                titleIcon = value;
                OnPropertyChanged("TitleIcon");
            }
        }

        /// <summary>
        /// The != comparison on strings compares content, so assigning an equal string raises
        /// nothing, while the other setters here always notify.
        /// </summary>
        public string TitleTxt
        {
            get
            {
                return title_txt;
            }
            set
            {
                if(title_txt != value)
                {
                    title_txt = value; 
                    OnPropertyChanged("TitleTxt");
                }
            }
        }

        public bool TitleShowhtml
        {
            get
            {
                return titleShowhtml;
            }
            set
            {
                titleShowhtml = value;
                OnPropertyChanged("TitleShowhtml");

            }
        }

        public bool AutoCloseToNotificationCenter
        {
            get
            {
                return autoCloseToNotificationCenter;
            }
            set
            {
                autoCloseToNotificationCenter = value;
                OnPropertyChanged("AutoCloseToNotificationCenter");
            }
        }

        public int PopupId
        {
            get
            {
                return popupId;
            }
            set
            {
                popupId = value;
                OnPropertyChanged("PopupId");
            }
        }

        /// <summary>
        /// LastButtonName and HisButtonName start empty and notify on every assignment, even when
        /// the value is the same.
        /// </summary>
        public string LastButtonName
        {
            get
            {
                return lastButtonName;
            }
            set
            {
                lastButtonName = value;
                OnPropertyChanged("LastButtonName");
            }
        }

        public string HisButtonName
        {
            get
            {
                return hisButtonName;
            }
            set
            {
                hisButtonName = value;
                OnPropertyChanged("HisButtonName");

            }
        }
    }
}
