/*
 * Device event kinds; DEV_MSG_NONE is zero, so a default value means no event, and the others
 * count up from 1.
 */
namespace VelveNia.Modules.SuperDevice
{
    public enum SuperDevEventsType
    {
        DEV_MSG_NONE = 0,
        DEV_FIND,                  //发现新设备
        DEV_LOST,                  //丢失的设备
        DEV_STATE_CHANGE,          //设备状态改变事件
        DEV_FEATURE_CAHNGE,        //feature打开或者关闭成功
        DEV_CONNECT_FAIL,          //feature打开或者关闭失败返回的错误码
        DEV_ANIMATION_CHANGE,      //转换检测完成之后，播放相应动画
    }
}
