using System.Windows.Controls;

namespace RecentClipboard.View.Controls
{
    /// <summary>
    /// 提示的接口
    /// </summary>
    interface ITipsBase
    {
        /// <summary>
        /// 更新绑定上下文
        /// </summary>
        void UpdateContext(object context);

        /// <summary>
        /// 把当前的提示对象，插入到指定的容器面板中
        /// </summary>
        /// <param name="parent_container"> 提示对象，父级容器对象 </param>
        /// <param name="data_context"> 提示，数据上下文 </param>
        /// <param name="animation"> 提示，动画 </param>
        /// <param name="index"> 0 是插入到第一个 </param>
        void InsertIntoParent(Panel parent_container, object data_context, bool animation, int index = 0);

        /// <summary>
        /// 提示：从父级容期对象中移除
        /// </summary>
        void RemoveTips(bool animation = true);

        /// <summary>
        /// 获取提示的级别
        /// </summary>
        ConstDefine.TIPS_LEVEL GetTipsLevel();

        // 获取提示的时间戳
        long GetTipsTimestamp();
    }
}
