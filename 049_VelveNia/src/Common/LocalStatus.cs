namespace VelveNia.Common
{
    /// <summary>
    /// 本地状态枚举
    /// </summary>
    public enum LocalStatus
    {
        /// <summary>
        /// Explicit values fix each status to a number; NO_WIFI_BLE is 3 even though it covers both
        /// NO_WIFI and NO_BLE.
        /// </summary>
        NO_ACCOUNT = 0,                 // 未登录tfid
        NO_WIFI = 1,                    // wifi没打开
        NO_BLE = 2,                     // ble没打开
        NO_WIFI_BLE = 3,                // wifi 和 ble 都没打开
        NO_DEVICE = 4,                  // 有网络状态, 没有发现设备, 没有正在搜索中
        SEARCH_DEVICE = 5,              // wifi 和 ble 都打开, 正在搜索中
        HAVE_DEVICE = 6,                // 有设备
        /// <summary>
        /// Initial state comes last at 7, not 0, so a default value reads as NO_ACCOUNT.
        /// </summary>
        INITIAL = 7                     // 初始状态
    };
}
