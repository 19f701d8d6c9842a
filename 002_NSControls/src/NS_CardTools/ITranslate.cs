namespace NS_CardTools
{
    /// <summary>
    /// 更新语言接口
    /// </summary>
    public interface ITranslate
    {
        /// <summary>
        /// Takes no language argument, so implementers must read the current language themselves.
        /// </summary>
        void RefreshLanguage();
    }
}
