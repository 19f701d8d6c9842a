namespace EltaVel.Common
{
    /// <summary>
    /// 记录超级换机切换失败类型
    /// </summary>
    public enum FailType
    {
        // 没有失败
        NONE = 0,

        // 连接失败
        CONNECT_FAIL = 1,

        // 能力错误
        FEATURE_FAIL = 2,

        // 错误码失败
        ERROR_CODE_FAIL = 3
    }
}
