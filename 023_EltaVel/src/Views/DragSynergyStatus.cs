namespace EltaVel.Views
{
    /// <summary>
    /// 多设备协同过程中拖动小星球的状态
    /// </summary>
    public enum DragSynergyStatus
    {
        // 默认状态
        DRAG_NORMAL = 0,

        // 拖动到捏合区域
        DRAG_PREEMPTION = 1,

        // 无拖动星球、松手默认状态
        NONE = 2
    }
}
