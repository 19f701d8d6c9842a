namespace VelveNia.ViewModels
{
    public enum LocalStatus
    {
        /// <summary>
        /// NO_WIFI_BLE (3) is its own state, not NO_WIFI and NO_BLE combined as bit flags, because
        /// 1 | 2 happens to equal 3 only by value.
        /// </summary>
        NO_ACCOUNT = 0,     /* 未登录账户 */
        NO_WIFI = 1,        /* 未开启wifi开关 */
        NO_BLE = 2,         /* 未开启蓝牙开关 */
        NO_WIFI_BLE = 3,    /* wifi 和 蓝牙 开关 都未开启 */
        /// <summary>
        /// Per this note, NO_DEVICE never arises for phones.
        /// </summary>
        NO_DEVICE = 4,      /* 未绑定超级终端设备（手机端无pc管家，所以不存在这一状态） */
        SEARCH_DEVICE = 5,  /* 已经登录账号，在搜索设备 */
        HAVE_DEVICE = 6     /* 已经登录账号，并且已绑定可用的超级终端设备 */
    }
}
