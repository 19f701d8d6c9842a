/*
 * Device card event kinds, numbered 0 to 7 in order; the last two names are aliases of
 * DEV_CARD_UPDATA_NAME (7).
 */
namespace VelveNia.Core
{
    public enum DevCardEventType
    {
        DEV_CARD_CLICK,
        DEV_CARD_ADD,
        DEV_CARD_REMOVE, 
        DEV_CARD_STATUS,
        DEV_CARD_SWITCH,
        DEV_CARD_SWITCH_CLICK,
        DEV_CARD_INIT_LOAD,
        DEV_CARD_UPDATA_NAME,
        UPDATE_CARD_NAME = DEV_CARD_UPDATA_NAME,
        UpdateDevName = DEV_CARD_UPDATA_NAME
    }
}
