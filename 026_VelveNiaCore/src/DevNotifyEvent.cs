/*
 * General device notification payload whose type field tells subscribers which other fields apply.
 * Unset fields fall back to an off state and FIRST_CLASS triggering. DevFindSwitchEvent carries
 * only a bare string.
 */
using Prism.Events;
using HwMdcClientW;

namespace VelveNia.Core
{
    public class DevBaseEvent
    {
        public DevEventType type;
        public string devId = string.Empty;
        public DeviceStateW devState = DeviceStateW.STATUS_OFF;
        public DevFeatureStateInfoW devFeatureStateInfo = null;
        public MdcDeviceW device = null;
        public DevFeatureW devFeatureId;
        public bool isSupportFeature = false;
        public EnableTriggerType enableTriggerType = EnableTriggerType.FIRST_CLASS;
    }

    public class DevNotifyEvent : PubSubEvent<DevBaseEvent>
    {
    }

    public class DevFindSwitchEvent : PubSubEvent<string>
    {
    }
}
