using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MediatR;

namespace Altevex.Tests.Updates
{
    /// <summary>
    /// A MediatR handler that keeps every notification of its type, for a test to wait on.
    /// </summary>
    internal sealed class NotificationRecorder<T> : INotificationHandler<T> where T : INotification
    {
        private readonly ConcurrentQueue<T> _received = new ConcurrentQueue<T>();

        public T[] Received => _received.ToArray();

        public Task Handle(T notification, CancellationToken cancellationToken)
        {
            _received.Enqueue(notification);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The first received notification that matches, waiting up to the timeout; throws
        /// TimeoutException when none comes.
        /// </summary>
        public async Task<T> WaitFor(Func<T, bool> match, TimeSpan timeout)
        {
            var deadline = DateTime.UtcNow + timeout;
            while (true)
            {
                var found = _received.FirstOrDefault(match);
                if (found != null)
                {
                    return found;
                }

                if (DateTime.UtcNow > deadline)
                {
                    throw new TimeoutException($"No {typeof(T).Name} within {timeout}.");
                }

                await Task.Delay(50);
            }
        }
    }
}
