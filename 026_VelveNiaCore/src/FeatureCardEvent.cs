/*
 * Prism event carrying a FeatureCardEventStruct; its constructor only calls the base.
 */
using Prism.Events;

namespace VelveNia.Core
{
    public class FeatureCardEvent : PubSubEvent<FeatureCardEventStruct>
    {
        public FeatureCardEvent() : base() { }
    }
}
