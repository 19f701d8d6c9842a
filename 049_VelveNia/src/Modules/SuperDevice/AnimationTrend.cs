namespace VelveNia.Modules.SuperDevice
{
    /// <summary>
    /// 设备状态转换，用于switch设备播放动画
    /// </summary>
    public enum AnimationTrend
    {
        /// <summary>
        /// First member, so a default value of this enum reads as an error rather than a real
        /// transition.
        /// </summary>
        STATUS_ERROR,
        /// <summary>
        /// Each name is FROM_TO; only the pairs listed are treated as transitions, others fall back
        /// to STATUS_ERROR.
        /// </summary>
        DISCONNECTED_TO_CONNECTING,      //断开->连接中
        DISCONNECTED_TO_CONNCETED,       //断开->连接
        DISCONNECTED_TO_ENABLED,         //断开->打开
        DISCONNECTED_TO_ENABLING,        //断开->打开中

        DISCONNECTING_TO_DISCONNECTED,   //断开中->断开

        CONNECTING_TO_CONNECTED,         //连接中->连接
        CONNECTING_TO_DISCONNECTED,      //连接中->断开

        CONNECTED_TO_DISCONNECTED,       //连接->断开
        CONNECTED_TO_ENABLED,            //连接->打开
        CONNECTED_TO_ENABLING,           //连接->打开中
        CONNECTED_TO_DISCONNECTING,      //连接->断开中

        ENABLING_TO_DISCONNECTED,        //打开中->断开    
        ENABLING_TO_DISCONNECTING,       //打开中->断开中
        ENABLING_TO_CONNECTED,           //打开中->连接
        ENABLING_TO_ENABLED,             //打开中->打开

        /// <summary>
        /// Enabled can step down to disconnecting, disabling, disconnected or back to connected.
        /// </summary>
        ENABLED_TO_DISCONNECTING,        //打开->断开中
        ENABLED_TO_DISABLING,            //打开->关闭中
        ENABLED_TO_DISCONNECTED,         //打开-》断开
        ENABLED_TO_CONNECTED,            //打开->连接


        DISABLING_TO_DISCONNECTED,       //关闭中->断开
        DISABLING_TO_DISCONNECTING,      //关闭中->断开中
        DISABLING_TO_CONNECTED,          //关闭中->连接
    }
}
