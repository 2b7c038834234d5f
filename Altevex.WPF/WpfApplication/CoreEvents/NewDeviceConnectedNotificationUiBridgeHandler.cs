/*
 * Forwards a MediatR NewDeviceConnectedNotification to Prism's event aggregator by publishing its
 * Payload as a NewDeviceConnectedUiEvent, so UI components learn of the device through Prism
 * alone.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Altevex.AltevexApplication.CoreEvents;
using Altevex.WPF.WpfApplication.UiEvents;
using Prism.Events;

namespace Altevex.WPF.WpfApplication.CoreEvents
{
    public class NewDeviceConnectedNotificationUiBridgeHandler : INotificationHandler<NewDeviceConnectedNotification>
    {
        private readonly IEventAggregator _eventAggregator;

        public NewDeviceConnectedNotificationUiBridgeHandler(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        public Task Handle(NewDeviceConnectedNotification notification, CancellationToken cancellationToken)
        {
            // The payload is passed on as is; no lookup or mapping happens in this handler.
            _eventAggregator.GetEvent<NewDeviceConnectedUiEvent>().Publish(notification.Payload);

            return Task.CompletedTask;
        }
    }
}
