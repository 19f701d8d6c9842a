namespace EltaVel.Common
{
    /// <summary>
    /// 超级换机能力状态控制
    /// </summary>
    public enum FeatureControl
    {
        // 超级换机控制开关
        DEVICE_FEATURE = 0,
        // 多设备切换控制开关
        MULTI_DEVICE_FEATURE = 1,
    }

    /// <summary>
    /// 能力切换失败状态
    /// </summary>
    public enum FeatureStateFailEnum
    {
        // 能力切换失败 关闭能力
        FEATURE_DISABLE_FAILED = 1,
        // 开启能力失败
        FEATURE_ENABLE_FAILED = 2,
        // 去除能力切换失败的状态
        FEATURE_UNFAIL = 3,
    }
}
