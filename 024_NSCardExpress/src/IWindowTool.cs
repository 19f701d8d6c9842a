namespace NS_CardExpress
{
    public interface IWindowTool
    {
        /// <summary>
        /// 向页面内增加CP状态信息（发送短信使用）
        /// </summary>
        void addCpInfoInSendPage(ResCpQuery data);

        /// <summary>
        /// 给出无数据提示
        /// </summary>
        void ShowNoQryResTip();
    }
}
