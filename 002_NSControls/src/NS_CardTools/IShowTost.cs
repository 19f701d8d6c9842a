/*
 * One-method contract that takes the tip text as a plain string.
 */
namespace NS_CardTools
{
    /// <summary>
    /// 接口：完成弹出提示信息功能
    /// </summary>
    public interface IShowTost
    {
        void ShowTost(string strTip);
    }
}
