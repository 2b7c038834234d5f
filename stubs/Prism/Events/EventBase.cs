// Stand-in for Prism 8's Prism.Events (package not served here): only the members the WPF program calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Prism.Events
{
    /// <summary>
    /// Keeps the subscriptions of one event. A subscriber is held weakly unless it asks to be kept
    /// alive, so a collected subscriber drops out; UI-thread subscribers are posted to the
    /// dispatcher of the aggregator's thread, or to the application's; without WPF they are called
    /// on the publisher's thread.
    /// </summary>
    public abstract class EventBase
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        internal object UiDispatcher { get; set; }

        private protected void AddSubscription(Delegate action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Delegate filter)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            var subscription = new Subscription(
                new DelegateReference(action, keepSubscriberReferenceAlive),
                filter == null ? null : new DelegateReference(filter, keepSubscriberReferenceAlive),
                threadOption);
            lock (_subscriptions)
                _subscriptions.Add(subscription);
        }

        private protected void RemoveSubscription(Delegate action)
        {
            lock (_subscriptions)
            {
                var index = _subscriptions.FindIndex(s => s.Action.Matches(action));
                if (index >= 0)
                    _subscriptions.RemoveAt(index);
            }
        }

        /// <summary>Calls every live subscriber whose filter accepts the payload.</summary>
        private protected void PublishToSubscribers(object[] arguments)
        {
            List<Subscription> subscriptions;
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => !s.IsAlive);
                subscriptions = _subscriptions.ToList();
            }

            foreach (var subscription in subscriptions)
            {
                var action = subscription.Action.Target;
                if (action == null)
                    continue;

                if (subscription.Filter != null)
                {
                    var filter = subscription.Filter.Target;
                    if (filter == null || !(bool)filter.DynamicInvoke(arguments))
                        continue;
                }

                // When no dispatcher takes the call, a UIThread subscriber falls through to the
                // publisher's thread in this stub; Prism 8 instead throws at Subscribe when the
                // aggregator was not made on a thread with a synchronization context.
                if (subscription.ThreadOption == ThreadOption.UIThread &&
                    UiThreadDispatcher.TryBeginInvoke(UiDispatcher, () => Invoke(action, arguments)))
                {
                    continue;
                }

                // Every subscriber not posted above runs synchronously on the publisher's thread
                // in this stub, whereas Prism 8 hands BackgroundThread subscribers to a
                // thread-pool task.
                Invoke(action, arguments);
            }
        }

        private static void Invoke(Delegate action, object[] arguments)
        {
            try
            {
                action.DynamicInvoke(arguments);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        private sealed class Subscription
        {
            public Subscription(DelegateReference action, DelegateReference filter, ThreadOption threadOption)
            {
                Action = action;
                Filter = filter;
                ThreadOption = threadOption;
            }

            public DelegateReference Action { get; }
            public DelegateReference Filter { get; }
            public ThreadOption ThreadOption { get; }

            public bool IsAlive => Action.IsAlive && (Filter == null || Filter.IsAlive);
        }

        /// <summary>A delegate held strongly, or through a weak reference to its target.</summary>
        private sealed class DelegateReference
        {
            private readonly Delegate _strong;
            private readonly WeakReference _target;
            private readonly MethodInfo _method;
            private readonly Type _delegateType;

            public DelegateReference(Delegate @delegate, bool keepAlive)
            {
                if (keepAlive || @delegate.Target == null)
                {
                    _strong = @delegate;
                    return;
                }
                _target = new WeakReference(@delegate.Target);
                _method = @delegate.Method;
                _delegateType = @delegate.GetType();
            }

            public bool IsAlive => _strong != null || _target.IsAlive;

            public Delegate Target
            {
                get
                {
                    if (_strong != null)
                        return _strong;
                    var target = _target.Target;
                    return target == null ? null : Delegate.CreateDelegate(_delegateType, target, _method);
                }
            }

            public bool Matches(Delegate @delegate) =>
                _strong != null
                    ? _strong.Equals(@delegate)
                    : ReferenceEquals(_target.Target, @delegate.Target) && _method.Equals(@delegate.Method);
        }
    }
}
