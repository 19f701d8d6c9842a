/*
 * Numbers control-view commands 0 to 8 for planet and device changes and view updates, with NONE,
 * 0, as the default.
 */
namespace EltaVel.Common
{
    public enum ControlViewCommand
    {
        NONE = 0,
        //小星球创建，提供给星云UI
        ADD_NEW_PLANET = 1,

        // 单纯创建小星球使用
        ADD_OLD_PLANET = 2,

        DELETE_PLANET = 3,

        // 删除设备，提供给星云UI
        DELETE_DEV = 4,

        STATUE_CHANGE = 5,

        UPDATE_RIGHT_TEXT = 6,
        UPDATE_ANIMATION = 7,
        ERROR_CHANGE_RADIUS = 8,
    }
}
