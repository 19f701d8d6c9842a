using System.Collections.Generic;
using System.Windows.Input;

namespace DFSSearchPluginCommonModle
{
    /// <summary>
    /// Passes only the plugin name, so handlers find the clicked list by that name.
    /// </summary>
    public delegate void HeaderClickEventHandler(string pluginName);

    public interface ITopView
    {
        /// <summary>
        /// This name is the first argument given to SelectionChanged and double-click handlers.
        /// </summary>
        string PluginName { get; set; }
        string PluginDisplayName { get; set; }
        /// <summary>
        /// 分类
        /// </summary>
        int Category { get; set; }
        /// <summary>
        /// 排序序号
        /// </summary>
        int OrderIndex { get; set; }
        /// <summary>
        /// 匹配总条数
        /// </summary>
        int HitCount { get; set; }

        /// <summary>
        /// 选中数据改变时触发
        /// </summary>
        event SelectedItemChangedEventHandler SelectionChanged;

        /// <summary>
        /// 主界面内容点击事件触发
        /// </summary>
        event HeaderClickEventHandler HeaderClick;
        /// <summary>
        /// 清空当前表格内选中项
        /// </summary>
        void ClearSelectedItem();
        /// <summary>
        /// 获取表格元素
        /// </summary>
        IEnumerable<BaseFileInfo> GetItems();
        /// <summary>
        /// 设置表格元素
        /// </summary>
        void SetItems(IEnumerable<BaseFileInfo> items);
        /// <summary>
        /// 项目双击事件
        /// </summary>
        void ItemTopDoubleClick(BaseFileInfo item);
        /// <summary>
        /// 项面键盘按下事件
        /// </summary>
        void ItemKeyDown(object sender, KeyEventArgs e);
        /// <summary>
        /// 鼠标左键弹起
        /// </summary>
        void ItemMouseLeftButtonUp(object sender, MouseButtonEventArgs e);
        /// <summary>
        /// 鼠标左键按下
        /// </summary>
        void ItemMouseLeftButtonDown(object sender, MouseButtonEventArgs e);
        void ItemMouseMove(object sender, MouseEventArgs e);

        /// <summary>
        /// Takes a separate set of items from SetItems; both work on BaseFileInfo lists.
        /// </summary>
        void UpdateItems(IEnumerable<BaseFileInfo> updateItems);
        /// <summary>
        /// 设置/获取当前表格选中索引
        /// </summary>
        int SelectIndex { get; set; }
        void ItemTopCopyLink(BaseFileInfo item);
    }
}
