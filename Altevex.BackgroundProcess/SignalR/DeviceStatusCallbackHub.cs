/*
 * SignalR hub that relays profile, DPI level and connection status change messages, each method
 * forwarding its message unchanged to all connected clients, the sender included, through the
 * same-named method of the typed client interface.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;
using Altevex.SharedCore.Abstractions.SignalR;

namespace Altevex.BackgroundProcess.SignalR
{
    public class DeviceStatusCallbackHub : Hub<IDeviceStatusCallbackHubClient>
    {
        public async Task SendProfileChange(ProfileChangeSignalRMessage message)
        {
            await Clients.All.SendProfileChange(message);
        }

        public async Task SendDpiLevelChange(DpiLevelChangeSignalRMessage message)
        {
            await Clients.All.SendDpiLevelChange(message);
        }

        public async Task SendConnectionStatusChange(ConnectionStatusChangeSignalRMessage message)
        {
            await Clients.All.SendConnectionStatusChange(message);
        }
    }
}
