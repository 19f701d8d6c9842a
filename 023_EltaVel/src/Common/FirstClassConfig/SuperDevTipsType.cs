namespace EltaVel.Common.FirstClassConfig
{
    /// <summary>
    /// 气泡类型
    /// </summary>
    public enum SuperDevTipsType
    {
        // 本端
        LOCAL_STATUS = 0,

        // 了解更多
        LEARN_MORE = 1,

        // 全部
        ALL = 2
    }
}
