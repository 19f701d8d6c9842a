namespace EltaVel.Common
{
    /// <summary>
    /// 超级换机定义类型
    /// </summary>
    public enum SuperDevEventsType
    {
        // 无效消息
        DEV_MSG_NONE = 0,

        // 设备发现/上线
        DEV_FIND = 1,

        // 设备丢失/下线
        DEV_LOST = 2,

        // 设备状态变化
        DEV_STATE_CHANGE = 3,

        // 设备能力变化
        DEV_FEATURE_CAHNGE = 4,

        // 设备激活失败
        DEV_CONNECT_FAIL = 5,

        // 设备动效变化
        DEV_ANIMATION_CHANGE = 6,
        NONE = DEV_MSG_NONE,
    }

    /// <summary>
    /// ACTION_NONE is zero, so a default-initialised value means no page update.
    /// </summary>
    public enum UpdateFirstClassActions
    {
        /// <summary>
        /// The explicit values keep the numbering fixed if members are reordered.
        /// </summary>
        ACTION_NONE = 0,

        // SwitchView 切换到 DevListView
        SWITCH_DEVLIST_SHOW_PAGE = 1,

        // 在更新列表后 删除 SwitchSearchView 页面
        REMOVE_SWITCVH_SEARCH_PAGE = 2
    }
}
