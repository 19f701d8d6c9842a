/*
 * Adds to TipsMessage the display and close settings that every tip carries from the native side.
 * Each setting is a property that raises PropertyChanged with its own name on every set.
 * PopupMessage.CopyFromPopupStyle1Message fills each of them by hand, so a new setting here needs
 * a matching line there. Message.GetMessage copies every writable property of PopupMessage by
 * reflection, so it picks up a new setting without any change.
 */
using System.Collections.Generic;

namespace MessageTips.Models
{
    /// <summary>
    /// Display settings shared by every tip, as the native side sends them.
    /// </summary>
    public class TipsBase : TipsMessage
    {
        private ConstDefine.TIPS_MODE mode;
        /// <summary>
        /// Stored as ulong, so these values cannot be negative. They start at 0 until copied in.
        /// </summary>
        private ulong monopolyTimeout;
        /// <summary>
        /// Level and type start at their NONE members, so a tip that has not been filled reads as
        /// having no level and no type.
        /// </summary>
        private ConstDefine.TIPS_LEVEL level = ConstDefine.TIPS_LEVEL.TIPS_LEVEL_NONE;
        private ConstDefine.TIPS_TYPE type = ConstDefine.TIPS_TYPE.TIPS_TYPE_NONE;
        private string guidDes = "";
        /// <summary>
        /// Mode and showMode have no initializer, so they start at the enum value 0.
        /// </summary>
        private ConstDefine.SHOW_MODE showMode;
        private bool autoClose;
        private bool hideClose;
        private ulong closeDelay;
        /// <summary>
        /// Starts as an empty list. The setter replaces it whole, as with the lists in
        /// PopupMessage.
        /// </summary>
        private List<string> closeOption = new List<string>();
        private string titleIcon = "";
        private string titleTxt = "";
        private bool titleShowhtml;
        /// <summary>
        /// This is the only bool here that starts true; autoClose, hideClose and titleShowhtml
        /// start false.
        /// </summary>
        private bool autoCloseToNotificationCenter = true;
        private int popupId;
        private string lastButtonName = "";
        private string hisButtonName = "";

        public ConstDefine.TIPS_MODE Mode { get { return mode; } set { mode = value; DoNotify("Mode"); } }

        public ulong MonopolyTimeout { get { return monopolyTimeout; } set { monopolyTimeout = value; DoNotify("MonopolyTimeout"); } }

        public ConstDefine.TIPS_LEVEL Level { get { return level; } set { level = value; DoNotify("Level"); } }

        public ConstDefine.TIPS_TYPE Type { get { return type; } set { type = value; DoNotify("Type"); } }

        public string GuidDes { get { return guidDes; } set { guidDes = value; DoNotify("GuidDes"); } }

        public ConstDefine.SHOW_MODE ShowMode { get { return showMode; } set { showMode = value; DoNotify("ShowMode"); } }

        public bool AutoClose { get { return autoClose; } set { autoClose = value; DoNotify("AutoClose"); } }

        public bool HideClose { get { return hideClose; } set { hideClose = value; DoNotify("HideClose"); } }

        public ulong CloseDelay { get { return closeDelay; } set { closeDelay = value; DoNotify("CloseDelay"); } }

        public List<string> CloseOption { get { return closeOption; } set { closeOption = value; DoNotify("CloseOption"); } }

        public string TitleIcon { get { return titleIcon; } set { titleIcon = value; DoNotify("TitleIcon"); } }

        public string TitleTxt { get { return titleTxt; } set { titleTxt = value; DoNotify("TitleTxt"); } }

        public bool TitleShowhtml { get { return titleShowhtml; } set { titleShowhtml = value; DoNotify("TitleShowhtml"); } }

        public bool AutoCloseToNotificationCenter { get { return autoCloseToNotificationCenter; } set { autoCloseToNotificationCenter = value; DoNotify("AutoCloseToNotificationCenter"); } }

        public int PopupId { get { return popupId; } set { popupId = value; DoNotify("PopupId"); } }

        public string LastButtonName { get { return lastButtonName; } set { lastButtonName = value; DoNotify("LastButtonName"); } }

        public string HisButtonName { get { return hisButtonName; } set { hisButtonName = value; DoNotify("HisButtonName"); } }
    }
}
