using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MediatR;

namespace Altevex.Tests.UiJobs
{
    /// <summary>
    /// Keeps what it is handed: one more MediatR handler of a notification, or a subscriber of a
    /// UI event; WaitFor gives the first matching one within ten seconds.
    /// </summary>
    public sealed class Recorder<T> : INotificationHandler<T> where T : INotification
    {
        private readonly ConcurrentQueue<T> _received = new ConcurrentQueue<T>();

        public T[] Received => _received.ToArray();

        public Task Handle(T notification, CancellationToken cancellationToken)
        {
            _received.Enqueue(notification);
            return Task.CompletedTask;
        }

        public Task<T> WaitFor(Func<T, bool> match) => Events.WaitFor(_received, match);
    }

    internal static class Events
    {
        /// <summary>The first item that matches, waiting up to ten seconds; TimeoutException when none comes.</summary>
        public static async Task<T> WaitFor<T>(ConcurrentQueue<T> received, Func<T, bool> match)
        {
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (true)
            {
                var found = received.Where(match).ToList();
                if (found.Count > 0)
                {
                    return found[0];
                }
                if (DateTime.UtcNow > deadline)
                {
                    throw new TimeoutException($"No matching {typeof(T).Name} within ten seconds.");
                }
                await Task.Delay(50);
            }
        }
    }
}
