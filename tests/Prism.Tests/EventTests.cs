/*
 * Checks Prism's PubSubEvent: filtered delivery through the aggregator, removal with Unsubscribe,
 * and whether a subscription keeps its subscriber from being garbage-collected.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Prism.Events;
using Xunit;

namespace Prism.Tests
{
    public class EventTests
    {
        public class NumberEvent : PubSubEvent<int> { }

        /// <summary>
        /// Its handler is an instance method, so the delegate's target is an object the collector
        /// can reclaim.
        /// </summary>
        private class Subscriber
        {
            public List<int> Received { get; } = new List<int>();

            public void OnNumber(int value) => Received.Add(value);
        }

        [Fact]
        public void PublishReachesOnlySubscribersWhoseFilterAccepts()
        {
            IEventAggregator aggregator = new EventAggregator();
            var all = new List<int>();
            var even = new List<int>();
            // PublisherThread delivers inside Publish, so the lists can be checked right after the
            // calls.
            aggregator.GetEvent<NumberEvent>().Subscribe(all.Add, ThreadOption.PublisherThread, true);
            aggregator.GetEvent<NumberEvent>().Subscribe(even.Add, ThreadOption.PublisherThread, true, n => n % 2 == 0);

            aggregator.GetEvent<NumberEvent>().Publish(1);
            aggregator.GetEvent<NumberEvent>().Publish(2);

            Assert.Equal(new[] { 1, 2 }, all);
            Assert.Equal(new[] { 2 }, even);
        }

        [Fact]
        public void UnsubscribedActionGetsNothingMore()
        {
            var ev = new NumberEvent();
            var subscriber = new Subscriber();
            ev.Subscribe(subscriber.OnNumber);
            ev.Publish(1);

            // Unsubscribe receives a new delegate for the same target and method, and that is
            // enough to find the subscription.
            ev.Unsubscribe(subscriber.OnNumber);
            ev.Publish(2);

            Assert.Equal(new[] { 1 }, subscriber.Received);
        }

        [Theory]
        [InlineData(false, false)]
        [InlineData(true, true)]
        public void OnlyAKeptAliveSubscriptionOutlivesItsSubscriber(bool keepSubscriberReferenceAlive, bool expectAlive)
        {
            var ev = new NumberEvent();
            List<int> received = null;
            SubscriptionToken token = null;
            // Built on another thread so that no stack slot of this one still points at the subscriber.
            var thread = new Thread(() =>
            {
                var subscriber = new Subscriber();
                // Only the list is kept, not the subscriber, so the subscriber's lifetime depends
                // on the subscription alone.
                received = subscriber.Received;
                token = ev.Subscribe(subscriber.OnNumber, ThreadOption.PublisherThread, keepSubscriberReferenceAlive);
            });
            thread.Start();
            thread.Join();
            // Collecting, letting finalizers run and collecting again also reclaims anything the
            // finalizers released.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();

            ev.Publish(5);

            // Without a kept-alive reference the subscriber is gone, so the token is no longer
            // contained and the publish adds nothing.
            Assert.Equal(expectAlive, ev.Contains(token));
            Assert.Equal(expectAlive ? new[] { 5 } : new int[0], received);
        }
    }
}
