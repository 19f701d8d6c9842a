using Prism.Commands;

namespace VelveNia
{
    /// <summary>
    /// Members carry the default values 0 to 3 in declared order, so HIDEN is the default.
    /// </summary>
    public enum WindowVisibility
    {
        /// <summary>
        /// 隐藏
        /// </summary>
        HIDEN,
        /// <summary>
        /// 正在显示
        /// </summary>
        SHOWING,
        /// <summary>
        /// 已经显示
        /// </summary>
        SHOWED,
        /// <summary>
        /// 正在隐藏
        /// </summary>
        HIDING
    }
}
