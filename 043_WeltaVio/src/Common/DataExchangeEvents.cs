/*
 * Declares the Prism pub/sub event types this module publishes and listens for: four device
 * notifications that each carry a DevBaseEvent, a control request with its struct payload, and two
 * events whose payload is a bool.
 */
using HwMdcClientW;
using VelveNia.Core;
using BelvaRel;
using Prism.Events;

namespace WeltaVio.Common
{
    public class ToolDevFindEvent : PubSubEvent<DevBaseEvent> { }

    public class ToolDevLostEvent : PubSubEvent<DevBaseEvent> { }

    public class ToolDevFeatureStateEvent : PubSubEvent<DevBaseEvent> { }

    public class ToolDevStateChangedvent : PubSubEvent<DevBaseEvent> { }

    public struct ToolDeliveryProcessParamEvent
    {
        public string devId;
        public DevFeatureStateInfoW devFeatureStateInfoW;
        public DevControlCmdW controlCmd;
    }
    public class ToolDeliveryProcessEvent : PubSubEvent<ToolDeliveryProcessParamEvent> { }

    public class ToolViewInitEvent : PubSubEvent<bool> { }

    public class ToolShowSingleEntryEvent : PubSubEvent<bool> { }

}
