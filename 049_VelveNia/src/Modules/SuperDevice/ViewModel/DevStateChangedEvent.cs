using HwMdcClientW;

namespace VelveNia.Modules.SuperDevice.ViewModel
{
    //设备连接状态的通知
    public delegate void DevStateChangedEvent(string devId, DeviceStateW devState, AnimationTrend animationTrend);
}
