/*
 * Forwards a software-update-available notification to the user-notification command channel as
 * one event that carries the new version and its location.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Altevex.AltevexApplication.SoftwareUpdate.Events;
using Altevex.WPF.EventHandling.SoftwareUpdateEvents.EventInfoModels;
using Prism.Events;
using Altevex.SharedCore.Messaging.Channels;

namespace Altevex.WPF.EventHandling.SoftwareUpdateEvents.CoreEventUiHandlers
{
    public class UpdateAvailableForDownloadSoftwareNotificationBridgeHandler : INotificationHandler<AltevexSoftwareUpdateAvailableNotification>
    {
        private readonly ICommandChannelWriter<UserNotificationRequiredEvent> _channel;

        public UpdateAvailableForDownloadSoftwareNotificationBridgeHandler(ICommandChannelWriter<UserNotificationRequiredEvent> channel)
        {
            _channel = channel;
        }

        public async Task Handle(AltevexSoftwareUpdateAvailableNotification notification, CancellationToken cancellationToken)
        {
            // Only the version and location are carried over into the info model.
            var info = new AltevexSoftwareUpdateAvailableInfo(notification.Version, notification.Location);

            // The handler's cancellation token is passed to the channel write.
            await _channel.WriteAsync(new UserNotificationRequiredEvent(info), cancellationToken);
            
        }
    }
}
