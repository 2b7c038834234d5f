using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MediatR;

namespace Altevex.Tests
{
    /// <summary>
    /// A MediatR handler that keeps every notification of its type, for a test to wait on; a host
    /// registers it as one more INotificationHandler of that type.
    /// </summary>
    public sealed class NotificationRecorder<T> : INotificationHandler<T> where T : INotification
    {
        private readonly ConcurrentQueue<T> _received = new ConcurrentQueue<T>();

        public T[] Received => _received.ToArray();

        public Task Handle(T notification, CancellationToken cancellationToken)
        {
            _received.Enqueue(notification);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The first received notification that matches, waiting up to the timeout (ten seconds if
        /// none is given); TimeoutException when none comes.
        /// </summary>
        public Task<T> WaitFor(Func<T, bool> match, TimeSpan? timeout = null) => Events.WaitFor(_received, match, timeout);
    }

    internal static class Events
    {
        /// <summary>
        /// The first item that matches, waiting up to the timeout (ten seconds if none is given);
        /// TimeoutException when none comes.
        /// </summary>
        public static async Task<T> WaitFor<T>(ConcurrentQueue<T> received, Func<T, bool> match, TimeSpan? timeout = null)
        {
            var wait = timeout ?? TimeSpan.FromSeconds(10);
            var deadline = DateTime.UtcNow + wait;
            while (true)
            {
                var found = received.Where(match).ToList();
                if (found.Count > 0)
                {
                    return found[0];
                }
                if (DateTime.UtcNow > deadline)
                {
                    throw new TimeoutException($"No matching {typeof(T).Name} within {wait}.");
                }
                await Task.Delay(50);
            }
        }
    }
}
