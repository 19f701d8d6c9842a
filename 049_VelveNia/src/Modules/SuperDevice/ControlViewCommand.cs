namespace VelveNia.Modules.SuperDevice
{
    /// <summary>
    /// device管理列表需要保持的连接，统一向list中发送消息
    /// </summary>
    public enum ControlViewCommand
    {
        /// <summary>
        /// Zero is the default and means no command is sent to the list.
        /// </summary>
        NONE = 0,
        ADD_NEW_PLANET,       //增加-未连接过的设备
        ADD_OLD_PLANET,       //增加-连接过的设备
        DELETE_PLANET,        //删除设备
        STATUE_CHANGE,        //设备状态变换
        UPDATE_RIGHT_TEXT,    //更新右侧text
        UPDATE_ANIMATION,     //增加背景圈的动画
        ERROR_CHANGE_RADIUS,  //变化右侧text
    }
}
