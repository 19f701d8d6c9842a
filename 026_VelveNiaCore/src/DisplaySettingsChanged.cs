using Prism.Events;

namespace VelveNia.Core
{
   /// <summary>
   /// 显示信息设置变化
   /// </summary>
    public class DisplaySettingsChanged : PubSubEvent<bool>
    {

    }
}
