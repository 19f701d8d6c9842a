/*
 * Defines what a host expects from a search plugin: identity and ordering properties,
 * Initialize/UnInitialize, and keyword input through KeywodsChanged. The plugin exposes a TopView
 * list and a PreviewView pane. KeywodsChanged and the PluginQueryFinished event both carry an int
 * seqId. The two delegates pass a plugin name together with a BaseFileInfo item.
 */
namespace DFSSearchPluginCommonModle
{
    /// <summary>
    /// 鼠标左键选中Item变更事件
    /// </summary>
    public delegate void SelectedItemChangedEventHandler(string pluginName, BaseFileInfo item);
    /// <summary>
    /// 鼠标双击Item事件
    /// </summary>
    public delegate void ItemDoubleClickEventHandler(string pluginName, BaseFileInfo item);

    /// <summary>
    /// 主程序插件开发接口
    /// </summary>
    public interface IPluginView
    {
        string PluginName { get; set; }

        string PluginDisplayName { get; set; }

        int OrderIndex { get; set; }

        int HitCount { get; set; }

        /// <summary>
        /// 分类
        /// </summary>
        int Category { get; set; }
        
        /// <summary>
        /// 插件初始化
        /// </summary>
        void Initialize(int topCount);

        /// <summary>
        /// 清理
        /// </summary>
        void UnInitialize();
        /// <summary>
        /// 关键字发生变化时触发
        /// </summary>
        void KeywodsChanged(string keywords, int seqId);
        ITopView TopView { get; set; }
        IPreviewView PreviewView { get; set; }
        /// <summary>
        /// Handlers receive the plugin instance itself along with a seqId.
        /// </summary>
        event PluginQueryFinishedEventHandler PluginQueryFinished;
    }
}
