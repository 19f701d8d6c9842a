// Stand-in for Prism (Prism.Events), which the package registry here does not serve; written from its callers in this tree.
using System;
using System.Collections.Generic;

namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>
    /// Hands out one instance per event type, created on first request.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (events)
            {
                if (!events.TryGetValue(typeof(TEventType), out EventBase existing))
                {
                    existing = new TEventType();
                    events[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }
    }

    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
    }

    /// <summary>
    /// Returned by Subscribe; identifies one subscription, and ends it when disposed.
    /// </summary>
    public sealed class SubscriptionToken : IDisposable
    {
        private Action<SubscriptionToken> unsubscribe;

        internal SubscriptionToken(Action<SubscriptionToken> unsubscribe)
        {
            this.unsubscribe = unsubscribe;
        }

        public void Dispose()
        {
            unsubscribe?.Invoke(this);
            unsubscribe = null;
        }
    }
}
