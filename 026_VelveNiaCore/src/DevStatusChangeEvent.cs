/*
 * Prism pub-sub event whose payload is a native MdcDeviceW device object.
 */
using HwMdcClientW;
using Prism.Events;

namespace VelveNia.Core
{
    public class DevStatusChangeEvent : PubSubEvent<MdcDeviceW>
    {
        
    }
}
