/*
 * Prism pub-sub event with no payload; subscribers are invoked without arguments.
 */
using Prism.Events;

namespace VelveNia.Core
{
    public class DevConnectUIHideEvent : PubSubEvent
    {
        
    }
}
