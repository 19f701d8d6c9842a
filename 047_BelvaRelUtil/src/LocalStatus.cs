namespace BelvaRel.Util
{
    /// <summary>
    /// default(LocalStatus) is NO_ACCOUNT (0), not INITIAL.
    /// </summary>
    public enum LocalStatus
    {
        NO_ACCOUNT = 0,
        NO_WIFI = 1,
        NO_BLE = 2,
        /// <summary>
        /// 3 equals NO_WIFI | NO_BLE (1 | 2).
        /// </summary>
        NO_WIFI_BLE = 3,
        NO_DEVICE = 4,
        SEARCH_DEVICE = 5,
        HAVE_DEVICE = 6,
        INITIAL = 7,
    }
}
