/*
 * Prism pub-sub event whose payload is a LocalStatus value; otherwise empty.
 */
using Prism.Events;
using BelvaRel.Util;

namespace VelveNia.Core
{
    public class SuperDevSetLocalStatusEvent : PubSubEvent<LocalStatus>
    {
        
    }
}
