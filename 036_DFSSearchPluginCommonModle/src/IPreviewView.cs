using System.Windows;
using System.Windows.Controls;

namespace DFSSearchPluginCommonModle
{
    /// <summary>
    /// 搜索界面右侧预览窗口处理接口
    /// </summary>
    public interface IPreviewView
    {
        /// <summary>
        /// 插件名称
        /// </summary>
        string PluginName { get; set; }
        /// <summary>
        /// 预览视图分类应与插件统一
        /// </summary>
        int Category { get; set; }
        /// <summary>
        /// 预览指定文件
        /// </summary>
        void LoadPreview(BaseFileInfo item);
        /// <summary>
        /// 移除预览
        /// </summary>
        void UnLoadPreview();

        /// <summary>
        /// 该预览视图是否可见,在插件处理预览显示时，会发生变化
        /// </summary>
        bool IsPreviewVisible { get; set; }
        
        /// <summary>
        /// Separate from LoadPreview and UnLoadPreview; IsPreviewVisible may change while the
        /// plugin handles the preview.
        /// </summary>
        void Show();

        void Hide();
    }
}
