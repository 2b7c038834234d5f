/*
 * Defines a MediatR notification carrying no data and a handler that completes at once without
 * doing anything, so publishing it has no effect.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;

namespace Altevex.BackgroundProcess.SignalR
{
    public class DummyNotificationHandler : INotificationHandler<DummyNotification>
    {
        public Task Handle(DummyNotification notification, CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }
    }

    public class DummyNotification : INotification
    {
    }
}
