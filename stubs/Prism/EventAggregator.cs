// Stand-in for Prism's event aggregator (Prism.Core is not served by the package registry):
// one event instance per type, publish and subscribe on the publisher's or the UI thread.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Prism.Events
{
    /// <summary>
    /// Prism also offers BackgroundThread, which this stub's enum lacks.
    /// </summary>
    public enum ThreadOption
    {
        PublisherThread,
        UIThread
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new();

        /// <summary>
        /// Captured at construction, so the aggregator must be built on the UI thread.
        /// </summary>
        private readonly SynchronizationContext _uiContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var eventBase))
                {
                    eventBase = new TEventType { UiContext = _uiContext };
                    _events.Add(typeof(TEventType), eventBase);
                }

                return (TEventType)eventBase;
            }
        }
    }

    /// <summary>
    /// Disposing the token removes its subscription.
    /// </summary>
    public sealed class SubscriptionToken : IDisposable
    {
        private Action<SubscriptionToken> _unsubscribe;

        public SubscriptionToken(Action<SubscriptionToken> unsubscribe)
        {
            _unsubscribe = unsubscribe;
        }

        public void Dispose()
        {
            _unsubscribe?.Invoke(this);
            _unsubscribe = null;
        }
    }

    public abstract class EventBase
    {
        private readonly List<Subscription> _subscriptions = new();

        public SynchronizationContext UiContext { get; set; }

        protected SubscriptionToken Subscribe(Delegate action, Action<object> deliver, ThreadOption threadOption)
        {
            var token = new SubscriptionToken(t => Remove(s => s.Token == t));
            // This stub holds the action strongly until it is unsubscribed, while Prism's default
            // subscriptions keep only a weak reference, so their subscribers can be collected.
            lock (_subscriptions)
                _subscriptions.Add(new Subscription(action, deliver, threadOption, token));
            return token;
        }

        protected void Unsubscribe(Delegate action) => Remove(s => s.Action.Equals(action));

        /// <summary>
        /// UIThread subscribers get the payload through the UI context, inline when the publisher is
        /// already on it or when there is none.
        /// </summary>
        protected void PublishPayload(object payload)
        {
            Subscription[] subscriptions;
            lock (_subscriptions)
                subscriptions = _subscriptions.ToArray();

            foreach (var subscription in subscriptions)
            {
                // Prism always posts UIThread deliveries to the context and rejects UIThread
                // subscriptions when the aggregator has no context, whereas this stub delivers
                // inline in both of those cases.
                if (subscription.ThreadOption == ThreadOption.UIThread && UiContext != null && UiContext != SynchronizationContext.Current)
                    UiContext.Post(_ => subscription.Deliver(payload), null);
                else
                    subscription.Deliver(payload);
            }
        }

        private void Remove(Predicate<Subscription> match)
        {
            lock (_subscriptions)
            {
                var index = _subscriptions.FindIndex(match);
                if (index >= 0)
                    _subscriptions.RemoveAt(index);
            }
        }

        private record Subscription(Delegate Action, Action<object> Deliver, ThreadOption ThreadOption, SubscriptionToken Token);
    }

    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action) => Subscribe(action, ThreadOption.PublisherThread);

        public SubscriptionToken Subscribe(Action action, ThreadOption threadOption) => Subscribe(action, _ => action(), threadOption);

        public void Unsubscribe(Action subscriber) => base.Unsubscribe(subscriber);

        public void Publish() => PublishPayload(null);
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action) => Subscribe(action, ThreadOption.PublisherThread);

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption) => Subscribe(action, payload => action((TPayload)payload), threadOption);

        public void Unsubscribe(Action<TPayload> subscriber) => base.Unsubscribe(subscriber);

        public void Publish(TPayload payload) => PublishPayload(payload);
    }
}
