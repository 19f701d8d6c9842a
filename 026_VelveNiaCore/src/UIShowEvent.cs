/*
 * Prism event types for client notifications. ClientMgr publishes all of them except
 * OpenSuperDeviceEvent, and the exit and soft-bus events always carry true.
 */
using Prism.Events;

namespace VelveNia.Core
{
    public class UIShowEvent : PubSubEvent<UIShowParam>
    {
    }
    public class UIExitEvent : PubSubEvent<bool>
    {
    }
    public class ServiceStateChangedEvent : PubSubEvent<bool>
    {
    }
    public class MdcUIPosChangedEvent : PubSubEvent<string>
    {
    }
    public class SoftBusOccupiedEvent : PubSubEvent<bool>
    {
    }
    public class SystemSuspendEvent : PubSubEvent<string> { }
    public class OpenUIEvent : PubSubEvent<string> { }

    public class OpenSuperDeviceEvent : PubSubEvent<bool>
    {
    }
}
