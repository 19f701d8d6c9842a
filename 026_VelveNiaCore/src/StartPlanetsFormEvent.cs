using Prism.Events;

namespace VelveNia.Core
{
    /// <summary>
    /// 发送点击超级终端中的推送出来的设备场景设备是否能显示
    /// </summary>
    public class StartPlanetsFormEvent : PubSubEvent<bool>
    {
        
    }
}
