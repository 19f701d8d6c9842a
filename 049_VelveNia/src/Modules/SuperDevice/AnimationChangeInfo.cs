/*
 * A value struct that pairs the id string of a device with the animation type to play for it.
 */
namespace VelveNia.Modules.SuperDevice
{
    /// <summary>
    /// 设备状态转换，用于switch设备播放动画
    /// </summary>
    public struct AnimationChangeInfo
    {
        public string devId;//当前改动的设备
        public AnimationType animationType;
    }
}
