namespace VelveNia.Modules.SuperDevice.ViewModel
{
    /// <summary>
    /// 设备名称变更的事件
    /// </summary>
    /// <param name="devId">用于什么时候调这个事件之后的回收</param>
    /// <param name="DevName">改变后的设备名称</param>
    public delegate void DevNameChangedEvent(string devId, string DevName);
}
