/*
 * Selects the right-side status text, numbered 0 to 7, from the drag hint through feature progress
 * and failures to preparing.
 */
namespace EltaVel.Views
{
    /// <summary>
    /// 右侧显示文案类型
    /// </summary>
    public enum RightTextType
    {
        // 拖动阈值内停留显示的文本
        DRAG_INIT_TEXT = 0,
        FEATUREING_TEXT = 1,
        FEATURE_ENABLED_TEXT = 2,
        DISABLING_TEXT = 3,
        FEATURE_FAIL_TEXT = 4,
        CONNECT_FAIL_TEXT = 5,
        OHTER_ERROR_TEXT = 6,

        // 准备中文案
        PREPAREING_TEXT = 7
    }
}
