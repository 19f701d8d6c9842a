/*
 * Prism event carrying a LocalStatus payload; adds nothing beyond PubSubEvent.
 */
using Prism.Events;
using BelvaRel.Util;

namespace VelveNia.Core
{
    public class LocalStatusChangedEvent : PubSubEvent<LocalStatus>
    {
        
    }
}
