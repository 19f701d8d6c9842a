// Stand-in for Prism (Prism.Events), which the package registry here does not serve; written from its callers in this tree.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Prism.Events
{
    /// <summary>
    /// Keeps the subscriptions of one event. A subscription made without keepSubscriberReferenceAlive
    /// holds its action and filter weakly: it ends by itself once the subscriber is collected.
    /// </summary>
    public abstract class EventBase
    {
        private readonly List<Subscription> subscriptions = new List<Subscription>();

        protected SubscriptionToken InternalSubscribe(Delegate action, Delegate filter, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            var subscription = new Subscription(action, filter, threadOption, keepSubscriberReferenceAlive, Unsubscribe);
            lock (subscriptions)
            {
                subscriptions.Add(subscription);
            }
            return subscription.Token;
        }

        protected void InternalPublish(params object[] arguments)
        {
            List<Subscription> current;
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => !s.IsAlive);
                current = new List<Subscription>(subscriptions);
            }
            foreach (Subscription subscription in current)
            {
                subscription.Deliver(arguments);
            }
        }

        protected void InternalUnsubscribe(Delegate action)
        {
            lock (subscriptions)
            {
                int index = subscriptions.FindIndex(s => s.Matches(action));
                if (index >= 0)
                {
                    subscriptions.RemoveAt(index);
                }
            }
        }

        public void Unsubscribe(SubscriptionToken token)
        {
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => s.Token == token);
            }
        }

        public bool Contains(SubscriptionToken token)
        {
            lock (subscriptions)
            {
                return subscriptions.Exists(s => s.Token == token && s.IsAlive);
            }
        }

        private sealed class Subscription
        {
            private readonly DelegateReference action;
            private readonly DelegateReference filter;
            private readonly ThreadOption threadOption;

            public Subscription(Delegate action, Delegate filter, ThreadOption threadOption, bool keepAlive, Action<SubscriptionToken> unsubscribe)
            {
                Token = new SubscriptionToken(unsubscribe);
                this.action = new DelegateReference(action, keepAlive);
                this.filter = filter == null ? null : new DelegateReference(filter, keepAlive);
                this.threadOption = threadOption;
            }

            public SubscriptionToken Token { get; }

            public bool IsAlive => action.Target != null && (filter == null || filter.Target != null);

            public bool Matches(Delegate other) => action.Matches(other);

            public void Deliver(object[] arguments)
            {
                Delegate act = action.Target;
                Delegate flt = filter?.Target;
                if (act == null || (filter != null && flt == null))
                {
                    return;
                }
                if (flt != null && !(bool)flt.DynamicInvoke(arguments))
                {
                    return;
                }
                if (threadOption == ThreadOption.UIThread)
                {
                    // UIThread.Invoke runs the action at once when publishing on the dispatcher's
                    // thread or with no application running, whereas Prism always posts UIThread
                    // deliveries to the synchronization context it captured, so they run later.
                    UIThread.Invoke(() => Invoke(act, arguments));
                }
                else
                {
                    Invoke(act, arguments);
                }
            }

            private static void Invoke(Delegate act, object[] arguments)
            {
                try
                {
                    act.DynamicInvoke(arguments);
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        /// <summary>
        /// Holds a delegate either strongly or by a weak reference to its target.
        /// </summary>
        private sealed class DelegateReference
        {
            private readonly Delegate strong;
            private readonly WeakReference weakTarget;
            private readonly MethodInfo method;
            private readonly Type delegateType;

            public DelegateReference(Delegate target, bool keepAlive)
            {
                if (keepAlive || target.Target == null)
                {
                    strong = target;
                }
                else
                {
                    weakTarget = new WeakReference(target.Target);
                    method = target.Method;
                    delegateType = target.GetType();
                }
            }

            public Delegate Target
            {
                get
                {
                    if (strong != null)
                    {
                        return strong;
                    }
                    object instance = weakTarget.Target;
                    return instance == null ? null : Delegate.CreateDelegate(delegateType, instance, method);
                }
            }

            public bool Matches(Delegate other)
            {
                if (strong != null)
                {
                    return strong.Equals(other);
                }
                return other != null && method == other.Method && ReferenceEquals(weakTarget.Target, other.Target);
            }
        }
    }
}
