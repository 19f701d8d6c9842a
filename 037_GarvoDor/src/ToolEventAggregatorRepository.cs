/*
 * Keeps one lazily created EventAggregator and publishes Prism events through it. ToolSingleton
 * builds its T once, on first GetInstance access. The repository inherits from it, so callers that
 * go through GetInstance share one aggregator.
 */
using Prism.Events;

namespace GarvoDor
{
    public class ToolSingleton<T> where T : new()
    {
        /// <summary>
        /// Lazy in its default mode lets only one thread run the factory, so concurrent first reads
        /// still share one instance.
        /// </summary>
        private static readonly System.Lazy<T> lazy = new System.Lazy<T>(() => new T());
        public static T GetInstance // 获取单例
        {
            get { return lazy.Value; }
        }
       
    }
    
    public class ToolEventAggregatorRepository : ToolSingleton<ToolEventAggregatorRepository> {
        public IEventAggregator eventAggregator;    
        public ToolEventAggregatorRepository() {
            eventAggregator = new EventAggregator();
        }

        public void PublishEvent<TEventType, Payload>(Payload payload)
            where TEventType : PubSubEvent<Payload>, new()
        {
            eventAggregator.GetEvent<TEventType>().Publish(payload);
        }

        public void PublishEvent<TEventType>()
            where TEventType : PubSubEvent, new()
        {
            eventAggregator.GetEvent<TEventType>().Publish();
        }
    }

}
