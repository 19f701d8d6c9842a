/*
 * Declares read-only data holders for accessory cards: one card's hardware id, status and sharing
 * flag; one feature switch within a module; and the fuller record a card displays. None of the
 * three has setters, and each getter returns its stored field as it is. Two of them are filled
 * only through internal constructors, so code outside this assembly can read them but not build
 * them. The switch type declares no constructor at all.
 */
namespace HwMdcClientW
{
    public class MdcCardStatusW 
    {

        private string cardHardId;

        private MdcAccessoryStatusW cardStatus;

        private bool isShared;

        internal MdcCardStatusW(string cardHardId, MdcAccessoryStatusW cardStatus, bool isShared)
        {
            this.cardHardId = cardHardId;
            this.cardStatus = cardStatus;
            this.isShared = isShared;
        }

        public string GetCardHardId() { return cardHardId; }

        public MdcAccessoryStatusW GetCardStatus() { return cardStatus; }

        public bool GetIsShared() { return isShared; }

    }

    /// <summary>
    /// With no constructor declared, C# supplies a public parameterless one. Nothing in this class
    /// assigns the three fields, so they keep their default values: 0 for the module id, null for
    /// the feature id and the type default for the switch.
    /// </summary>
    public class MdcCardSwitchW 
    {
        private int moduleId;

        private string cardFeatureId;

        private MdcAccessorySwitchW cardSwitch;

        public string GetCardFeatureId() { return cardFeatureId; }

        public MdcAccessorySwitchW GetCardSwitch() { return cardSwitch; }

        public int GetModuleId() { return moduleId; }
    }

    public class MdcAccessoriesCardDataInfoW 
    {
        private string hilinkId;

        private string subId;

        private string modeId;

        private string desc;

        private string serialNumber;

        private string appName;

        private string driverName;

        private string pluginPath;

        private int cardStatus;

        private MdcAccessoryCardStyleW style;

        private MdcAccessoryCardLayoutStyleW cardLayoutStyle;

        private bool isHiLink;

        private bool isLocal;

        private bool isShared;

        private bool isClicked;

        private System.Collections.Generic.List<string> contents;

        /// <summary>
        /// Contents hold the card name, status and image path, in that order.
        /// </summary>
        internal MdcAccessoriesCardDataInfoW(string serialNumber, string modeId, string desc, bool isClicked, System.Collections.Generic.List<string> contents)
        {
            // Only five fields are set here. hilinkId, subId, appName, driverName, pluginPath,
            // cardStatus, both styles, isHiLink, isLocal and isShared keep their defaults, so
            // their getters return null, 0, false or the enum default.
            this.serialNumber = serialNumber;
            this.modeId = modeId;
            this.desc = desc;
            this.isClicked = isClicked;
            // The list is stored by reference and may be null, so later changes the caller makes
            // to it show through GetContents.
            this.contents = contents;
        }

        public string GetHilinkId() { return hilinkId; }

        public string GetSubId() { return subId; }

        public string GetModeId() { return modeId; }

        public string GetDesc() { return desc; }

        public string GetSerialNumber() { return serialNumber; }

        public string GetAppName() { return appName; }

        public string GetDriverName() { return driverName; }

        public string GetPluginPath() { return pluginPath; }

        public int GetCardStatus() { return cardStatus; }

        public MdcAccessoryCardStyleW GetCardStyle() { return style; }

        public MdcAccessoryCardLayoutStyleW GetCardLayoutStyle() { return cardLayoutStyle; }

        public bool GetIsHiLink() { return isHiLink; }

        public bool GetIsLocal() { return isLocal; }

        public bool GetIsShared() { return isShared; }

        public bool GetIsClicked() { return isClicked; }

        public System.Collections.Generic.List<string> GetContents() { return contents; }
    }
}
