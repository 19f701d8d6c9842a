using HwMdcClientW;
using EltaVel.Common;

namespace EltaVel.ViewModels
{
    /// <summary>
    /// 设备名字变化
    /// </summary>
    public delegate void DevNameChangedEvent(string devId, string DevName);

    /// <summary>
    /// 设备状态变化
    /// </summary>
    public delegate void DevStateChangedEvent(string devId, DeviceStateW devState, AnimationTrend animationTrend);
}
