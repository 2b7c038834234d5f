// Stand-in for Prism 8's Prism.Events (package not served here): only the members the WPF program calls.
using System;
using System.Collections.Generic;

namespace Prism.Events
{
    /// <summary>Hands out one instance of each event type.</summary>
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>
    /// Hands out one instance of each event type. The dispatcher of the thread it is made on (the
    /// UI thread) is given to the events for <see cref="ThreadOption.UIThread"/> subscribers.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();
        private readonly object _uiDispatcher = UiThreadDispatcher.OfCurrentThread();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var existing))
                {
                    existing = new TEventType { UiDispatcher = _uiDispatcher };
                    _events[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }
    }
}
