/*
 * Lists local connection and device-search states as an enum with explicit values 0 through 15.
 */
namespace BelvaRel.Util
{
    public enum LocalStatus
    {
        /// <summary>
        /// As value zero, this is what an unassigned LocalStatus field holds.
        /// </summary>
        NO_ACCOUNT = 0,
        NO_WIFI = 1,
        NO_BLE = 2,
        NO_WIFI_BLE = 3,
        NO_DEVICE = 4,
        SEARCH_DEVICE = 5,
        HAVE_DEVICE = 6,
        INITIAL = 7,
        BT_OFF = 8,
        BT_ON = 9,
        WIFI_OFF = 10,
        WIFIBT_OFF = 11,
        SEARCHING = 12,
        PREPARE = 13,
        FIRST_SEARCH_DEVICE = 14,
        FIND_REQING = 15,
    }
}
