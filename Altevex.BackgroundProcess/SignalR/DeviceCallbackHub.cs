/*
 * SignalR hub whose single method rebroadcasts an encoder wheel message to every connected client,
 * the caller included.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;
using Altevex.SharedCore.Abstractions.SignalR;

namespace Altevex.BackgroundProcess.SignalR
{
    public class DeviceCallbackHub : Hub<IDeviceCallbackHubClient>
    {
        public async Task SendEncoderWheelCallback(EncoderWheelSignalRMessage msg)
        {
            await Clients.All.SendEncoderWheelCallback(msg);
        }
    }
}
