namespace VelveNia.Utils
{
    public enum SuperDevTipsType
    {
        /// <summary>
        /// ALL carries the same note as LOCAL_STATUS. The difference is only in the value, 2.
        /// </summary>
        LOCAL_STATUS = 0,  //用于 每个 SuperDev状态 的提示消息
        LEARN_MORE = 1,  //用于 获取系统组件 的提示消息
        ALL = 2   //用于 每个 SuperDev状态 的提示消息 
    }
}
