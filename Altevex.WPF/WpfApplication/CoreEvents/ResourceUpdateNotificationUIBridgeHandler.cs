/*
 * Reacts to a resource update in two steps. It first shows a non-error info flag naming the
 * updated resource. It then fetches the active profile and republishes it as
 * ConnectedDevicesChanged so device views reload. Both steps go through Prism's event aggregator.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Altevex.AltevexApplication;
using Altevex.AltevexApplication.Messaging.Models;
using Altevex.AltevexApplication.Models;
using Altevex.AltevexApplication.QueryDevices;
using Altevex.WPF.Device.Stage.Events;
using Altevex.WPF.WpfApplication.UiEvents;
using Prism.Events;

namespace Altevex.WPF.WpfApplication.CoreEvents
{
    public class ResourceUpdateNotificationUIBridgeHandler : INotificationHandler<ResourceUpdateNotification>
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IAltevexApplication _altevexApplication;


        public ResourceUpdateNotificationUIBridgeHandler(IEventAggregator eventAggregator,
            IAltevexApplication altevexApplication)
        {
            _eventAggregator = eventAggregator;
            _altevexApplication = altevexApplication;
        }

        public async Task Handle(ResourceUpdateNotification notification, CancellationToken cancellationToken)
        {
            // The flag is published before the await, so it appears even if fetching the active
            // profile fails afterwards.
            _eventAggregator.GetEvent<ShowInfoFlagEvent>().Publish(
                        new InfoFlagDetails(false, "DEVICE UPDATED", "Hey, the images for your " + notification.Name + " were updated."));
            // Any exception from GetActiveProfile propagates to the mediator, and in that case
            // ConnectedDevicesChanged is not published.
            var activeProfile = await _altevexApplication.GetActiveProfile();
            _eventAggregator.GetEvent<ConnectedDevicesChanged>().Publish(activeProfile);
        }
    }
}
