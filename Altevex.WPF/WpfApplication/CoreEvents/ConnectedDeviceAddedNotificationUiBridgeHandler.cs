/*
 * Forwards a MediatR ConnectedDeviceAddedNotification to Prism's event aggregator by publishing
 * the notification's Device as a ConnectedDeviceAddedUiEvent. UI subscribers can then react to a
 * new device without depending on MediatR.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Altevex.AltevexApplication.CoreEvents;
using Altevex.WPF.WpfApplication.UiEvents;
using Prism.Events;

namespace Altevex.WPF.WpfApplication.CoreEvents
{
    public class ConnectedDeviceAddedNotificationUiBridgeHandler : INotificationHandler<ConnectedDeviceAddedNotification>
    {
        private readonly IEventAggregator _eventAggregator;

        public ConnectedDeviceAddedNotificationUiBridgeHandler(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        public Task Handle(ConnectedDeviceAddedNotification notification, CancellationToken cancellationToken)
        {
            // Nothing here is awaited, so the handler returns an already completed task once
            // Publish returns.
            _eventAggregator.GetEvent<ConnectedDeviceAddedUiEvent>().Publish(notification.Device);

            return Task.CompletedTask;
        }
    }
}
