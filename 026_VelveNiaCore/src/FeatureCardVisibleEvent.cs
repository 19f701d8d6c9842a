/*
 * Prism event carrying a FeatureCardVisibleEventStruct; the constructor adds nothing to the base.
 */
using Prism.Events;

namespace VelveNia.Core
{
    public class FeatureCardVisibleEvent : PubSubEvent<FeatureCardVisibleEventStruct>
    {
        public FeatureCardVisibleEvent() : base() { }
    }
}
