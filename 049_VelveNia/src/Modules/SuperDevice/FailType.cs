namespace VelveNia.Modules.SuperDevice
{
    /// <summary>
    /// 错误类别
    /// </summary>
    public enum FailType
    {
        /// <summary>
        /// Zero means no failure; the other values choose which hint the user sees.
        /// </summary>
        NONE = 0,
        CONNECT_FAIL,        //代表这个是连接失败的消息
        FEATURE_FAIL,        //feature打开关闭失败
        ERROR_CODE_FAIL,     //根据mdc文档特定的错误码提示用户
    }
}
