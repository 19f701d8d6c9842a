/*
 * Holds one Prism EventAggregator created in its constructor; DevMgr and ToolMgr publish and
 * subscribe through its field.
 */
using Prism.Events;
using BelvaRel.Util;

namespace VelveNia.Core
{
    public class EventAggregatorRepository : Singleton<EventAggregatorRepository>
    {
        public IEventAggregator eventAggregator;
        public EventAggregatorRepository()
        {
            eventAggregator = new EventAggregator();
        }
    }
}
