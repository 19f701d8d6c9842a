/*
 * Two enums number device link-state changes and the animations that go with them. AnimationTrend
 * names each change as FROM_TO, with values 1 to 22, and AnimationType picks which animation to
 * close or open.
 */
namespace EltaVel.Common
{
    public enum AnimationTrend
    {
        // 状态出错
        STATUS_ERROR = 0,

        // 断链切换
        DISCONNECTED_TO_CONNECTING = 1,
        DISCONNECTED_TO_CONNCETED = 2,
        DISCONNECTED_TO_ENABLED = 3, // 扫描Enable接口
        DISCONNECTED_TO_ENABLING = 4, // 长链模式需要响应超时
        DISCONNECTING_TO_DISCONNECTED = 5,

        // 链接状态切换
        CONNECTING_TO_CONNECTED = 6,
        CONNECTING_TO_DISCONNECTED = 7,

        // 链接状态切换
        CONNECTED_TO_DISCONNECTED = 8,
        CONNECTED_TO_ENABLED = 9, // 扫描Enable接口
        CONNECTED_TO_ENABLING = 10, // 长链模式需要响应超时
        CONNECTED_TO_DISCONNECTING = 11,

        // 使能中短链切换
        ENABLING_TO_DISCONNECTED = 12, // 扫描到设备断开连接
        ENABLING_TO_DISCONNECTING = 13, // 扫描到上报的Enable接口，长链模式需要响应超时
        ENABLING_TO_CONNECTED = 14, // 扫描到上报的Enable接口，长链模式不需要响应超时
        ENABLING_TO_ENABLED = 15, // 响应当前的Enable接口

        // 使能后短链切换
        ENABLED_TO_DISCONNECTING = 16, // 扫描到设备断开连接
        ENABLED_TO_DISABLING = 17, // 扫描到上报的Disable接口，长链模式需要响应超时
        ENABLED_TO_DISCONNECTED = 18, // 扫描到上报的Disable接口，长链模式不需要响应超时
        ENABLED_TO_CONNECTED = 19, // 响应当前的Disable接口

        // 去使能中短链切换
        DISABLING_TO_DISCONNECTED = 20, // 扫描到设备断开连接
        DISABLING_TO_DISCONNECTING = 21, // 扫面到上报的Disable接口，长链模式需要响应超时
        DISABLING_TO_CONNECTED = 22, // 扫面到上报的Disable接口，长链模式不需要响应超时
        /// <summary>
        /// ERROR, INIT and TREND_NONE are aliases with value 0, the same as STATUS_ERROR and
        /// default(AnimationTrend), so a switch cannot give them separate cases.
        /// </summary>
        ERROR = STATUS_ERROR,
        INIT = STATUS_ERROR,
        TREND_NONE = STATUS_ERROR,
    }

    /// <summary>
    /// Values 1 to 3 open the connecting, enabling or disabling animation, and 0 closes it.
    /// </summary>
    public enum AnimationType
    {
        CLOSE_ANIMATION = 0,
        OPEN_CONNECTING_ANIMATION = 1,
        OPEN_ENABLING_ANIMATION = 2,
        OPEN_DISABLING_ANIMATION = 3
    }
}
