// Stand-in for Prism 5's Microsoft.Practices.Prism.PubSubEvents (not served here): only the members
// the module calls, written from its callers.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace Microsoft.Practices.Prism.PubSubEvents
{
    /// <summary>
    /// Prism also offers BackgroundThread; this stub has only these two options.
    /// </summary>
    public enum ThreadOption
    {
        PublisherThread,
        UIThread
    }

    public class SubscriptionToken
    {
    }

    public abstract class EventBase
    {
        /// <summary>
        /// The context UIThread subscribers are delivered on; set by the aggregator.
        /// </summary>
        public SynchronizationContext SynchronizationContext { get; set; }

        public abstract void Unsubscribe(SubscriptionToken token);
    }

    /// <summary>
    /// Subscribers are held weakly: a subscriber that nothing else references stops receiving.
    /// UIThread subscribers run inline when the publisher is on the captured context or none was
    /// captured, and are posted to the captured context otherwise.
    /// </summary>
    public class PubSubEvent<TPayload> : EventBase
    {
        private readonly List<Subscription> subscriptions = new List<Subscription>();

        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return Subscribe(action, ThreadOption.PublisherThread);
        }

        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            var subscription = new Subscription(action, threadOption);
            lock (subscriptions)
            {
                subscriptions.Add(subscription);
            }

            return subscription.Token;
        }

        public virtual void Publish(TPayload payload)
        {
            Subscription[] current;
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => !s.IsAlive);
                current = subscriptions.ToArray();
            }

            foreach (var subscription in current)
            {
                var context = SynchronizationContext;
                // Prism always posts UIThread subscribers to the captured context and throws
                // InvalidOperationException when none was captured. This stub runs them inline
                // both when no context was captured and when the publisher is already on it.
                if (subscription.ThreadOption == ThreadOption.UIThread && context != null
                    && SynchronizationContext.Current != context)
                {
                    context.Post(_ => subscription.Invoke(payload), null);
                }
                else
                {
                    subscription.Invoke(payload);
                }
            }
        }

        public override void Unsubscribe(SubscriptionToken token)
        {
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => s.Token == token);
            }
        }

        public virtual void Unsubscribe(Action<TPayload> subscriber)
        {
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => s.Matches(subscriber));
            }
        }

        private class Subscription
        {
            private readonly WeakReference target;
            private readonly MethodInfo method;

            public Subscription(Action<TPayload> action, ThreadOption threadOption)
            {
                // A null action throws NullReferenceException here, where Prism throws
                // ArgumentNullException.
                target = action.Target == null ? null : new WeakReference(action.Target);
                method = action.Method;
                ThreadOption = threadOption;
            }

            public SubscriptionToken Token { get; } = new SubscriptionToken();

            public ThreadOption ThreadOption { get; }

            public bool IsAlive => target == null || target.IsAlive;

            public bool Matches(Action<TPayload> action)
            {
                return action.Method == method && ReferenceEquals(action.Target, target?.Target);
            }

            public void Invoke(TPayload payload)
            {
                object instance = target?.Target;
                if (target == null)
                {
                    ((Action<TPayload>)Delegate.CreateDelegate(typeof(Action<TPayload>), method))(payload);
                }
                else if (instance != null)
                {
                    ((Action<TPayload>)Delegate.CreateDelegate(typeof(Action<TPayload>), instance, method))(payload);
                }
            }
        }
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>
    /// One event instance per event type; the synchronization context of the creating thread is
    /// captured for UIThread delivery.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext synchronizationContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (events)
            {
                if (!events.TryGetValue(typeof(TEventType), out var existing))
                {
                    existing = new TEventType { SynchronizationContext = synchronizationContext };
                    events.Add(typeof(TEventType), existing);
                }

                return (TEventType)existing;
            }
        }
    }
}
