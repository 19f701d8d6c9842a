namespace NS_CardTools
{
    /// <summary>
    /// Both are argument-free notifications that return nothing to the caller.
    /// </summary>
    public interface ICommunication
    {
        /// <summary>
        /// 消息中心被打开
        /// </summary>
        void onMsgCenterOpened();
        /// <summary>
        /// 消息中心被隐藏
        /// </summary>
        void onMsgCenterHidden();
    }
}
