/*
 * Forwards each MediatR ProcessStatusNotification to Prism's ProcessStatusEvent, running the
 * publish on a thread-pool thread and awaiting it.
 */
using MediatR;
using Altevex.AltevexApplication.ExecuteProcess.Events;
using Prism.Events;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Altevex.WPF.WpfApplication.CoreEvents
{
    public class ProcessStatusEventHandler : INotificationHandler<ProcessStatusNotification>
    {
        private readonly IEventAggregator _eventAggregator;

        public ProcessStatusEventHandler(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        public async Task Handle(ProcessStatusNotification notification, CancellationToken cancellationToken)
        {
            // Task.Run moves the publish off the caller's thread, and awaiting it means an
            // exception thrown during publishing faults this handler's task. ConfigureAwait(false)
            // keeps the continuation from being posted back to a captured synchronization context.
            await Task.Run(
               () => _eventAggregator.GetEvent<ProcessStatusEvent>().Publish(notification.ProcessStatus))
              .ConfigureAwait(false);
        }
    }
}
