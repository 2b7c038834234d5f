/*
 * Forwards a missing-external-driver notification to the user-notification command channel as one
 * event, using the same kind of channel writer as the software and firmware update handlers.
 */
using System;
using MediatR;
using Altevex.AltevexApplication.DeviceMetadata.ExternalDriverUpdate.Events;
using Altevex.WPF.EventHandling.SoftwareUpdateEvents.EventInfoModels;
using Prism.Events;
using Altevex.SharedCore.Messaging.Channels;
using System.Threading;
using System.Threading.Tasks;

namespace Altevex.WPF.EventHandling.SoftwareUpdateEvents.CoreEventUiHandlers
{
    public class UpdateAvailableForDownloadWavesNotificationBridgeHandler : INotificationHandler<ResourceMissingExternalDriverNotification>
    {
        private readonly ICommandChannelWriter<UserNotificationRequiredEvent> _channel;

        public UpdateAvailableForDownloadWavesNotificationBridgeHandler(ICommandChannelWriter<UserNotificationRequiredEvent> channel)
        {
            _channel = channel;
        }

        public async Task Handle(ResourceMissingExternalDriverNotification notification, CancellationToken cancellationToken)
        {

            // The display name, location and product ID are copied as they are, with no catalogue
            // lookup or filtering, so every notification produces exactly one event.
            var eventToPublish = new UserNotificationRequiredEvent(new ExternalDriverUpdateAvailableInfo(notification.DisplayName, notification.Location, notification.ProductId));
            await _channel.WriteAsync(eventToPublish, cancellationToken);
        }
    }
}
