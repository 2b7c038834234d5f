// Stand-in for Prism 8's Prism.Events (package not served here): only the members the WPF program calls.
using System;

namespace Prism.Events
{
    /// <summary>An event without payload.</summary>
    public class PubSubEvent : EventBase
    {
        /// <param name="keepSubscriberReferenceAlive">False holds the subscriber weakly.</param>
        public void Subscribe(Action action, ThreadOption threadOption = ThreadOption.PublisherThread, bool keepSubscriberReferenceAlive = false) =>
            AddSubscription(action, threadOption, keepSubscriberReferenceAlive, null);

        public void Unsubscribe(Action subscriber) => RemoveSubscription(subscriber);

        public void Publish() => PublishToSubscribers(Array.Empty<object>());
    }

    /// <summary>An event with a payload of type <typeparamref name="TPayload"/>.</summary>
    public class PubSubEvent<TPayload> : EventBase
    {
        /// <param name="keepSubscriberReferenceAlive">False holds the subscriber (and filter) weakly.</param>
        /// <param name="filter">Only payloads it accepts reach the subscriber.</param>
        public void Subscribe(Action<TPayload> action, ThreadOption threadOption = ThreadOption.PublisherThread,
            bool keepSubscriberReferenceAlive = false, Predicate<TPayload> filter = null) =>
            AddSubscription(action, threadOption, keepSubscriberReferenceAlive, filter);

        public void Unsubscribe(Action<TPayload> subscriber) => RemoveSubscription(subscriber);

        public void Publish(TPayload payload) => PublishToSubscribers(new object[] { payload });
    }
}
