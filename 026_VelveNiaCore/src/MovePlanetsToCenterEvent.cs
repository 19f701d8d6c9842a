using Prism.Events;

namespace VelveNia.Core
{
    /// <summary>
    /// 发设备移动到中间，名称变为前几秒场景
    /// </summary>
    public class MovePlanetsToCenterEvent : PubSubEvent<bool>
    {

    }
}
